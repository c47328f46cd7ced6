/*
 * Not a control itself: it holds an OpenFileDialog in a field so that it can carry a name.
 */
using System;
using System.Windows.Forms;

namespace Dbasic.EnhancedControls
{
    public class CEnhancedOpenDialog : IEnhancedControl
    {
        public string name;
        public OpenFileDialog control = new OpenFileDialog();

        public string propName { get { return name; } }
    }
}
