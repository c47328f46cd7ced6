using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Dbasic.EnhancedControls;
using Xunit;

namespace Dbasic.Tests
{
    public class ControlTests
    {
        // Starts the listing; a message box that it opens (an error) fails the test instead of hanging it.
        static Program Run(string listing, Program p = null)
        {
            p = p ?? new Program();
            Assert.Null(Program.Answer("Yes", () => p.Start(listing)));
            return p;
        }

        // Runs a on the UI thread; a message box (an error) fails the test.
        static void Do(Action a)
        {
            Assert.Null(Program.Answer("Yes", a));
        }

        // Raises a protected On... method of a control as the user's input would.
        static void Raise(object c, string on, object args)
        {
            Program.Ui(() => c.GetType().GetMethod(on, BindingFlags.NonPublic | BindingFlags.Instance, null,
                new[] { args.GetType() }, null).Invoke(c, new[] { args }));
        }

        const string Std = "c:#D4D0C8 c:#000000 b:1 b:1";

        [Fact]
        public void DesignerControlsKeepTheirRecordsAndRunTheirSubs()
        {
            string listing = @"
# Sub App_Start: form1.Show; s = button1.Text & textbox1.Text & label1.Text & checkbox1.Checked & radiobtn2.Checked & combo1.Count & num1.Value
> G:sub V:app_start
> C:form1 G:. P:show
> V[asg,glob]:s G:= C:button1 G:. P:text O:& C:textbox1 G:. P:text O:& C:label1 G:. P:text O:& C:checkbox1 G:. P:checked O:& C:radiobtn2 G:. P:checked O:& C:combo1 G:. P:count O:& C:num1 G:. P:value
> G:""end sub""
# Sub button1_Click: label1.Text = textbox1.Text
> G:sub V:button1_click
> C[asg]:label1 G:. P:text G:= C:textbox1 G:. P:text
> G:""end sub""
# Sub checkbox1_Click: c = checkbox1.Checked
> G:sub V:checkbox1_click
> V[asg,glob]:c G:= C:checkbox1 G:. P:checked
> G:""end sub""
# Sub radiobtn1_Click: r = Sender & radiobtn1.Checked
> G:sub V:radiobtn1_click
> V[asg,glob]:r G:= V[glob]:r O:& K:sender O:& C:radiobtn1 G:. P:checked
> G:""end sub""
# Sub combo1_SelectionChanged(index, value): v = index & value
> G:sub V[kw=-2]:combo1_selectionchanged V:index V:value
> V[asg,glob]:v G:= V:index O:& V:value
> G:""end sub""
# Sub num1_ValueChanged: n = num1.Value
> G:sub V:num1_valuechanged
> V[asg,glob]:n G:= C:num1 G:. P:value
> G:""end sub""
# Sub show2_Click: form2.Show
> G:sub V:show2_click
> C:form2 G:. P:show
> G:""end sub""
design form s:form1 s:One s:"""" c:#FFFFFF
design form s:form2 s:Two s:"""" c:#FFFFFF
design button s:form1 s:button1 i:10 i:10 i:80 i:24 s:Go " + Std + @" f:9
design button s:form1 s:show2 i:10 i:200 i:80 i:24 s:Two " + Std + @" f:9
design textbox s:form1 s:textbox1 i:10 i:40 i:100 i:22 s:abc " + Std + @" b:0 f:9
design label s:form1 s:label1 i:10 i:70 i:100 i:20 s:L " + Std + @" f:12
design checkbox s:form1 s:checkbox1 i:10 i:100 i:100 i:20 s:Check " + Std + @" b:1 f:9
design combo s:form1 s:combo1 i:10 i:130 i:100 i:20 s:"""" " + Std + @" i:2 s:red s:blue f:9
design numupdown s:form1 s:num1 i:10 i:160 i:60 i:5 i:10 c:#FFFFFF b:1 b:1
design panel s:form2 s:panel1 i:10 i:10 i:150 i:100 c:#C0C0C0 b:1 b:1
design radiobtn s:panel1 s:radiobtn1 i:5 i:5 i:100 i:20 s:R1 " + Std + @" b:0 f:9
design radiobtn s:panel1 s:radiobtn2 i:5 i:30 i:100 i:20 s:R2 " + Std + @" b:1 f:9
";
            using (Program p = Run(listing))
            {
                Assert.Equal("GoabcLtruetrue25", p.Global("s"));
                CEnhancedTextBox text = p.Control<CEnhancedTextBox>("textbox1");
                CEnhancedLabel label = p.Control<CEnhancedLabel>("label1");
                Assert.Equal(new Point(10, 40), text.Location);
                Assert.Equal(12f, label.Font.Size);

                Do(() => { text.Text = "typed"; p.Control<CEnhancedButton>("button1").PerformClick(); });
                Assert.Equal("typed", label.Text);

                Do(() => Raise(p.Control("checkbox1"), "OnClick", EventArgs.Empty));
                Assert.Equal("false", p.Global("c"));

                Do(() => p.Control<CEnhancedCombo>("combo1").SelectedIndex = 1);
                Assert.Equal("1blue", p.Global("v"));

                Do(() => p.Control<CEnhancedNumUpDown>("num1").UpButton());
                Assert.Equal("6", p.Global("n"));

                // a radio button's click sub runs only once its form was shown
                CEnhancedRadioBtn radio = p.Control<CEnhancedRadioBtn>("radiobtn1");
                Do(() => radio.PerformClick());
                Assert.Null(p.Global("r"));
                Do(() => p.Control<CEnhancedButton>("show2").PerformClick());
                Do(() => radio.PerformClick());
                Assert.Equal("radiobtn1true", p.Global("r"));
                Assert.False(p.Control<CEnhancedRadioBtn>("radiobtn2").Checked);
            }
        }
            [Fact]
        public void ProgramAddsControlsJoinsSubsWithAddEventAndReachesThemByName()
        {
            string listing = @"
> G:sub V:app_start
> C:form1 G:. P:show
# AddPanel(""form1"", ""pnl"", 100, 10, 120, 120) and the other Add keywords, parents given by name
> K:addpanel O:( T[imm]:Form1 G:, T[imm]:Pnl G:, N[imm]:100 G:, N[imm]:10 G:, N[imm]:120 G:, N[imm]:120 O:)
> K:addbutton O:( T[imm]:form1 G:, T[imm]:b1 G:, N[imm]:10 G:, N[imm]:10 G:, N[imm]:60 G:, N[imm]:24 G:, T[imm]:One O:)
> K:addtextbox O:( T[imm]:form1 G:, T[imm]:t1 G:, N[imm]:10 G:, N[imm]:40 G:, N[imm]:80 G:, N[imm]:22 G:, T[imm]:txt O:)
> K:addlabel O:( T[imm]:pnl G:, T[imm]:L1 G:, N[imm]:5 G:, N[imm]:5 G:, N[imm]:100 G:, N[imm]:20 G:, T[imm]:lab O:)
> K:addcheckbox O:( T[imm]:pnl G:, T[imm]:c1 G:, N[imm]:5 G:, N[imm]:30 G:, N[imm]:100 G:, N[imm]:20 G:, T[imm]:chk O:)
> K:addradiobtn O:( T[imm]:pnl G:, T[imm]:r1 G:, N[imm]:5 G:, N[imm]:55 G:, N[imm]:100 G:, N[imm]:20 G:, T[imm]:rad O:)
> K:addcombo O:( T[imm]:form1 G:, T[imm]:cb1 G:, N[imm]:10 G:, N[imm]:70 G:, N[imm]:80 G:, N[imm]:20 O:)
> K:addlistbox O:( T[imm]:form1 G:, T[imm]:lb1 G:, N[imm]:10 G:, N[imm]:100 G:, N[imm]:80 G:, N[imm]:60 O:)
> K:addimage O:( T[imm]:form1 G:, T[imm]:img1 G:, N[imm]:10 G:, N[imm]:170 G:, N[imm]:40 G:, N[imm]:40 O:)
> K:addtimer O:( T[imm]:tm1 O:)
# AddEvent(""b1"", Click, ""clicked"") ...
> K:addevent O:( T[imm]:b1 G:, P:click G:, T[imm]:clicked O:)
> K:addevent O:( T[imm]:c1 G:, P:click G:, T[imm]:clicked O:)
> K:addevent O:( T[imm]:r1 G:, P:click G:, T[imm]:clicked O:)
> K:addevent O:( T[imm]:l1 G:, P:click G:, T[imm]:clicked O:)
> K:addevent O:( T[imm]:img1 G:, P:click G:, T[imm]:clicked O:)
> K:addevent O:( T[imm]:tm1 G:, P:tick G:, T[imm]:ticked O:)
# s = b1.Text & t1.Text & l1.Text & c1.Checked & r1.Text & cb1.Count & lb1.Count & img1.Mode & tm1.Enabled
> V[asg,glob]:s G:= C:b1 G:. P:text O:& C:t1 G:. P:text O:& C:l1 G:. P:text O:& C:c1 G:. P:checked O:& C:r1 G:. P:text O:& C:cb1 G:. P:count O:& C:lb1 G:. P:count O:& C:img1 G:. P:mode O:& C:tm1 G:. P:enabled
# Control(""l"" & 1).Text = ""computed"": tm1.Interval = 20: tm1.Enabled = true
> K:control O:( T:l O:& N:1 O:) G:. P:text G:= T[imm]:computed
> C[asg]:tm1 G:. P:interval G:= N[imm]:20
> C[asg]:tm1 G:. P:enabled G:= T[imm]:true
> G:""end sub""
# Sub clicked: w = w & Sender & "","": Sender.Text = ""hit""
> G:sub V:clicked
> V[asg,glob]:w G:= V[glob]:w O:& K:sender O:& T:,
> K:sender G:. P:text G:= T[imm]:hit
> G:""end sub""
# Sub ticked: Sender.Enabled = false: t = Sender & tm1.Interval
> G:sub V:ticked
> K:sender G:. P:enabled G:= T[imm]:false
> V[asg,glob]:t G:= K:sender O:& C:tm1 G:. P:interval
> G:""end sub""
design form s:form1 s:One s:"""" c:#FFFFFF
";
            using (Program p = Run(listing))
            {
                Assert.Equal("Onetxtlabfalserad00cNormalImagefalse", p.Global("s"));
                Assert.Equal("computed", p.Control<CEnhancedLabel>("l1").Text);
                CEnhancedPanel panel = p.Control<CEnhancedPanel>("pnl");
                Assert.Same(panel, p.Control<CEnhancedCheckBox>("c1").Parent);
                Assert.Same(p.cr.mainForm, p.Control<CEnhancedListBox>("lb1").Parent);
                Assert.Equal(new Rectangle(10, 10, 60, 24), p.Control<CEnhancedButton>("b1").Bounds);

                Do(() => p.Control<CEnhancedButton>("b1").PerformClick());
                foreach (string name in new[] { "c1", "l1", "img1" })
                    Do(() => Raise(p.Control(name), "OnClick", EventArgs.Empty));
                Do(() => p.Control<CEnhancedRadioBtn>("r1").PerformClick());
                Assert.Equal("b1,c1,l1,img1,r1,", p.Global("w"));
                Assert.Equal("hit", p.Control<CEnhancedButton>("b1").Text);
                Assert.Equal("hit", p.Control<CEnhancedLabel>("l1").Text);

                DateTime end = DateTime.Now.AddSeconds(5);
                while (p.Global("t") == null && DateTime.Now < end)
                    Do(() => { Application.DoEvents(); System.Threading.Thread.Sleep(10); });
                Assert.Equal("tm120", p.Global("t"));
                Assert.False(p.Control<CEnhancedTimer>("tm1").Enabled);
            }
        }
            // Types c into the control as the window system's WM_CHAR does.
        static void Type(Control c, string keys)
        {
            MethodInfo wndProc = c.GetType().GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (char k in keys)
                Do(() => wndProc.Invoke(c, new object[] { Message.Create(c.Handle, 0x102, (IntPtr)k, IntPtr.Zero) }));
        }

