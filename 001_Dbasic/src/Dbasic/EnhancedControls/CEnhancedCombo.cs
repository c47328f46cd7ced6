using System;
using System.Windows.Forms;

namespace Dbasic.EnhancedControls
{
    /// <summary>
    /// A combo box that carries a name and a flag for selection events during item removal.
    /// </summary>
    public class CEnhancedCombo : ComboBox, IEnhancedControl
    {
        public string name;
        // false while the runtime removes items: Mono's combo deselects an item it removes (RemoveAt, Remove)
        // and tells of it; Windows' removes it quietly.
        public bool selectionEvent = true;

        public string propName { get { return name; } }
    }
}
