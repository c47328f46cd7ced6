/*
 * A CheckBox that carries its script name, read through propName.
 */
using System;
using System.Windows.Forms;

namespace Dbasic.EnhancedControls
{
    public class CEnhancedCheckBox : CheckBox, IEnhancedControl
    {
        public string name;

        public string propName { get { return name; } }
    }
}
