/*
 * Not a control itself: it holds a SaveFileDialog in a field so that it can carry a name.
 */
using System;
using System.Windows.Forms;

namespace Dbasic.EnhancedControls
{
    public class CEnhancedSaveDialog : IEnhancedControl
    {
        public string name;
        public SaveFileDialog control = new SaveFileDialog();

        public string propName { get { return name; } }
    }
}
