/*
 * Checks the runner by compiling listings with B4PCompiler.ListingCompiler, running them, and
 * reading globals, arrays and controls afterwards. Lines starting with "#" echo the source that
 * the "> " token lines below them encode. Lines starting with ">@name" are places, and the goto
 * lines at the end tie each block's lvl=@name token to its places. Run fails a test if starting
 * the program opens a box. Button clicks and form events are driven through the program's UI
 * helpers, and the error boxes are answered Yes to continue or No to end the program.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Dbasic;
using Dbasic.EnhancedControls;
using Xunit;

namespace Dbasic.Tests
{
    // CRunner and the flow keywords, through compiled programs (issue #3).
    public class RunnerTests
    {
        /// <summary>
        /// A designer line for the main form, shared by tests that need one; Button adds button1 on
        /// it.
        /// </summary>
        const string Form = "design form s:form1 s:Main s:\"\" c:#FFFFFF\n";
        const string Button = "design button s:form1 s:button1 i:20 i:70 i:80 i:28 s:Click c:#D4D0C8 c:#000000 b:1 b:1 f:9\n";

        // Starts the program; a message box that it opens (an error) is answered No and fails the test.
        static Program Run(string listing, params string[] args)
        {
            // The box is answered No, so an error ends the program. The program is disposed before
            // the assert fails, so its form doesn't outlive the test.
            Program p = null;
            string box = Program.Answer("No", () => p = new Program(listing, args));
            if (box != null)
                p.Dispose();
            Assert.Null(box);
            return p;
        }

        // Starts compiled bytes that the test damaged.
        static Program StartBytes(byte[] compiled)
        {
            // Starts from the bytes directly instead of a listing, so damaged bytes reach the
            // loader without passing the compiler.
            Program p = new Program();
            p.Start(compiled);
            return p;
        }

        // A single-line "If cond Then r = r & "1" Else r = r & "0"": Then and Else are found by counting cond's words.
        static string If(string cond)
        {
            // The If token is word 0, the lvl word is word 1, and cond fills words 2 onward, so
            // Then is word 2 + n for n cond words. Else lies six words after Then and is written
            // negated in kw. For "V:x G[cond]:= N[imm]:3" there are 3 words, so the result is
            // lvl=5 and kw=-11.
            int then = 2 + cond.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length;
            return "> K:if G[lvl=" + then + ",kw=-" + (then + 6) + "]:\"\" " + cond +
                " G:then V[asg,glob]:r G:= V[glob]:r O:& T:1 G:else V[asg,glob]:r G:= V[glob]:r O:& T:0\n";
        }

        // The program has ended: quit flag set, no main form, no controls, its form disposed.
        static void AssertEnded(Program p, Form form)
        {
            // A quit flag alone is not enough: the main form must also be cleared, the control
            // table emptied and the form object disposed.
            Assert.True(p.cr.blnQuitFlag);
            Assert.Null(p.cr.mainForm);
            Assert.Empty(p.cr.htControls);
            Assert.True(Program.Ui(() => form.IsDisposed));
        }

        [Fact]
        public void GlobalsRunsBeforeAppStartWhichSeesGlobalsAndArgsAndClosingTheMainFormEndsTheProgram()
        {
            // Globals runs first, so app_start sees g = "ready". args(1) is the second argument,
            // "two", and ArrayLen(args()) counts all three arguments.
            string listing = @"
# Sub Globals: Dim g, n : g = ""ready""
> G:sub V:globals
> K:dim V:g G:, V:n
> V[asg,glob]:g G:= T[imm]:ready
> G:""end sub""
# Sub App_Start: n = g & ""/"" & args(1) & ""/"" & ArrayLen(args()) : form1.Show
> G:sub V:app_start
> V[asg,glob]:n G:= V[glob]:g O:& T:/ O:& V[glob,arr]:args O:( N[imm]:1 O:) O:& T:/ O:& K:arraylen O:( V[glob,arr]:args O:( O:) O:)
> C:form1 G:. P:show
> G:""end sub""
# Sub form1_Close: closed = n
> G:sub V:form1_close
> V[asg,glob]:closed G:= V[glob,imm]:n
> G:""end sub""
" + Form;
            using (Program p = Run(listing, "one", "two", "three"))
            {
                Assert.Equal("ready/two/3", p.Global("n"));
                CEnhancedForm form = p.Control<CEnhancedForm>("form1");
                Assert.True(Program.Ui(() => form.Visible));

                // Closing the main form runs form1_Close first, which copies n to closed, and only
                // then ends the program.
                p.Do(() => form.Close());

                Assert.Equal("ready/two/3", p.Global("closed"));
                AssertEnded(p, form);
            }
        }

        [Fact]
        public void ADamagedCompiledProgramShowsTheLoadErrorAndRunsNothing()
        {
            string listing = @"
> G:sub V:globals
> V[asg,glob]:ran G:= T[imm]:yes
> G:""end sub""
> G:sub V:app_start
> C:form1 G:. P:show
> G:""end sub""
" + Form;
            // Three damaged copies of one good build: cut in half, with its version text changed,
            // and with one designer record changed.
            byte[] good = B4PCompiler.ListingCompiler.Compile(listing);
            byte[] cut = new byte[good.Length / 2];
            Array.Copy(good, cut, cut.Length);
            byte[] badVersion = (byte[])good.Clone();
            badVersion[1] = (byte)'x';   // "5.00" -> "x.00"
            byte[] badDesign = (byte[])good.Clone();
            byte[] formRecord = { 1, 0, 0, 0, 5, (byte)'f', (byte)'o', (byte)'r', (byte)'m', (byte)'1' };
            // ASCII decoding turns each byte into one character, so the character index found is
            // also the byte index. The at > 0 check makes sure the form record was found.
            int at = Encoding.ASCII.GetString(good).IndexOf(Encoding.ASCII.GetString(formRecord), StringComparison.Ordinal);
            Assert.True(at > 0);
            badDesign[at] = 77;   // designer record code 77 does not exist

            // Both fail as the file loads: the box reports the load error, Globals never sets ran,
            // and no main form exists.
            foreach (byte[] damaged in new[] { cut, badVersion })
            {
                Program p = null;
                string box = Program.Answer("OK", () => p = StartBytes(damaged));
                using (p)
                {
                    Assert.StartsWith("Basic4ppc|Error loading file", box);
                    Assert.Null(p.cr.globals.Reg["ran"]);
                    Assert.Null(p.cr.mainForm);
                }
            }
            Program q = null;
            string box2 = Program.Answer("OK", () => q = StartBytes(badDesign));
            using (q)
            {
                // The bad record code passes the file check but fails while the designer records
                // are read, which gives a different message.
                Assert.Equal("Basic4ppc|Error loading program.\r\nError reading file.", box2);
                Assert.Null(q.Global("ran"));
                Assert.Null(q.cr.mainForm);
            }
        }

        [Fact]
        public void ARunTimeErrorShowsTheSubLineAndDescriptionYesContinuesAndNoEndsTheProgram()
        {
            string listing = @"
> G:sub V:app_start
> K:dim V:c O:( N[imm]:2 O:)
> C:form1 G:. P:show
> G:""end sub""
# Sub button1_Click: clicks = clicks + 1 : Bad : after = clicks
> G:sub V:button1_click
> V[asg,glob]:clicks G:= V[glob]:clicks O:+ N:1
> S:bad
> V[asg,glob]:after G:= V[glob,imm]:clicks
> G:""end sub""
# Sub Bad: v = c(5)   (line 11)
> G:sub V:bad
> V[asg]:v G:= V[glob,arr]:c O:( N[imm]:5 O:)
> G:""end sub""
" + Form + Button;
            using (Program p = Run(listing))
            {
                CEnhancedButton button = p.Control<CEnhancedButton>("button1");
                CEnhancedForm form = p.Control<CEnhancedForm>("form1");

                // Yes lets button1_Click go on after Bad returns, so after is set to 1 and the
                // program keeps running.
                string box = Program.Answer("Yes", () => button.PerformClick());

                Assert.StartsWith("Basic4ppc|An error occurred on sub bad.\r\n\r\nLine number: 11\r\n", box);
                Assert.Contains("Error description: \r\n", box);
                Assert.EndsWith("\r\nContinue?", box);
                Assert.Equal("1", p.Global("after"));
                Assert.False(p.cr.blnQuitFlag);

                // No ends the program once clicks has reached 2, so after stays at 1.
                box = Program.Answer("No", () => button.PerformClick());

                Assert.StartsWith("Basic4ppc|An error occurred on sub bad.", box);
                Assert.Equal("2", p.Global("clicks"));
                AssertEnded(p, form);
            }
        }

        [Fact]
        public void ExpressionsFollowPrecedenceAndTheFormulaCacheGivesTheSameResults()
        {
            // The trace for i = 1 is as follows. a = 2 + 3*16 - 2.5 = 47.5. b = 15 Mod 4 = 3. c =
            // -1 + 10*2^0 = 9. d = 500 + 0.1 = 500.1. The & joins bind more loosely than + and -,
            // so e is "n=" & 3 & "!" & 0.5. h = 2. k = -2 - 4 + 1 - 6 = -11.
            string listing = @"
> G:sub V:app_start
# For i = 1 To 3 (from the second pass on, the formulas come from the cache)
> K[lvl=@f]:for V[asg]:i G:= N[imm]:1 G:to N[imm]:3
# a = 2 + 3 * 4 ^ 2 - 10 / 4
> V[asg]:a G:= N:2 O:+ N:3 O:* N:4 O:^ N:2 O:- N:10 O:/ N:4
# b = (2 + 3) * (4 - 1) Mod 4
> V[asg]:b G:= O:( N:2 O:+ N:3 O:) O:* O:( N:4 O:- N:1 O:) O:mod N:4
# c = -i + 10 * 2 ^ (-(i - 1))
> V[asg]:c G:= O:- V:i O:+ N:10 O:* N:2 O:^ O:( O:- O:( V:i O:- N:1 O:) O:)
# d = 1.5E3 / 3 + 2.5E-2 * 4
> V[asg]:d G:= N:1.5E3 O:/ N:3 O:+ N:2.5E-2 O:* N:4
# e = ""n="" & i * 2 + 1 & ""!"" & i - 1 / 2
> V[asg]:e G:= T:n= O:& V:i O:* N:2 O:+ N:1 O:& T:! O:& V:i O:- N:1 O:/ N:2
# h = 2 - (i - 1) * 3
> V[asg]:h G:= N:2 O:- O:( V:i O:- N:1 O:) O:* N:3
# k = 2 * -i + 8 / -2 - -i + 3 * -(i + 1)   (a minus right after another operator)
> V[asg]:k G:= N:2 O:* O:- V:i O:+ N:8 O:/ O:- N:2 O:- O:- V:i O:+ N:3 O:* O:- O:( V:i O:+ N:1 O:)
# log = log & a & "" "" & b & "" "" & c & "" "" & d & "" "" & e & "" "" & h & "" "" & k & ""|""
> V[asg,glob]:log G:= V[glob]:log O:& V:a O:& T:"" "" O:& V:b O:& T:"" "" O:& V:c O:& T:"" "" O:& V:d O:& T:"" "" O:& V:e O:& T:"" "" O:& V:h O:& T:"" "" O:& V:k O:& T:|
>@next G:next
> G:""end sub""
goto f place @next 0
";
            using (Program p = Run(listing))
                Assert.Equal("47.5 3 9 500.1 n=3!0.5 2 -11|47.5 3 3 500.1 n=5!1.5 -1 -15|47.5 3 -0.5 500.1 n=7!2.5 -4 -19|", p.Global("log"));
        }

        [Fact]
        public void VariablesAndArraysOfOneTwoAndThreeDimensionsAndOfATypeAreSetReadPassedCopiedAndMeasured()
        {
            // list(1) = 8 and list(2) = 9, so Sum returns 17. ArrayCopy copies list(1..2) into
            // copy(2..3). grid holds Int32, so 7.6 is stored as 8. ArrayLen(grid(), 2) gives the
            // second dimension, 3, and ArrayLen(cube()) gives the first, 2. y was never set, so it
            // joins as empty text. Other's x is its own, so app_start's x stays 4.
            string listing = @"
# Sub Globals: Dim total, list(3), copy(4) : Dim grid(2, 3) As Int32, cube(2, 2, 3) As Double
> G:sub V:globals
> K:dim V:total G:, V:list O:( N[imm]:3 O:) G:, V:copy O:( N[imm]:4 O:)
> K:dim V:grid O:( N[imm]:2 G:, N[imm]:3 O:) G:as G:int32 G:, V:cube O:( N[imm]:2 G:, N[imm]:2 G:, N[imm]:3 O:) G:as G:double
> G:""end sub""
# Sub App_Start: Dim x, y : x = 4 : list(0) = ""a"" : list(1) = x * 2 : list(2) = list(1) + 1
> G:sub V:app_start
> K:dim V:x G:, V:y
> V[asg]:x G:= N[imm]:4
> V[asg,glob,arr]:list O:( N[imm]:0 O:) G:= T[imm]:a
> V[asg,glob,arr]:list O:( N[imm]:1 O:) G:= V:x O:* N:2
> V[asg,glob,arr]:list O:( N[imm]:2 O:) G:= V[glob,arr]:list O:( N[imm]:1 O:) O:+ N:1
# grid(1, 2) = 7.6 : cube(1, 1, x - 2) = 2.5 : Other : total = Sum(list())
> V[asg,glob,arr]:grid O:( N[imm]:1 G:, N[imm]:2 O:) G:= N[imm]:7.6
> V[asg,glob,arr]:cube O:( N[imm]:1 G:, N[imm]:1 G:, V:x O:- N:2 O:) G:= N[imm]:2.5
> S:other
> V[asg,glob]:total G:= S:sum O:( V[glob,arr]:list O:( O:) O:)
# ArrayCopy(list(), 1, 2, copy(), 2)
> K:arraycopy O:( V[glob,arr]:list O:( O:) G:, N[imm]:1 G:, N[imm]:2 G:, V[glob,arr]:copy O:( O:) G:, N[imm]:2 O:)
# r = x & ""/"" & y & ""/"" & grid(1, 2) & ""/"" & cube(1, 1, 2) * 2 & ""/"" & ArrayLen(grid(), 2) & ""/"" & ArrayLen(cube())
> V[asg,glob]:r G:= V:x O:& T:/ O:& V:y O:& T:/ O:& V[glob,arr]:grid O:( N[imm]:1 G:, N[imm]:2 O:) O:& T:/ O:& V[glob,arr]:cube O:( N[imm]:1 G:, N[imm]:1 G:, N[imm]:2 O:) O:* N:2 O:& T:/ O:& K:arraylen O:( V[glob,arr]:grid O:( O:) G:, N[imm]:2 O:) O:& T:/ O:& K:arraylen O:( V[glob,arr]:cube O:( O:) O:)
> G:""end sub""
# Sub Other: x = 9   (its own local x)
> G:sub V:other
> V[asg]:x G:= N[imm]:9
> G:""end sub""
# Sub Sum(arr()): Return arr(1) + arr(2)
> G:sub V[kw=-1]:sum V[gp]:arr
> K:return V[glob,arr]:arr O:( N[imm]:1 O:) O:+ V[glob,arr]:arr O:( N[imm]:2 O:)
> G:""end sub""
";
            using (Program p = Run(listing))
            {
                Assert.Equal(new[] { "a", "8", "9" }, p.Array("list"));
                Assert.Equal(new[] { null, null, "8", "9" }, p.Array("copy"));
                Assert.Equal("17", p.Global("total"));
                Assert.Equal("4//8/5/3/2", p.Global("r"));
                Assert.Equal(8, ((int[,])p.cr.globals.Arrays["grid"])[1, 2]);
                Assert.Equal(2.5, ((double[,,])p.cr.globals.Arrays["cube"])[1, 1, 2]);
            }
        }

        [Fact]
        public void SubsTakeParametersReturnValuesNestAndEventSubsGetTheSenderAndTheirParameters()
        {
            // Add(Twice(3), 4) * 2 = (6 + 4) * 2 = 20. Add3 joins 1, 2 and Twice(Twice(1)) = 4 as
            // text, giving "124".
            string listing = @"
# Sub App_Start: r = Add(Twice(3), 4) * 2 & ""/"" & Add3(1, 2, Twice(Twice(1))) : form1.Show
> G:sub V:app_start
> V[asg,glob]:r G:= S:add O:( S:twice O:( N[imm]:3 O:) G:, N[imm]:4 O:) O:* N:2 O:& T:/ O:& S:add3 O:( N[imm]:1 G:, N[imm]:2 G:, S:twice O:( S:twice O:( N[imm]:1 O:) O:) O:)
> C:form1 G:. P:show
> G:""end sub""
# Sub Twice(n): Return n * 2
> G:sub V[kw=-1]:twice V:n
> K:return V:n O:* N:2
> G:""end sub""
# Sub Add(a, b): Return a + b
> G:sub V[kw=-2]:add V:a V:b
> K:return V:a O:+ V:b
> G:""end sub""
# Sub Add3(a, b, c): Return a & b & c
> G:sub V[kw=-3]:add3 V:a V:b V:c
> K:return V:a O:& V:b O:& V:c
> G:""end sub""
# Sub button1_Click: clicks = clicks & Sender & "":"" & Sender.Text & "" "" : Sender.Text = ""Done""
> G:sub V:button1_click
> V[asg,glob]:clicks G:= V[glob]:clicks O:& K:sender O:& T:: O:& K:sender G:. P:text O:& T:"" ""
> K:sender G:. P:text G:= T[imm]:Done
> G:""end sub""
# Sub form1_MouseDown(x, y): pos = Sender & "":"" & x & "","" & y
> G:sub V[kw=-2]:form1_mousedown V:x V:y
> V[asg,glob]:pos G:= K:sender O:& T:: O:& V:x O:& T:, O:& V:y
> G:""end sub""
" + Form + Button;
            using (Program p = Run(listing))
            {
                Assert.Equal("20/124", p.Global("r"));
                CEnhancedForm form = p.Control<CEnhancedForm>("form1");
                CEnhancedButton button = p.Control<CEnhancedButton>("button1");
                p.Do(() => button.PerformClick());
                p.Do(() => button.PerformClick());
                // OnMouseDown is protected, so it is reached through reflection; the event
                // arguments carry x = 15 and y = 27 to the sub's parameters.
                MethodInfo mouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
                p.Do(() => mouseDown.Invoke(form, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 15, 27, 0) }));
                // The first click logs the button's text before the sub changes it to "Done",
                // which the second click then logs.
                Assert.Equal("button1:Click button1:Done ", p.Global("clicks"));
                Assert.Equal("form1:15,27", p.Global("pos"));
            }
        }

        [Fact]
        public void FlowKeywordsBranchLoopExitJumpAndCatchErrors()
        {
            // For x = 4, 8 and 12, r2 gets C, B and A, and r3 gets low, mid and other. c(1) steps
            // 1, 3, 5 and ends at 7. The While loop stops k at 3 and the Until loop takes it to 7.
            // m reaches 4 and then 7. Exit leaves the loop at i = 4, so r7 = 3. The Goto repeats
            // until n = 3. In Risky, c(10) is out of range, and ErrorLabel sends it to oops.
            string listing = @"
# Sub Globals: Dim c(2)
> G:sub V:globals
> K:dim V:c O:( N[imm]:2 O:)
> G:""end sub""
> G:sub V:app_start
> V[asg]:x G:= N[imm]:5
# If x > 3 Then a = ""big"" Else a = ""small"" : If x < 3 Then b = ""big"" Else b = ""small""
> K:if G[lvl=5,kw=-9]:"""" V:x G[cond]:> N[imm]:3 G:then V[asg]:a G:= T[imm]:big G:else V[asg]:a G:= T[imm]:small
> K:if G[lvl=5,kw=-9]:"""" V:x G[cond]:< N[imm]:3 G:then V[asg]:b G:= T[imm]:big G:else V[asg]:b G:= T[imm]:small
> V[asg,glob]:r1 G:= V:a O:& T:/ O:& V:b
# For x = 4 To 12 Step 4
> K[lvl=@fx]:for V[asg]:x G:= N[imm]:4 G:to N[imm]:12 G:step N[imm]:4
# If x > 10 Then : r2 = r2 & ""A"" : Else If x > 4 And x < 10 Then : r2 = r2 & ""B"" : Else : r2 = r2 & ""C"" : End If
> K[lvl=@if]:if V:x G[cond]:> N[imm]:10 G:then
> V[asg,glob]:r2 G:= V[glob]:r2 O:& T:A
>@elseif G:""else if"" V:x G[cond]:> N[imm]:4 G:and V:x G[cond]:< N[imm]:10 G:then
> V[asg,glob]:r2 G:= V[glob]:r2 O:& T:B
>@else G:else
> V[asg,glob]:r2 G:= V[glob]:r2 O:& T:C
>@endif G:""end if""
# Select x : Case 1, 4 : r3 = r3 & ""low "" : Case 8, 9 : r3 = r3 & ""mid "" : Case Else : r3 = r3 & ""other"" : End Select
> K[lvl=@sel]:select V[imm]:x
>@c1 G:case N[imm]:1 G:, N[imm]:4
> V[asg,glob]:r3 G:= V[glob]:r3 O:& T:""low ""
>@c2 G:case N[imm]:8 G:, N[imm]:9
> V[asg,glob]:r3 G:= V[glob]:r3 O:& T:""mid ""
>@c3 G:case G:else
> V[asg,glob]:r3 G:= V[glob]:r3 O:& T:other
>@es G:""end select""
>@nx G:next
# For i = 10 To 1 Step -3 : r4 = r4 & i & "","" : Next
> K[lvl=@f1]:for V[asg]:i G:= N[imm]:10 G:to N[imm]:1 G:step O:- N:3
> V[asg,glob]:r4 G:= V[glob]:r4 O:& V:i O:& T:,
>@n1 G:next
# For c(1) = 1 To 6 Step 2 : r5 = r5 & c(1) : Next
> K[lvl=@f2]:for V[asg,glob,arr]:c O:( N[imm]:1 O:) G:= N[imm]:1 G:to N[imm]:6 G:step N[imm]:2
> V[asg,glob]:r5 G:= V[glob]:r5 O:& V[glob,arr]:c O:( N[imm]:1 O:)
>@n2 G:next
# Do While k < 3 : k = k + 1 : Loop : Do Until k >= 6 : k = k + 2 : Loop
> K[lvl=@w]:while V:k G[cond]:< N[imm]:3
> V[asg]:k G:= V:k O:+ N:1
>@l1 G:loop
> K[lvl=@u]:until V:k G[cond]:>= N[imm]:6
> V[asg]:k G:= V:k O:+ N:2
>@l2 G:loop
# Do : m = m + 1 : Loop While m < 4 : Do : m = m + 1 : Loop Until m = 7 : r6 = k & ""/"" & m
> K[lvl=@d1]:do
> V[asg]:m G:= V:m O:+ N:1
>@l3 G:loop G:while V:m G[cond]:< N[imm]:4
> K[lvl=@d2]:do
> V[asg]:m G:= V:m O:+ N:1
>@l4 G:loop G:until V:m G[cond]:= N[imm]:7
> V[asg,glob]:r6 G:= V:k O:& T:/ O:& V:m
# For i = 1 To 100 : If i = 4 Then Exit : r7 = i : Next
> K[lvl=@f3]:for V[asg]:i G:= N[imm]:1 G:to N[imm]:100
> K:if G[lvl=5]:"""" V:i G[cond]:= N[imm]:4 G:then K:exit
> V[asg,glob]:r7 G:= V[imm]:i
>@n3 G:next
# n = 0 : again: : n = n + 1 : If n < 3 Then Goto again : r8 = n : Risky
> V[asg]:n G:= N[imm]:0
> L:again
> V[asg]:n G:= V:n O:+ N:1
> K:if G[lvl=5]:"""" V:n G[cond]:< N[imm]:3 G:then K:goto L:again
> V[asg,glob]:r8 G:= V[imm]:n
> S:risky
> G:""end sub""
# Sub Risky: ErrorLabel(oops) : v = c(10) : r9 = ""no"" : Return : oops: : r9 = ""recovered""
> G:sub V:risky
> K:errorlabel O:( L:oops O:)
> V[asg]:v G:= V[glob,arr]:c O:( N[imm]:10 O:)
> V[asg,glob]:r9 G:= T[imm]:no
> K:return
> L:oops
> V[asg,glob]:r9 G:= T[imm]:recovered
> G:""end sub""
goto fx place @nx 0
goto if branches ""else if"" @elseif 0 else @else 0 ""end if"" @endif 0
goto sel branches case @c1 0 case @c2 0 case @c3 0 ""end select"" @es 0
goto f1 place @n1 0
goto f2 place @n2 0
goto w place @l1 0
goto u place @l2 0
goto d1 place @l3 0
goto d2 place @l4 0
goto f3 place @n3 0
";
            using (Program p = Run(listing))
            {
                Assert.Equal("big/small", p.Global("r1"));
                Assert.Equal("CBA", p.Global("r2"));
                Assert.Equal("low mid other", p.Global("r3"));
                Assert.Equal("10,7,4,1,", p.Global("r4"));
                Assert.Equal("135", p.Global("r5"));
                Assert.Equal("7", p.Array("c")[1]);
                Assert.Equal("7/7", p.Global("r6"));
                Assert.Equal("3", p.Global("r7"));
                Assert.Equal("3", p.Global("r8"));
                Assert.Equal("recovered", p.Global("r9"));
            }
        }

        [Fact]
        public void ConditionsCompareNumbersAndTextsAndCombineWithAndOrNotAndParentheses()
        {
            // x = 3, s = "b", u never set
            string listing = "> G:sub V:app_start\n> V[asg]:x G:= N[imm]:3\n> V[asg]:s G:= T[imm]:b\n" +
                If("V:x G[cond]:= N[imm]:3") + If("V:x G[cond]:<> N[imm]:3") + If("V:x G[cond]:< N[imm]:3") +
                If("V:x G[cond]:> N[imm]:2") + If("V:x G[cond]:<= N[imm]:2") + If("V:x G[cond]:>= N[imm]:3") +
                If("V:x G[cond]:< N[imm]:10") +
                If("V:s G[cond]:= T[imm]:b") + If("V:s G[cond]:= T[imm]:B") + If("V:s G[cond]:<> T[imm]:a") +
                If("V:u G[cond]:= N[imm]:0") + If("V:u G[cond]:<> N[imm]:0") +
                If("V:x G[cond]:> N[imm]:5 G:or V:s G[cond]:= T[imm]:b") +
                If("V:x G[cond]:> N[imm]:1 G:and V:s G[cond]:= T[imm]:a") +
                If("V:x G[cond]:> N[imm]:5 G:and V:s G[cond]:= T[imm]:b") +
                If("V:x G[cond]:> N[imm]:5 G:or V:x G[cond]:< N[imm]:0") +
                // Not(x > 5) And x = 3
                If("K:not O[lvl=-7]:( V:x G[cond]:> N[imm]:5 O:) G:and V:x G[cond]:= N[imm]:3") +
                // (x > 5 Or s = "b") And (x = 3)
                If("O[open,lvl=-10]:( V:x G[cond]:> N[imm]:5 G:or V:s G[cond]:= T[imm]:b O:) G:and O[open,lvl=-16]:( V:x G[cond]:= N[imm]:3 O:)") +
                // (x > 5 Or s = "a") Or x = 3
                If("O[open,lvl=-10]:( V:x G[cond]:> N[imm]:5 G:or V:s G[cond]:= T[imm]:a O:) G:or V:x G[cond]:= N[imm]:3") +
                // Not(x = 3) Or s = "a"
                If("K:not O[lvl=-7]:( V:x G[cond]:= N[imm]:3 O:) G:or V:s G[cond]:= T[imm]:a") +
                "> G:\"end sub\"\n";
            using (Program p = Run(listing))
                Assert.Equal("1001011" + "101" + "10" + "1000" + "1110", p.Global("r"));
        }

        [Fact]
        public void LoopsRunZeroTimesExitOnlyTheirOwnLoopStopOnAFalseFlagAndReturnLeavesALoopWithItsValue()
        {
            // For 5 To 1 runs zero times. Exit in the inner loop ends only that loop, giving 11,
            // 21 and 31. k goes on from 3 to 5 while go is true. Find(20) returns 5 from inside
            // its loop, because 25 > 20.
            string listing = @"
> G:sub V:app_start
# For i = 5 To 1 : r = r & ""x"" : Next
> K[lvl=@f0]:for V[asg]:i G:= N[imm]:5 G:to N[imm]:1
> V[asg,glob]:r G:= V[glob]:r O:& T:x
>@n0 G:next
# For i = 1 To 3 : For j = 1 To 3 : If j = 2 Then Exit : r = r & i & j : Next : Next
> K[lvl=@f1]:for V[asg]:i G:= N[imm]:1 G:to N[imm]:3
> K[lvl=@f2]:for V[asg]:j G:= N[imm]:1 G:to N[imm]:3
> K:if G[lvl=5]:"""" V:j G[cond]:= N[imm]:2 G:then K:exit
> V[asg,glob]:r G:= V[glob]:r O:& V:i O:& V:j
>@n2 G:next
>@n1 G:next
# Do While k < 100 : k = k + 1 : If k = 3 Then Exit : Loop : r = r & ""/"" & k
> K[lvl=@w]:while V:k G[cond]:< N[imm]:100
> V[asg]:k G:= V:k O:+ N:1
> K:if G[lvl=5]:"""" V:k G[cond]:= N[imm]:3 G:then K:exit
>@l G:loop
> V[asg,glob]:r G:= V[glob]:r O:& T:/ O:& V:k
# go = true : Do While go : k = k + 1 : If k = 5 Then go = false : Loop : r = r & ""/"" & k & ""/"" & Find(20)
> V[asg]:go G:= T[imm]:true
> K[lvl=@w2]:while V[imm]:go
> V[asg]:k G:= V:k O:+ N:1
> K:if G[lvl=5]:"""" V:k G[cond]:= N[imm]:5 G:then V[asg]:go G:= T[imm]:false
>@l2 G:loop
> V[asg,glob]:r G:= V[glob]:r O:& T:/ O:& V:k O:& T:/ O:& S:find O:( N[imm]:20 O:)
> G:""end sub""
# Sub Find(n): For i = 1 To 10 : If i * i > n Then Return i : Next : Return 0
> G:sub V[kw=-1]:find V:n
> K[lvl=@f3]:for V[asg]:i G:= N[imm]:1 G:to N[imm]:10
> K:if G[lvl=7]:"""" V:i O:* V:i G[cond]:> V[imm]:n G:then K:return V[imm]:i
>@n3 G:next
> K:return N[imm]:0
> G:""end sub""
goto f0 place @n0 0
goto f1 place @n1 0
goto f2 place @n2 0
goto w place @l 0
goto w2 place @l2 0
goto f3 place @n3 0
";
            using (Program p = Run(listing))
                Assert.Equal("112131/3/5/5", p.Global("r"));
        }

        [Fact]
        public void MistakesThatTheRunnerChecksForShowTheirErrorAndStopTheSub()
        {
            string listing = @"
> G:sub V:app_start
> C:form1 G:. P:show
> G:""end sub""
# Sub button1_Click: n = n + 1 : Select n
> G:sub V:button1_click
> V[asg,glob]:n G:= V[glob]:n O:+ N:1
> K[lvl=@s]:select V[glob,imm]:n
# Case 1 : Goto nowhere
>@c1 G:case N[imm]:1
> K:goto L:nowhere
# Case 2 : Add(1, 2      (no closing parenthesis)
>@c2 G:case N[imm]:2
> S:add O:( N[imm]:1 G:, N[imm]:2
# Case 3 : For c(1, 1) = 1 To 2 : Next
>@c3 G:case N[imm]:3
> K[lvl=@f]:for V[asg,glob,arr]:c O:( N[imm]:1 G:, N[imm]:1 O:) G:= N[imm]:1 G:to N[imm]:2
>@n G:next
# Case 4 : y = ""abc"" * 2 : End Select : done = n
>@c4 G:case N[imm]:4
> V[asg]:y G:= T:abc O:* N:2
>@es G:""end select""
> V[asg,glob]:done G:= V[glob,imm]:n
> G:""end sub""
> G:sub V[kw=-2]:add V:a V:b
> K:return V:a O:+ V:b
> G:""end sub""
goto s branches case @c1 0 case @c2 0 case @c3 0 case @c4 0 ""end select"" @es 0
goto f place @n 0
" + Form + Button;
            using (Program p = Run(listing))
            {
                CEnhancedButton button = p.Control<CEnhancedButton>("button1");
                string[] errors = { "Line number: 8\r\n\r\n\r\nError description: \r\nCan't find Label: nowhere.",
                    "Line number: 10\r\n\r\n\r\nError description: \r\nMissing parameters.",
                    "Line number: 12\r\n\r\n\r\nError description: \r\nCounter maximum dimension is 1.",
                    "Line number: 15\r\n\r\n\r\nError description: \r\nInput string was not in a correct format." };
                foreach (string error in errors)
                {
                    string box = Program.Answer("Yes", () => button.PerformClick());
                    Assert.Equal("Basic4ppc|An error occurred on sub button1_click.\r\n\r\n" + error + "\r\nContinue?", box);
                    Assert.Null(p.Global("done"));
                }
                // The fifth click matches no case, so the sub runs to its end and sets done to 5.
                Assert.Null(Program.Answer("Yes", () => button.PerformClick()));
                Assert.Equal("5", p.Global("done"));
            }
        }
    }
}
