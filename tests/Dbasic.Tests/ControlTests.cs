/*
 * Runs the interpreter's standard controls end to end. Each test writes a program as tokenized
 * listing lines ("> " then words such as C:control G:. P:property) plus designer records, starts
 * it with Run, then acts as a user would through PerformClick, reflection-invoked On... methods or
 * WM_CHAR messages, and checks globals and control state. Design, Get, Sub and Call only build
 * listing text. Box, Do and Run wrap each step that can run Basic code, so a message box it opens
 * is answered and reported instead of blocking the test.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Dbasic.EnhancedControls;
using Xunit;

namespace Dbasic.Tests
{
	// The standard controls as the designer makes them and as a program adds them: properties, methods, event subs.
	public class ControlTests
	{
		/// <summary>
		/// Std is what "+" expands to in a record: two colours, then two b:1 flags. Show opens Sub
		/// App_Start with form1.Show as its first line, so each listing appends more App_Start
		/// lines and must close it with an end sub line before any Sub text.
		/// </summary>
		const string Std = "c:#D4D0C8 c:#000000 b:1 b:1", Show = "> G:sub V:app_start\n> C:form1 G:. P:show\n";

		// form1 and the designer records, one a line: KIND then fields; a number is i:N, + the usual colours,
		// enabled and visible, ~ an empty string, TYPE:VALUE stays, the rest is s:TEXT
		static string Design(string records)
		{
			// form1's own record always comes first, so Design("") still yields a form for Show to
			// open.
			string d = "design form s:form1 s:One s:\"\" c:#FFFFFF\n";
			foreach (string r in records.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
			{
				// Fields are split on single spaces. Field 0, the kind, is kept as written, which
				// is why the loop starts at 1.
				string[] t = r.Trim().Split(' ');
				// Example: "button form1 b 10 10 80 24 Go + f:9" gives "button s:form1 s:b i:10
				// i:10 i:80 i:24 s:Go", then Std's four words, then f:9 unchanged, because it
				// already holds a colon.
				for (int i = 1; i < t.Length; i++)
					t[i] = t[i] == "+" ? Std : t[i] == "~" ? "s:\"\"" : t[i].Contains(":") ? t[i] : (char.IsDigit(t[i][0]) ? "i:" : "s:") + t[i];
				d += "design " + string.Join(" ", t) + "\n";
			}
			return d;
		}

		// "a.text b.checked" as the words of the expression a.Text & b.Checked
		static string Get(string props)
		{
			// Example: "a.text b.checked" becomes "C:a G:. P:text O:& C:b G:. P:checked".
			return string.Join(" O:& ", Array.ConvertAll(props.Split(' '), q => "C:" + q.Replace(".", " G:. P:")));
		}

		// Sub NAME(PARAMS) ... End Sub from "name param ..." and the sub's lines of words
		static string Sub(string header, params string[] lines)
		{
			string[] h = header.Split(' ');
			// kw is minus the parameter count, so "button1_keypress key" gives "> G:sub
			// V[kw=-1]:button1_keypress V:key". The body lines follow, each after "> ", and then
			// the end sub line.
			return "> G:sub V[kw=-" + (h.Length - 1) + "]:" + string.Join(" V:", h) + "\n> " + string.Join("\n> ", lines) + "\n> G:\"end sub\"\n";
		}

		// WORD(arg, ...): a number is N, a WORD:VALUE stays, the rest is a string
		static string Call(string word, string args)
		{
			// Example: Call("K:addtimer", "tm1") gives "K:addtimer O:( T[imm]:tm1 O:)". A leading
			// digit gives N[imm]:, and words like P:tick pass through unchanged.
			return word + " O:( " + string.Join(" G:, ", Array.ConvertAll(args.Split(' '), a =>
				a.Contains(":") ? a : (char.IsDigit(a[0]) ? "N[imm]:" : "T[imm]:") + a)) + " O:)";
		}

		// Runs a on the UI thread and answers a message box that it opens with Yes or OK: "title|text" or null.
		static string Box(Action a)
		{
			string inner = null;
			// The OK answer is nested inside the Yes answer, so a box of either kind raised while
			// a runs is answered.
			string outer = Program.Answer("Yes", () => inner = Program.Answer("OK", a));
			// The inner report wins. The outer one is returned only when the inner saw no box.
			return inner ?? outer;
		}

		// Starts the listing; a message box (an error) fails the test instead of hanging it.
		static Program Run(string listing, Program p = null)
		{
			// A caller can pass a Program it made itself, to prepare files in its dir before the
			// listing starts.
			p = p ?? new Program();
			// A non-null Box result puts the box's title and text in the assertion failure, so a
			// Basic error shows what went wrong.
			Assert.Null(Box(() => p.Start(listing)));
			return p;
		}

		static void Do(Action a)
		{
			// Any later step that runs Basic code goes through Do, so an unexpected error box
			// fails that step.
			Assert.Null(Box(a));
		}

		// Calls a protected On... method of a control as the user's input does.
		static void Raise(object c, string on, object args)
		{
			// GetMethod matches on args' exact runtime type. For example, MouseEventArgs selects
			// OnMouseDown(MouseEventArgs).
			Do(() => c.GetType().GetMethod(on, BindingFlags.NonPublic | BindingFlags.Instance, null,
				new[] { args.GetType() }, null).Invoke(c, new[] { args }));
		}

		// Types the keys into the control as the window system's WM_CHAR does.
		static void Type(Control c, string keys)
		{
			// Each character is sent as the wParam of its own message inside its own Do, so an
			// error box raised by one key stops at that key.
			MethodInfo wndProc = c.GetType().GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
			foreach (char k in keys)
				Do(() => wndProc.Invoke(c, new object[] { Message.Create(c.Handle, 0x102, (IntPtr)k, IntPtr.Zero) }));
		}


		static int Pixel(Control c, int x, int y)
		{
			// The control is drawn on the UI thread into a bitmap of its own size. (x, y) are
			// control coordinates, and the result is compared with Color.ToArgb values.
			return Program.Ui(() =>
			{
				using (Bitmap b = new Bitmap(c.Width, c.Height))
				{
					c.DrawToBitmap(b, new Rectangle(0, 0, c.Width, c.Height));
					return b.GetPixel(x, y).ToArgb();
				}
			});
		}

		/// <summary>
		/// The designer-built controls: their records set the properties that App_Start reads, and
		/// their name_event subs run on user input.
		/// </summary>
		[Fact]
		public void DesignerControlsKeepTheirRecordsAndRunTheirSubs()
		{
			string listing = Show +
				// num1.Minimum = 2: num1.Maximum = 8: num1.Increment = 3: AddEvent("num2", ValueChanged, "num2changed")
				"> C[asg]:num1 G:. P:minimum G:= N[imm]:2\n> C[asg]:num1 G:. P:maximum G:= N[imm]:8\n> C[asg]:num1 G:. P:increment G:= N[imm]:3\n" +
				"> " + Call("K:addevent", "num2 P:valuechanged num2changed") + "\n> C[asg]:timer1 G:. P:enabled G:= T[imm]:true\n" +
				// s = button1.Text & textbox1.Text & label1.Text & checkbox1.Checked & radiobtn2.Checked & combo1.Count & num1.Value ...
				"> V[asg,glob]:s G:= " + Get("button1.text textbox1.text label1.text checkbox1.checked radiobtn2.checked combo1.count num1.value num1.minimum num1.maximum num1.increment timer1.interval") + @"
> G:""end sub""
" + Sub("button1_click", "C[asg]:label1 G:. P:text G:= C:textbox1 G:. P:text") // label1.Text = textbox1.Text
			+ Sub("button1_keypress key", "V[asg,glob]:k G:= V:key")
			+ Sub("checkbox1_click", "V[asg,glob]:c G:= C:checkbox1 G:. P:checked")
			+ Sub("radiobtn1_click", "V[asg,glob]:r G:= K:sender O:& C:radiobtn1 G:. P:checked") // r = Sender & radiobtn1.Checked
			+ Sub("combo1_selectionchanged index value", "V[asg,glob]:v G:= V:index O:& V:value")
			+ Sub("num1_valuechanged", "V[asg,glob]:n G:= V[glob]:n O:& C:num1 G:. P:value")
			+ Sub("num2changed", "V[asg,glob]:n2 G:= K:sender O:& C:num2 G:. P:value")
			+ Sub("panel1_mousedown x y", "V[asg,glob]:m G:= V:x O:& T:, O:& V:y") // m = x & "," & y
			+ Sub("timer1_tick", "K:sender G:. P:enabled G:= T[imm]:false", "V[asg,glob]:t G:= K:sender") // Sender.Enabled = false: t = Sender
			+ Sub("show2_click", "C:form2 G:. P:show") + Design(@"
form form2 Two ~ c:#FFFFFF
button form1 button1 10 10 80 24 Go + f:9
button form1 show2 10 200 80 24 Two + f:9
textbox form1 textbox1 10 40 100 22 abc + b:0 f:9
label form1 label1 10 70 100 20 L + f:12
checkbox form1 checkbox1 10 100 100 20 Check + b:1 f:9
combo form1 combo1 10 130 100 20 ~ + 2 red blue f:9
numupdown form1 num1 10 160 60 5 10 c:#FFFFFF b:1 b:1
numupdown form1 num2 80 160 60 5 10 c:#FFFFFF b:1 b:1
timer form1 timer1 0 0 s:20
panel form2 panel1 10 10 150 100 c:#C0C0C0 b:1 b:1
radiobtn panel1 radiobtn1 5 5 100 20 R1 + b:0 f:9
radiobtn panel1 radiobtn2 5 30 100 20 R2 + b:1 f:9");
			using (Program p = Run(listing))
			{
				// Read in Get's order: Go, abc, L, checkbox1 true, radiobtn2 true, combo1 count 2
				// ("2 red blue"), num1 value 5, then 2, 8 and 3 set above, and timer1 interval 20
				// from s:20.
				Assert.Equal("GoabcLtruetrue2528320", p.Global("s"));
				CEnhancedLabel label = p.Control<CEnhancedLabel>("label1");
				Assert.Equal(new Point(10, 40), p.Control<Control>("textbox1").Location);
				Assert.Equal(12f, label.Font.Size);

				Button button = p.Control<Button>("button1");
				// button1_click copies textbox1's new text into label1.
				Do(() => { p.Control<Control>("textbox1").Text = "typed"; button.PerformClick(); });
				Type(button, "q");
				// checkbox1 starts checked (b:1), and its click sub records false, so the sub sees
				// the state after the click has toggled it.
				Raise(p.Control("checkbox1"), "OnClick", EventArgs.Empty);
				// Selecting index 1 runs combo1_selectionchanged with 1 and "blue", giving v =
				// "1blue".
				Do(() => p.Control<ComboBox>("combo1").SelectedIndex = 1);
				// num1: 5 + 3, then at its maximum; num2: 5 - 1
				NumericUpDown num1 = p.Control<NumericUpDown>("num1"), num2 = p.Control<NumericUpDown>("num2");
				// num1 goes 5 to 8 (increment 3). The second UpButton leaves it at the maximum 8,
				// and n = "8" shows the sub ran only once. num2 goes 5 to 4, and its AddEvent sub
				// gives "num2" & 4.
				Do(() => { num1.UpButton(); num1.UpButton(); num2.DownButton(); });
				Assert.Equal("typed|q|false|1blue|8|num24", label.Text + "|" + p.Global("k") + "|" + p.Global("c") + "|" + p.Global("v") + "|" + p.Global("n") + "|" + p.Global("n2"));

				// a radio button's click sub runs only once its form was shown
				CEnhancedRadioBtn radio = p.Control<CEnhancedRadioBtn>("radiobtn1");
				// form2 has not been shown yet, so radiobtn1's sub does not run and r stays null.
				Do(() => radio.PerformClick());
				Assert.Null(p.Global("r"));
				Do(() => p.Control<CEnhancedButton>("show2").PerformClick());
				// After show2_click opens form2, the click runs the sub: Sender gives "radiobtn1"
				// and Checked is true.
				Do(() => radio.PerformClick());
				Assert.Equal("radiobtn1true", p.Global("r"));
				// Both radio buttons sit in panel1, so checking radiobtn1 clears radiobtn2, which
				// its record had checked.
				Assert.False(p.Control<CEnhancedRadioBtn>("radiobtn2").Checked);
				// The mouse-down arguments' X and Y (7, 8) become the sub's x and y parameters.
				Raise(p.Control("panel1"), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 7, 8, 0));
				Assert.Equal("7,8", p.Global("m"));
				// timer1 was enabled in App_Start with a 20 ms interval. Its tick sub disables it
				// and stores Sender, so t holds the timer's name.
				Program.Pump(() => p.Global("t") != null, 5000);
				Assert.Equal("timer1", p.Global("t"));
				Assert.False(p.Control<CEnhancedTimer>("timer1").Enabled);
			}
		}

		/// <summary>
		/// Controls made at run time by the Add... keywords, joined to subs with AddEvent and found
		/// by computed, case-insensitive names.
		/// </summary>
		[Fact]
		public void ProgramAddsControlsJoinsSubsWithAddEventAndReachesThemByName()
		{
			string listing = Show + "> " + string.Join("\n> ", new[] {
				Call("K:addpanel", "Form1 Pnl 100 10 120 120"), // AddPanel("Form1", "Pnl", 100, 10, 120, 120)
				Call("K:addbutton", "form1 b1 10 10 60 24 One"),
				Call("K:addtextbox", "form1 t1 10 40 80 22 txt"),
				Call("K:addlabel", "pnl L1 5 5 100 20 lab"),
				Call("K:addcheckbox", "pnl c1 5 30 100 20 chk"),
				Call("K:addradiobtn", "pnl r1 5 55 100 20 rad"),
				Call("K:addcombo", "form1 cb1 10 70 80 20"),
				Call("K:addlistbox", "form1 lb1 10 100 80 60"),
				Call("K:addimage", "form1 img1 10 170 40 40"),
				Call("K:addtimer", "tm1"),
				Call("K:addevent", "tm1 P:tick ticked"), // AddEvent("tm1", Tick, "ticked")
				"V[asg,glob]:s G:= " + Get("b1.text t1.text l1.text c1.checked r1.text cb1.count lb1.count img1.mode tm1.enabled"),
				"K:control O:( T:l O:& N:1 O:) G:. P:text G:= T[imm]:computed", // Control("l" & 1).Text = "computed"
				"C[asg]:tm1 G:. P:interval G:= N[imm]:20",
				"C[asg]:tm1 G:. P:enabled G:= T[imm]:true" }) + "\n> " + string.Join("\n> ", Array.ConvertAll("b1 c1 r1 l1 img1".Split(' '),
					n => Call("K:addevent", n + " P:click clicked"))) + "\n> G:\"end sub\"\n"
				// Sub clicked: w = w & Sender & ",": Sender.Text = "hit"
				+ Sub("clicked", "V[asg,glob]:w G:= V[glob]:w O:& K:sender O:& T:,", "K:sender G:. P:text G:= T[imm]:hit")
				// Sub ticked: n = n + 1: t = Sender & tm1.Interval: If n = 3 Then Sender.Enabled = false
				+ Sub("ticked", "V[asg,glob]:n G:= V[glob]:n O:+ N:1", "V[asg,glob]:t G:= K:sender O:& C:tm1 G:. P:interval",
					"K:if G[lvl=5]:if V[glob,imm]:n G[cond]:= N[imm]:3 G:then K:sender G:. P:enabled G:= T[imm]:false") + Design("");
			using (Program p = Run(listing))
			{
				// b1 One, t1 txt, l1 lab, c1 false, r1 rad, cb1 and lb1 counts 0, img1 mode
				// cNormalImage, and tm1 not yet enabled, since Get is evaluated before tm1.Enabled
				// = true.
				Assert.Equal("Onetxtlabfalserad00cNormalImagefalse", p.Global("s"));
				// Control("l" & 1) reached the label that AddLabel created as "L1".
				Assert.Equal("computed", p.Control<CEnhancedLabel>("l1").Text);
				// The parent argument "pnl" places c1 inside the panel added as "Pnl".
				Assert.Same(p.Control("pnl"), p.Control<CEnhancedCheckBox>("c1").Parent);
				Assert.Same(p.cr.mainForm, p.Control<CEnhancedListBox>("lb1").Parent);
				Assert.Equal(new Rectangle(10, 10, 60, 24), p.Control<CEnhancedButton>("b1").Bounds);

				// All five controls share the sub "clicked", so w lists each Sender in click
				// order.
				Do(() => p.Control<CEnhancedButton>("b1").PerformClick());
				foreach (string name in new[] { "c1", "l1", "img1" })
					Raise(p.Control(name), "OnClick", EventArgs.Empty);
				Do(() => p.Control<CEnhancedRadioBtn>("r1").PerformClick());
				Assert.Equal("b1,c1,l1,img1,r1,", p.Global("w"));
				// clicked sets Sender.Text to "hit", replacing l1's "computed".
				Assert.Equal("hit", p.Control<CEnhancedLabel>("l1").Text);

				// three ticks, then the sub disables the timer
				Program.Pump(() => !p.Control<CEnhancedTimer>("tm1").Enabled, 5000);
				// Pumping 200 ms more after the timer stops shows that no tick ran after the
				// third. n stays 3, and t is "tm1" & 20.
				Program.Pump(() => false, 200);
				Assert.Equal("3|tm120", p.Global("n") + "|" + p.Global("t"));
			}
		}

		/// <summary>
		/// TextBox selection and scrolling, focus subs, and IgnoreKey dropping a key from inside
		/// the KeyPress sub.
		/// </summary>
		[Fact]
		public void TextBoxSelectsScrollsAndItsKeyPressSubIgnoresKeys()
		{
			string listing = Show + @"
# t1.MultiLine = true: t1.Text = ""hello world"": t1.SelectionStart = 6: t1.SelectionLength = 5: t1.ScrollToCaret
> C[asg]:t1 G:. P:multiline G:= T[imm]:true
> C[asg]:t1 G:. P:text G:= T[imm]:""hello world""
> C[asg]:t1 G:. P:selectionstart G:= N[imm]:6
> C[asg]:t1 G:. P:selectionlength G:= N[imm]:5
> C:t1 G:. P:scrolltocaret
> V[asg,glob]:s G:= " + Get("t1.multiline t1.selectionstart t1.selectionlength t2.multiline") + @"
> C:t2 G:. P:focus
> G:""end sub""
" // Sub t2_KeyPress(key): k = k & key: If key = "x" Then t2.IgnoreKey
			+ Sub("t2_keypress key", "V[asg,glob]:k G:= V[glob]:k O:& V:key", "K:if G[lvl=5]:if V[imm]:key G[cond]:= T[imm]:x G:then C:t2 G:. P:ignorekey")
			+ Sub("t2_gotfocus", "V[asg,glob]:f G:= V[glob]:f O:& T:+")
			+ Sub("t2_lostfocus", "V[asg,glob]:f G:= V[glob]:f O:& T:-") + Design(@"
textbox form1 t1 10 10 100 60 ~ + b:0 f:9
textbox form1 t2 10 80 100 22 ~ + b:1 f:9");
			using (Program p = Run(listing))
			{
				// t1: multiline true, selection start 6 and length 5 as set. t2's true comes from
				// its record's last flag.
				Assert.Equal("true65true", p.Global("s"));
				CEnhancedTextBox t1 = p.Control<CEnhancedTextBox>("t1"), t2 = p.Control<CEnhancedTextBox>("t2");
				// Start 6 with length 5 in "hello world" selects "world".
				Assert.Equal("world", t1.SelectedText);
				Assert.Equal(ScrollBars.Vertical, t1.ScrollBars);

				// The sub records all four keys, but it calls IgnoreKey for each "x", so only "ab"
				// reaches the text.
				Type(t2, "axbx");
				Assert.Equal("axbx", p.Global("k"));
				Assert.Equal("ab", t2.Text);
				// App_Start's t2.Focus already ran t2_gotfocus once.
				Assert.Equal("+", p.Global("f"));
				Do(() => t1.Focus());
				// Moving focus to t1 runs t2_lostfocus, which appends "-".
				Assert.Equal("+-", p.Global("f"));
			}
		}

		/// <summary>
		/// The same item script runs on a ListBox and on a ComboBox ($ replaced by lb, then cb) and
		/// must give identical results.
		/// </summary>
		[Fact]
		public void ListBoxAndComboChangeTheirItemsAndTheSelectionSubGetsIndexAndValue()
		{
			// $.Add("c"): $.Insert(0, "z"): $.Remove("a"): $.RemoveAt(1): $.Item(1) = "y"
			// $s = $.Count & $.Item(0) & $.Item(1) & $.SelectedIndex: $.SelectedIndex = 1: $.SelectedIndex = -1: $.SelectedIndex = 1
			string items = @"
> C[asg]:$ G:. P:add O:( T[imm]:c O:)
> C[asg]:$ G:. P:insert O:( N[imm]:0 G:, T[imm]:z O:)
> C[asg]:$ G:. P:remove O:( T[imm]:a O:)
> C[asg]:$ G:. P:removeat O:( N[imm]:1 O:)
> C[asg]:$ G:. P:item O:( N[imm]:1 O:) G:= T[imm]:y
> V[asg,glob]:$s G:= C:$ G:. P:count O:& C:$ G:. P:item O:( N[imm]:0 O:) O:& C:$ G:. P:item O:( N[imm]:1 O:) O:& C:$ G:. P:selectedindex
> C[asg]:$ G:. P:selectedindex G:= N[imm]:1
> C[asg]:$ G:. P:selectedindex G:= N[imm]:-1
> C[asg]:$ G:. P:selectedindex G:= N[imm]:1
", subs = Sub("$_selectionchanged index value", "V[asg,glob]:$v G:= V[glob]:$v O:& V:index O:& V:value O:& T:,")
				+ Sub("$_gotfocus", "V[asg,glob]:$f G:= T[imm]:got");
			// $ also renames the globals (lbs, cbv) and the subs (lb_selectionchanged), so each
			// control's results stay separate.
			string listing = Show + items.Replace("$", "lb") + items.Replace("$", "cb") + "> G:\"end sub\"\n"
				+ subs.Replace("$", "lb") + subs.Replace("$", "cb")
				+ Sub("clear_click", "C[asg]:lb G:. P:removeat O:( N[imm]:0 O:)", "C[asg]:cb G:. P:removeat O:( N[imm]:0 O:)",
					"V[asg,glob]:m G:= " + Get("lb.count cb.count cb.selectedindex") + " O:& C:cb G:. P:item O:( N[imm]:0 O:)",
					"C:lb G:. P:clear", "C:cb G:. P:clear", "V[asg,glob]:n G:= " + Get("lb.count cb.count"))
				+ Sub("bad_click", "V[asg,glob]:x G:= C:lb G:. P:item O:( N[imm]:9 O:)") + Design(@"
listbox form1 lb 10 10 100 80 ~ + 2 a b f:9
combo form1 cb 10 100 100 20 ~ + 2 a b f:9
button form1 clear 10 130 60 20 Clear + f:9
button form1 bad 80 130 60 20 Bad + f:9");
			using (Program p = Run(listing))
			{
				ListBox lb = p.Control<ListBox>("lb");
				ComboBox cb = p.Control<ComboBox>("cb");
				// Items go a b, then a b c, z a b c, z b c, z c, and z y: count 2, items z and y,
				// and no selection (-1). The three SelectedIndex sets each run the sub; -1 gives
				// an empty value.
				foreach (string n in new[] { "lb", "cb" })
					Assert.Equal("2zy-1|1y,-1,1y,", p.Global(n + "s") + "|" + p.Global(n + "v"));

				// Selecting index 0 appends "0z," to each log. lb.Focus runs lb_gotfocus.
				Do(() => { lb.SelectedIndex = 0; cb.SelectedIndex = 0; lb.Focus(); });
				Assert.Equal("1y,-1,1y,0z,|1y,-1,1y,0z,|got", p.Global("lbv") + "|" + p.Global("cbv") + "|" + p.Global("lbf"));

				// an item out of range stops the sub with the error
				Assert.StartsWith("Basic4ppc|An error occurred on sub bad_click.", Box(() => p.Control<Button>("bad").PerformClick()));
				Assert.Null(p.Global("x"));

				// removing, then clearing, the selected items runs no selection sub
				Do(() => p.Control<Button>("clear").PerformClick());
				// After RemoveAt(0) each list holds only y, and cb has no selection (-1). Clear
				// then empties both.
				Assert.Equal("11-1y|00", p.Global("m") + "|" + p.Global("n"));
				// The logs are unchanged, so neither removing the selected item nor clearing ran a
				// selection sub.
				Assert.Equal("1y,-1,1y,0z,|1y,-1,1y,0z,", p.Global("lbv") + "|" + p.Global("cbv"));
			}
		}

		/// <summary>
		/// Image and ImageButton drawing by mode and transparency, checked pixel by pixel against a
		/// 10 x 10 picture.
		/// </summary>
		[Fact]
		public void ImagesAndImageButtonsDrawTheirFileByModeAndTransparency()
		{
			string listing = Show + "> V[asg,glob]:s G:= " + Get("img1.mode ib.mode ib.transparent ib.text") + "\n> "
				+ Call("K:addimage", "form1 img2 110 10 40 40") + @"
> C[asg]:img2 G:. P:loadpicture O:( T[imm]:pic.bmp O:)
> G:""end sub""
" // Sub ib_Click: img1.Mode = "cCenterImage": ib.Transparent = false: ib.Mode = "cStretchImage": img2.Image = img1.Image
			+ Sub("ib_click", "C[asg]:img1 G:. P:mode G:= T[imm]:cCenterImage", "C[asg]:ib G:. P:transparent G:= T[imm]:false",
		"C[asg]:ib G:. P:mode G:= T[imm]:cStretchImage", "C[asg]:img2 G:. P:image G:= C:img1 G:. P:image") + Design(@"
image form1 img1 10 10 40 40 cStretchImage pic.bmp c:#FFFFFF b:1 b:1
imagebutton form1 ib 60 10 40 40 ~ c:#00FF00 c:#000000 cCenterImage pic.bmp b:1 b:1 b:1 f:9");
			// The Program is made before the listing starts so that pic.bmp can be written into
			// its dir. The records name only "pic.bmp".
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
				// ib.text is empty (~), so it adds nothing to s.
				Assert.Equal("cStretchImagecCenterImagetrue", p.Global("s"));
				Control img1 = p.Control<Control>("img1"), img2 = p.Control<Control>("img2"), ib = p.Control<Control>("ib");
				int red = Color.Red.ToArgb(), violet = Color.Violet.ToArgb(), green = Color.Lime.ToArgb();
				// img1 stretches 10 pixels to 40, 4 per pixel: x 5 maps to column 1 (red), and x
				// 35 to column 8 (violet).
				Assert.Equal(new[] { red, violet }, new[] { Pixel(img1, 5, 20), Pixel(img1, 35, 20) });
				// ib centres the picture at 15..24. Column 17 is red, column 22 is violet shown as
				// transparent over the lime back colour, and (5, 5) lies outside the picture.
				Assert.Equal(new[] { red, green, green }, new[] { Pixel(ib, 17, 20), Pixel(ib, 22, 20), Pixel(ib, 5, 5) });
				// img2 shows pic.bmp at the top left, and (30, 30) lies outside the 10 x 10
				// picture on a beige ground.
				Assert.Equal(new[] { red, Color.Beige.ToArgb() }, new[] { Pixel(img2, 2, 2), Pixel(img2, 30, 30) });

				Raise(ib, "OnClick", EventArgs.Empty);
				// Centred now, img1 shows its white back colour at (5, 5) and red at column 17.
				Assert.Equal(new[] { Color.White.ToArgb(), red }, new[] { Pixel(img1, 5, 5), Pixel(img1, 17, 20) });
				// Stretched and no longer transparent, ib shows the violet half as violet.
				Assert.Equal(new[] { red, violet }, new[] { Pixel(ib, 5, 20), Pixel(ib, 35, 20) });
				// Assigning img1.Image gave img2 the same 10 x 10 picture.
				Assert.Equal(new Size(10, 10), ((CEnhancedImage)img2).Image.Size);
			}
		}

		/// <summary>
		/// Menus: records hang them under form1 or under another menu by name. Their first flag is
		/// Enabled, the second Checked, as s shows.
		/// </summary>
		[Fact]
		public void MenusHangOnTheFormsMainMenuAndUnderMenusAndRunTheirClickSubs()
		{
			// mopen.Text = "Open...": mhelp.Enabled = true: mone.Checked = false
			string listing = Show + "> V[asg,glob]:s G:= " + Get("mfile.text mopen.enabled mone.checked mhelp.enabled mone.name") + @"
> C[asg]:mopen G:. P:text G:= T[imm]:Open...
> C[asg]:mhelp G:. P:enabled G:= T[imm]:true
> C[asg]:mone G:. P:checked G:= T[imm]:false
> G:""end sub""
" // Sub mopen_Click: c = c & Sender & ",": Sender.Checked = true (the same for mone); Sub mhelp_Click: mrecent.Checked = true
			+ Sub("mopen_click", "V[asg,glob]:c G:= V[glob]:c O:& K:sender O:& T:,", "K:sender G:. P:checked G:= T[imm]:true")
			+ Sub("mone_click", "V[asg,glob]:c G:= V[glob]:c O:& K:sender O:& T:,", "K:sender G:. P:checked G:= T[imm]:true")
			+ Sub("mhelp_click", "C[asg]:mrecent G:. P:checked G:= T[imm]:true") + Design(@"
menu form1 mFile File b:1 b:0
menu mfile mOpen Open b:1 b:0
menu mfile mRecent Recent b:1 b:0
menu mrecent mOne One b:1 b:1
menu Form1 mHelp Help b:0 b:0");
			using (Program p = Run(listing))
			{
				// mone.Name is lower case although its record says mOne.
				Assert.Equal("Filetruetruefalsemone", p.Global("s"));
				MainMenu main = Program.Ui(() => p.cr.mainForm.Menu);
				Assert.Equal(new[] { "File", "Help" }, new[] { main.MenuItems[0].Text, main.MenuItems[1].Text });
				CEnhancedMenu open = p.Control<CEnhancedMenu>("mopen"), one = p.Control<CEnhancedMenu>("mone");
				// Items keep record order, and menus are reached by lower-case names whatever case
				// the record used ("mfile", "Form1").
				Assert.Same(open, main.MenuItems[0].MenuItems[0]);
				Assert.Same(one, main.MenuItems[0].MenuItems[1].MenuItems[0]);
				Assert.True(open.Text == "Open..." && main.MenuItems[1].Enabled && !one.Checked);

				Do(() => { open.PerformClick(); one.PerformClick(); });
				Assert.Equal("mopen,mone,", p.Global("c"));
				Assert.True(open.Checked && one.Checked);

				// mhelp was enabled by App_Start. Its sub sets Checked on mrecent, which has a
				// child menu, so the interpreter raises an error box.
				string box = Box(() => main.MenuItems[1].PerformClick());
				Assert.Contains("Can't set checked property for main menu items or menus with child menus.", box);
				Assert.False(p.Control<CEnhancedMenu>("mrecent").Checked);
			}
		}

		// Runs a and answers the file dialog that it opens (under Mono a form): types file into its file name box and
		// presses the button named answer. Returns the dialog's title and file types ("title|type,type,").
		static string AnswerFile(string answer, string file, Action a)
		{
			string seen = null;
			// The timer is created on the UI thread and started before a runs. a blocks while the
			// dialog is open, so the 50 ms ticks are what fill in and press the dialog.
			System.Windows.Forms.Timer timer = Program.Ui(() => new System.Windows.Forms.Timer { Interval = 50 });
			timer.Tick += (s, e) =>
			{
				// Open dialogs are found by their form type's name and by being visible.
				foreach (Form f in Application.OpenForms)
					if (f.GetType().FullName.EndsWith("CommonDialog+DialogForm") && f.Visible)
					{
						// (tried again on each tick until the dialog closes: it may still be filling itself in)
						string types = f.Text + "|";
						// The editable (DropDown) combo is the file name box. The other combo
						// lists the file types.
						foreach (Control c in f.Controls)
							if (c.GetType() == typeof(ComboBox) && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown)
								c.Text = file;
							else if (c.GetType() == typeof(ComboBox))
								foreach (object item in ((ComboBox)c).Items)
									types += item + ",";
						// seen is overwritten on each tick, so the last tick before the click
						// determines what is returned.
						seen = types;
						foreach (Control c in f.Controls)
							if (c is Button && c.Text == answer)
							{
								((Button)c).PerformClick();
								return;
							}
					}
			};
			// The timer is disposed only after a returns, that is, after the dialog closed.
			Do(() => { timer.Start(); a(); timer.Dispose(); });
			return seen;
		}

		/// <summary>
		/// Open and save dialogs: the filter's display names appear in the dialog, and Show's
		/// result and File are read back.
		/// </summary>
		[Fact]
		public void OpenAndSaveDialogsShowTheirFilterAndGiveTheChosenFile()
		{
			string listing = Show + "> V[asg,glob]:s G:= " + Get("od.filter sd.filter") + "\n> G:\"end sub\"\n"
				// od.Filter = "Data|*.dat|Text|*.txt": r = od.Show & od.File
				+ Sub("open_click", "C[asg]:od G:. P:filter G:= T[imm]:Data|*.dat|Text|*.txt", "V[asg,glob]:r G:= " + Get("od.show od.file"))
				// sd.File = "out.txt": r = sd.Show & sd.File
				+ Sub("save_click", "C[asg]:sd G:. P:file G:= T[imm]:out.txt", "V[asg,glob]:r G:= " + Get("sd.show sd.file")) + Design(@"
button form1 open 10 10 60 20 Open + f:9
button form1 save 80 10 60 20 Save + f:9
opendialog form1 od 0 0 Text|*.txt
savedialog form1 sd 0 0 All|*.*");
			using (Program p = Run(listing))
			{
				Assert.Equal("Text|*.txtAll|*.*", p.Global("s"));
				string file = Path.Combine(p.dir, "in.txt");
				File.WriteAllText(file, "x");
				// Only the names of the filter pairs are listed: "Data|*.dat|Text|*.txt" gives
				// "Data,Text,".
				Assert.Equal("Open|Data,Text,", AnswerFile("Open", file, () => p.Control<Button>("open").PerformClick()));
				// Show gave 1 after the Open button was pressed, and File gave the typed path.
				Assert.Equal("1" + file, p.Global("r"));
				// Mono's file dialog may still be finishing its work in the background: opening the next one at
				// once can leave that one stuck, half drawn
				Program.Pump(() => false, 300);

				Assert.Equal("Save As|All,", AnswerFile("Cancel", "", () => p.Control<Button>("save").PerformClick()));
				// Show gave 2 after Cancel, and File kept the "out.txt" set before the dialog
				// opened.
				Assert.Equal("2out.txt", p.Global("r"));
			}
		}

		/// <summary>
		/// DateTime control: its Value is read and written as ticks, Text follows DateFormat, and
		/// drop-down subs run around a picked day.
		/// </summary>
		[Fact]
		public void CalendarKeepsItsValueInTicksShowsTheDateFormatAndRunsItsDropDownSubs()
		{
			// dt.Value = 633979008000000000 (1 January 2010): s = dt.Text & "," & dt.Value: DateFormat("dd.mm.yyyy"): s = s & "," & dt.Text
			string listing = Show + @"
> C[asg]:dt G:. P:value G:= N[imm]:633979008000000000
> V[asg,glob]:s G:= C:dt G:. P:text O:& T:, O:& C:dt G:. P:value
> " + Call("K:dateformat", "dd.mm.yyyy") + @"
> V[asg,glob]:s G:= V[glob]:s O:& T:, O:& C:dt G:. P:text
> G:""end sub""
" // Sub dt_ValueChanged: e = e & "v" & dt.Text & "," (dt_DropDown: "d,", dt_CloseUp: "c,")
			+ Sub("dt_valuechanged", "V[asg,glob]:e G:= V[glob]:e O:& T:v O:& C:dt G:. P:text O:& T:,")
			+ Sub("dt_dropdown", "V[asg,glob]:e G:= V[glob]:e O:& T:d,")
			+ Sub("dt_closeup", "V[asg,glob]:e G:= V[glob]:e O:& T:c,")
			+ Design("datetime form1 dt 10 10 120 22 ~ c:#FFFFFF c:#000000 b:1 b:1 f:9");
			using (Program p = Run(listing))
			{
				// The first Text uses the default format, and the text after
				// DateFormat("dd.mm.yyyy") uses the new one.
				Assert.Equal("01/01/2010,633979008000000000,01.01.2010", p.Global("s"));
				// Setting Value in App_Start already ran dt_valuechanged, before the format
				// changed.
				Assert.Equal("v01/01/2010,", p.Global("e"));
				CEnhancedDateTime dt = p.Control<CEnhancedDateTime>("dt");
				// its frame and its drop-down arrow
				Assert.Equal(SystemColors.WindowFrame.ToArgb(), Pixel(dt, 0, 0));
				Assert.Equal(SystemColors.WindowFrame.ToArgb(), Pixel(dt, 112, 10));

				// the user opens the drop-down and picks 15 January
				Raise(dt, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
				// A mouse-down opens the day picker, and it is parented to the main form, not to
				// dt.
				Assert.True(Program.Ui(() => dt.m_dayPicker.Visible));
				Assert.Same(p.cr.mainForm, dt.m_dayPicker.Parent);
				DateTime day = new DateTime(2010, 1, 15);
				// The picker's first child gets the date selection as a user's click would.
				Raise(dt.m_dayPicker.Controls[0], "OnDateSelected", new DateRangeEventArgs(day, day));
				// The log reads dropdown ("d,") when opened, then valuechanged with the new date
				// in the new format, then closeup ("c,").
				Assert.Equal("v01/01/2010,d,v15.01.2010,c,", p.Global("e"));
				Assert.Equal(day, dt.Value);
				Assert.False(Program.Ui(() => dt.m_dayPicker.Visible));
			}
		}

		/// <summary>
		/// Properties shared by every control kind, set and read through Control(name), and Dispose
		/// removing a control from its form and from the name table.
		/// </summary>
		[Fact]
		public void SharedPropertiesWorkOnEveryControlReachedByAComputedName()
		{
			string[] names = { "b1", "l1", "t1", "c1", "r1", "cb1", "lb1", "p1", "img1", "ib1", "n1", "dt1" };
			// Color takes three numbers, red 255 here, and FontColor takes RGB(0, 0, 255), so both
			// are checked as Red and Blue. Visible takes the number 0.
			string[] sets = { "left G:= N[imm]:5", "top G:= N[imm]:6", "width G:= N[imm]:70", "color G:= N:255 G:, N:0 G:, N:0",
				"fontcolor G:= " + Call("K:rgb", "0 0 255"), "fontsize G:= N[imm]:11", "enabled G:= T[imm]:false",
				"visible G:= N[imm]:0", "bringtofront", "refresh" };
			// App_Start: set("b1") ...; Sub set(c): Control(c).Left = 5: ... .Color = 255, 0, 0: .FontColor = RGB(0, 0, 255) ...
			// g = g & Control(c).Name & Control(c).Left & ... & ","
			string listing = Show + string.Concat(Array.ConvertAll(names, n => "> " + Call("S:set", n) + "\n")) + "> G:\"end sub\"\n"
				+ Sub("set c", Array.ConvertAll(sets, q => "K:control O:( V[imm]:c O:) G:. P:" + q)).Replace("> G:\"end sub\"",
				"> V[asg,glob]:g G:= V[glob]:g O:& " + string.Join(" O:& ", Array.ConvertAll("name left top width height color fontcolor fontsize text enabled visible".Split(' '),
					q => "K:control O:( V:c O:) G:. P:" + q)) + " O:& T:,\n> G:\"end sub\"")
				// Sub go_Click: Control("L1").Dispose: x = Control("l1").Text
				+ Sub("go_click", "K:control O:( T[imm]:L1 O:) G:. P:dispose", "V[asg,glob]:x G:= K:control O:( T[imm]:l1 O:) G:. P:text") + Design(@"
button Form1 go 150 200 60 20 Go + f:9
button Form1 b1 10 10 60 20 B + f:9
label Form1 l1 10 10 60 20 L + f:9
textbox Form1 t1 10 10 60 20 T + b:1 f:9
checkbox Form1 c1 10 10 60 20 C + b:1 f:9
radiobtn Form1 r1 10 10 60 20 R + b:1 f:9
combo Form1 cb1 10 10 60 20 ~ + 0 f:9
listbox Form1 lb1 10 10 60 40 ~ + 0 f:9
panel Form1 p1 10 10 60 40 c:#C0C0C0 b:1 b:1
image Form1 img1 10 10 40 40 cNormalImage ~ c:#FFFFFF b:1 b:1
imagebutton Form1 ib1 10 10 40 40 I c:#D4D0C8 c:#000000 cNormalImage ~ b:0 b:1 b:1 f:9
numupdown Form1 n1 10 10 60 5 10 c:#FFFFFF b:1 b:1
datetime Form1 dt1 10 10 100 22 ~ + f:9");
			// All thirteen records are placed at 10,10. The set sub moves each one to 5, 6 with
			// width 70.
			using (Program p = Run(listing)) // each record names its parent "Form1", capital and all
			{
				string expected = "";
				foreach (string n in names)
				{
					Control c = p.Control<Control>(n);
					// Height is never set, so each control's own height is expected.
					Assert.Equal(new Rectangle(5, 6, 70, c.Height), c.Bounds);
					Assert.Equal(new[] { Color.Red.ToArgb(), Color.Blue.ToArgb() }, new[] { c.BackColor.ToArgb(), c.ForeColor.ToArgb() });
					Assert.Equal(11f, c.Font.Size);
					Assert.False(c.Enabled || c.Visible, n);
					// Text is read on the UI thread, and the rest follows the order of g's
					// property list.
					expected += n + "5670" + c.Height + Color.Red.ToArgb() + Color.Blue.ToArgb() + "11" + Program.Ui(() => c.Text) + "falsefalse,";
				}
				Assert.Equal(expected, p.Global("g"));
				// set calls BringToFront on each control in turn, so dt1, the last one, ends first
				// in the form's Controls.
				Assert.Same(p.Control("dt1"), p.cr.mainForm.Controls[0]);

				// a disposed control leaves the form and its name
				Control label = p.Control<Control>("l1");
				// Control("L1") finds l1 and disposes it. The next Control("l1") then raises the
				// error box.
				Assert.StartsWith("Basic4ppc|An error occurred on sub go_click.", Box(() => p.Control<Button>("go").PerformClick()));
				Assert.True(label.IsDisposed);
				// Dispose also removes the name from htControls, which is why the second lookup
				// fails.
				Assert.False(p.cr.htControls.ContainsKey("l1"));
			}
		}
	}
}
