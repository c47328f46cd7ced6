/*
 * A MenuItem that carries its script name, read through propName.
 */
using System;
using System.Windows.Forms;

namespace Dbasic.EnhancedControls
{
    public class CEnhancedMenu : MenuItem, IEnhancedControl
    {
        public string name;

        public string propName { get { return name; } }
    }
}
