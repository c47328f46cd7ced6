/*
 * Drives the forms of BASIC listings as a user would, then checks their event subs, drawing and
 * errors through globals that each sub appends to. Mouse and key input reach a form through Raise,
 * which calls the control's protected On... methods by reflection inside p.Do. Form state is read
 * back through Program.Ui. Colours are compared as ARGB integers written as text, which is how the
 * listing's Color and GetPixel report them. Painted and Dark check the rendered form itself. Each
 * test starts its listing under Program.AnswerAll, which answers boxes with Yes and returns their
 * texts, so an empty result means no error box appeared.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Dbasic.EnhancedControls;
using Xunit;

namespace Dbasic.Tests
{
    public class FormTests
    {
        // Raises a protected On... event method of a control, as a user's mouse or key would.
        static void Raise(Control c, string method, EventArgs e)
        {
            // GetMethod must match the exact runtime type of e, so pass MouseEventArgs for the
            // mouse methods and KeyEventArgs for OnKeyDown. If no method matches, it returns null
            // and the Invoke call throws.
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null)
                .Invoke(c, new object[] { e });
        }

        static MouseEventArgs At(int x, int y)
        {
            // A single left-button click at (x, y) with no wheel movement.
            return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
        }

        /// <summary>
        /// screen 200 150 sets form1's client size, later read as 200x150. form3 is created at run
        /// time by AddForm and gets its subs only through AddEvent, while form1 and form2 use subs
        /// named after them. Each sub appends a marker to log so that the order of events can be
        /// checked.
        /// </summary>
        const string Forms = @"
screen 200 150
# Sub App_Start
#   form1.Show
#   AddForm(""form3"", ""Third"")
#   AddEvent(""form3"", MouseDown, ""anydown"")
#   AddEvent(""form3"", Show, ""thirdshow"") : AddEvent(""form3"", KeyPress, ""anykey"") : AddEvent(""form3"", Close, ""thirdclose"")
#   w = form1.Width & ""x"" & form1.Height
# End Sub
> G:sub V:app_start
> C:form1 G:. P:show
> K:addform O:( T[imm]:form3 G:, T[imm]:Third O:)
> K:addevent O:( T[imm]:form3 G:, V:mousedown G:, T[imm]:anydown O:)
> K:addevent O:( T[imm]:form3 G:, V:show G:, T[imm]:thirdshow O:)
> K:addevent O:( T[imm]:form3 G:, V:keypress G:, T[imm]:anykey O:)
> K:addevent O:( T[imm]:form3 G:, V:close G:, T[imm]:thirdclose O:)
> V[asg,glob]:w G:= C:form1 G:. P:width O:& T:x O:& C:form1 G:. P:height
> G:""end sub""
# Sub form1_Show: log = log & ""S1""
> G:sub V:form1_show
> V[asg,glob]:log G:= V[glob]:log O:& T:S1
> G:""end sub""
# Sub form1_MouseMove(x, y): log = log & ""M"" & x
> G:sub V[kw=-2]:form1_mousemove V:x V:y
> V[asg,glob]:log G:= V[glob]:log O:& T:M O:& V:x
> G:""end sub""
# Sub form1_MouseUp(x, y): log = log & ""U"" & y
> G:sub V[kw=-2]:form1_mouseup V:x V:y
> V[asg,glob]:log G:= V[glob]:log O:& T:U O:& V:y
> G:""end sub""
# Sub form1_MouseDown(x, y): log = log & ""D"" & x & "","" & y : form2.Show
> G:sub V[kw=-2]:form1_mousedown V:x V:y
> V[asg,glob]:log G:= V[glob]:log O:& T:D O:& V:x O:& T:, O:& V:y
> C:form2 G:. P:show
> G:""end sub""
# Sub form1_Close: log = log & ""C1"" : form1.CancelClose
> G:sub V:form1_close
> V[asg,glob]:log G:= V[glob]:log O:& T:C1
> C:form1 G:. P:cancelclose
> G:""end sub""
# Sub form2_Show: log = log & ""S2""
> G:sub V:form2_show
> V[asg,glob]:log G:= V[glob]:log O:& T:S2
> G:""end sub""
# Sub form2_KeyPress(key): log = log & ""K"" & key : form3.Show
> G:sub V[kw=-1]:form2_keypress V:key
> V[asg,glob]:log G:= V[glob]:log O:& T:K O:& V:key
> C:form3 G:. P:show
> G:""end sub""
# Sub form2_Close: log = log & ""C2"" : form2.CancelClose
> G:sub V:form2_close
> V[asg,glob]:log G:= V[glob]:log O:& T:C2
> C:form2 G:. P:cancelclose
> G:""end sub""
# Sub thirdshow: log = log & ""S3""
> G:sub V:thirdshow
> V[asg,glob]:log G:= V[glob]:log O:& T:S3
> G:""end sub""
# Sub anydown(x, y): log = log & ""d"" & Sender & x : form3.Close
> G:sub V[kw=-2]:anydown V:x V:y
> V[asg,glob]:log G:= V[glob]:log O:& T:d O:& K:sender O:& V:x
> C:form3 G:. P:close
> G:""end sub""
# Sub anykey(key): log = log & ""k"" & key
> G:sub V[kw=-1]:anykey V:key
> V[asg,glob]:log G:= V[glob]:log O:& T:k O:& V:key
> G:""end sub""
# Sub thirdclose: log = log & ""C3""
> G:sub V:thirdclose
> V[asg,glob]:log G:= V[glob]:log O:& T:C3
> G:""end sub""
design form s:form1 s:One s:"""" c:#FFFFFF
design form s:form2 s:Two s:"""" c:#FFFFFF
";

        [Fact]
        public void FormsShowOverEachOtherCloseBackAndRunTheirEventSubs()
        {
            using (Program p = new Program())
            {
                // No error box may appear while App_Start runs.
                Assert.Empty(Program.AnswerAll("Yes", () => p.Start(Forms)));
                CEnhancedForm f1 = p.Control<CEnhancedForm>("form1"), f2 = p.Control<CEnhancedForm>("form2");
                // The first form shown becomes mainForm.
                Assert.Same(f1, p.cr.mainForm);
                Assert.True(Program.Ui(() => f1.Visible));
                Assert.Equal("S1", p.Global("log"));
                Assert.Equal("200x150", p.Global("w"));
                Assert.Equal(new Size(200, 150), Program.Ui(() => f1.ClientSize));
                CEnhancedForm f3 = p.Control<CEnhancedForm>("form3");
                Assert.Equal("Third", f3.Text);
                // AddForm creates form3 hidden, with the given title as its text.
                Assert.False(Program.Ui(() => f3.Visible));

                // Trace: the move adds M5, the up adds U6 and the down adds D12,34. Its show of
                // form2 adds S2 and hides form1 under it.
                p.Do(() => Raise(f1, "OnMouseMove", At(5, 6)));
                p.Do(() => Raise(f1, "OnMouseUp", At(5, 6)));
                p.Do(() => Raise(f1, "OnMouseDown", At(12, 34)));
                Assert.Equal("S1M5U6D12,34S2", p.Global("log"));
                Assert.True(Program.Ui(() => f2.Visible));
                Assert.False(Program.Ui(() => f1.Visible));

                // The KeyDown for Keys.A reaches form2_KeyPress with the key code 65. The sub then
                // shows form3, whose AddEvent show sub adds S3.
                p.Do(() => Raise(f2, "OnKeyDown", new KeyEventArgs(Keys.A)));
                Assert.Equal("S1M5U6D12,34S2K65S3", p.Global("log"));
                Assert.True(Program.Ui(() => f3.Visible));
                Assert.False(Program.Ui(() => f2.Visible));
                // shownForm tracks the form currently on top.
                Assert.Same(f3, p.cr.shownForm);

                // form3's AddEvent KeyPress sub runs, its MouseDown sub closes it: its Close sub runs and form2 shows again
                p.Do(() => Raise(f3, "OnKeyDown", new KeyEventArgs(Keys.B)));
                // Sender gives the form's name, so anydown adds d, then form3, then x = 7 to give
                // dform37. The key B arrives as 66.
                p.Do(() => Raise(f3, "OnMouseDown", At(7, 8)));
                Assert.Equal("S1M5U6D12,34S2K65S3k66dform37C3", p.Global("log"));
                Assert.False(Program.Ui(() => f3.Visible));
                Assert.True(Program.Ui(() => f2.Visible));

                // the user closes form2 and form1: their close subs cancel it
                p.Do(() => f2.Close());
                // form2_Close called CancelClose, so form2 stays shown.
                Assert.True(Program.Ui(() => f2.Visible));
                p.Do(() => f1.Close());
                Assert.Equal("S1M5U6D12,34S2K65S3k66dform37C3C2C1", p.Global("log"));
                // Cancelling the main form's close keeps the program from quitting.
                Assert.False(p.cr.blnQuitFlag);
            }
        }

        // A bmp of w x h in the program's folder: left half left, right half right.
        static void Halves(string path, int w, int h, Color left, Color right)
        {
            // For an odd w the right half gets the extra column: w = 5 gives 2 left and 3 right.
            // The 20-wide dot.bmp splits at x = 10.
            using (Bitmap b = new Bitmap(w, h))
            using (Graphics g = Graphics.FromImage(b))
            {
                g.FillRectangle(new SolidBrush(left), 0, 0, w / 2, h);
                g.FillRectangle(new SolidBrush(right), w / 2, 0, w - w / 2, h);
                b.Save(path, System.Drawing.Imaging.ImageFormat.Bmp);
            }
        }

        /// <summary>
        /// The decimal ToArgb text, in the same form the listing's Color and GetPixel return.
        /// </summary>
        static string Argb(Color c) { return c.ToArgb().ToString(); }

        /// <summary>
        /// form1 has no designer picture but form2 has green.bmp. Each p global samples one step:
        /// fill colour, designer picture, picture file, another form's image, cleared image,
        /// LoadPicture from a form and LoadPicture from a file.
        /// </summary>
        const string Pictures = @"
screen 100 80
# Sub App_Start
> G:sub V:app_start
#   form1.Show : form1.Color = RGB(0, 0, 255) : c1 = form1.Color
> C:form1 G:. P:show
> C[asg]:form1 G:. P:color G:= K:rgb O:( N[imm]:0 G:, N[imm]:0 G:, N[imm]:255 O:)
> V[asg,glob]:c1 G:= C:form1 G:. P:color
#   p1 = form1.GetPixel(50, 40) : p2 = form2.GetPixel(10, 10)
> V[asg,glob]:p1 G:= C:form1 G:. P:getpixel O:( N[imm]:50 G:, N[imm]:40 O:)
> V[asg,glob]:p2 G:= C:form2 G:. P:getpixel O:( N[imm]:10 G:, N[imm]:10 O:)
#   form1.Image = ""halves.bmp"" : p3 = form1.GetPixel(10, 10) & form1.GetPixel(90, 70)
> C[asg]:form1 G:. P:image G:= T[imm]:halves.bmp
> V[asg,glob]:p3 G:= C:form1 G:. P:getpixel O:( N[imm]:10 G:, N[imm]:10 O:) O:& T:/ O:& C:form1 G:. P:getpixel O:( N[imm]:90 G:, N[imm]:70 O:)
#   form2.Color = 0, 0, 0 : form2.Image = form1.Image : p4 = form2.GetPixel(90, 10)
> C[asg]:form2 G:. P:color G:= N[imm]:0 G:, N[imm]:0 G:, N[imm]:0
> C[asg]:form2 G:. P:image G:= C:form1 G:. P:image
> V[asg,glob]:p4 G:= C:form2 G:. P:getpixel O:( N[imm]:90 G:, N[imm]:10 O:)
#   form1.Image = """" : p5 = form1.GetPixel(90, 10)
> C[asg]:form1 G:. P:image G:= T[imm]:""""
> V[asg,glob]:p5 G:= C:form1 G:. P:getpixel O:( N[imm]:90 G:, N[imm]:10 O:)
#   form1.LoadPicture(form2.Image) : p6 = form1.GetPixel(10, 10)
> C[asg]:form1 G:. P:loadpicture O:( C:form2 G:. P:image O:)
> V[asg,glob]:p6 G:= C:form1 G:. P:getpixel O:( N[imm]:10 G:, N[imm]:10 O:)
#   form2.LoadPicture(""green.bmp"") : p7 = form2.GetPixel(10, 10)
> C[asg]:form2 G:. P:loadpicture O:( T[imm]:green.bmp O:)
> V[asg,glob]:p7 G:= C:form2 G:. P:getpixel O:( N[imm]:10 G:, N[imm]:10 O:)
> G:""end sub""
design form s:form1 s:One s:"""" c:#FFFFFF
# form2's designer picture
design form s:form2 s:Two s:green.bmp c:#FFFFFF
";

        [Fact]
        public void FormColourAndPicturesFromFilesAndFromAnotherForm()
        {
            using (Program p = new Program())
            {
                // halves.bmp has the screen's size: red where x < 50 and lime from 50 on.
                Halves(System.IO.Path.Combine(p.dir, "halves.bmp"), 100, 80, Color.Red, Color.Lime);
                Halves(System.IO.Path.Combine(p.dir, "green.bmp"), 10, 10, Color.Lime, Color.Lime);
                Assert.Empty(Program.AnswerAll("Yes", () => p.Start(Pictures)));
                CEnhancedForm f1 = p.Control<CEnhancedForm>("form1");
                // Setting the colour through RGB reads back as the same ARGB value and becomes the
                // form's BackColor.
                Assert.Equal(Argb(Color.Blue), p.Global("c1"));
                Assert.Equal(Color.Blue.ToArgb(), Program.Ui(() => f1.BackColor.ToArgb()));
                // the colour fills the form; the designer's picture; a file; another form's image; "" clears it
                Assert.Equal(Argb(Color.Blue) + Argb(Color.Lime) + Argb(Color.Red) + "/" + Argb(Color.Lime),
                    p.Global("p1") + p.Global("p2") + p.Global("p3"));
                // p4: form2 took form1's halves image, lime at x 90, over its own black colour.
                // p5: clearing form1's image shows its blue colour again. p6: LoadPicture of
                // form2's image puts red at x 10. p7: loading green.bmp replaces that image.
                Assert.Equal(Argb(Color.Lime) + Argb(Color.Blue) + Argb(Color.Red) + Argb(Color.Lime),
                    p.Global("p4") + p.Global("p5") + p.Global("p6") + p.Global("p7"));
            }
        }

        static string Argbs(params Color[] cs)
        {
            // Each value ends in "/", matching what the px and fpx subs append.
            return string.Concat(Array.ConvertAll(cs, c => Argb(c) + "/"));
        }

        // What the shown form looks like: DrawToBitmap runs its paint, the surface with the fore layer over it.
        static Bitmap Painted(CEnhancedForm f)
        {
            return Program.Ui(() =>
            {
                // The bitmap has the client area's size, so its pixel coordinates match the form
                // coordinates that the listings use.
                Bitmap shot = new Bitmap(f.ClientSize.Width, f.ClientSize.Height);
                f.DrawToBitmap(shot, new Rectangle(Point.Empty, shot.Size));
                return shot;
            });
        }

        static int Dark(Bitmap b, Rectangle r)
        {
            // Counts the pixels in r with brightness below 0.2. Text rendering varies, so tests
            // only require more than 20 dark pixels, not exact ones.
            int dark = 0;
            for (int x = r.Left; x < r.Right; x++)
                for (int y = r.Top; y < r.Bottom; y++)
                    if (b.GetPixel(x, y).GetBrightness() < 0.2) dark++;
            return dark;
        }

        // Sub px(x, y): g = g & form1.GetPixel(x, y) & "/"   and fpx, the same with FGetPixel into f
        const string PixelSubs = @"
> G:sub V[kw=-2]:px V:x V:y
> V[asg,glob]:g G:= V[glob]:g O:& C:form1 G:. P:getpixel O:( V[imm]:x G:, V[imm]:y O:) O:& T:/
> G:""end sub""
> G:sub V[kw=-2]:fpx V:x V:y
> V[asg,glob]:f G:= V[glob]:f O:& C:form1 G:. P:fgetpixel O:( V[imm]:x G:, V[imm]:y O:) O:& T:/
> G:""end sub""
";

        /// <summary>
        /// Line with seven numbers draws a line, with B an outline box and with BF a filled box.
        /// Circle with F is filled. Polygon takes x and y sources, each with a start index, and a
        /// point count, so alx, 1 and aly, 1 skip the leading zeros and use (80,70), (120,110) and
        /// (80,110). DrawImage with two numbers draws at the image's size; with four numbers it
        /// stretches into that rectangle.
        /// </summary>
        const string Drawing = @"
screen 240 200
# Sub Globals: Dim xs(3), ys(3)
> G:sub V:globals
> K:dim V:xs O:( N[imm]:3 O:)
> K:dim V:ys O:( N[imm]:3 O:)
> G:""end sub""
> G:sub V:app_start
#   form1.Show : form1.Line(10, 10, 60, 10, 255, 0, 0) : form1.Line(10, 20, 60, 50, 0, 0, 255, B)
> C:form1 G:. P:show
> C[asg]:form1 G:. P:line O:( N[imm]:10 G:, N[imm]:10 G:, N[imm]:60 G:, N[imm]:10 G:, N[imm]:255 G:, N[imm]:0 G:, N[imm]:0 O:)
> C[asg]:form1 G:. P:line O:( N[imm]:10 G:, N[imm]:20 G:, N[imm]:60 G:, N[imm]:50 G:, N[imm]:0 G:, N[imm]:0 G:, N[imm]:255 G:, G:b O:)
#   form1.Line(70, 20, 110, 50, cGreen, BF)
> C[asg]:form1 G:. P:line O:( N[imm]:70 G:, N[imm]:20 G:, N[imm]:110 G:, N[imm]:50 G:, N[imm]:-16744448 G:, G:bf O:)
#   form1.Circle(150, 40, 25, 255, 0, 0) : form1.Circle(210, 40, 20, RGB(0, 0, 255), F)
> C[asg]:form1 G:. P:circle O:( N[imm]:150 G:, N[imm]:40 G:, N[imm]:25 G:, N[imm]:255 G:, N[imm]:0 G:, N[imm]:0 O:)
> C[asg]:form1 G:. P:circle O:( N[imm]:210 G:, N[imm]:40 G:, N[imm]:20 G:, K:rgb O:( N[imm]:0 G:, N[imm]:0 G:, N[imm]:255 O:) G:, G:f O:)
#   xs(0..2) = 10, 60, 10 : ys(0..2) = 70, 70, 120 : form1.Polygon(xs(), 0, ys(), 0, 3, 255, 0, 0, F)
> V[asg,glob,arr]:xs O:( N[imm]:0 O:) G:= N[imm]:10
> V[asg,glob,arr]:xs O:( N[imm]:1 O:) G:= N[imm]:60
> V[asg,glob,arr]:xs O:( N[imm]:2 O:) G:= N[imm]:10
> V[asg,glob,arr]:ys O:( N[imm]:0 O:) G:= N[imm]:70
> V[asg,glob,arr]:ys O:( N[imm]:1 O:) G:= N[imm]:70
> V[asg,glob,arr]:ys O:( N[imm]:2 O:) G:= N[imm]:120
> C[asg]:form1 G:. P:polygon O:( V[glob,arr]:xs O:( O:) G:, N[imm]:0 G:, V[glob,arr]:ys O:( O:) G:, N[imm]:0 G:, N[imm]:3 G:, N[imm]:255 G:, N[imm]:0 G:, N[imm]:0 G:, G:f O:)
#   ArrayLists alx.Add / aly.Add: 0, 80, 120, 80 / 0, 70, 110, 110 : form1.Polygon(alx, 1, aly, 1, 3, 0, 0, 255)
> C[asg]:alx G:. P:add O:( N[imm]:0 O:)
> C[asg]:alx G:. P:add O:( N[imm]:80 O:)
> C[asg]:alx G:. P:add O:( N[imm]:120 O:)
> C[asg]:alx G:. P:add O:( N[imm]:80 O:)
> C[asg]:aly G:. P:add O:( N[imm]:0 O:)
> C[asg]:aly G:. P:add O:( N[imm]:70 O:)
> C[asg]:aly G:. P:add O:( N[imm]:110 O:)
> C[asg]:aly G:. P:add O:( N[imm]:110 O:)
> C[asg]:form1 G:. P:polygon O:( C:alx G:, N[imm]:1 G:, C:aly G:, N[imm]:1 G:, N[imm]:3 G:, N[imm]:0 G:, N[imm]:0 G:, N[imm]:255 O:)
#   form1.DrawString(""Hi"", 20, 130, 70, 230, 110, 0, 0, 0)
> C[asg]:form1 G:. P:drawstring O:( T[imm]:Hi G:, N[imm]:20 G:, N[imm]:130 G:, N[imm]:70 G:, N[imm]:230 G:, N[imm]:110 G:, N[imm]:0 G:, N[imm]:0 G:, N[imm]:0 O:)
#   form1.DrawImage(""dot.bmp"", 10, 130) : form1.DrawImage(""dot.bmp"", 40, 130, 120, 170)
> C[asg]:form1 G:. P:drawimage O:( T[imm]:dot.bmp G:, N[imm]:10 G:, N[imm]:130 O:)
> C[asg]:form1 G:. P:drawimage O:( T[imm]:dot.bmp G:, N[imm]:40 G:, N[imm]:130 G:, N[imm]:120 G:, N[imm]:170 O:)
#   px(30, 10) : px(10, 35) : px(35, 35) : px(90, 35) : px(150, 15) : px(150, 40) : px(210, 40)
> S:px O:( N[imm]:30 G:, N[imm]:10 O:)
> S:px O:( N[imm]:10 G:, N[imm]:35 O:)
> S:px O:( N[imm]:35 G:, N[imm]:35 O:)
> S:px O:( N[imm]:90 G:, N[imm]:35 O:)
> S:px O:( N[imm]:150 G:, N[imm]:15 O:)
> S:px O:( N[imm]:150 G:, N[imm]:40 O:)
> S:px O:( N[imm]:210 G:, N[imm]:40 O:)
#   px(20, 80) : px(80, 90) : px(95, 90) : px(15, 135) : px(25, 135) : px(45, 150) : px(115, 150)
> S:px O:( N[imm]:20 G:, N[imm]:80 O:)
> S:px O:( N[imm]:80 G:, N[imm]:90 O:)
> S:px O:( N[imm]:95 G:, N[imm]:90 O:)
> S:px O:( N[imm]:15 G:, N[imm]:135 O:)
> S:px O:( N[imm]:25 G:, N[imm]:135 O:)
> S:px O:( N[imm]:45 G:, N[imm]:150 O:)
> S:px O:( N[imm]:115 G:, N[imm]:150 O:)
> G:""end sub""
design form s:form1 s:Drawing s:"""" c:#FFFFFF
design arraylist s:form1 s:alx i:0 i:0 i:0 i:0
design arraylist s:form1 s:aly i:0 i:0 i:0 i:0
" + PixelSubs;

        [Fact]
        public void LinesBoxesCirclesPolygonsTextAndImagesAreDrawnOnTheForm()
        {
            using (Program p = new Program())
            {
                Halves(System.IO.Path.Combine(p.dir, "dot.bmp"), 20, 20, Color.Red, Color.Lime);
                Assert.Empty(Program.AnswerAll("Yes", () => p.Start(Drawing)));
                Color w = Color.White, red = Color.Red, blue = Color.Blue, lime = Color.Lime;
                // Trace: (30,10) is on the red line. (10,35) is the blue box's edge and (35,35)
                // its white inside. (90,35) is in the cGreen box, read back as (0,128,0). (150,15)
                // is the red circle's top and (150,40) its white centre. (210,40) is in the filled
                // blue circle and (20,80) in the red triangle. (80,90) is on the blue triangle's
                // edge and (95,90) inside it. The last four are dot.bmp's halves at natural size
                // and stretched.
                Assert.Equal(Argbs(red, blue, w, Color.FromArgb(0, 128, 0), red, w, blue,
                    red, blue, w, red, lime, red, lime), p.Global("g"));
                Bitmap shot = Painted(p.Control<CEnhancedForm>("form1"));
                // The rectangle covers 130..230 by 70..110, the corners given to DrawString.
                Assert.True(Dark(shot, new Rectangle(130, 70, 100, 40)) > 20, "DrawString drew nothing");
                // The drawing shows in the painted form, not only through GetPixel.
                Assert.Equal(Argbs(red, lime), Argbs(shot.GetPixel(30, 10), shot.GetPixel(115, 150)));
            }
        }

        /// <summary>
        /// The back layer is filled blue, and magenta (255, 0, 255) is set as the transparent
        /// colour. The F methods draw only on the fore layer: a yellow box over 0..100, a black
        /// line at y 120, a cyan disc, a red triangle and dot.bmp stretched into 210..230 by 0..10.
        /// FErase then clears 0..40 back to transparent. px reads the back layer and fpx the fore
        /// layer.
        /// </summary>
        const string ForeLayer = @"
screen 240 200
# Sub Globals: Dim pts(3, 2)
> G:sub V:globals
> K:dim V:pts O:( N[imm]:3 G:, N[imm]:2 O:)
> G:""end sub""
> G:sub V:app_start
#   form1.Show : form1.Line(0, 0, 239, 199, 0, 0, 255, BF)
> C:form1 G:. P:show
> C[asg]:form1 G:. P:line O:( N[imm]:0 G:, N[imm]:0 G:, N[imm]:239 G:, N[imm]:199 G:, N[imm]:0 G:, N[imm]:0 G:, N[imm]:255 G:, G:bf O:)
#   SetTransparentColor(255, 0, 255) : form1.ForeLayer = true : fl = form1.ForeLayer
> K:settransparentcolor O:( N[imm]:255 G:, N[imm]:0 G:, N[imm]:255 O:)
> C[asg]:form1 G:. P:forelayer G:= T[imm]:true
> V[asg,glob]:fl G:= C:form1 G:. P:forelayer
#   form1.FLine(0, 0, 100, 100, 255, 255, 0, BF) : form1.FLine(0, 120, 100, 120, 0, 0, 0)
> C[asg]:form1 G:. P:fline O:( N[imm]:0 G:, N[imm]:0 G:, N[imm]:100 G:, N[imm]:100 G:, N[imm]:255 G:, N[imm]:255 G:, N[imm]:0 G:, G:bf O:)
> C[asg]:form1 G:. P:fline O:( N[imm]:0 G:, N[imm]:120 G:, N[imm]:100 G:, N[imm]:120 G:, N[imm]:0 G:, N[imm]:0 G:, N[imm]:0 O:)
#   form1.FCircle(170, 40, 20, 0, 255, 255, F)
> C[asg]:form1 G:. P:fcircle O:( N[imm]:170 G:, N[imm]:40 G:, N[imm]:20 G:, N[imm]:0 G:, N[imm]:255 G:, N[imm]:255 G:, G:f O:)
#   pts(0..2, 0..1) = (130, 130), (230, 130), (180, 190) : form1.FPolygon(pts(), 0, 3, 255, 0, 0, F)
> V[asg,glob,arr]:pts O:( N[imm]:0 G:, N[imm]:0 O:) G:= N[imm]:130
> V[asg,glob,arr]:pts O:( N[imm]:0 G:, N[imm]:1 O:) G:= N[imm]:130
> V[asg,glob,arr]:pts O:( N[imm]:1 G:, N[imm]:0 O:) G:= N[imm]:230
> V[asg,glob,arr]:pts O:( N[imm]:1 G:, N[imm]:1 O:) G:= N[imm]:130
> V[asg,glob,arr]:pts O:( N[imm]:2 G:, N[imm]:0 O:) G:= N[imm]:180
> V[asg,glob,arr]:pts O:( N[imm]:2 G:, N[imm]:1 O:) G:= N[imm]:190
> C[asg]:form1 G:. P:fpolygon O:( V[glob,arr]:pts O:( O:) G:, N[imm]:0 G:, N[imm]:3 G:, N[imm]:255 G:, N[imm]:0 G:, N[imm]:0 G:, G:f O:)
#   form1.FDrawString(""W"", 30, 10, 140, 80, 199, 0, 0, 0) : form1.FDrawImage(""dot.bmp"", 210, 0, 230, 10)
> C[asg]:form1 G:. P:fdrawstring O:( T[imm]:W G:, N[imm]:30 G:, N[imm]:10 G:, N[imm]:140 G:, N[imm]:80 G:, N[imm]:199 G:, N[imm]:0 G:, N[imm]:0 G:, N[imm]:0 O:)
> C[asg]:form1 G:. P:fdrawimage O:( T[imm]:dot.bmp G:, N[imm]:210 G:, N[imm]:0 G:, N[imm]:230 G:, N[imm]:10 O:)
#   form1.FErase(0, 0, 40, 40) : px(60, 60)
> C[asg]:form1 G:. P:ferase O:( N[imm]:0 G:, N[imm]:0 G:, N[imm]:40 G:, N[imm]:40 O:)
> S:px O:( N[imm]:60 G:, N[imm]:60 O:)
#   fpx(20, 20) : fpx(60, 60) : fpx(50, 120) : fpx(170, 40) : fpx(180, 150) : fpx(215, 5) : fpx(200, 100)
> S:fpx O:( N[imm]:20 G:, N[imm]:20 O:)
> S:fpx O:( N[imm]:60 G:, N[imm]:60 O:)
> S:fpx O:( N[imm]:50 G:, N[imm]:120 O:)
> S:fpx O:( N[imm]:170 G:, N[imm]:40 O:)
> S:fpx O:( N[imm]:180 G:, N[imm]:150 O:)
> S:fpx O:( N[imm]:215 G:, N[imm]:5 O:)
> S:fpx O:( N[imm]:200 G:, N[imm]:100 O:)
> G:""end sub""
design form s:form1 s:Layers s:"""" c:#FFFFFF
" + PixelSubs;

        [Fact]
        public void TheForeLayerIsDrawnOverTheBackgroundAndItsTransparentColourShowsItThrough()
        {
            using (Program p = new Program())
            {
                Halves(System.IO.Path.Combine(p.dir, "dot.bmp"), 20, 20, Color.Red, Color.Lime);
                Assert.Empty(Program.AnswerAll("Yes", () => p.Start(ForeLayer)));
                Color t = Color.Magenta, blue = Color.Blue, yellow = Color.Yellow, black = Color.Black, cyan = Color.Cyan, red = Color.Red;
                Assert.Equal("true", p.Global("fl"));
                // Trace: (20,20) was erased and (200,100) never drawn, so both read magenta. The
                // others hit the yellow box, the black line, the cyan disc, the red triangle and
                // the red left half of dot.bmp.
                Assert.Equal(Argbs(t, yellow, black, cyan, red, red, t), p.Global("f"));
                // The yellow fore box at (60,60) left the back layer blue.
                Assert.Equal(Argbs(blue), p.Global("g"));
                Bitmap shot = Painted(p.Control<CEnhancedForm>("form1"));
                // In the painted form, magenta fore pixels let the blue background show through,
                // and the rest cover it.
                Assert.Equal(Argbs(blue, yellow, black, cyan, red, red, blue),
                    Argbs(shot.GetPixel(20, 20), shot.GetPixel(60, 60), shot.GetPixel(50, 120), shot.GetPixel(170, 40),
                        shot.GetPixel(180, 150), shot.GetPixel(215, 5), shot.GetPixel(200, 100)));
                // The region covers 10..80 by 140..199, matching FDrawString's four coordinates
                // before the colour.
                Assert.True(Dark(shot, new Rectangle(10, 140, 70, 59)) > 20, "FDrawString drew nothing");
            }
        }

        /// <summary>
        /// e1 to e5 each log their digit, make one mistake, then log "!". The expected log has no
        /// "!", so each error ends only its own sub, and app_start, once the box is answered Yes,
        /// calls the next one.
        /// </summary>
        const string Mistakes = @"
screen 100 80
# Sub App_Start: form1.Show : form1.Show : form2.Close : e1 : e2 : e3 : e4 : e5 : log = log & ""end""
> G:sub V:app_start
> C:form1 G:. P:show
> C:form1 G:. P:show
> C:form2 G:. P:close
> S:e1
> S:e2
> S:e3
> S:e4
> S:e5
> V[asg,glob]:log G:= V[glob]:log O:& T:end
> G:""end sub""
# Sub form1_Show: log = log & ""S""    Sub form2_Close: log = log & ""C""
> G:sub V:form1_show
> V[asg,glob]:log G:= V[glob]:log O:& T:S
> G:""end sub""
> G:sub V:form2_close
> V[asg,glob]:log G:= V[glob]:log O:& T:C
> G:""end sub""
# Sub e1: log = log & ""1"" : form1.FLine(0, 0, 5, 5, 0, 0, 0) : log = log & ""!""
> G:sub V:e1
> V[asg,glob]:log G:= V[glob]:log O:& T:1
> C[asg]:form1 G:. P:fline O:( N[imm]:0 G:, N[imm]:0 G:, N[imm]:5 G:, N[imm]:5 G:, N[imm]:0 G:, N[imm]:0 G:, N[imm]:0 O:)
> V[asg,glob]:log G:= V[glob]:log O:& T:!
> G:""end sub""
# Sub e2: log = log & ""2"" : form1.Visible = false : log = log & ""!""
> G:sub V:e2
> V[asg,glob]:log G:= V[glob]:log O:& T:2
> C[asg]:form1 G:. P:visible G:= T[imm]:false
> V[asg,glob]:log G:= V[glob]:log O:& T:!
> G:""end sub""
# Sub e3: log = log & ""3"" : form1.Dispose : log = log & ""!""
> G:sub V:e3
> V[asg,glob]:log G:= V[glob]:log O:& T:3
> C:form1 G:. P:dispose
> V[asg,glob]:log G:= V[glob]:log O:& T:!
> G:""end sub""
# Sub e4: log = log & ""4"" : form1.LoadPicture(""missing.bmp"") : log = log & ""!""
> G:sub V:e4
> V[asg,glob]:log G:= V[glob]:log O:& T:4
> C[asg]:form1 G:. P:loadpicture O:( T[imm]:missing.bmp O:)
> V[asg,glob]:log G:= V[glob]:log O:& T:!
> G:""end sub""
# Sub e5: log = log & ""5"" : p = form1.GetPixel(100, 10) : log = log & ""!""
> G:sub V:e5
> V[asg,glob]:log G:= V[glob]:log O:& T:5
> V[asg,glob]:p G:= C:form1 G:. P:getpixel O:( N[imm]:100 G:, N[imm]:10 O:)
> V[asg,glob]:log G:= V[glob]:log O:& T:!
> G:""end sub""
design form s:form1 s:One s:"""" c:#FFFFFF
design form s:form2 s:Two s:"""" c:#FFFFFF
";

        [Fact]
        public void MistakesOnFormsStopTheirSubWithAnErrorOrAreIgnored()
        {
            using (Program p = new Program())
            {
                List<string> boxes = Program.AnswerAll("Yes", () => p.Start(Mistakes));
                // showing the shown form again runs its show sub but keeps one form in the display order;
                // closing a form that was never shown does nothing
                Assert.Equal("SS12345end", p.Global("log"));
                // The repeated show did not add a second entry for form1.
                Assert.Single(p.cr.alFormsDisplayOrder);
                Assert.False(Program.Ui(() => p.Control<CEnhancedForm>("form2").Visible));
                Assert.True(Program.Ui(() => p.Control<CEnhancedForm>("form1").Visible));
                // There is one box for each e sub, in call order.
                Assert.Equal(5, boxes.Count);
                string[] said = { "ForeLayer property must be true.", "Use Hide / Show with forms instead of visible.",
                    "Forms do not support Dispose method.", "Missing file", "" };
                for (int i = 0; i < 5; i++)
                {
                    Assert.Contains("An error occurred on sub e" + (i + 1) + ".", boxes[i]);
                    Assert.Contains(said[i], boxes[i]);
                }
            }
        }
    }
}
