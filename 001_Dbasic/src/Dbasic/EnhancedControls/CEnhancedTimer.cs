/*
 * A Windows Forms Timer that carries its script name, read through propName.
 */
using System;
using System.Windows.Forms;

namespace Dbasic.EnhancedControls
{
    public class CEnhancedTimer : System.Windows.Forms.Timer, IEnhancedControl
    {
        public string name;

        public string propName { get { return name; } }
    }
}
