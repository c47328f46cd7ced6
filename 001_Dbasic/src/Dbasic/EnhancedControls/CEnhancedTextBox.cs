/*
 * A TextBox with a script name and a handled flag that starts false.
 */
using System;
using System.Windows.Forms;

namespace Dbasic.EnhancedControls
{
    public class CEnhancedTextBox : TextBox, IEnhancedControl
    {
        public string name;
        public bool handled;

        public string propName { get { return name; } }
    }
}