        [Fact]
        public void TextBoxSelectsScrollsAndItsKeyPressSubIgnoresKeys()
        {
            string listing = @"
> G:sub V:app_start
> C:form1 G:. P:show
# t1.MultiLine = true: t1.Text = ""hello world"": t1.SelectionStart = 6: t1.SelectionLength = 5: t1.ScrollToCaret
> C[asg]:t1 G:. P:multiline G:= T[imm]:true
> C[asg]:t1 G:. P:text G:= T[imm]:""hello world""
> C[asg]:t1 G:. P:selectionstart G:= N[imm]:6
> C[asg]:t1 G:. P:selectionlength G:= N[imm]:5
> C:t1 G:. P:scrolltocaret
# s = t1.MultiLine & t1.SelectionStart & t1.SelectionLength & t2.MultiLine
> V[asg,glob]:s G:= C:t1 G:. P:multiline O:& C:t1 G:. P:selectionstart O:& C:t1 G:. P:selectionlength O:& C:t2 G:. P:multiline
> C:t2 G:. P:focus
> G:""end sub""
# Sub t2_KeyPress(key): k = k & key: If key = ""x"" Then t2.IgnoreKey
> G:sub V[kw=-1]:t2_keypress V:key
> V[asg,glob]:k G:= V[glob]:k O:& V:key
> K:if G[lvl=5]:if V[imm]:key G[cond]:= T[imm]:x G:then C:t2 G:. P:ignorekey
> G:""end sub""
# Sub t2_GotFocus / t2_LostFocus: f = f & ""+"" / ""-""
> G:sub V:t2_gotfocus
> V[asg,glob]:f G:= V[glob]:f O:& T:+
> G:""end sub""
> G:sub V:t2_lostfocus
> V[asg,glob]:f G:= V[glob]:f O:& T:-
> G:""end sub""
design form s:form1 s:One s:"""" c:#FFFFFF
design textbox s:form1 s:t1 i:10 i:10 i:100 i:60 s:"""" " + Std + @" b:0 f:9
design textbox s:form1 s:t2 i:10 i:80 i:100 i:22 s:"""" " + Std + @" b:1 f:9
";
            using (Program p = Run(listing))
            {
                Assert.Equal("true65true", p.Global("s"));
                CEnhancedTextBox t1 = p.Control<CEnhancedTextBox>("t1"), t2 = p.Control<CEnhancedTextBox>("t2");
                Assert.Equal("world", t1.SelectedText);
                Assert.Equal(ScrollBars.Vertical, t1.ScrollBars);

                Type(t2, "axbx");
                Assert.Equal("axbx", p.Global("k"));
                Assert.Equal("ab", t2.Text);
                Assert.Equal("+", p.Global("f"));
                Do(() => t1.Focus());
                Assert.Equal("+-", p.Global("f"));
            }
        }
            [Fact]
        public void ListBoxAndComboChangeTheirItemsAndTheSelectionSubGetsIndexAndValue()
        {
            string items = @"
> C[asg]:$ G:. P:add O:( T[imm]:c O:)
> C[asg]:$ G:. P:insert O:( N[imm]:0 G:, T[imm]:z O:)
> C[asg]:$ G:. P:remove O:( T[imm]:a O:)
> C[asg]:$ G:. P:removeat O:( N[imm]:1 O:)
> C[asg]:$ G:. P:item O:( N[imm]:1 O:) G:= T[imm]:y
> V[asg,glob]:$s G:= C:$ G:. P:count O:& C:$ G:. P:item O:( N[imm]:0 O:) O:& C:$ G:. P:item O:( N[imm]:1 O:) O:& C:$ G:. P:selectedindex
> C[asg]:$ G:. P:selectedindex G:= N[imm]:1
", subs = @"
> G:sub V[kw=-2]:$_selectionchanged V:index V:value
> V[asg,glob]:$v G:= V[glob]:$v O:& V:index O:& V:value O:& T:,
> G:""end sub""
> G:sub V:$_gotfocus
> V[asg,glob]:$f G:= T[imm]:got
> G:""end sub""
";
            string listing = @"
> G:sub V:app_start
> C:form1 G:. P:show
# lb.Add(""c""): lb.Insert(0, ""z""): lb.Remove(""a""): lb.RemoveAt(1): lb.Item(1) = ""y""
# lbs = lb.Count & lb.Item(0) & lb.Item(1) & lb.SelectedIndex: lb.SelectedIndex = 1 (the same for cb)
" + items.Replace("$", "lb") + items.Replace("$", "cb") + @"
> G:""end sub""
# Sub lb_SelectionChanged(index, value): lbv = lbv & index & value & "","": Sub lb_GotFocus: lbf = ""got"" (the same for cb)
" + subs.Replace("$", "lb") + subs.Replace("$", "cb") + @"
# Sub clear_Click: lb.Clear: cb.Clear: n = lb.Count & cb.Count
> G:sub V:clear_click
> C:lb G:. P:clear
> C:cb G:. P:clear
> V[asg,glob]:n G:= C:lb G:. P:count O:& C:cb G:. P:count
> G:""end sub""
# Sub bad_Click: x = lb.Item(9)
> G:sub V:bad_click
> V[asg,glob]:x G:= C:lb G:. P:item O:( N[imm]:9 O:)
> G:""end sub""
design form s:form1 s:One s:"""" c:#FFFFFF
design listbox s:form1 s:lb i:10 i:10 i:100 i:80 s:"""" " + Std + @" i:2 s:a s:b f:9
design combo s:form1 s:cb i:10 i:100 i:100 i:20 s:"""" " + Std + @" i:2 s:a s:b f:9
design button s:form1 s:clear i:10 i:130 i:60 i:20 s:Clear " + Std + @" f:9
design button s:form1 s:bad i:80 i:130 i:60 i:20 s:Bad " + Std + @" f:9
";
            using (Program p = Run(listing))
            {
                CEnhancedListBox lb = p.Control<CEnhancedListBox>("lb");
                CEnhancedCombo cb = p.Control<CEnhancedCombo>("cb");
                Assert.Equal("2zy-1", p.Global("lbs"));
                Assert.Equal("2zy-1", p.Global("cbs"));
                Assert.Equal("1y,", p.Global("lbv"));
                Assert.Equal("1y,", p.Global("cbv"));

                Do(() => { lb.SelectedIndex = 0; cb.SelectedIndex = 0; lb.Focus(); });
                Assert.Equal("1y,0z,", p.Global("lbv"));
                Assert.Equal("1y,0z,", p.Global("cbv"));
                Assert.Equal("got", p.Global("lbf"));

                string box = Program.Answer("Yes", () => p.Control<CEnhancedButton>("bad").PerformClick());
                Assert.StartsWith("Basic4ppc|An error occurred on sub bad_click.", box);
                Assert.Null(p.Global("x"));

                Do(() => p.Control<CEnhancedButton>("clear").PerformClick());
                Assert.Equal("00", p.Global("n"));
                Assert.Equal("1y,0z,", p.Global("lbv"));
            }
        }
            // What the control draws on the screen.
        static Bitmap Drawn(Control c)
        {
            return Program.Ui(() =>
            {
                Bitmap b = new Bitmap(c.Width, c.Height);
                c.DrawToBitmap(b, new Rectangle(0, 0, c.Width, c.Height));
                return b;
            });
        }

