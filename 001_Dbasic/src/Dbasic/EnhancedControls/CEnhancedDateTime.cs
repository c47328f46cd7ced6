/*
 * Provides a drop-down date control drawn by hand. It shows Value as text, with a small arrow and
 * a frame. Value itself is stored in a DayPickerPopup. A mouse press lazily adds the popup to the
 * top-level control, positions it below the control (or above it when there is no room) and
 * toggles it. The control raises DropDown or CloseUp according to the popup's visibility. Popup
 * CloseUp and ValueChanged events are re-raised with this control as sender; a value change also
 * repaints. Painting is double-buffered through a bitmap that matches the control's size.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dbasic.EnhancedControls
{
    public class CEnhancedDateTime : System.Windows.Forms.Control, IEnhancedControl
    {
        private Bitmap        		m_bmp;
        private Graphics            m_graphics;
        private SolidBrush          m_brushFore;
        private SolidBrush          m_brushDisabled;
        private SolidBrush          m_brushFrame;
        private Pen                 m_penFrame;
        public event EventHandler   ValueChanged;

        public event EventHandler   CloseUp;
        public event EventHandler   DropDown;

        public string name;
        public string dateFormat;

        private class Const
        {
            /// <summary>
            /// The drop arrow is a triangle 7 pixels wide and 4 high.
            /// </summary>
            public static Size      DropArrowSize = new Size(7, 4);
        }

        private Point[]             m_arrowPoints = new Point[3];

        /// <summary>
        /// The control owns no date of its own: Value reads and writes this popup.
        /// </summary>
        public DayPickerPopup       m_dayPicker = new DayPickerPopup();
        
        public static DateTime      MaxDateTime
        {
            get { return DateTime.MaxValue; }
        }

        public static DateTime      MinDateTime
        {
            get { return DateTime.MinValue; }
        }

        private DateTimePickerFormat    m_format = DateTimePickerFormat.Long;

        public DateTimePickerFormat Format
        {
            get
            {
                return m_format;
            }

            set
            {
                m_format = value;
                Invalidate();
            }
        }


        public DateTime Value
        {
            get
            {
                return m_dayPicker.Value;
            }

            set
            {
                m_dayPicker.Value = value;
            }
        }

        public override string Text
        {
            get
            {
              string text;
              
              try
              {
                // Every letter of the format is lowercased and then each "m" becomes "M", so
                // "dd/mm/yyyy" formats as "dd/MM/yyyy" (month). Minutes cannot be expressed this
                // way. A null dateFormat or an invalid format is caught and shows "?????".
                text = Value.ToString(dateFormat.ToLower().Replace("m", "M"), Dbasic.CRunner.cul);
              }
              catch
              {
                text = "?????";
              }
              return text;
            }

            set
            {
                // DateTime.Parse throws FormatException when the text is not a date in
                // CRunner.cul.
                Value = DateTime.Parse(value, Dbasic.CRunner.cul);
            }
        }

        
        //########################################
        public CEnhancedDateTime()
        {
            m_dayPicker.CloseUp     += new System.EventHandler(OnDayPickerCloseUp);
            m_dayPicker.ValueChanged    += new System.EventHandler(OnDayPickerValueChanged);
        }

        //#################################################
        protected override void OnPaint(PaintEventArgs e)
        {
            // Everything is drawn into the memory bitmap and then copied to the screen in one
            // DrawImage call.
            CreateMemoryBitmap();
            CreateGdiObjects();

            m_graphics.Clear(BackColor);

            Size textSize = m_graphics.MeasureString(Text, Font).ToSize();
            m_graphics.DrawString(Text, Font,
                Enabled ? m_brushFore : m_brushDisabled,
                4, (Height - textSize.Height) / 2); 

            m_graphics.FillPolygon(m_brushFrame, m_arrowPoints);

            m_graphics.DrawRectangle(m_penFrame, 0, 0, Width-1, Height-1);
                
            e.Graphics.DrawImage(m_bmp,0,0);
        }

        //################################################
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        //#############################
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
        
            if (m_dayPicker.Parent == null)
            {
                // The popup is added to the top-level control on the first press only, so it can
                // extend outside this control's parent.
                TopLevelControl.Controls.Add(m_dayPicker);
            }

            // Starts one pixel below the control, in the parent's client coordinates.
            Point pos = new Point(Left, Bottom + 1);

            // Offset by the position of this control relative to the top level parent.
            Point p1 = Parent.PointToScreen(Parent.Location);
            // Parent.Location appears in both calls and cancels out, so the offset is the
            // on-screen distance between the parent's and the top-level control's client origins.
            Point p2 = TopLevelControl.PointToScreen(Parent.Location);
            pos.Offset(p1.X - p2.X, p1.Y - p2.Y);

            // If the dropdown is not fully visible then flip it upside down.
            if (pos.Y + m_dayPicker.Size.Height > TopLevelControl.ClientRectangle.Height)
            {
                // Places the popup one pixel above the control, because Bottom + 1 - Height -
                // popupHeight - 2 equals Top - popupHeight - 1. If that would go above the top, it
                // is pinned to the bottom of the client area instead.
                pos.Y -= Height + m_dayPicker.Size.Height + 2;
                if (pos.Y < 0) 
                {
                    pos.Y = TopLevelControl.ClientRectangle.Height - m_dayPicker.Size.Height;
                }
            }

            // If too far right then move it back so it fits on the screen.
            if (pos.X + m_dayPicker.Size.Width > TopLevelControl.ClientRectangle.Width)
            {
                pos.X = TopLevelControl.ClientRectangle.Width - m_dayPicker.Size.Width;
            }

            // Passing the negated visibility makes each press toggle the popup open or closed. The
            // visibility checks below therefore see the state after the toggle.
            m_dayPicker.Display(!m_dayPicker.Visible, pos.X, pos.Y, BackColor, ForeColor);

            if (m_dayPicker.Visible && DropDown != null)
            {
                DropDown(this, System.EventArgs.Empty);
            }

            if (!m_dayPicker.Visible && CloseUp != null)
            {
                CloseUp(this, System.EventArgs.Empty);
            }
        }

        //#########################
        private void OnDayPickerCloseUp(object sender, EventArgs e)
        {
            if (CloseUp != null)
            {
                CloseUp(this, System.EventArgs.Empty);
            }
        }

        //#########################
        private void OnDayPickerValueChanged(object sender, EventArgs e)
        {
            Invalidate();

            if (ValueChanged != null)
            {
                // Re-raised with this control as sender but with the popup's original event args.
                ValueChanged(this, e);
            }
        }

        //##############################
        private void CreateMemoryBitmap()
        {
            // The bitmap and its Graphics are recreated only when the size changes. The old pair
            // is disposed first.
            if ((m_bmp == null) || (m_bmp.Width != Width) || 
                (m_bmp.Height != Height))
            {
                if (m_bmp != null) { m_graphics.Dispose(); m_bmp.Dispose(); }
                m_bmp = new Bitmap(Width, Height);
                m_graphics = Graphics.FromImage(m_bmp);

                // With Width 100 and Height 20 the arrow points are (89, 8), (96, 8) and (92, 12).
                // That gives a downward triangle 4 pixels from the right edge.
                m_arrowPoints[0].X = Width - Const.DropArrowSize.Width - 4;
                m_arrowPoints[0].Y = (Height - Const.DropArrowSize.Height + 1) / 2;

                m_arrowPoints[1].X = m_arrowPoints[0].X + Const.DropArrowSize.Width;
                m_arrowPoints[1].Y = m_arrowPoints[0].Y;

                m_arrowPoints[2].X = m_arrowPoints[0].X + 
                    (Const.DropArrowSize.Width / 2);
                m_arrowPoints[2].Y = m_arrowPoints[0].Y + 
                    Const.DropArrowSize.Height;
            }
        }

        //#############################
        private void CreateGdiObjects()
        {
            if (m_brushFrame == null)
                m_brushFrame = new SolidBrush(SystemColors.WindowFrame);

            if (m_penFrame == null)
                m_penFrame = new Pen(SystemColors.WindowFrame);

            // The text brush is rebuilt whenever ForeColor changes. The frame and disabled brushes
            // and the pen are created once, from the system colours at first paint.
            if ((m_brushFore == null) || (m_brushFore.Color != ForeColor))
            {
                if (m_brushFore != null) m_brushFore.Dispose();
                m_brushFore = new SolidBrush(ForeColor);
            }

            if (m_brushDisabled == null)
                m_brushDisabled = new SolidBrush(SystemColors.GrayText);
        }

        public string propName { get { return name; } }
    }
}
