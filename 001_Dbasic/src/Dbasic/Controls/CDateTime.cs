/*
 * Lets scripts drive date pickers. ShortAdd builds a CEnhancedDateTime from a designer record,
 * registers it under its lower-cased name, adds it to its parent control, and hooks the events the
 * script has subs for. Property handles Value as a tick count and passes any other known shared
 * property to CRunner.SharedProperties. Every hooked event ends in RunEvent, which starts the sub
 * named after the control and the event.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using Dbasic.EnhancedControls;

namespace Dbasic.Controls
{
    public class CDateTime : CControls
    {
        public CDateTime(CRunner CRunner)
            : base(CRunner)
        {
        }

        protected override MethodReturn Property(string name, Place place, bool assign, ref Locals locals)
        {
            CEnhancedDateTime dt = (CEnhancedDateTime)((WrapControl)CRunner.htControls[name]).control;
            // The picker takes CRunner.dateFormat on every access, so a format set later in the
            // script applies the next time the control is used.
            dt.dateFormat = CRunner.dateFormat;

            place.WordI++;
            string wordValue = CRunner.nextWord(true, ref place).Value;
            if (assign)
                place.WordI++;

            // Value is exchanged as DateTime ticks: assigning 0 gives midnight on 1 January of
            // year 1, and reading returns Ticks formatted with CRunner.cul.
            if (wordValue == "value")
            {
                if (assign)
                {
                    RunReturn rr = CRunner.RunCode(place, false, true, ref locals);
                    place = rr.place;
                    dt.Value = new DateTime((long)rr.vDouble);
                    return new MethodReturn(place);
                }
                return new MethodReturn(place, dt.Value.Ticks.ToString(CRunner.cul), 0);
            }
            if (CRunner.htSharedProperties.Contains(wordValue))
                return CRunner.SharedProperties(dt, wordValue, ref place, assign, ref locals);

            // An unknown property changes nothing and returns the place as it is.
            return new MethodReturn(place);
        }

        /// <summary>
        /// A handler is attached only when the script defines a sub named as control name,
        /// underscore, event, e.g. dt1_valuechanged.
        /// </summary>
        private void AddEvents(CEnhancedDateTime dt)
        {
            if (CRunner.htSubs.Contains(dt.name + "_valuechanged"))
                dt.ValueChanged += new EventHandler(ValueChanged);
            if (CRunner.htSubs.Contains(dt.name + "_closeup"))
                dt.CloseUp += new EventHandler(CloseUp);
            if (CRunner.htSubs.Contains(dt.name + "_dropdown"))
                dt.DropDown += new EventHandler(DropDown);
        }

        /// <summary>
        /// Attaches a handler on request at run time; an unknown event name is ignored.
        /// </summary>
        public override void AddRunTimeEvent(object sender, string eventName)
        {
            CEnhancedDateTime dt = (CEnhancedDateTime)sender;
            switch (eventName)
            {
                case "valuechanged":
                    dt.ValueChanged += new EventHandler(ValueChanged);
                    break;
                case "closeup":
                    dt.CloseUp += new EventHandler(CloseUp);
                    break;
                case "dropdown":
                    dt.DropDown += new EventHandler(DropDown);
                    break;
            }
        }

        private void RunEvent(object sender, string eventName)
        {
            CEnhancedDateTime dt = (CEnhancedDateTime)sender;
            // The sub is found by the same naming rule as in AddEvents, and the picker's name is
            // passed to it as the local sender.
            Place p = (Place)CRunner.htSubs[dt.name + "_" + eventName];
            Hashtable h = new Hashtable();
            h.Add("sender", dt.name);
            CRunner.StartSub(p, h);
        }

        private void ValueChanged(object sender, EventArgs e)
        {
            RunEvent(sender, "valuechanged");
        }

        private void CloseUp(object sender, EventArgs e)
        {
            RunEvent(sender, "closeup");
        }

        private void DropDown(object sender, EventArgs e)
        {
            RunEvent(sender, "dropdown");
        }

        public void ShortAdd(string s)
        {
            CEnhancedDateTime dt = new CEnhancedDateTime();

            string ParentName, dtName, text;
            int left, top, width, height;
            Color backColor, foreColor;
            bool bEnabled, bVisible;
            float fontSize;

            CBuildDesigner.DateTimeGetProperties(s, out ParentName, out dtName, out left, out top, out width, out height, out text, out backColor, out foreColor, out bEnabled, out bVisible, out fontSize);

            dt.name = dtName.ToLower();
            dt.dateFormat = CRunner.dateFormat;
            dt.Left = left;
            dt.Top = top;
            dt.Width = width;
            dt.Height = height;
            dt.BackColor = backColor;
            dt.ForeColor = foreColor;
            dt.Enabled = bEnabled;
            dt.Visible = bVisible;
            dt.Font = new Font(dt.Font.Name, fontSize, dt.Font.Style);

            // The picker is registered before its parent is looked up; the parent key is
            // lower-cased here and must already be in htControls.
            CRunner.htControls.Add(dt.name, new WrapControl(dt, this));

            Control ctrlParent = (Control)((WrapControl)CRunner.htControls[ParentName.ToLower()]).control;
            ctrlParent.Controls.Add(dt);

            // Events are hooked last, once the picker has its name.
            AddEvents(dt);
        }
    }
}