        [Fact]
        public void ImagesAndImageButtonsDrawTheirFileByModeAndTransparency()
        {
            string listing = @"
> G:sub V:app_start
> C:form1 G:. P:show
# s = img1.Mode & ib.Mode & ib.Transparent & ib.Text
> V[asg,glob]:s G:= C:img1 G:. P:mode O:& C:ib G:. P:mode O:& C:ib G:. P:transparent O:& C:ib G:. P:text
# AddImage(""form1"", ""img2"", 110, 10, 40, 40): img2.LoadPicture(""pic.bmp"")
> K:addimage O:( T[imm]:form1 G:, T[imm]:img2 G:, N[imm]:110 G:, N[imm]:10 G:, N[imm]:40 G:, N[imm]:40 O:)
> C[asg]:img2 G:. P:loadpicture O:( T[imm]:pic.bmp O:)
> G:""end sub""
# Sub ib_Click: img1.Mode = ""cCenterImage"": ib.Transparent = false: ib.Mode = ""cStretchImage"": img2.Image = ib.Image
> G:sub V:ib_click
> C[asg]:img1 G:. P:mode G:= T[imm]:cCenterImage
> C[asg]:ib G:. P:transparent G:= T[imm]:false
> C[asg]:ib G:. P:mode G:= T[imm]:cStretchImage
> C[asg]:img2 G:. P:image G:= C:img1 G:. P:image
> G:""end sub""
design form s:form1 s:One s:"""" c:#FFFFFF
design image s:form1 s:img1 i:10 i:10 i:40 i:40 s:cStretchImage s:pic.bmp c:#FFFFFF b:1 b:1
design imagebutton s:form1 s:ib i:60 i:10 i:40 i:40 s:"""" c:#00FF00 c:#000000 s:cCenterImage s:pic.bmp b:1 b:1 b:1 f:9
";
            using (Program p = new Program())
            {
                // pic.bmp: 10 x 10, the left half red, the right half the transparent colour (violet)
                using (Bitmap pic = new Bitmap(10, 10))
                {
                    for (int x = 0; x < 10; x++)
                        for (int y = 0; y < 10; y++)
                            pic.SetPixel(x, y, x < 5 ? Color.Red : Color.Violet);
                    pic.Save(Path.Combine(p.dir, "pic.bmp"), System.Drawing.Imaging.ImageFormat.Bmp);
                }
                Run(listing, p);
                Assert.Equal("cStretchImagecCenterImagetrue", p.Global("s"));
                CEnhancedImage img1 = p.Control<CEnhancedImage>("img1"), img2 = p.Control<CEnhancedImage>("img2");
                CEnhancedImageButton ib = p.Control<CEnhancedImageButton>("ib");
                Bitmap b = Drawn(img1);
                Assert.Equal(Color.Red.ToArgb(), b.GetPixel(5, 20).ToArgb());
                Assert.Equal(Color.Violet.ToArgb(), b.GetPixel(35, 20).ToArgb());
                b = Drawn(ib);
                Assert.Equal(Color.Red.ToArgb(), b.GetPixel(17, 20).ToArgb());
                Assert.Equal(Color.Lime.ToArgb(), b.GetPixel(22, 20).ToArgb());
                Assert.Equal(Color.Lime.ToArgb(), b.GetPixel(5, 5).ToArgb());
                b = Drawn(img2);
                Assert.Equal(Color.Red.ToArgb(), b.GetPixel(2, 2).ToArgb());
                Assert.Equal(Color.Beige.ToArgb(), b.GetPixel(30, 30).ToArgb());

                Do(() => Raise(ib, "OnClick", EventArgs.Empty));
                b = Drawn(img1);
                Assert.Equal(Color.White.ToArgb(), b.GetPixel(5, 5).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), b.GetPixel(17, 20).ToArgb());
                b = Drawn(ib);
                Assert.Equal(Color.Red.ToArgb(), b.GetPixel(5, 20).ToArgb());
                Assert.Equal(Color.Violet.ToArgb(), b.GetPixel(35, 20).ToArgb());
                Assert.Equal(new Size(10, 10), img2.Image.Size);
            }
        }
    }
}
