/*
 * A ListBox with a script name and a selectionEvent flag that starts true.
 */
using System;
using System.Windows.Forms;

namespace Dbasic.EnhancedControls
{
    public class CEnhancedListBox : ListBox, IEnhancedControl
    {
        public string name;
        public bool selectionEvent = true;

        public string propName { get { return name; } }
    }
}
