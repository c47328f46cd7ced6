/*
 * A control that paints itself: a bitmap placed according to imageMode, optionally with
 * CRunner.TransColor keyed out, and its Text centred on top.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Dbasic.EnhancedControls
{
    public class CEnhancedImageButton : Control, IEnhancedControl, IImage
    {
        public string name;
        public string imageMode = "cNormalImage";
        public bool Transparent;
        public Bitmap MyBitmap;
        public CRunner CRunner;

        public string propName { get { return name; } }

        public Bitmap ReturnImage { get { return MyBitmap; } }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // Each paint starts from BackColor, so the image and the text are drawn on a fresh
            // background.
            g.Clear(BackColor);
            if (MyBitmap != null)
            {
                Rectangle dest;
                // The mode is compared in lower case. Stretch fills the client area. Center puts
                // the bitmap's middle at the control's middle, e.g. a 60x20 bitmap in a 100x40
                // button starts at (20, 10); a larger bitmap gets negative offsets and is cut on
                // both sides. Any other mode draws the bitmap at its own size from the top left.
                switch (imageMode.ToLower())
                {
                    case "cstretchimage":
                        dest = ClientRectangle;
                        break;
                    case "ccenterimage":
                        dest = new Rectangle((Width - MyBitmap.Width) / 2, (Height - MyBitmap.Height) / 2, MyBitmap.Width, MyBitmap.Height);
                        break;
                    default:
                        dest = new Rectangle(0, 0, MyBitmap.Width, MyBitmap.Height);
                        break;
                }
                ImageAttributes attr = new ImageAttributes();
                // Transparency needs CRunner for the key colour; pixels of exactly that colour are
                // left undrawn.
                if (Transparent && CRunner != null)
                {
                    attr.SetColorKey(CRunner.TransColor, CRunner.TransColor);
                    //libgdiplus draws the keyed pixels of a bitmap without alpha (a .bmp file) white: key a 32bpp ARGB copy
                    if (MyBitmap.PixelFormat != PixelFormat.Format32bppArgb)
                        MyBitmap = new Bitmap(MyBitmap);
                }
                g.DrawImage(MyBitmap, dest, 0, 0, MyBitmap.Width, MyBitmap.Height, GraphicsUnit.Pixel, attr);
                attr.Dispose();
            }
            // Text is drawn in ForeColor, centred both ways over the client area.
            if (Text.Length > 0)
            {
                using (StringFormat sf = new StringFormat())
                using (SolidBrush brush = new SolidBrush(ForeColor))
                {
                    sf.Alignment = StringAlignment.Center;
                    sf.LineAlignment = StringAlignment.Center;
                    g.DrawString(Text, Font, brush, ClientRectangle, sf);
                }
            }
        }
    }
}
