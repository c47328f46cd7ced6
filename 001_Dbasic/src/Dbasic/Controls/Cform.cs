/*
 * Exposes script-created forms to the interpreter: Property reads the member word after a form's
 * name and either changes the form, returns a value as a string, or calls one of the drawing
 * helpers. Each drawing helper reads its arguments in order through CRunner.RunCode, draws on the
 * form's base graphics or on its optional fore layer, and invalidates only the rectangle it
 * touched. addForm and ShortAdd create hidden CEnhancedForm instances and register them in
 * CRunner.htControls. They attach mouse and key handlers only when a sub named formname_event
 * exists in CRunner.htSubs, and those handlers pass the event values to that sub. Showing and
 * closing forms share CRunner.alFormsDisplayOrder as a stack: show puts a form on top and hides
 * the previous top form, and HideForm removes a closed form and shows the new top.
 * CRunner.mainForm is the first form ever shown, and closing it goes to CRunner.CloseProgram.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;
using Dbasic;
using Dbasic.EnhancedControls;
namespace Dbasic.Controls
{
    /// <summary>
    /// Form handler registered with each form's WrapControl, so the interpreter sends name.member
    /// access and runtime event hookups for forms here.
    /// </summary>
    public class Cform:CControls
    {
        public Cform(Dbasic.CRunner CRunner) : base(CRunner) {
        }
        /// <summary>
        /// Reads the member word after the form name into v and runs the matching case; an
        /// assignment moves WordI one more step before its value is evaluated. A member with no
        /// case is passed to CRunner.SharedProperties when listed in htSharedProperties; otherwise
        /// the place is returned with no value.
        /// </summary>
        protected override MethodReturn Property(string name, Place place, bool assign, ref Locals locals)
        {
            // The name must already have been registered by addForm or ShortAdd, because the
            // WrapControl's control is cast straight to CEnhancedForm below.
            WrapControl wc=(WrapControl)CRunner.htControls[name];
            CEnhancedForm control;
            Word word;
            string v;
            RunReturn rr;
            control = (CEnhancedForm)wc.control;
            place.WordI+=1;
            word = CRunner.nextWord(true, ref place);
            v=word.Value;
            if(assign){place.WordI+=1;}
            switch(v){
                case "show":
                    // The first form shown becomes the main form, and closing it later ends the
                    // program in HideForm.
                    if(CRunner.mainForm==null){CRunner.mainForm=control;}
                    control.MinimizeBox=false;
                    // hideEventAdded ensures HideForm is subscribed once, so showing the same form
                    // again does not make one close run the handler twice.
                    if(!(control.hideEventAdded)){
                        control.Closing += HideForm;
                        control.hideEventAdded=true;
                    }
                    // The script's _show sub runs before the form is displayed, and it runs even
                    // when the form is already on top.
                    if(CRunner.htSubs.Contains(control.name+"_show")){Show(control);}
                    // A form already on top of the display stack is left as it is, so showing it
                    // again does not hide it.
                    if(CRunner.alFormsDisplayOrder.Count>0&&CRunner.alFormsDisplayOrder[CRunner.alFormsDisplayOrder.Count-1]==control){
                        return new MethodReturn(place);//in case form is re-shown after being hidden
                    }
                    control.Show();
                    // The previous top form is hidden only after the new one is shown.
                    if(CRunner.alFormsDisplayOrder.Count>0){((Form)CRunner.alFormsDisplayOrder[CRunner.alFormsDisplayOrder.Count-1]).Hide();}
                    // Showing the main form resets the stack to just itself. Any other form is
                    // removed and added again so it is listed once, on top. Example: stack [main,
                    // A, B], show A hides B and gives [main, B, A]; closing A then shows B again.
                    if(control==CRunner.mainForm){
                        CRunner.alFormsDisplayOrder.Clear();
                    }
                    else{
                        CRunner.alFormsDisplayOrder.Remove(control);
                    }
                    CRunner.alFormsDisplayOrder.Add(control);
                    CRunner.shownForm           =control;
                    control.activeState         =true;
                    return new MethodReturn(place);
                case "color":
                    if(assign){
                        // Filling the whole surface with the new color covers everything drawn
                        // before.
                        control.BackColor=CRunner.GetColor(ref place,ref locals);
                        using(SolidBrush brush=new SolidBrush(control.BackColor)) control.graphics.FillRectangle(brush,0,0,control.Width,control.Height);
                        control.Refresh();
                        return new MethodReturn(place);
                    }
                    // Reading color gives the ARGB value as a decimal integer formatted with
                    // CRunner.cul, so opaque white reads as -1.
                    return new MethodReturn(place,control.BackColor.ToArgb().ToString(Dbasic.CRunner.cul));
                case "image":
                    if(assign){
                        rr=CRunner.RunCode(place,true,true,ref locals);
                        place=rr.place;
                        // An empty string clears the image to the back color; any other string
                        // becomes a bitmap through BitmapFromString and is stretched over
                        // destRect.
                        if(rr.vString.Length==0){
                            using(SolidBrush brush=new SolidBrush(control.BackColor)) control.graphics.FillRectangle(brush,0,0,control.Width,control.Height);
                        }else{
                            LoadPicture(control,CRunner.BitmapFromString(rr.vString));
                        }
                        control.Refresh();
                        return new MethodReturn(place);
                    }
                    // Reading image hands the image object over through CRunner.returnObject; the
                    // returned text is only a tilde, the form name and a dot.
                    CRunner.returnObject=control.ReturnImage;
                    return new MethodReturn(place,"~"+control.name+".");
                case "visible"://visible
                    CRunner.ThrowError("Use Hide / Show with forms instead of visible.",place.LineI);
                    break;
                case "dispose"://dispose
                    CRunner.ThrowError("Forms do not support Dispose method.",place.LineI);
                    break;
                case "close"://close
                    // Only the main form or a form in the display stack is closed. Close raises
                    // Closing, so HideForm decides whether the form really closes or is only
                    // hidden.
                    if(control==CRunner.mainForm||CRunner.alFormsDisplayOrder.Contains(control)){
                        control.Close();
                    }
                    return new MethodReturn(place);
                case "width":
                    // width and height report CRunner.screenX and screenY, not the form's own
                    // size.
                    return new MethodReturn(place,CRunner.screenX.ToString(Dbasic.CRunner.cul),0);
                case "height":
                    return new MethodReturn(place,CRunner.screenY.ToString(Dbasic.CRunner.cul),0);
                case "cancelclose"://cancelclose
                    // HideForm checks this flag after the _close sub has run. Close resets it to
                    // false before each run of that sub, so the sub must set it again each time.
                    control.cancelClose=true;
                    return new MethodReturn(place);
                case "loadpicture"://loadpicture
                    // loadpicture needs "(" at the current word. The empty and non-empty cases
                    // work as in the image assignment, and the last step moves past the end of the
                    // argument.
                    word=CRunner.GetWord(place.LineI,place.WordI);
                    if(word.Value!="("){CRunner.ThrowError("Missing \"(\"",place.LineI);}
                    rr=CRunner.RunCode(place,true,true,ref locals);
                    place=rr.place;
                    if(rr.vString.Length==0){
                        using(SolidBrush brush=new SolidBrush(control.BackColor)) control.graphics.FillRectangle(brush,0,0,control.Width,control.Height);
                    }else{
                        LoadPicture(control,CRunner.BitmapFromString(rr.vString));
                    }
                    control.Refresh();
                    place.WordI+=1;
                    return new MethodReturn(place);
                case "forelayer"://forelayer
                    if(assign){
                        rr=CRunner.RunCode(place,true,true,ref locals);
                        place=rr.place;
                        // bool.Parse accepts "true" or "false" in any letter case; any other text
                        // throws FormatException.
                        control.foreLayer=bool.Parse(rr.vString);
                        // The fore bitmap is created only the first time the layer is enabled,
                        // sized to the client area at that moment. Turning the layer off later
                        // keeps the bitmap and what is drawn on it.
                        if(control.foreLayer&&control.foreBitmap==null){
                            control.foreBitmap=new Bitmap(control.ClientSize.Width,control.ClientSize.Height);
                            control.foreGraphics=Graphics.FromImage(control.foreBitmap);
                            // The fore layer starts filled with foreBrush, and the color key makes
                            // CRunner.TransColor transparent when the bitmap is drawn through
                            // imageAttr.
                            control.foreGraphics.FillRectangle(CRunner.foreBrush,control.destRect);
                            control.imageAttr.SetColorKey(CRunner.TransColor,CRunner.TransColor);
                        }
                        return new MethodReturn(place);
                    }
                    // Returned as lowercase "true" or "false" so scripts can compare it directly.
                    return new MethodReturn(place,control.foreLayer.ToString(Dbasic.CRunner.cul).ToLower());
                case "line"://line
                    // Plain drawing commands go to control.graphics; each helper returns the place
                    // after its arguments.
                    return new MethodReturn(Line(control,control.graphics,place,ref locals));
                case "polygon"://polygon
                    return new MethodReturn(Polygon(control,control.graphics,place,ref locals));
                case "circle"://circle
                    return new MethodReturn(Circle(control,control.graphics,place,ref locals));
                case "drawstring"://drawstring
                    return new MethodReturn(DrawString(control,control.graphics,place,ref locals));
                case "drawimage"://drawimage
                    return new MethodReturn(DrawImage(control,control.graphics,place,ref locals));
                case "getpixel"://getpixel
                    // getpixel reads from the base bitmap, while fgetpixel below reads from the
                    // fore bitmap.
                    return GetPixel(control.bitmap,place,ref locals);
                case "fcircle"://fcircle
                    // Each f-prefixed command needs ForeLayer set to true first, because
                    // foreGraphics and foreBitmap are only created then.
                    if(!(control.foreLayer)){CRunner.ThrowError("ForeLayer property must be true.",place.LineI);}
                    return new MethodReturn(Circle(control,control.foreGraphics,place,ref locals));
                case "fdrawstring"://fdrawstring
                    if(!(control.foreLayer)){CRunner.ThrowError("ForeLayer property must be true.",place.LineI);}
                    return new MethodReturn(DrawString(control,control.foreGraphics,place,ref locals));
                case "fdrawimage"://fdrawimage
                    if(!(control.foreLayer)){CRunner.ThrowError("ForeLayer property must be true.",place.LineI);}
                    return new MethodReturn(DrawImage(control,control.foreGraphics,place,ref locals));
                case "fline"://fline
                    if(!(control.foreLayer)){CRunner.ThrowError("ForeLayer property must be true.",place.LineI);}
                    return new MethodReturn(Line(control,control.foreGraphics,place,ref locals));
                case "fpolygon"://fpolygon
                    if(!(control.foreLayer)){CRunner.ThrowError("ForeLayer property must be true.",place.LineI);}
                    return new MethodReturn(Polygon(control,control.foreGraphics,place,ref locals));
                case "ferase"://ferase
                    if(!(control.foreLayer)){CRunner.ThrowError("ForeLayer property must be true.",place.LineI);}
                    return new MethodReturn(Erase(control,place,ref locals));
                case "fgetpixel"://fgetpixel
                    if(!(control.foreLayer)){CRunner.ThrowError("ForeLayer property must be true.",place.LineI);}
                    return GetPixel(control.foreBitmap,place,ref locals);
            }
            if(CRunner.htSharedProperties.Contains(v)){return CRunner.SharedProperties(control,v,ref place,assign,ref locals);}
            return new MethodReturn(place);
        }
        /// <summary>
        /// Reads x and then y, moving WordI once before each and once after, and returns the
        /// pixel's ARGB value as a decimal string. The casts cut off the fraction, so 3.9 becomes
        /// 3. Coordinates outside the bitmap make Bitmap.GetPixel throw.
        /// </summary>
        public MethodReturn GetPixel(Bitmap bmp,Place place,ref Locals locals){
            RunReturn rr;
            int x,y;
            place.WordI+=1;
            rr=CRunner.RunCode(place,false,true,ref locals);
            place=rr.place;
            x=(int)rr.vDouble;
            place.WordI+=1;
            rr=CRunner.RunCode(place,false,true,ref locals);
            place=rr.place;
            y=(int)rr.vDouble;
            place.WordI+=1;
            return new MethodReturn(place,bmp.GetPixel(x,y).ToArgb().ToString(Dbasic.CRunner.cul));
        }
        /// <summary>
        /// Arguments are x1, y1, x2, y2 and a color, then an optional ", b" for an outlined box or
        /// ", bf" for a filled box. With no option, a plain line is drawn.
        /// </summary>
        Place Line(CEnhancedForm form,
                   Graphics g,
                   Place place,ref Locals locals){
            RunReturn rr;
            int x1,y1,x2,y2;
            Color c;
            Rectangle ar;
            Word word;
            rr=CRunner.RunCode(place,false,true,ref locals);
            place=rr.place;
            x1=(int)rr.vDouble;
            place.WordI+=1;
            rr=CRunner.RunCode(place,false,true,ref locals);
            place=rr.place;
            y1=(int)rr.vDouble;
            place.WordI+=1;
            rr=CRunner.RunCode(place,false,true,ref locals);
            place=rr.place;
            x2=(int)rr.vDouble;
            place.WordI+=1;
            rr=CRunner.RunCode(place,false,true,ref locals);
            place=rr.place;
            y2=(int)rr.vDouble;
            place.WordI+=1;
            c=CRunner.GetColor(ref place,ref locals);
            // The corners are put in order so either point can come first. Example: (10,20)-(4,8)
            // gives x 4, y 8, width 6, height 12.
            ar=new Rectangle(Math.Min(x1,x2),Math.Min(y1,y2),
                             Math.Abs(x2-x1),Math.Abs(y2-y1));
            if(CRunner.nextWord(false,ref place).Value==","){
                place.WordI+=1;
                word=CRunner.nextWord(true,ref place);
                // Any other word after the comma is read but draws nothing.
                switch(word.Value.ToLower()){
                    case "b":
                        using(Pen pen=new Pen(c))
                        g.DrawRectangle(
                            pen,
                            ar
                        );
                        break;
                    case "bf":
                        using(SolidBrush brush=new SolidBrush(c))
                        g.FillRectangle(
                            brush,
                            ar
                        );
                        break;
                }
            }else{
                using(Pen pen=new Pen(c)) g.DrawLine(pen,x1,y1,x2,y2);
            }
            // A one-pixel pen outline covers width+1 by height+1 pixels, so the area to repaint is
            // made one pixel larger each way.
            ar.Height+=1;
            ar.Width +=1;
            form.Invalidate(ar);
            place.WordI+=1;
            return place;
        }
        /// <summary>
        /// Draws a polygon from point lists stored in the script: an x list with its start index, a
        /// y list with its start index, the point count, a color and an optional ", f" to fill it.
        /// A two-dimensional array holds both lists in columns 0 and 1, so only one name and start
        /// index are read for it.
        /// </summary>
        Place Polygon(CEnhancedForm form,
                   Graphics g,
                   Place place,ref Locals locals){
            int x1,y1,x2,y2,i;
            string yArrayName="";
            string xArrayName;
            int xStart,yStart=0,xi,yi,len;
            bool isArray;
            bool isArray2=false;
            bool filled=false;
            RunReturn rr;
            Color c;
            Rectangle ar;
            object obj;
            Word v;
            System.Drawing.Point[] pts;
            string[,] array2Str;
            string[]    arrayStr;
            System.Collections.ArrayList arrayList;
            v=CRunner.nextWord(true,ref place);
            xArrayName=v.Value;
            v=CRunner.nextWord(true,ref place);
            // When the name is followed by "(", two more words are skipped before the start index
            // is evaluated.
            if(v.Value=="("){place.WordI+=2;}//assign array to
            // A name not found in globals.Arrays is treated as an ArrayList control in htControls.
            // The choice is made from the x name only, and the y name is expected to be the same
            // kind.
            obj=CRunner.globals.Arrays[xArrayName];
            if(obj==null){
                isArray=false;
            }else{
                isArray=true;
                if(obj is string[,]){isArray2=true;}
            }
            rr=CRunner.RunCode(place,false,true,ref locals);
            place=rr.place;
            xStart=(int)rr.vDouble;
            if(!(isArray2)){
                place.WordI+=1;
                v=CRunner.nextWord(true,ref place);
                yArrayName=v.Value;
                v=CRunner.nextWord(true,ref place);
                if(v.Value=="("){place.WordI+=2;}//assign array to
                rr=CRunner.RunCode(place,false,true,ref locals);
                place=rr.place;
                yStart=(int)rr.vDouble;
            }
                place.WordI+=1;
                rr=CRunner.RunCode(place,false,true,ref locals);
                place=rr.place;
                len=(int)rr.vDouble;
                place.WordI+=1;
                c=CRunner.GetColor(ref place,ref locals);
                // The count must be at least 1, because pts[0] is always written before the loops;
                // the entries used are start to start+len-1.
                pts=new System.Drawing.Point[len];
                if(isArray2){
                    array2Str=(string[,])obj;
                    // In the two-dimensional case xStart picks the first row, so rows xStart to
                    // xStart+len-1 give the points.
                    x1=x2=pts[0].X=(int)double.Parse(array2Str[xStart,0],Dbasic.CRunner.cul);
                    y1=y2=pts[0].Y=(int)double.Parse(array2Str[xStart,1],Dbasic.CRunner.cul);
                    for(i=1;i<len;i++){
                        // Each point is stored while the running minimum and maximum are updated,
                        // and each stored text is parsed as a double with CRunner.cul and then cut
                        // to an int.
                        x1=Math.Min(x1,pts[i].X=
                                 (int)double.Parse(array2Str[xStart+i,0],Dbasic.CRunner.cul));
                        x2=Math.Max(x2,pts[i].X);
                        y1=Math.Min(y1,pts[i].Y=
                                 (int)double.Parse(array2Str[xStart+i,1],Dbasic.CRunner.cul));
                        y2=Math.Max(y2,pts[i].Y);
                    }
                }else{
                    if(!isArray){
                        arrayList=(System.Collections.ArrayList)((WrapControl)CRunner.htControls[xArrayName]).control;
                        x1=x2=pts[0].X=(int)double.Parse((string)arrayList[xStart],Dbasic.CRunner.cul);
                        for(xi=1;xi<len;xi++){
                            x1=Math.Min(x1,pts[xi].X=
                                       (int)double.Parse((string)arrayList[xStart+xi],Dbasic.CRunner.cul));
                            x2=Math.Max(x2,pts[xi].X);
                        }
                    }else{
                        arrayStr=(string[])obj;
                        x1=x2=pts[0].X=(int)double.Parse(arrayStr[xStart],Dbasic.CRunner.cul);
                        for(xi=1;xi<len;xi++){
                            x1=Math.Min(x1,pts[xi].X=
                                       (int)double.Parse(arrayStr[xStart+xi],Dbasic.CRunner.cul));
                            x2=Math.Max(x2,pts[xi].X);
                        }
                    }
                    if(!(isArray)){
                        arrayList=(System.Collections.ArrayList)((WrapControl)CRunner.htControls[yArrayName]).control;
                        y1=y2=pts[0].Y=(int)double.Parse((string)arrayList[yStart],Dbasic.CRunner.cul);
                        for(yi=1;yi<len;yi++){
                            y1=Math.Min(y1,pts[yi].Y=
                                       (int)double.Parse((string)arrayList[yStart+yi],Dbasic.CRunner.cul));
                            y2=Math.Max(y2,pts[yi].Y);
                        }
                    }else{
                        arrayStr=(string[])CRunner.globals.Arrays[yArrayName];
                        y1=y2=pts[0].Y=(int)double.Parse(arrayStr[yStart],Dbasic.CRunner.cul);
                        for(yi=1;yi<len;yi++){
                            y1=Math.Min(y1,pts[yi].Y=
                                       (int)double.Parse(arrayStr[yStart+yi],Dbasic.CRunner.cul));
                            y2=Math.Max(y2,pts[yi].Y);
                        }
                    }
                }
                // The bounds include both edges. Example: points (2,3), (7,3) and (5,9) give x 2,
                // y 3, width 6, height 7.
                ar=new Rectangle(x1,
                                 y1,
                                 x2-x1+1,
                                 y2-y1+1);
                v=CRunner.nextWord(true,ref place);
                // The shape is filled only for "f" after a comma; any other word there still gives
                // an outline.
                if(v.Value==","){
                    v=CRunner.nextWord(true,ref place);
                    if(v.Value.ToLower()=="f"){
                        SolidBrush brush=new SolidBrush(c);
                        g.FillPolygon(brush,pts);
                        brush.Dispose();
                        place.WordI+=1;
                        filled=true;
                    }
                }
                if(!filled){
                    Pen pen=new Pen(c);
                    g.DrawPolygon(pen,pts);
                    pen.Dispose();
                }
                form.Invalidate(ar);
                return place;
        }
        /// <summary>
        /// Takes two corners and refills that rectangle of the fore layer with foreBrush, the same
        /// brush used when the fore bitmap was created, so the area goes back to how it started.
        /// </summary>
        Place Erase(CEnhancedForm form,
                    Place place,ref Locals locals){
            int x1,x2,y1,y2;
            RunReturn rr;
            Rectangle ar;
            rr=CRunner.RunCode(place,false,true,ref locals);
            place=rr.place;
            x1=(int)rr.vDouble;
            place.WordI+=1;
            rr=CRunner.RunCode(place,false,true,ref locals);
            place=rr.place;
            y1=(int)rr.vDouble;
            place.WordI+=1;
            rr=CRunner.RunCode(place,false,true,ref locals);
            place=rr.place;
            x2=(int)rr.vDouble;
            place.WordI+=1;
            rr=CRunner.RunCode(place,false,true,ref locals);
            place=rr.place;
            y2=(int)rr.vDouble;
            // Both edges are included. Example: (5,5)-(2,8) gives x 2, y 5, width 4, height 4, and
            // the repainted area is then one pixel larger each way.
            ar=new Rectangle(Math.Min(x1,x2),Math.Min(y1,y2),
                             Math.Abs(x2-x1)+1,Math.Abs(y2-y1)+1);
            form.foreGraphics.FillRectangle(CRunner.foreBrush,ar);
            ar.Height+=1;
            ar.Width +=1;
            form.Invalidate(ar);
            place.WordI+=1;
            return place;
        }
        /// <summary>
        /// Arguments are the center x, the center y, the radius r and a color, then an optional ",
        /// f" to fill. The ellipse fits a square of side 2r, so x=10, y=10, r=4 gives (6,6,8,8),
        /// and 9 by 9 pixels are repainted.
        /// </summary>
        Place Circle(CEnhancedForm form,
                    Graphics g,
                   Place place,ref Locals locals){
            RunReturn rr;
            int x,y,r;
            Rectangle ar;
            Color c;
            Word v;
            rr=CRunner.RunCode(place,false,true,ref locals);
            place=rr.place;
            x=(int)rr.vDouble;
            place.WordI+=1;
            rr=CRunner.RunCode(place,false,true,ref locals);
            place=rr.place;
            y=(int)rr.vDouble;
            place.WordI+=1;
            rr=CRunner.RunCode(place,false,true,ref locals);
            place=rr.place;
            r=(int)rr.vDouble;
            place.WordI+=1;
            c=CRunner.GetColor(ref place,ref locals);
            ar=new Rectangle(x-r,y-r,2*r,2*r);
            if(CRunner.nextWord(true,ref place).Value==","){
                v=CRunner.nextWord(true,ref place);
                // Any word after the comma other than "f" draws nothing, but it is still stepped
                // over.
                if(v.Value.ToLower()=="f"){
                    using(SolidBrush brush=new SolidBrush(c))
                    g.FillEllipse(
                        brush,
                        x-r,y-r,2*r,2*r
                    );
                }
                place.WordI+=1;
            }else{
                using(Pen pen=new Pen(c))
                g.DrawEllipse(
                    pen,
                    x-r,y-r,2*r,2*r
                );
            }
            ar.Height+=1;
            ar.Width +=1;
            form.Invalidate(ar);
            return place;
        }
        /// <summary>
        /// Arguments are the text, a font size, two corners and a color. The text is wrapped inside
        /// the rectangle using the form's font name and style at the given size, which the Font
        /// constructor takes as points.
        /// </summary>
        Place DrawString(CEnhancedForm form,
                    Graphics g,
                   Place place,ref Locals locals){
            RunReturn rr;
            int x1,y1,x2,y2;
            double size;
            string str;
            Rectangle ar;
            Color c;
            rr=CRunner.RunCode(place,true,true,ref locals);
            place=rr.place;
            str=rr.vString;
            place.WordI+=1;
            rr=CRunner.RunCode(place,false,true,ref locals);
            place=rr.place;
            size=rr.vDouble;
            place.WordI+=1;
            rr=CRunner.RunCode(place,false,true,ref locals);
            place=rr.place;
            x1=(int)rr.vDouble;
            place.WordI+=1;
            rr=CRunner.RunCode(place,false,true,ref locals);
            place=rr.place;
            y1=(int)rr.vDouble;
            place.WordI+=1;
            rr=CRunner.RunCode(place,false,true,ref locals);
            place=rr.place;
            x2=(int)rr.vDouble;
            place.WordI+=1;
            rr=CRunner.RunCode(place,false,true,ref locals);
            place=rr.place;
            y2=(int)rr.vDouble;
            place.WordI+=1;
            c=CRunner.GetColor(ref place,ref locals);
            ar=new Rectangle(Math.Min(x1,x2),Math.Min(y1,y2),
                             Math.Abs(x2-x1),Math.Abs(y2-y1));
            // The font and brush are made for this call only and are disposed once the text is
            // drawn.
            using(Font font=new Font(form.Font.Name,(float)size,form.Font.Style))
            using(SolidBrush brush=new SolidBrush(c))
            g.DrawString(str,
                        font,
                        brush,
                        (RectangleF)ar
                        );
            ar.Height+=1;
            ar.Width +=1;
            form.Invalidate(ar);
            place.WordI+=1;
            return place;
        }
        /// <summary>
        /// Arguments are an image string, turned into a bitmap through BitmapFromString, and a
        /// top-left corner. An optional ", x2, y2" stretches the whole bitmap into the rectangle
        /// between the two corners; without it the bitmap is drawn at its own size.
        /// </summary>
        Place DrawImage(CEnhancedForm form,
                        Graphics g,
        				Place place,ref Locals locals){
             RunReturn rr;
             int x1,y1,x2,y2;
             string str;
             Rectangle ar;
             Bitmap bmp;
             rr=CRunner.RunCode(place,true,true,ref locals);
             place=rr.place;
             str=rr.vString;
             place.WordI+=1;
             rr=CRunner.RunCode(place,false,true,ref locals);
             place=rr.place;
             x1=(int)rr.vDouble;
             place.WordI+=1;
             rr=CRunner.RunCode(place,false,true,ref locals);
             place=rr.place;
             y1=(int)rr.vDouble;
             bmp=CRunner.BitmapFromString(str);
             if(CRunner.nextWord(true,ref place).Value==","){
                 rr=CRunner.RunCode(place,false,true,ref locals);
                 place=rr.place;
                 x2=(int)rr.vDouble;
                 place.WordI+=1;
                 rr=CRunner.RunCode(place,false,true,ref locals);
                 place=rr.place;
                 y2=(int)rr.vDouble;
                 ar=new Rectangle(Math.Min(x1,x2),Math.Min(y1,y2),
                             Math.Abs(x2-x1),Math.Abs(y2-y1));
                 g.DrawImage( bmp,
                             ar,
                             new Rectangle(0,0,bmp.Width,bmp.Height),
                             GraphicsUnit.Pixel);
                place.WordI+=1;
             }else{
                 // Without the second corner, the repaint area is the bitmap's own size at
                 // (x1,y1).
                 ar=new Rectangle(x1,y1,bmp.Width,bmp.Height);
                 g.DrawImage( bmp,
                             x1,y1,
                             new Rectangle(0,0,bmp.Width,bmp.Height),
                             GraphicsUnit.Pixel);
             }
             ar.Height+=1;
             ar.Width +=1;
             form.Invalidate(ar);
             return place;
         }
        /// <summary>
        /// Reads the form name, stored in lowercase, and its caption, then creates a hidden form
        /// with an opaque white back color.
        /// </summary>
        public MethodReturn addForm(Place place,ref Locals locals){
            place.WordI+=1;//skip (
            RunReturn rr;
            string controlName,label;
            Color c;
            CEnhancedForm form;
            rr=CRunner.RunCode(place,true,true,ref locals);
            place=rr.place;
            controlName=rr.vString.ToLower();
            place.WordI+=1;
            rr=CRunner.RunCode(place,true,true,ref locals);
            place=rr.place;
            label=rr.vString;
            // ARGB value -1 has all bits set, which is opaque white.
            c=Color.FromArgb(-1);
            place.WordI+=1;
            form=new CEnhancedForm();
            form.Visible=false;
            // Hashtable.Add throws ArgumentException if a control with this name is already
            // registered.
            CRunner.htControls.Add(controlName,new WrapControl(form,this));
            form.name=controlName;
            form.Text=label;
            form.BackColor=c;
            form.graphics.FillRectangle(new SolidBrush(form.BackColor),0,0,form.Width,form.Height);
            form.Refresh();
            // AddEvents runs after form.name is set, because it builds the sub names from that
            // name.
            AddEvents(form);
            return new MethodReturn(place);
        }
        /// <summary>
        /// The values are passed under the parameter names found as the third and fourth words of
        /// the sub's declaration line, with X first and Y second, plus "sender" holding the form
        /// name. If a parameter is itself called "sender", Hashtable.Add throws for the duplicate
        /// key.
        /// </summary>
        void MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
            Hashtable ht;
            Place p;
            CEnhancedForm form;
            form=(CEnhancedForm)sender;
            p=(Place)CRunner.htSubs[form.name+"_mousedown"];
            ht=new Hashtable();
            ht.Add("sender",form.name);
            ht.Add(((Word)((Line)CRunner.lines[p.LineI]).words[2]).Value,e.X.ToString(Dbasic.CRunner.cul));
            ht.Add(((Word)((Line)CRunner.lines[p.LineI]).words[3]).Value,e.Y.ToString(Dbasic.CRunner.cul));
            CRunner.StartSub(p,ht);
        }
        void MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
            Hashtable ht;
            Place p;
            CEnhancedForm form;
            form=(CEnhancedForm)sender;
            p=(Place)CRunner.htSubs[form.name+"_mousemove"];
            ht=new Hashtable();
            ht.Add("sender",form.name);
            ht.Add(((Word)((Line)CRunner.lines[p.LineI]).words[2]).Value,e.X.ToString(Dbasic.CRunner.cul));
            ht.Add(((Word)((Line)CRunner.lines[p.LineI]).words[3]).Value,e.Y.ToString(Dbasic.CRunner.cul));
            CRunner.StartSub(p,ht);
        }
        void MouseUp(object sender, System.Windows.Forms.MouseEventArgs e){
            Hashtable ht;
            Place p;
            CEnhancedForm form;
            form=(CEnhancedForm)sender;
            p=(Place)CRunner.htSubs[form.name+"_mouseup"];
            ht=new Hashtable();
            ht.Add("sender",form.name);
            ht.Add(((Word)((Line)CRunner.lines[p.LineI]).words[2]).Value,e.X.ToString(Dbasic.CRunner.cul));
            ht.Add(((Word)((Line)CRunner.lines[p.LineI]).words[3]).Value,e.Y.ToString(Dbasic.CRunner.cul));
            CRunner.StartSub(p,ht);
        }
        /// <summary>
        /// Runs the form's _show sub with only the sender name as its argument.
        /// </summary>
        void Show(CEnhancedForm form) {
            Hashtable ht;
            Place p;
            p=(Place)CRunner.htSubs[form.name+"_show"];
            ht=new Hashtable();
            ht.Add("sender",form.name);
            CRunner.StartSub(p,ht);
        }
        /// <summary>
        /// cancelClose is cleared before the _close sub runs, so after the sub it is true only if
        /// the sub set it during this run.
        /// </summary>
        void Close(CEnhancedForm form) {
            Hashtable ht;
            Place p;
            form.cancelClose=false;
            p=(Place)CRunner.htSubs[form.name+"_close"];
            ht=new Hashtable();
            ht.Add("sender",form.name);
            CRunner.StartSub(p,ht);
        }
        /// <summary>
        /// Sends the key's Keys code as an integer string under the sub's first parameter name; for
        /// example, the A key sends "65".
        /// </summary>
        void KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            Hashtable ht;
            Place p;
            CEnhancedForm form;
            form=(CEnhancedForm)sender;
            p=(Place)CRunner.htSubs[form.name+"_keypress"];
            ht=new Hashtable();
            ht.Add("sender",form.name);
            ht.Add(((Word)((Line)CRunner.lines[p.LineI]).words[2]).Value,
                   ((int)e.KeyCode).ToString(Dbasic.CRunner.cul));
            CRunner.StartSub(p,ht);
        }
        /// <summary>
        /// A handler is attached only when its sub exists, so events with no sub never reach this
        /// class.
        /// </summary>
        void AddEvents(CEnhancedForm form){
            if(CRunner.htSubs.Contains(form.name+"_mousedown")){
                form.MouseDown += MouseDown;
            }
            if(CRunner.htSubs.Contains(form.name+"_mousemove")){
                form.MouseMove += MouseMove;
            }
            if(CRunner.htSubs.Contains(form.name+"_mouseup")){
                form.MouseUp += MouseUp;
            }
            if(CRunner.htSubs.Contains(form.name+"_keypress")){
                form.KeyDown += KeyDown;
            }
        }
        /// <summary>
        /// Attaches one handler by event name after the form already exists. Names without a case
        /// are ignored.
        /// </summary>
        public override void AddRunTimeEvent(object sender, string eventName){
            CEnhancedForm form;
            form=(CEnhancedForm)sender;
            switch (eventName) {
                case "mousedown":
                    form.MouseDown += new System.Windows.Forms.MouseEventHandler(MouseDown);
                    break;
                case "mousemove":
                    form.MouseMove += new System.Windows.Forms.MouseEventHandler(MouseMove);
                    break;
                case "mouseup":
                    form.MouseUp += new System.Windows.Forms.MouseEventHandler(MouseUp);
                    break;
                case "keypress":
                    form.KeyDown += new System.Windows.Forms.KeyEventHandler(KeyDown);
                    break;
            }
        }
        /// <summary>
        /// Builds a form from the text s, using CBuildDesigner.FormGetProperties for its name,
        /// caption, picture and color, and registers it hidden in the same way as addForm.
        /// </summary>
        public void ShortAdd(string s) {
            CEnhancedForm form=new CEnhancedForm();
            string name,label,picture;
            Color c;
            CBuildDesigner.FormGetProperties(s,out name,out label,out picture,out c);
            form.name=name.ToLower();
            form.Text=label;
            form.BackColor=c;
            form.Visible=false;
            CRunner.htControls.Add(form.name,new WrapControl(form,this));
            form.graphics.FillRectangle(new SolidBrush(form.BackColor),0,0,form.Width,form.Height);
            // An empty picture name skips the image, and only the back color fill is drawn.
            if(picture.Length>0){
                LoadPicture(form,picture);
            }
            form.Refresh();
            AddEvents(form);
        }
        /// <summary>
        /// Handles Closing for every shown form. For the main form it runs _close, unless the
        /// program is quitting, and cancels when the sub set cancelClose; otherwise it calls
        /// CloseProgram.
        /// </summary>
        public void HideForm(object sender, System.ComponentModel.CancelEventArgs e) {
            if(sender==CRunner.mainForm){
                if(!(CRunner.blnQuitFlag)){
                    if(CRunner.htSubs.Contains(CRunner.mainForm.name+"_close")){
                        Close(CRunner.mainForm);
                    }
                    // The quit flag is checked again because the _close sub may have started
                    // quitting, and in that case its cancelClose is ignored.
                    if(!(CRunner.blnQuitFlag)&&CRunner.mainForm.cancelClose){
                        e.Cancel=true;
                        return;
                    }
                }
                if(CRunner.mainForm!=null){
                    CRunner.CloseProgram();
                }
            }
            //this sub passes to here on quit
            if(CRunner.blnQuitFlag){return;}
            // Other forms are never really closed: unless _close cancels, the form is hidden,
            // removed from the display stack, and the form now on top is shown again.
            CEnhancedForm form=(CEnhancedForm)sender;
            if(CRunner.htSubs.Contains(form.name+"_close")){Close(form);}
            if(form.cancelClose){
                e.Cancel=true;
                return;
            }
            e.Cancel = true;
            form.Hide();
            CRunner.alFormsDisplayOrder.Remove(form);
            ((Form)CRunner.alFormsDisplayOrder[CRunner.alFormsDisplayOrder.Count-1]).Show();
            return;
        }
        /// <summary>
        /// The file path is taken relative to CRunner.b4pDir and the image is stretched over
        /// destRect. Any exception is swallowed, so a missing or unreadable file leaves the form
        /// unchanged.
        /// </summary>
        void LoadPicture(CEnhancedForm frm, string file) {
            try {
                Bitmap bmp=new Bitmap(System.IO.Path.Combine(Dbasic.CRunner.b4pDir,file));
                Rectangle ar = new Rectangle(0,0,bmp.Width,bmp.Height);
                frm.graphics.DrawImage(bmp,frm.destRect,ar,GraphicsUnit.Pixel);
                bmp.Dispose();
            } catch {}
        }
        /// <summary>
        /// Stretches the given bitmap over destRect on the base layer and leaves the bitmap to the
        /// caller.
        /// </summary>
        void LoadPicture(CEnhancedForm frm, Bitmap bitmap) {
            Rectangle ar = new Rectangle(0,0,bitmap.Width,bitmap.Height);
            frm.graphics.DrawImage(bitmap,frm.destRect,ar,GraphicsUnit.Pixel);
        }
    }
}
