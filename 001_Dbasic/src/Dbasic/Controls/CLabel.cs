/*
 * Creates and handles label controls for the interpreter. A label comes either from a script
 * statement, whose arguments addLabel evaluates in order through CRunner.RunCode, or from a
 * designer description that ShortAdd parses with CBuildDesigner.LabelGetProperties. Both paths
 * register the label in CRunner.htControls under its lower-case name and add it to its parent's
 * Controls. Both also hook Click when a matching sub exists, and Click then starts that sub.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using Dbasic.EnhancedControls;
using Dbasic.Other;

namespace Dbasic.Controls
{
    public class CLabel : CControls
    {
        public CLabel(CRunner CRunner)
            : base(CRunner)
        {
        }


        /// <summary>
        /// Looks up the named label and moves to the next word to read the property name. On
        /// assignment it steps WordI once more before CRunner.SharedProperties handles the value. A
        /// property name outside htSharedProperties does nothing and returns only the place.
        /// </summary>
        protected override MethodReturn Property(string name, Place place, bool assign, ref Locals locals)
        {
            CEnhancedLabel lbl = (CEnhancedLabel)((WrapControl)CRunner.htControls[name]).control;

            place.WordI++;
            string wordValue = CRunner.nextWord(true, ref place).Value;
            if (assign)
                place.WordI++;

            if (CRunner.htSharedProperties.Contains(wordValue))
            {
                return CRunner.SharedProperties(lbl, wordValue, ref place, assign, ref locals);
            }

            return new MethodReturn(place);
        }


        public MethodReturn addLabel(Place place, ref Locals locals)
        {
            Color foreColor = Color.Black;

            CEnhancedLabel lbl;
            RunReturn rr;
            string ParentName;
            string lblName;
            string text;
            int left;
            int top;
            int width;
            int height;

            place.WordI++;
            Word w = CRunner.nextWord(false, ref place);
            // The parent may be an immediate word naming a registered control, or else any string
            // expression; both forms are lower-cased to match the htControls keys.
            if ((w.KeyWord & CConstants.Immediate) == CConstants.Immediate && CRunner.htControls.Contains(w.Value.ToLower()))
            {
                ParentName = CRunner.nextWord(true, ref place).Value.ToLower();
            }
            else
            {
                rr = CRunner.RunCode(place, true, true, ref locals);
                place = rr.place;
                ParentName = rr.vString.ToLower();
            }

            // Each later argument starts after stepping over its separator; numbers are truncated
            // to int, so 12.7 becomes 12.
            place.WordI++;
            rr = CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;
            lblName = rr.vString.ToLower();

            place.WordI++;
            rr = CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            left = (int)rr.vDouble;

            place.WordI++;
            rr = CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            top = (int)rr.vDouble;

            place.WordI++;
            rr = CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            width = (int)rr.vDouble;

            place.WordI++;
            rr = CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            height = (int)rr.vDouble;

            place.WordI++;
            rr = CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;
            text = rr.vString;

            // Labels created from script always get this fixed back colour and black text.
            Color backColor = Color.FromArgb(212, 208, 200);

            place.WordI++;

            lbl = new CEnhancedLabel();
            // Hashtable.Add throws on a name that is already registered, so a duplicate label name
            // fails before the label is shown.
            CRunner.htControls.Add(lblName, new WrapControl(lbl, this));
            lbl.name = lblName;
            lbl.Left = left;
            lbl.Top = top;
            lbl.Height = height;
            lbl.Width = width;
            lbl.Text = text;
            lbl.BackColor = backColor;
            lbl.ForeColor = foreColor;
            lbl.Visible = true;

            Control ctrlParent = (Control)((WrapControl)CRunner.htControls[ParentName]).control;
            ctrlParent.Controls.Add(lbl);

            AddEvents(lbl);

            return new MethodReturn(place);
        }

        /// <summary>
        /// Hooks Click only when htSubs holds the label name followed by _click, for example
        /// mylabel_click.
        /// </summary>
        private void AddEvents(CEnhancedLabel lbl)
        {
            if (CRunner.htSubs.Contains(lbl.name + "_click"))
            {
                lbl.Click += new EventHandler(Click);
            }
        }


        /// <summary>
        /// Attaches the click handler later on request; any other event name is ignored.
        /// </summary>
        public override void AddRunTimeEvent(object sender, string name)
        {
            if (name == "click")
                ((CEnhancedLabel)sender).Click += new EventHandler(Click);
        }


        /// <summary>
        /// The sub is looked up on every click and receives the label name as its sender argument.
        /// </summary>
        private void Click(object sender, EventArgs e)
        {
            CEnhancedLabel b = (CEnhancedLabel)sender;
            Place p = (Place)CRunner.htSubs[b.name + "_click"];
            Hashtable h = new Hashtable();
            h.Add("sender", b.name);
            CRunner.StartSub(p, h);
        }

        /// <summary>
        /// Unlike addLabel, this also applies the designer's colours, enabled and visible flags and
        /// font size, while keeping the current font name and style.
        /// </summary>
        public void ShortAdd(string s)
        {
            CEnhancedLabel lbl = new CEnhancedLabel();

            string ParentName;

            int left;
            int top;
            int width;
            int height;

            string text;
            string lblName;

            Color backColor;
            Color foreColor;
            bool bEnabled;
            bool bVisible;
            float fontSize;

            CBuildDesigner.LabelGetProperties(s, out ParentName, out lblName, out left, out top, out width, out height, out text, out backColor, out foreColor, out bEnabled, out bVisible, out fontSize);

            lbl.name = lblName.ToLower();
            lbl.Left = left;
            lbl.Top = top;
            lbl.Width = width;
            lbl.Height = height;
            lbl.Text = text;
            lbl.BackColor = backColor;
            lbl.ForeColor = foreColor;
            lbl.Enabled = bEnabled;
            lbl.Visible = bVisible;
            lbl.Font = new Font(lbl.Font.Name, fontSize, lbl.Font.Style);

            CRunner.htControls.Add(lbl.name, new WrapControl(lbl, this));

            Control ctrlParent = (Control)((WrapControl)CRunner.htControls[ParentName.ToLower()]).control;
            ctrlParent.Controls.Add(lbl);

            AddEvents(lbl);
        }
    }
}
