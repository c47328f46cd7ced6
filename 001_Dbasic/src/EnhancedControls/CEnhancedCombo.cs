using System;
using System.Windows.Forms;

namespace Dbasic.EnhancedControls
{
    public class CEnhancedCombo : ComboBox, IEnhancedControl
    {
        public string name;

        public string propName { get { return name; } }

        // Mono's combo deselects an item it removes (RemoveAt, Remove) and tells of it; Windows' removes it quietly.
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (SelectedIndex != -1) base.OnSelectedIndexChanged(e);
        }
    }
}
