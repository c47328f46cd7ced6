/*
 * Tests the interpreter's built-in keywords end to end. Each test compiles a token listing with
 * B4PCompiler.ListingCompiler, runs it through the Program harness, and checks the globals,
 * arrays, controls, files and message boxes it leaves behind. The AppClose test instead uses
 * RunAlone, which gives a program its own thread and message loop. Globals come back as strings,
 * so numeric checks either parse them with D or compare exact text. Run replays a single sub after
 * App_Start, which lets tests reach error paths and message boxes on demand. StdErr captures what
 * native code prints on file descriptor 2.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Dbasic.Tests
{
    public class KeywordTests
    {
        /// <summary>
        /// Reads a global as a number using the invariant culture, so "0.5" parses the same on any
        /// machine locale; a global that was never set comes back null and makes the parse throw.
        /// </summary>
        static double D(Program p, string name)
        {
            return double.Parse(p.Global(name), CultureInfo.InvariantCulture);
        }

        // Runs one sub of the program, as an event would.
        static void Run(Program p, string sub)
        {
            // Looks the sub up by its lowercase name, as the listings declare it, and starts it on
            // the harness's UI thread with a fresh Hashtable.
            Program.Ui(() => p.cr.StartSub((Place)p.cr.htSubs[sub], new Hashtable()));
        }

        /// <summary>
        /// Bound from libc, so StdErr works only where that library exists; these three calls
        /// redirect the process-wide file descriptor 2 and restore it.
        /// </summary>
        [DllImport("libc")] static extern int dup(int fd);
        [DllImport("libc")] static extern int dup2(int fd, int fd2);
        [DllImport("libc")] static extern int close(int fd);

        // What native code writes on standard error (fd 2) while a runs.
        static string StdErr(string file, Action a)
        {
            // Keeps a duplicate of the current standard error so it can be put back after the
            // redirect.
            int saved = dup(2);
            using (FileStream fs = new FileStream(file, FileMode.Create))
            {
                // Points descriptor 2 at the temp file, so anything native code writes to standard
                // error lands in the file instead of the console.
                dup2((int)fs.SafeFileHandle.DangerousGetHandle(), 2);
                // The finally restores the saved descriptor and closes the duplicate even when a
                // throws; without it, every later test would write its errors into the deleted
                // file.
                try { a(); }
                finally { dup2(saved, 2); close(saved); }
            }
            // Reads the file only after the using block has closed the FileStream, so all output
            // is flushed and the file is free to delete.
            string text = File.ReadAllText(file);
            File.Delete(file);
            return text;
        }

        // Runs the program as B4PDesktop.Class1.Main does, on a thread of its own, in Application.Run until it ends.
        // (AppClose ends its thread's message loop for good: it must not run on the harness's shared thread.)
        static CRunner RunAlone(string listing, out bool ended)
        {
            // Compiles on the calling thread, so a compile error surfaces in the test instead of
            // dying silently on the worker thread.
            byte[] compiled = B4PCompiler.ListingCompiler.Compile(listing);
            CRunner cr = null;
            Thread t = new Thread(() =>
            {
                // Repeats the setup that Program.Start performs, but with an empty args array and
                // the temp folder as the program folder.
                cr = new CRunner();
                cr.globals.Arrays = new Hashtable();
                cr.globals.Reg = new Hashtable();
                cr.globals.Arrays.Add("args", new string[0]);
                CRunner.b4pDir = Path.GetTempPath();
                cr.alFormsDisplayOrder = new ArrayList();
                cr.CBuildDesigner = new CBuildDesigner(cr);
                cr.CBuildDesigner.OpenCompiled3(new MemoryStream(compiled));
                // With no main form, Application.Run is skipped and the thread ends as soon as
                // OpenCompiled3 returns.
                if (cr.mainForm != null)
                    Application.Run(cr.shownForm);
            });
            t.IsBackground = true;
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // Waits at most ten seconds: ended is false if the program's loop is still running by
            // then.
            ended = t.Join(10000);
            return cr;
        }

        [Fact]
        public void MathKeywordsComputeTheirValues()
        {
            // App_Start assigns each result to a global, so the asserts below read the values back
            // after the harness has run the sub.
            string listing = @"
# Sub App_Start
> G:sub V:app_start
#   vsin = Sin(0.5) : vcos = Cos(2 * 0.5) : vtan = Tan(0.5)
> V[asg,glob]:vsin G:= K:sin O:( N[imm]:0.5 O:)
> V[asg,glob]:vcos G:= K:cos O:( N:2 O:* N:0.5 O:)
> V[asg,glob]:vtan G:= K:tan O:( N[imm]:0.5 O:)
#   vasin = ASin(0.5) : vacos = ACos(0.5) : vatan = ATan(1)
> V[asg,glob]:vasin G:= K:asin O:( N[imm]:0.5 O:)
> V[asg,glob]:vacos G:= K:acos O:( N[imm]:0.5 O:)
> V[asg,glob]:vatan G:= K:atan O:( N[imm]:1 O:)
#   vlog = Log(1000) : vln = LN(10) : vint = Int(-2.5) : vint2 = Int(7.9)
> V[asg,glob]:vlog G:= K:log O:( N[imm]:1000 O:)
> V[asg,glob]:vln G:= K:ln O:( N[imm]:10 O:)
> V[asg,glob]:vint G:= K:int O:( O:- N:2.5 O:)
> V[asg,glob]:vint2 G:= K:int O:( N[imm]:7.9 O:)
#   vmax = Max(3, 7.5) : vmin = Min(3, -2) : vabs = Abs(-3.5)
> V[asg,glob]:vmax G:= K:max O:( N[imm]:3 G:, N[imm]:7.5 O:)
> V[asg,glob]:vmin G:= K:min O:( N[imm]:3 G:, O:- N:2 O:)
> V[asg,glob]:vabs G:= K:abs O:( O:- N:3.5 O:)
#   vround = Round(3.7) : vround2 = Round(2.567, 2) : vsqrt = Sqrt(16)
> V[asg,glob]:vround G:= K:round O:( N[imm]:3.7 O:)
> V[asg,glob]:vround2 G:= K:round O:( N[imm]:2.567 G:, N[imm]:2 O:)
> V[asg,glob]:vsqrt G:= K:sqrt O:( N[imm]:16 O:)
#   vsum = Sqrt(16) + Abs(-3) * 2
> V[asg,glob]:vsum G:= K:sqrt O:( N[imm]:16 O:) O:+ K:abs O:( O:- N:3 O:) O:* N:2
#   vrnd1 = Rnd(1, 4) : vrnd2 = Rnd(1, 4) : vrnd3 = Rnd(5, 6)
> V[asg,glob]:vrnd1 G:= K:rnd O:( N[imm]:1 G:, N[imm]:4 O:)
> V[asg,glob]:vrnd2 G:= K:rnd O:( N[imm]:1 G:, N[imm]:4 O:)
> V[asg,glob]:vrnd3 G:= K:rnd O:( N[imm]:5 G:, N[imm]:6 O:)
> G:""end sub""
";
            using (Program p = new Program(listing))
            {
                Assert.Equal(Math.Sin(0.5), D(p, "vsin"), 12);
                Assert.Equal(Math.Cos(1), D(p, "vcos"), 12);
                Assert.Equal(Math.Tan(0.5), D(p, "vtan"), 12);
                // ASin(0.5) is 30 degrees and ACos(0.5) is 60 degrees, so the results are pi/6 and
                // pi/3 in radians; ATan(1) is pi/4.
                Assert.Equal(Math.PI / 6, D(p, "vasin"), 12);
                Assert.Equal(Math.PI / 3, D(p, "vacos"), 12);
                Assert.Equal(Math.PI / 4, D(p, "vatan"), 12);
                // Log(1000) comes back as exactly "3", so Log is base 10, while LN(10) is checked
                // against the natural log.
                Assert.Equal("3", p.Global("vlog"));
                Assert.Equal(Math.Log(10), D(p, "vln"), 12);
                // Int rounds down rather than toward zero: -2.5 becomes -3 and 7.9 becomes 7.
                Assert.Equal("-3", p.Global("vint"));
                Assert.Equal("7", p.Global("vint2"));
                Assert.Equal("7.5", p.Global("vmax"));
                Assert.Equal("-2", p.Global("vmin"));
                Assert.Equal("3.5", p.Global("vabs"));
                Assert.Equal("4", p.Global("vround"));
                // Round(2.567, 2) keeps two decimals, giving 2.57; Round(3.7) with one argument
                // gives 4.
                Assert.Equal("2.57", p.Global("vround2"));
                Assert.Equal("4", p.Global("vsqrt"));
                // Multiplication binds before addition: Sqrt(16) + Abs(-3) * 2 is 4 + 6 = 10, not
                // 14.
                Assert.Equal("10", p.Global("vsum"));
                // Rnd(1, 4) must fall within 1 to 3, and Rnd(5, 6) can only be 5, so the upper
                // bound is excluded.
                foreach (string r in new[] { "vrnd1", "vrnd2" })
                    Assert.InRange(D(p, r), 1, 3);
                Assert.Equal("5", p.Global("vrnd3"));

                // a second run takes the formulas that the first run cached
                Run(p, "app_start");
                Assert.Equal(Math.Cos(1), D(p, "vcos"), 12);
                Assert.Equal("-3", p.Global("vint"));
                Assert.Equal("-2", p.Global("vmin"));
                Assert.Equal("3.5", p.Global("vabs"));
                Assert.Equal("10", p.Global("vsum"));
            }
        }

        [Fact]
        public void StringKeywordsComputeTheirValues()
        {
            // Sub bad fails at its first statement, which lets the test check the error box and
            // whether later statements run.
            string listing = @"
> G:sub V:app_start
#   vlen = StrLength(""hello"") : vrep = StrReplace(""a-b-c"", ""-"", ""+"")
> V[asg,glob]:vlen G:= K:strlength O:( T[imm]:hello O:)
> V[asg,glob]:vrep G:= K:strreplace O:( T[imm]:a-b-c G:, T[imm]:- G:, T[imm]:+ O:)
#   vidx = StrIndexOf(""hello world"", ""o"", 5) : vidx2 = StrIndexOf(""hello"", ""z"", 0)
> V[asg,glob]:vidx G:= K:strindexof O:( T[imm]:""hello world"" G:, T[imm]:o G:, N[imm]:5 O:)
> V[asg,glob]:vidx2 G:= K:strindexof O:( T[imm]:hello G:, T[imm]:z G:, N[imm]:0 O:)
#   vins = StrInsert(""hello"", 2, ""XY"") : vrem = StrRemove(""hello world"", 5, 6) : vat = StrAt(""hello"", 1)
> V[asg,glob]:vins G:= K:strinsert O:( T[imm]:hello G:, N[imm]:2 G:, T[imm]:XY O:)
> V[asg,glob]:vrem G:= K:strremove O:( T[imm]:""hello world"" G:, N[imm]:5 G:, N[imm]:6 O:)
> V[asg,glob]:vat G:= K:strat O:( T[imm]:hello G:, N[imm]:1 O:)
#   vlow = StrToLower(""HeLLo"") : vup = StrToUpper(""HeLLo"")
> V[asg,glob]:vlow G:= K:strtolower O:( T[imm]:HeLLo O:)
> V[asg,glob]:vup G:= K:strtoupper O:( T[imm]:HeLLo O:)
#   vsub = SubString(""hello"", 1, 3) : vsub2 = SubString(""hello"", 3, 5)   (past the end)
> V[asg,glob]:vsub G:= K:substring O:( T[imm]:hello G:, N[imm]:1 G:, N[imm]:3 O:)
> V[asg,glob]:vsub2 G:= K:substring O:( T[imm]:hello G:, N[imm]:3 G:, N[imm]:5 O:)
#   vchr = Chr(65) & Chr(66) : vasc = Asc(""a"")
> V[asg,glob]:vchr G:= K:chr O:( N[imm]:65 O:) O:& K:chr O:( N[imm]:66 O:)
> V[asg,glob]:vasc G:= K:asc O:( T[imm]:a O:)
#   vfmt = Format(1234.5, ""N2"") : vfmt2 = Format(42, ""D5"")
> V[asg,glob]:vfmt G:= K:format O:( N[imm]:1234.5 G:, T[imm]:N2 O:)
> V[asg,glob]:vfmt2 G:= K:format O:( N[imm]:42 G:, T[imm]:D5 O:)
#   visnum = IsNumber(""12.5"") & IsNumber(""12a"")   (the second does not parse)
> V[asg,glob]:visnum G:= K:isnumber O:( T[imm]:12.5 O:) O:& K:isnumber O:( T[imm]:12a O:)
#   vdig = IsDigit(""7a"") & IsLetter(""7a"") & IsPunctuation(""!x"")
> V[asg,glob]:vdig G:= K:isdigit O:( T[imm]:7a O:) O:& K:isletter O:( T[imm]:7a O:) O:& K:ispunctuation O:( T[imm]:!x O:)
#   vcmp = StrCompare(""abc"", ""ABC"") : vcmp0 = StrCompare(""abc"", ""ABC"", 0) : vcmp1 = ... 1) : vcmp2 = StrCompare(""b"", ""a"")
> V[asg,glob]:vcmp G:= K:strcompare O:( T[imm]:abc G:, T[imm]:ABC O:)
> V[asg,glob]:vcmp0 G:= K:strcompare O:( T[imm]:abc G:, T[imm]:ABC G:, N[imm]:0 O:)
> V[asg,glob]:vcmp1 G:= K:strcompare O:( T[imm]:abc G:, T[imm]:ABC G:, N[imm]:1 O:)
> V[asg,glob]:vcmp2 G:= K:strcompare O:( T[imm]:b G:, T[imm]:a O:)
#   parts() = StrSplit(""a,b;c"", "",;"") : words() = StrSplit(""one two"", """")
> V[asg,glob,arr]:parts O:( O:) G:= K:strsplit O:( T[imm]:a,b;c G:, T[imm]:"",;"" O:)
> V[asg,glob,arr]:words O:( O:) G:= K:strsplit O:( T[imm]:""one two"" G:, T[imm]:"""" O:)
> G:""end sub""
# Sub Bad: vbad = StrAt(""abc"", 5) : vafter = 1
> G:sub V:bad
> V[asg,glob]:vbad G:= K:strat O:( T[imm]:abc G:, N[imm]:5 O:)
> V[asg,glob]:vafter G:= N[imm]:1
> G:""end sub""
";
            using (Program p = new Program(listing))
            {
                Assert.Equal("5", p.Global("vlen"));
                Assert.Equal("a+b+c", p.Global("vrep"));
                // The search starts at index 5 of "hello world", skips the "o" at 4 and finds the
                // one at 7; a missing text gives -1.
                Assert.Equal("7", p.Global("vidx"));
                Assert.Equal("-1", p.Global("vidx2"));
                Assert.Equal("heXYllo", p.Global("vins"));
                // StrRemove takes a start and a count: removing 6 characters from index 5 of the
                // 11-character "hello world" leaves "hello".
                Assert.Equal("hello", p.Global("vrem"));
                Assert.Equal("e", p.Global("vat"));
                Assert.Equal("hello", p.Global("vlow"));
                Assert.Equal("HELLO", p.Global("vup"));
                // SubString takes a start and a count: ("hello", 1, 3) is "ell", and ("hello", 3,
                // 5) runs past the end, returning "lo" padded with three spaces to the full count.
                Assert.Equal("ell", p.Global("vsub"));
                Assert.Equal("lo   ", p.Global("vsub2"));
                Assert.Equal("AB", p.Global("vchr"));
                Assert.Equal("97", p.Global("vasc"));
                // Format uses .NET format strings: N2 groups thousands and keeps two decimals, and
                // D5 pads 42 to five digits.
                Assert.Equal("1,234.50", p.Global("vfmt"));
                Assert.Equal("00042", p.Global("vfmt2"));
                // Booleans join with & as lowercase words, so "12.5" parsing and "12a" not parsing
                // give "truefalse".
                Assert.Equal("truefalse", p.Global("visnum"));
                Assert.Equal("truefalsetrue", p.Global("vdig"));
                // With two arguments StrCompare ignores case; a third argument of 0 compares
                // case-sensitively (negative here), and 1 ignores case again.
                Assert.Equal("0", p.Global("vcmp"));
                Assert.True(int.Parse(p.Global("vcmp0")) < 0);
                Assert.Equal("0", p.Global("vcmp1"));
                Assert.True(int.Parse(p.Global("vcmp2")) > 0);
                // A separator string splits on each of its characters, so ",;" cuts "a,b;c" into
                // three parts; an empty separator splits "one two" at the space.
                Assert.Equal(new[] { "a", "b", "c" }, p.Array("parts"));
                Assert.Equal(new[] { "one", "two" }, p.Array("words"));

                // Answers the error box with Yes; the box's title and first text line name the
                // failing sub.
                string error = Program.Answer("Yes", () => Run(p, "bad"));
                Assert.StartsWith("Basic4ppc|An error occurred on sub bad.", error);
                Assert.Contains("Line number: 27", error);
                // Neither global exists afterwards: the failing StrAt (index 5 past "abc") assigns
                // nothing, and the next statement never runs.
                Assert.Null(p.Global("vbad"));
                Assert.Null(p.Global("vafter"));
            }
        }

        [Fact]
        public void DateAndTimeKeywordsWorkOnTicks()
        {
            // Date and time values are tick counts held in globals, so parsed dates compare
            // directly with DateTime.Ticks.
            string listing = @"
> G:sub V:app_start
#   vnow = Now : vd = DateD : vm = DateM : vy = DateY : vh = TimeH : vmi = TimeM : vs = TimeS
> V[asg,glob]:vnow G:= K:datenow
> V[asg,glob]:vd G:= K:dated
> V[asg,glob]:vm G:= K:datem
> V[asg,glob]:vy G:= K:datey
> V[asg,glob]:vh G:= K:timeh
> V[asg,glob]:vmi G:= K:timem
> V[asg,glob]:vs G:= K:times
#   t = DateParse(""03/15/2024"") : vdate = Date(t)
> V[asg,glob]:t G:= K:dateparse O:( T[imm]:03/15/2024 O:)
> V[asg,glob]:vdate G:= K:date O:( V[imm,glob]:t O:)
#   vparts = DateYear(t) & ""-"" & DateMonth(t) & ""-"" & DateDay(t) & "" "" & DateDayOfYear(t) & "" "" & DateDayOfWeek(t)
> V[asg,glob]:vparts G:= K:dateyear O:( V[imm,glob]:t O:) O:& T:- O:& K:datemonth O:( V[imm,glob]:t O:) O:& T:- O:& K:dateday O:( V[imm,glob]:t O:) O:& T:"" "" O:& K:datedayofyear O:( V[imm,glob]:t O:) O:& T:"" "" O:& K:datedayofweek O:( V[imm,glob]:t O:)
#   t2 = DateAdd(t, 1, 2, 20) : DateFormat(""dd.mm.yyyy"") : vdate2 = Date(t2)
> V[asg,glob]:t2 G:= K:dateadd O:( V[imm,glob]:t G:, N[imm]:1 G:, N[imm]:2 G:, N[imm]:20 O:)
> K:dateformat O:( T[imm]:dd.mm.yyyy O:)
> V[asg,glob]:vdate2 G:= K:date O:( V[imm,glob]:t2 O:)
#   vback = DateParse(""04.06.2025"") - t2 : vbad = DateParse(""06/04/2025"")   (not in the new format)
> V[asg,glob]:vback G:= K:dateparse O:( T[imm]:04.06.2025 O:) O:- V[glob]:t2
> V[asg,glob]:vbad G:= K:dateparse O:( T[imm]:06/04/2025 O:)
#   tt = TimeParse(""13:45"") : vtparts = TimeHour(tt) & "":"" & TimeMinute(tt) & "":"" & TimeSecond(tt)
> V[asg,glob]:tt G:= K:timeparse O:( T[imm]:13:45 O:)
> V[asg,glob]:vtparts G:= K:timehour O:( V[imm,glob]:tt O:) O:& T:: O:& K:timeminute O:( V[imm,glob]:tt O:) O:& T:: O:& K:timesecond O:( V[imm,glob]:tt O:)
#   tt2 = TimeAdd(tt, 1, 20, 30) : vtime = Time(tt2) : TimeFormat(""HH:MM:SS"") : vtime2 = Time(tt2)
> V[asg,glob]:tt2 G:= K:timeadd O:( V[imm,glob]:tt G:, N[imm]:1 G:, N[imm]:20 G:, N[imm]:30 O:)
> V[asg,glob]:vtime G:= K:time O:( V[imm,glob]:tt2 O:)
> K:timeformat O:( T[imm]:HH:MM:SS O:)
> V[asg,glob]:vtime2 G:= K:time O:( V[imm,glob]:tt2 O:)
#   vtbad = TimeParse(""25:99:00"")
> V[asg,glob]:vtbad G:= K:timeparse O:( T[imm]:25:99:00 O:)
> G:""end sub""
";
            DateTime before = DateTime.Now;
            using (Program p = new Program(listing))
            {
                DateTime after = DateTime.Now;
                long now = long.Parse(p.Global("vnow"));
                // Now is read between the two clock reads around the program's start, so its ticks
                // must lie within them.
                Assert.InRange(now, before.Ticks, after.Ticks);
                DateTime parts = new DateTime(int.Parse(p.Global("vy")), int.Parse(p.Global("vm")), int.Parse(p.Global("vd")),
                    int.Parse(p.Global("vh")), int.Parse(p.Global("vmi")), int.Parse(p.Global("vs")));
                // The parts carry whole seconds only, so the lower bound drops the fraction of
                // before: 12:00:00.7 becomes 12:00:00.0.
                Assert.InRange(parts, before.AddTicks(-before.Ticks % TimeSpan.TicksPerSecond), after);

                Assert.Equal(new DateTime(2024, 3, 15).Ticks.ToString(), p.Global("t"));
                Assert.Equal("03/15/2024", p.Global("vdate"));
                // 15 March 2024 is day 31 + 29 + 15 = 75 of that leap year, and DateDayOfWeek
                // gives the day's name.
                Assert.Equal("2024-3-15 75 Friday", p.Global("vparts"));
                // DateAdd adds years, months, then days: 2024-03-15 plus 1 year is 2025-03-15,
                // plus 2 months is 2025-05-15, plus 20 days is 2025-06-04.
                Assert.Equal(new DateTime(2025, 6, 4).Ticks.ToString(), p.Global("t2"));
                Assert.Equal("04.06.2025", p.Global("vdate2"));
                // After DateFormat("dd.mm.yyyy"), "04.06.2025" parses as 4 June, equal to t2, so
                // the difference is 0; "06/04/2025" no longer parses and yields 0.
                Assert.Equal("0", p.Global("vback"));
                Assert.Equal("0", p.Global("vbad"));

                Assert.Equal(DateTime.Today.AddHours(13).AddMinutes(45).Ticks.ToString(), p.Global("tt"));
                // The time parts are not zero-padded, so 13:45 gives "13:45:0".
                Assert.Equal("13:45:0", p.Global("vtparts"));
                // 13:45 plus 1:20:30 is 15:05:30; the default format shows hours and minutes only,
                // and after TimeFormat the seconds appear as well.
                Assert.Equal("15:05", p.Global("vtime"));
                Assert.Equal("15:05:30", p.Global("vtime2"));
                Assert.Equal("0", p.Global("vtbad"));
            }
        }

        [Fact]
        public void OtherKeywordsDoWhatTheySay()
        {
            // Uses the empty constructor so make.sh can be written into the program's folder
            // before the listing starts.
            Program p = new Program();
            try
            {
                File.WriteAllText(Path.Combine(p.dir, "make.sh"), "#!/bin/sh\necho \"$@\" > \"$(dirname \"$0\")/out2.txt\"\n");
                // Marks the script executable; without it Shell cannot launch make.sh from the
                // program's folder.
                Process.Start("chmod", "+x " + Path.Combine(p.dir, "make.sh")).WaitForExit();
                p.Start(@"
> G:sub V:app_start
#   vnull1 = IsNull(B4PObject(5)) : form1.Show : vnull2 = IsNull(B4PObject(5))
> V[asg,glob]:vnull1 G:= K:isnull O:( K:b4pobject O:( N[imm]:5 O:) O:)
> C:form1 G:. P:show
> V[asg,glob]:vnull2 G:= K:isnull O:( K:b4pobject O:( N[imm]:5 O:) O:)
#   vrgb = RGB(255, 128, 0) : SetTransparentColor(0, 255, 0) : vcppc = CPPC : SIP(True)
> V[asg,glob]:vrgb G:= K:rgb O:( N[imm]:255 G:, N[imm]:128 G:, N[imm]:0 O:)
> K:settransparentcolor O:( N[imm]:0 G:, N[imm]:255 G:, N[imm]:0 O:)
> V[asg,glob]:vcppc G:= K:cppc
> K:sip O:( T[imm]:True O:)
#   Shell(""sh"", ""-c 'echo shell > DIR/out1.txt'"") : Shell(""make.sh"", ""one two"")   (sh is not in the program's folder)
> K:shell O:( T[imm]:sh G:, T[imm]:""-c 'echo shell > DIR/out1.txt'"" O:)
> K:shell O:( T[imm]:make.sh G:, T[imm]:""one two"" O:)
#   t1 = Now : Sleep(300) : vslept = Now - t1
> V[asg,glob]:t1 G:= K:datenow
> K:sleep O:( N[imm]:300 O:)
> V[asg,glob]:vslept G:= K:datenow O:- V[glob]:t1
#   timer1.Enabled = True : Sleep(100) : vbefore = vticked : DoEvents : vafter = vticked
> C[asg]:timer1 G:. P:enabled G:= T[imm]:true
> K:sleep O:( N[imm]:100 O:)
> V[asg,glob]:vbefore G:= V[imm,glob]:vticked
> K:doevents
> V[asg,glob]:vafter G:= V[imm,glob]:vticked
#   WaitCursor(True) : B4PObject(4)
> K:waitcursor O:( T[imm]:True O:)
> K:b4pobject O:( N[imm]:4 O:)
> G:""end sub""

# Sub Timer1_Tick: vticked = 1 : timer1.Enabled = False
> G:sub V:timer1_tick
> V[asg,glob]:vticked G:= N[imm]:1
> C[asg]:timer1 G:. P:enabled G:= T[imm]:false
> G:""end sub""

# Sub Ask: vans = Msgbox(""Save the file?"", ""Editor"", cMsgboxYesNo, cMsgboxQuestion)   Sub Hello: vok = Msgbox(""Hello"")
> G:sub V:ask
> V[asg,glob]:vans G:= K:msgbox O:( T[imm]:""Save the file?"" G:, T[imm]:Editor G:, N[imm]:4 G:, N[imm]:32 O:)
> G:""end sub""
> G:sub V:hello
> V[asg,glob]:vok G:= K:msgbox O:( T[imm]:Hello O:)
> G:""end sub""

# Sub Beep: Sound(""ding.wav"")
> G:sub V:beep
> K:sound O:( T[imm]:ding.wav O:)
> G:""end sub""

# Sub NoWait: WaitCursor(False)
> G:sub V:nowait
> K:waitcursor O:( T[imm]:False O:)
> G:""end sub""

design form s:form1 s:Keywords s:"""" c:#FFFFFF
design timer s:form1 s:timer1 i:0 i:0 s:50
".Replace("DIR", p.dir));
                // IsNull of B4PObject(5) is checked twice: true before form1.Show runs and false
                // after it.
                Assert.Equal("true", p.Global("vnull1"));
                Assert.Equal("false", p.Global("vnull2"));
                Assert.Equal(Color.FromArgb(255, 128, 0).ToArgb().ToString(), p.Global("vrgb"));
                Assert.Equal(Color.FromArgb(0, 255, 0), p.cr.TransColor);
                Assert.Equal("false", p.Global("vcppc"));
                Assert.InRange(double.Parse(p.Global("vslept"), CultureInfo.InvariantCulture), 2900000, 30000000);   // Mono's Sleep(300) may end a little before the clock shows 300 ms
                // The timer cannot tick while Sleep holds the UI thread, so vbefore copies the
                // still-unset vticked as an empty string; DoEvents lets the tick run, giving 1.
                Assert.Equal("", p.Global("vbefore"));
                Assert.Equal("1", p.Global("vafter"));
                // Cursor.Current is read on the UI thread, where WaitCursor(True) set it.
                Assert.Equal(Cursors.WaitCursor, Program.Ui(() => Cursor.Current));
                Assert.Equal(p.dir, p.cr.returnObject);
                // Shell does not wait for its processes, so this polls for both files for up to
                // 100 × 50 ms = 5 s, then waits a little more so the files' writes are complete.
                for (int i = 0; i < 100 && !(File.Exists(Path.Combine(p.dir, "out1.txt")) && File.Exists(Path.Combine(p.dir, "out2.txt"))); i++)
                    Thread.Sleep(50);
                Thread.Sleep(100);
                Assert.Equal("shell\n", File.ReadAllText(Path.Combine(p.dir, "out1.txt")));
                Assert.Equal("one two\n", File.ReadAllText(Path.Combine(p.dir, "out2.txt")));

                // Answering No makes Msgbox return DialogResult.No as a number; the title and the
                // question come back as "title|text".
                Assert.Equal("Editor|Save the file?", Program.Answer("No", () => Run(p, "ask")));
                Assert.Equal(((int)DialogResult.No).ToString(), p.Global("vans"));
                // A one-argument Msgbox has an empty title and returns 1, the value of
                // DialogResult.OK.
                Assert.Equal("|Hello", Program.Answer("OK", () => Run(p, "hello")));
                Assert.Equal("1", p.Global("vok"));

                // No message box may open for Sound; instead the native sound call reports on
                // standard error, which is captured here.
                string err = StdErr(Path.Combine(Path.GetTempPath(), "dbasic-stderr-" + Guid.NewGuid().ToString("N")), () => Assert.Null(Program.Answer("No", () => Run(p, "beep"))));
                // The file name is resolved against the program's folder before it is played.
                Assert.Contains("PlaySound: " + Path.Combine(p.dir, "ding.wav") + " flags 0x20001", err);

                Run(p, "nowait");
                Assert.Equal(Cursors.Default, Program.Ui(() => Cursor.Current));
            }
            finally { p.Dispose(); }
        }

        [Fact]
        public void AppCloseEndsTheProgramWithOrWithoutAForm()
        {
            bool ended;
            // The timer ticks 50 ms after form1 shows, and its handler calls AppClose from inside
            // the program's own message loop.
            CRunner cr = RunAlone(@"
# Sub App_Start: form1.Show : timer1.Enabled = True
> G:sub V:app_start
> C:form1 G:. P:show
> C[asg]:timer1 G:. P:enabled G:= T[imm]:true
> G:""end sub""
# Sub Timer1_Tick: AppClose : vclosed = 1
> G:sub V:timer1_tick
> K:appclose
> V[asg,glob]:vclosed G:= N[imm]:1
> G:""end sub""
design form s:form1 s:Closing s:"""" c:#FFFFFF
design timer s:form1 s:timer1 i:0 i:0 s:50
", out ended);
            Assert.True(ended);
            Assert.True(cr.blnQuitFlag);
            // AppClose disposes every control, leaving the table empty.
            Assert.Equal(0, cr.htControls.Count);
            // The assignment after AppClose never runs, so the global is absent.
            Assert.Null(cr.globals.Reg["vclosed"]);

            cr = RunAlone(@"
# Sub App_Start: AppClose : vclosed = 1   (no form was shown)
> G:sub V:app_start
> K:appclose
> V[asg,glob]:vclosed G:= N[imm]:1
> G:""end sub""
design form s:form1 s:Closing s:"""" c:#FFFFFF
", out ended);
            // With no loop of its own, the thread's quit goes to Mono's shared parking window, whose messages the
            // harness's thread takes: let it take this one now, or a later test's message box closes on it.
            Program.Pump(() => false, 300);
            // Here the thread ended without Application.Run, since ended is true and the same
            // shutdown checks pass.
            Assert.True(ended);
            Assert.True(cr.blnQuitFlag);
            Assert.Equal(0, cr.htControls.Count);
            Assert.Null(cr.globals.Reg["vclosed"]);
        }
    }
}
