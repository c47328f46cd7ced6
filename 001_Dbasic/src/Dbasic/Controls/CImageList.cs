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
            ArrayList al = (ArrayList)((WrapControl)CRunner.htControls[name]).control;

            place.WordI++;
            Word word = CRunner.nextWord(true, ref place);
            string key = word.Value;

            if (assign) place.WordI++;

            switch (key)
            {
                case "add":
                    word = CRunner.GetWord(place.LineI, place.WordI);

                    if (word.Value != "(")
                    {
                        CRunner.ThrowError("Missing \"(\".", place.LineI);
                    }

                    RunReturn cde = CRunner.RunCode(place, true, true, ref locals);
                    place = cde.place;

                    place.WordI++;

                    al.Add(CRunner.BitmapFromString(cde.vString));

                    return new MethodReturn(place);
                   
                case "insert":

                    word = CRunner.GetWord(place.LineI, place.WordI);

                    if (word.Value != "(")
                    {
                        CRunner.ThrowError("Missing \"(\".", place.LineI);
                    }

                    cde = CRunner.RunCode(place, false, true, ref locals);
                    place = cde.place;

                    place.WordI++;
                    int indx = (int)cde.vDouble;

                    cde = CRunner.RunCode(place, true, true, ref locals);
                    place = cde.place;

                    place.WordI++;

                    al.Insert(indx, CRunner.BitmapFromString(cde.vString));

                    return new MethodReturn(place);

                case "count":
                    return new MethodReturn(place, al.Count.ToString(CRunner.cul), 0);

                case "removeat":
                    word = CRunner.GetWord(place.LineI, place.WordI);

                    if (word.Value != "(")
                    {
                        CRunner.ThrowError("Missing \"(\".", place.LineI);
                    }

                    cde = CRunner.RunCode(place, false, true, ref locals);
                    place = cde.place;

                    place.WordI++;

                    al.RemoveAt((int)cde.vDouble);

                    return new MethodReturn(place);

                case "clear":
                    al.Clear();
                    return new MethodReturn(place);

                case "item":

                    if (assign)
                    {
                        cde = CRunner.RunCode(place, false, true, ref locals);
                        place = cde.place;

                        int indx1 = (int)cde.vDouble;

                        place.WordI++;
                        place.WordI++;

                        cde = CRunner.RunCode(place, true, true, ref locals);
                        place = cde.place;

                        al[indx1] = CRunner.BitmapFromString(cde.vString);

                        return new MethodReturn(place);
                    }
                    else
                    {
                        place.WordI++;
                        
                        cde = CRunner.RunCode(place, false, true, ref locals);
                        place = cde.place;
                        int indx2 = (int)cde.vDouble;
                        
                        place.WordI++;

                        CRunner.returnObject = al[indx2];

                        return new MethodReturn(place, "~" + name + "." + indx2.ToString(CRunner.cul), 0);
                    }
                    

                case "pixel":
                    place.WordI++;
                    cde = CRunner.RunCode(place, false, true, ref locals);
                    place = cde.place;

                    int index = (int)cde.vDouble;

                    return CRunner.Cform.GetPixel((Bitmap)al[index], place, ref locals);

                case "width":
                    place.WordI++;
                    cde = CRunner.RunCode(place, false, true, ref locals);
                    place = cde.place;

                    place.WordI++;
                    return new MethodReturn(place, ((Bitmap)al[(int)cde.vDouble]).Width.ToString(CRunner.cul), 0);

                case "height":
                    place.WordI++;
                    cde = CRunner.RunCode(place, false, true, ref locals);
                    place = cde.place;

                    place.WordI++;
                    return new MethodReturn(place, ((Bitmap)al[(int)cde.vDouble]).Height.ToString(CRunner.cul), 0);

            }

            return new MethodReturn();
        }

        public override void AddRunTimeEvent(object sender, string name)
        {
           
        }

        public MethodReturn addImageList(Place place, ref Locals locals)
        {
            place.WordI++;

            //name

            RunReturn cde = CRunner.RunCode(place, true, true, ref locals);
            place = cde.place;
            string nm = cde.vString.ToLower();

            place.WordI++;

            ArrayList al = new ArrayList();

            CRunner.htControls.Add(nm, new WrapControl(al, this));

            return new MethodReturn(place);
        }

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
