using System;
using System.Windows.Forms;

namespace Dbasic.EnhancedControls
{
    public class CEnhancedCombo : ComboBox, IEnhancedControl
    {
        public string name;

        public string propName { get { return name; } }
    }
}
