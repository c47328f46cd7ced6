/*
 * Implements a script image list: a named ArrayList of bitmaps, registered in CRunner.htControls
 * with this handler but never placed on a form. addImageList and ShortAdd register an empty list
 * under a lowercased name. Property then adds, inserts, replaces, removes and reads bitmaps by
 * zero-based index, and reports the count or one bitmap's width or height. Pixel reads are handed
 * on to CRunner.Cform.GetPixel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dbasic.EnhancedControls;
using System.Collections;

namespace Dbasic.Controls
{
    public class CImageList : CControls
    {
        public CImageList(CRunner CRunner)
            : base(CRunner)
        {

        }

        protected override MethodReturn Property(string name, Place place, bool assign, ref Locals locals)
        {
            // For an image list, the wrapped "control" is the ArrayList itself.
            ArrayList al = (ArrayList)((WrapControl)CRunner.htControls[name]).control;

            place.WordI++;
            Word word = CRunner.nextWord(true, ref place);
            string key = word.Value;

            if (assign) place.WordI++;

            switch (key)
            {
                case "add":
                    // The current word is checked, without advancing, to be "("; if it is not,
                    // ThrowError is raised. Evaluation then starts at that word.
                    word = CRunner.GetWord(place.LineI, place.WordI);

                    if (word.Value != "(")
                    {
                        CRunner.ThrowError("Missing \"(\".", place.LineI);
                    }

                    RunReturn rr = CRunner.RunCode(place, true, true, ref locals);
                    place = rr.place;

                    place.WordI++;

                    // The evaluated text is turned into a bitmap and appended, so the list keeps
                    // insertion order.
                    al.Add(CRunner.BitmapFromString(rr.vString));

                    return new MethodReturn(place);
                   
                case "insert":

                    word = CRunner.GetWord(place.LineI, place.WordI);

                    if (word.Value != "(")
                    {
                        CRunner.ThrowError("Missing \"(\".", place.LineI);
                    }

                    rr = CRunner.RunCode(place, false, true, ref locals);
                    place = rr.place;

                    place.WordI++;
                    // The index is truncated, so 1.9 becomes 1. Insert at Count appends, and an
                    // index past Count throws ArgumentOutOfRangeException.
                    int indx = (int)rr.vDouble;

                    rr = CRunner.RunCode(place, true, true, ref locals);
                    place = rr.place;

                    place.WordI++;

                    al.Insert(indx, CRunner.BitmapFromString(rr.vString));

                    return new MethodReturn(place);

                case "count":
                    // Formatted with CRunner.cul, so a list of three bitmaps gives "3".
                    return new MethodReturn(place, al.Count.ToString(CRunner.cul), 0);

                case "removeat":
                    word = CRunner.GetWord(place.LineI, place.WordI);

                    if (word.Value != "(")
                    {
                        CRunner.ThrowError("Missing \"(\".", place.LineI);
                    }

                    rr = CRunner.RunCode(place, false, true, ref locals);
                    place = rr.place;

                    place.WordI++;

                    // RemoveAt shifts later items down: removing index 0 from a, b, c leaves b at
                    // index 0.
                    al.RemoveAt((int)rr.vDouble);

                    return new MethodReturn(place);

                case "clear":
                    al.Clear();
                    return new MethodReturn(place);

                case "item":

                    // The index is evaluated first, then two tokens are stepped over before the
                    // new picture expression. The bitmap at that index is replaced in place.
                    if (assign)
                    {
                        rr = CRunner.RunCode(place, false, true, ref locals);
                        place = rr.place;

                        int indx1 = (int)rr.vDouble;

                        place.WordI++;
                        place.WordI++;

                        rr = CRunner.RunCode(place, true, true, ref locals);
                        place = rr.place;

                        al[indx1] = CRunner.BitmapFromString(rr.vString);

                        return new MethodReturn(place);
                    }
                    else
                    {
                        place.WordI++;
                        
                        rr = CRunner.RunCode(place, false, true, ref locals);
                        place = rr.place;
                        int indx2 = (int)rr.vDouble;
                        
                        place.WordI++;

                        // The bitmap goes back through CRunner.returnObject, and the marker
                        // includes the index, for example "~icons.2".
                        CRunner.returnObject = al[indx2];

                        return new MethodReturn(place, "~" + name + "." + indx2.ToString(CRunner.cul), 0);
                    }
                    

                case "pixel":
                    place.WordI++;
                    rr = CRunner.RunCode(place, false, true, ref locals);
                    place = rr.place;

                    int index = (int)rr.vDouble;

                    // GetPixel continues parsing from the current place with the chosen bitmap.
                    return CRunner.Cform.GetPixel((Bitmap)al[index], place, ref locals);

                case "width":
                    place.WordI++;
                    rr = CRunner.RunCode(place, false, true, ref locals);
                    place = rr.place;

                    place.WordI++;
                    // The stored item is cast to Bitmap and its pixel width is returned as text.
                    // Height below works the same way.
                    return new MethodReturn(place, ((Bitmap)al[(int)rr.vDouble]).Width.ToString(CRunner.cul), 0);

                case "height":
                    place.WordI++;
                    rr = CRunner.RunCode(place, false, true, ref locals);
                    place = rr.place;

                    place.WordI++;
                    return new MethodReturn(place, ((Bitmap)al[(int)rr.vDouble]).Height.ToString(CRunner.cul), 0);

            }

            return new MethodReturn();
        }

        /// <summary>
        /// Image lists raise no events, so AddEvent on one only changes the htSubs mapping.
        /// </summary>
        public override void AddRunTimeEvent(object sender, string name)
        {
           
        }

        /// <summary>
        /// Evaluates a name expression as a string, steps over one token, and registers a new empty
        /// list under the lowercased name.
        /// </summary>
        public MethodReturn addImageList(Place place, ref Locals locals)
        {
            place.WordI++;

            //name

            RunReturn rr = CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;
            string nm = rr.vString.ToLower();

            place.WordI++;

            ArrayList al = new ArrayList();

            CRunner.htControls.Add(nm, new WrapControl(al, this));

            return new MethodReturn(place);
        }

        /// <summary>
        /// The description is parsed, but only the lowercased name is used here to register an
        /// empty list.
        /// </summary>
        public void ShortAdd(string s)
        {
            ArrayList al = new ArrayList();

            int x, y, width, height;
            string name, parent;

            CBuildDesigner.ImageListGetProperties(s,
                                    out parent,
                                    out name,
                                    out x,
                                    out y,
                                    out width,
                                    out height);

            CRunner.htControls.Add(name.ToLower(), new WrapControl(al, this));
        }
    }
}
