/*
 * A PictureBox with a script name, picFile text and imageMode; ReturnImage is null while no image
 * is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dbasic.EnhancedControls
{
    public class CEnhancedImage : PictureBox, IEnhancedControl, IImage
    {
        public string name;
        public string picFile = "";
        public string imageMode = "cNormalImage";

        public string propName { get { return name; } }

        public Bitmap ReturnImage { get { return (Bitmap)Image; } }
    }
}
