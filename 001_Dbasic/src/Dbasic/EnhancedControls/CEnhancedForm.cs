/*
 * A window that shows a drawing buffer. Scripts draw into bitmap through graphics, and OnPaint
 * copies bitmap to the client area, with an optional fore layer drawn over it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Dbasic.EnhancedControls
{
    public class CEnhancedForm : Form, IEnhancedControl, IImage
    {
        public string name;
        public Bitmap bitmap;
        public Graphics graphics;
        public bool foreLayer;
        public Bitmap foreBitmap;
        public Graphics foreGraphics;
        public ImageAttributes imageAttr = new ImageAttributes();
        public Rectangle destRect;
        public bool activeState;
        public bool cancelClose;
        public bool hideEventAdded;

        public string propName { get { return name; } }

        public Bitmap ReturnImage { get { return bitmap; } }

        /// <summary>
        /// The client area, bitmap and destRect all take CRunner's screen size; KeyPreview lets the
        /// form see key presses before its child controls do.
        /// </summary>
        public CEnhancedForm()
        {
            ClientSize = new Size(CRunner.screenX, CRunner.screenY);
            destRect = new Rectangle(0, 0, CRunner.screenX, CRunner.screenY);
            bitmap = new Bitmap(CRunner.screenX, CRunner.screenY);
            graphics = Graphics.FromImage(bitmap);
            KeyPreview = true;
            if (CRunner.icon != null)
                Icon = CRunner.icon;
        }

        /// <summary>
        /// Left empty because OnPaint covers the client area with bitmap, so clearing it first
        /// would only add a visible repaint.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.DrawImage(bitmap, 0, 0);
            // The fore layer is drawn only when foreLayer is on and a bitmap is set, and it is
            // scaled from its full size into destRect through imageAttr.
            if (foreLayer && foreBitmap != null)
                e.Graphics.DrawImage(foreBitmap, destRect, 0, 0, foreBitmap.Width, foreBitmap.Height, GraphicsUnit.Pixel, imageAttr);
            base.OnPaint(e);
        }
    }
}
