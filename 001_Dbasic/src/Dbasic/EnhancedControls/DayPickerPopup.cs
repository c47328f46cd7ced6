/*
 * A hidden panel holding a one-day MonthCalendar. Display shows it at a point with given colours,
 * and picking a day sets Value, hides the panel and raises CloseUp.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dbasic.EnhancedControls
{
    //The drop-down calendar of CEnhancedDateTime.
    public class DayPickerPopup : Panel
    {
        public event EventHandler ValueChanged;
        public event EventHandler CloseUp;

        private MonthCalendar calendar = new MonthCalendar();
        private DateTime value = DateTime.Today;

        public DateTime Value
        {
            get { return value; }
            set
            {
                // Setting the same date again raises no ValueChanged.
                if (this.value == value)
                    return;
                this.value = value;
                calendar.SetDate(value);
                if (ValueChanged != null)
                    ValueChanged(this, EventArgs.Empty);
            }
        }

        public DayPickerPopup()
        {
            Visible = false;
            calendar.MaxSelectionCount = 1;
            calendar.Location = new Point(0, 0);
            calendar.DateSelected += new DateRangeEventHandler(OnDateSelected);
            Controls.Add(calendar);
            // The panel takes the calendar's size so that the calendar fills it exactly.
            Size = calendar.Size;
        }

        public void Display(bool visible, int x, int y, Color back, Color fore)
        {
            if (visible)
            {
                Location = new Point(x, y);
                calendar.BackColor = back;
                calendar.ForeColor = fore;
                calendar.SetDate(value);
                Visible = true;
                // BringToFront keeps the popup above any sibling controls it overlaps.
                BringToFront();
            }
            else
                Visible = false;
        }

        private void OnDateSelected(object sender, DateRangeEventArgs e)
        {
            // The picked day keeps the old time of day: with 14:30 on the 3rd, picking the 10th
            // gives 14:30 on the 10th. ValueChanged, if raised, comes before CloseUp.
            Value = e.Start.Date + value.TimeOfDay;
            Visible = false;
            if (CloseUp != null)
                CloseUp(this, EventArgs.Empty);
        }
    }
}
