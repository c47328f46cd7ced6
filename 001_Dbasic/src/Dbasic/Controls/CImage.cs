/*
 * Creates picture controls, either from a script statement (addImage) or from a designer
 * description string (ShortAdd), and then lets scripts read or change the picture, size mode and
 * shared properties through Property. Each image is registered in CRunner.htControls under its
 * lowercased name, wrapped together with this handler, and added to its parent's Controls, so
 * later property calls and events find it by name. LoadPicture is where imageMode becomes a
 * PictureBoxSizeMode and picFile is loaded. Click subs are looked up again by name on every click.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dbasic.EnhancedControls;
using Dbasic.Other;
using System.Collections;

namespace Dbasic.Controls
{
    public class CImage : CControls
    {
        public CImage(CRunner CRunner)
            : base(CRunner)
        {

        }

        protected override MethodReturn Property(string name, Place place, bool assign, ref Locals locals)
        {
            CEnhancedImage img = (CEnhancedImage)((WrapControl)CRunner.htControls[name]).control;

            place.WordI++;
            // With true, nextWord consumes the property name. The name is matched as read against
            // the lowercase case labels.
            Word word = CRunner.nextWord(true, ref place);
            string key = word.Value;

            // For an assignment, one more token is stepped over before the value expression.
            if (assign) place.WordI++;

            switch (key)
            {
                case "loadpicture":
                    // Evaluates the file argument as a string. RunCode returns the new parse
                    // position, which must be copied back into place before any further token is
                    // skipped.
                    RunReturn rr = CRunner.RunCode(place, true, true, ref locals);
                    place = rr.place;
                    img.picFile = rr.vString;
                    LoadPicture(img);
                    place.WordI++;
                    return new MethodReturn(place);

                case "image":
                    if (assign)
                    {
                        rr = CRunner.RunCode(place, true, true, ref locals);
                        place = rr.place;

                        img.picFile = rr.vString;

                        // An empty string clears both the file name and the shown image. Any other
                        // text is loaded through LoadPicture, which also reapplies the size mode.
                        if (rr.vString.Length == 0)
                        {
                            img.Image = null;
                        }
                        else
                        {
                            LoadPicture(img);
                        }

                        return new MethodReturn(place);
                    }
                    else
                    {
                        // The bitmap goes back through CRunner.returnObject. The returned string
                        // is only a marker: for an image named img1 it is "~img1.".
                        CRunner.returnObject = img.ReturnImage;
                        return new MethodReturn(place, "~" + img.name + ".", 0);
                    }

                case "mode":
                    if (assign)
                    {
                        rr = CRunner.RunCode(place, true, true, ref locals);
                        place = rr.place;
                        img.imageMode = rr.vString;

                        // Calling LoadPicture makes the new mode take effect, and it reloads the
                        // file when picFile is non-empty.
                        LoadPicture(img);
                        return new MethodReturn(place);
                    }
                    else
                    {
                        return new MethodReturn(place, img.imageMode, 0);
                    }

                default:
                    // Unknown keys go to the shared property handler. A key found in neither place
                    // returns the current place with no value.
                    if (CRunner.htSharedProperties.Contains(key))
                    {
                        return CRunner.SharedProperties(img, key, ref place, assign, ref locals);
                    }
                    break;
            }

            return new MethodReturn(place);
        }

        /// <summary>
        /// Parses parent, name, left, top, width and height in that order, with one token stepped
        /// over after each. The numbers are truncated to int, so a left of 10.8 becomes 10.
        /// </summary>
        public MethodReturn addImage(Place place, ref Locals locals)
        {
            place.WordI++;

            // this&thisform

            string parent;

            Word word = CRunner.nextWord(false, ref place);

            // If the next word is an Immediate keyword that already names a control, it is
            // consumed as the parent directly. Otherwise the parent is evaluated as a string
            // expression, so a variable holding a name also works.
            if ((word.KeyWord & CConstants.Immediate) == CConstants.Immediate && CRunner.htControls.Contains(word.Value.ToLower()))
            {
                parent = CRunner.nextWord(true, ref place).Value.ToLower();
            }
            else
            {
                RunReturn parentReturn = CRunner.RunCode(place, true, true, ref locals);
                place = parentReturn.place;
                parent = parentReturn.vString.ToLower();
            }

            place.WordI++;

            // getName

            RunReturn rr = CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;
            string name = rr.vString.ToLower();

            place.WordI++;

            // getLeft

            rr = CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            int x = (int)rr.vDouble;

            place.WordI++;

            // getTop

            rr = CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            int y = (int)rr.vDouble;

            place.WordI++;

            // getWidth

            rr = CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            int width = (int)rr.vDouble;

            place.WordI++;

            // getHeight

            rr = CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            int height = (int)rr.vDouble;

            // set backcolor

            Color bcolor = System.Drawing.Color.Beige;

            place.WordI++;

            // crerate new control

            CEnhancedImage img = new CEnhancedImage();

            // Hashtable.Add throws on a name that is already registered, so a duplicate fails
            // before the control is placed on any parent.
            CRunner.htControls.Add(name, new WrapControl(img, this));

            img.name = name;
            img.Left = x;
            img.Top = y;
            img.Height = height;
            img.Width = width;
            img.BackColor = bcolor;
            img.Visible = true;

            // add control

            Control con = (Control)((WrapControl)CRunner.htControls[parent]).control;

            con.Controls.Add(img);

            AddEvents(img);

            return new MethodReturn(place);
        }

        /// <summary>
        /// Only click is wired, and only if a "&lt;name&gt;_click" sub exists at creation. Subs
        /// bound later arrive through AddRunTimeEvent.
        /// </summary>
        private void AddEvents(CEnhancedImage img)
        {
            if (CRunner.htSubs.Contains(img.name + "_click"))
            {
                img.Click += new EventHandler(this.Click);
            }
        }

        public override void AddRunTimeEvent(object sender, string eventName)
        {
            CEnhancedImage img = (CEnhancedImage)sender;

            switch (eventName)
            {
                case "click":
                    img.Click += new EventHandler(this.Click);
                    break;
            }
        }

        /// <summary>
        /// The sub's place is read from htSubs at click time, so a later remapping takes effect
        /// without rewiring. The sub gets a table whose "sender" key holds the control name.
        /// </summary>
        void Click(object sender, EventArgs e)
        {
            CEnhancedImage img = (CEnhancedImage)sender;

            Place p = (Place)CRunner.htSubs[img.name + "_click"];

            Hashtable ht = new Hashtable();
            ht.Add("sender", img.name);

            CRunner.StartSub(p, ht);
        }

        /// <summary>
        /// CBuildDesigner.ImageGetProperties splits the description into the values set below. The
        /// control and parent names are lowercased to match htControls keys.
        /// </summary>
        public void ShortAdd(string s)
        {
            CEnhancedImage img = new CEnhancedImage();

            int x, y, width, height;
            string name, parent;
            string picFile;
            string imageMode;
            Color bcolor;
            bool enabled;
            bool visible;

            CBuildDesigner.ImageGetProperties(s,
                                    out parent,
                                    out name,
                                    out x,
                                    out y,
                                    out width,
                                    out height,
                                    out imageMode,
                                    out picFile,
                                    out bcolor,
                                    out enabled,
                                    out visible);

            img.name = name.ToLower();
            img.Left = x;
            img.Top = y;
            img.Width = width;
            img.Height = height;
            img.imageMode = imageMode;
            img.BackColor = bcolor;
            img.Enabled = enabled;
            img.Visible = visible;
            img.picFile = picFile;
            // When the file name is empty, LoadPicture is skipped, so the stored imageMode is not
            // applied to SizeMode here.
            if (picFile.Length > 0) LoadPicture(img);

            CRunner.htControls.Add(img.name, new WrapControl(img, this));

            Control con = (Control)((WrapControl)CRunner.htControls[parent.ToLower()]).control;

            con.Controls.Add(img);

            AddEvents(img);

        }

        private void LoadPicture(CEnhancedImage img)
        {
            // Modes are compared lowercased. "cstretchimage" stretches, "ccenterimage" centres,
            // and any other value, including an empty one, gives Normal.
            switch (img.imageMode.ToLower())
            {
                case "cstretchimage":
                    img.SizeMode = PictureBoxSizeMode.StretchImage;
                    break;

                case "ccenterimage":
                    img.SizeMode = PictureBoxSizeMode.CenterImage;
                    break;

                default:
                    img.SizeMode = PictureBoxSizeMode.Normal;
                    break;
            }

            if (img.picFile.Length > 0)
                img.Image = CRunner.BitmapFromString(img.picFile);
        }
    }
}
