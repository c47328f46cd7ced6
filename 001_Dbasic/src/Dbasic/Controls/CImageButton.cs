/*
 * Lets scripts read and change an image button's bitmap, image mode and transparency, and builds
 * such buttons from designer description strings. Each button is registered in CRunner.htControls
 * under its lowercased name with this handler, added to its parent's Controls, and given the
 * runner. Property changes call Refresh so the button repaints. A click runs the sub named
 * "<name>_click", which is looked up at click time.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dbasic.EnhancedControls;
using System.Collections;

namespace Dbasic.Controls
{
    public class CImageButton : CControls
    {
        public CImageButton(CRunner CRunner)
            : base(CRunner)
        {
           
        }

        protected override MethodReturn Property(string name, Place place, bool assign, ref Locals locals)
        {
            // The name must already be registered by ShortAdd, and the wrapped control is cast to
            // CEnhancedImageButton.
            CEnhancedImageButton btn = (CEnhancedImageButton)((WrapControl)CRunner.htControls[name]).control;

            place.WordI++;
            Word word = CRunner.nextWord(true, ref place);
            string key = word.Value;

            if (assign) place.WordI++;

            switch (key)
            {
                case "image":
                    if (assign)
                    {
                        RunReturn rr = CRunner.RunCode(place, true, true, ref locals);
                        place = rr.place;

                        // An empty string removes the bitmap. Any other text becomes a bitmap
                        // through CRunner.BitmapFromString, and Refresh then paints the change.
                        if (rr.vString.Length == 0)
                        {
                            btn.MyBitmap = null;
                        }
                        else
                        {
                            btn.MyBitmap = CRunner.BitmapFromString(rr.vString);
                        }

                        btn.Refresh();

                        return new MethodReturn(place);
                    }
                    else
                    {
                        // The bitmap is handed back through CRunner.returnObject. The string
                        // result is only "~" plus the button name plus ".".
                        CRunner.returnObject = btn.ReturnImage;
                        return new MethodReturn(place, "~" + btn.name + ".", 0);
                    }
                    
                case "mode":
                    if (assign)
                    {
                        RunReturn rr = CRunner.RunCode(place, true, true, ref locals);
                        place = rr.place;
                        // Here mode only stores the text and repaints; no bitmap is reloaded.
                        btn.imageMode = rr.vString;
                       
                        btn.Refresh();
                        return new MethodReturn(place);
                    }
                    else
                    {
                        return new MethodReturn(place, btn.imageMode, 0);
                    }

                case "transparent":
                    if (assign)
                    {
                        RunReturn rr = CRunner.RunCode(place, true, true, ref locals);
                        place = rr.place;
                        // Boolean.Parse accepts only "true" or "false", so any other text throws
                        // FormatException. Reading gives "true" or "false" in lowercase.
                        btn.Transparent = Boolean.Parse(rr.vString.ToLower());

                        btn.Refresh();
                        return new MethodReturn(place);
                    }
                    else
                    {
                        return new MethodReturn(place, btn.Transparent.ToString(CRunner.cul).ToLower(), 0);
                    }
                default:
                    if (CRunner.htSharedProperties.Contains(key))
                    {
                        return CRunner.SharedProperties(btn, key, ref place, assign, ref locals);
                    }
                    break;
            }

            return new MethodReturn(place);
        }

        private void AddEvents(CEnhancedImageButton btn)
        {
            // Click is attached only when a "<name>_click" sub exists when the button is created.
            // Later bindings come through AddRunTimeEvent.
            if (CRunner.htSubs.Contains(btn.name + "_click"))
            {
                btn.Click += new EventHandler(this.Click);
            }
        }

        public override void AddRunTimeEvent(object sender, string eventName)
        {
            CEnhancedImageButton btn = (CEnhancedImageButton)sender;

            switch (eventName)
            {
                case "click":
                    btn.Click += new EventHandler(this.Click);
                    break;
            }
        }

        void Click(object sender, EventArgs e)
        {
            CEnhancedImageButton btn = (CEnhancedImageButton)sender;

            // The sub is found by name at each click and receives a table whose "sender" key holds
            // the button name.
            Place p = (Place)CRunner.htSubs[btn.name + "_click"];

            Hashtable ht = new Hashtable();
            ht.Add("sender", btn.name);

            CRunner.StartSub(p, ht);
        }

        public void ShortAdd(string s)
        {
            CEnhancedImageButton btn = new CEnhancedImageButton();

            int x, y, width, height;
            float fSize;
            string name, parent;
            string text;
            Color bcolor, fcolor;
            string picFile;
            bool transparent;
            bool enabled;
            bool visible;
            string imageMode;

            // The description string is split into the settings below. The picture is loaded only
            // when its file text is non-empty.
            CBuildDesigner.ImageButtonGetProperties(s,
                                    out parent,
                                    out name,
                                    out x,
                                    out y,
                                    out width,
                                    out height,
                                    out text,
                                    out bcolor,
                                    out fcolor,
                                    out imageMode,
                                    out picFile,
                                    out transparent,
                                    out enabled,
                                    out visible,
                                    out fSize);

            btn.name = name.ToLower();
            btn.Left = x;
            btn.Top = y;
            btn.Width = width;
            btn.Height = height;
            btn.Text = text;
            btn.BackColor = bcolor;
            btn.ForeColor = fcolor;
            btn.Enabled = enabled;
            btn.Visible = visible;
            btn.imageMode = imageMode;
            btn.Transparent = transparent;
            btn.CRunner = CRunner;

            if (picFile.Length > 0) btn.MyBitmap = CRunner.BitmapFromString(picFile);

            // Font size is read-only, so a new Font is built that keeps the current name and style
            // and takes its size from the description, for example 9.5.
            btn.Font = new Font(btn.Font.Name, fSize, btn.Font.Style);

            CRunner.htControls.Add(btn.name, new WrapControl(btn, this));

            // The parent must already be registered and must wrap a Control; its name is
            // lowercased to match the table key.
            Control con = (Control)((WrapControl)CRunner.htControls[parent.ToLower()]).control;

            con.Controls.Add(btn);

            AddEvents(btn);
        }
    }
}
