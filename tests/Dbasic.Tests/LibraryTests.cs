/*
 * Checks that a compiled listing can load a .NET library, create objects of its classes, call
 * their methods, read and set their fields and properties, pass controls and ArrayLists to them by
 * name, and run event subs for events raised on the objects' own threads. WithTally builds
 * Tally.dll into the program's folder before the listing starts, because the listing's library
 * line loads it from there. The speech test copies SpeechLibDesktop and SpeechLib into that folder
 * and sends the WAV output to a wav subfolder. It then judges the speech by those files and by a
 * log that the event subs write. Program.Answer answers any message box that the wrapped call
 * opens and returns the box's text, or null when no box opens.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Dbasic;
using Dbasic.EnhancedControls;
using Xunit;

namespace Dbasic.Tests
{
    public class LibraryTests
    {
        // The program's own library for what SpeechLibDesktop lacks: constructor arguments, fields,
        // control and ArrayList arguments, events raised on threads of its own, and two classes of one
        // short name. Compiled into the program's folder as Tally.dll.
        const string TallySource = @"
using System; using System.Collections; using System.Windows.Forms;
namespace Parts { public class Part { } }
namespace Spares { public class Part { } }
public class Tally : IDisposable
{
    public event EventHandler Done;
    public void Start() { new System.Threading.Thread(() => { try { Done(new object[] { this, ""Done"" }, null); } catch { } }).Start(); }
    public int Total;
    public string Owner = """";
    Control shown;
    public Tally() { }
    public Tally(int start, string owner) { Total = start; Owner = owner; }
    public int Add(int n) { Total += n; return Total; }
    public double Scale { get; set; }
    public bool Big { get { return Total > 12; } }
    public string Put(Control c, string text) { shown = c; c.Text = text; return c.GetType().Name; }
    public string Join(ArrayList items, string sep) { return string.Join(sep, (string[])items.ToArray(typeof(string))); }
    public void Dispose() { if (shown != null) shown.Text += "" (disposed)""; }
}";

        /// <summary>
        /// Creates a Program only to get its folder p.dir and compiles TallySource to
        /// p.dir/Tally.dll. The build references System and System.Windows.Forms because Tally uses
        /// ArrayList and Control. The program is returned unstarted; the caller passes the listing
        /// to Start.
        /// </summary>
        static Program WithTally()
        {
            Program p = new Program();
            CompilerParameters cp = new CompilerParameters(new[] { "System.dll", "System.Windows.Forms.dll" },
                Path.Combine(p.dir, "Tally.dll"));
            CompilerResults cr = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(cp, TallySource);
            // Joins every compiler error into the message, so a failed build shows why it failed.
            Assert.False(cr.Errors.HasErrors, string.Join("\n", cr.Errors.Cast<CompilerError>()));
            return p;
        }

        /// <summary>
        /// form1 and label1 give Put a real control to write to, and they give Dispose a visible
        /// place to leave its mark.
        /// </summary>
        const string Form = @"
design form s:form1 s:Lib s:"""" c:#FFFFFF
design label s:form1 s:label1 i:20 i:30 i:190 i:24 s:"""" c:#FFFFFF c:#000000 b:1 b:1 f:9
";

        [Fact]
        public void ProgramCreatesLibraryObjectsCallsThemAndDisposesThem()
        {
            // t1 is declared in the listing, and t2 only comes into being at run time through
            // AddObject. New2(10, "Ann") reaches the constructor that sets Total and Owner, and
            // New1 reaches the constructor with no arguments.
            string listing = Form + @"
library Tally.dll
object t1:Tally
# Sub App_Start
> G:sub V:app_start
#   Form1.Show
> C:form1 G:. P:show
#   t1.New2(10, ""Ann"")
> C[asg]:t1 G:. P:new2 G:( N[imm]:10 G:, T[imm]:Ann G:)
#   AddObject(""t2"", ""Tally"") : t2.New1
> K:addobject G:( T[imm]:t2 G:, T[imm]:Tally G:)
> C:t2 G:. P:new1
#   t1.Start : t2.Start : Sleep(300) : DoEvents   (both raise Done on their threads while the program sleeps)
> C:t1 G:. P:start
> C:t2 G:. P:start
> K:sleep G:( N[imm]:300 G:)
> K:doevents
#   t2.Total = t1.Add(5)
> C[asg]:t2 G:. P:total G:= C:t1 G:. P:add G:( N[imm]:5 G:)
#   sum = t2.Total + t1.Total
> V[asg,glob]:sum G:= C:t2 G:. P:total O:+ C:t1 G:. P:total
#   owner = t1.Owner
> V[asg,glob]:owner G:= C:t1 G:. P:owner
#   t1.Scale = 2.5 : scaled = t1.Scale * 2 : big = t1.Big
> C[asg]:t1 G:. P:scale G:= N[imm]:2.5
> V[asg,glob]:scaled G:= C:t1 G:. P:scale O:* N:2
> V[asg,glob]:big G:= C:t1 G:. P:big
#   kind = t2.Put(""Label1"", ""from the lib"")
> V[asg,glob]:kind G:= C:t2 G:. P:put G:( T[imm]:Label1 G:, T[imm]:""from the lib"" G:)
#   AddArrayList(""names"") : names.Add(""Ann"") : names.Add(""Bob"")
> K:addarraylist G:( T[imm]:names G:)
> C[asg]:names G:. P:add G:( T[imm]:Ann G:)
> C[asg]:names G:. P:add G:( T[imm]:Bob G:)
#   joined = t1.Join(""names"", "" + "")
> V[asg,glob]:joined G:= C:t1 G:. P:join G:( T[imm]:names G:, T[imm]:"" + "" G:)
#   t2.Dispose
> C:t2 G:. P:dispose
> G:""end sub""
# Sub t1_Done: done = done & Sender   (and t2_Done)
> G:sub V:t1_done
> V[asg,glob]:done G:= V[glob]:done O:& K:sender
> G:""end sub""
> G:sub V:t2_done
> V[asg,glob]:done G:= V[glob]:done O:& K:sender
> G:""end sub""
";
            using (Program p = WithTally())
            {
                // The OK answer sits inside the Yes answer, so an error box of either kind would
                // be answered and its text returned instead of null.
                Assert.Null(Program.Answer("Yes", () => Program.Answer("OK", () => p.Start(listing)))); // no box, of any kind
                // Each object raises Done once on its own thread, so the two subs may run in
                // either order; each sub appends Sender, which arrives as the object's name.
                Assert.Contains(p.Global("done"), new[] { "t1t2", "t2t1" });
                // t1 starts at 10 and Add(5) returns 15, which becomes t2.Total, so sum is 15 + 15
                // = 30.
                Assert.Equal("30", p.Global("sum"));
                Assert.Equal("Ann", p.Global("owner"));
                // Scale 2.5 times 2 gives 5, and Big is true because t1.Total is 15, which is
                // above 12.
                Assert.Equal("5", p.Global("scaled"));
                Assert.Equal("true", p.Global("big"));
                // The text "Label1" reached Put as the label control itself, whose type name Put
                // returned.
                Assert.Equal("CEnhancedLabel", p.Global("kind"));
                Assert.Equal("Ann + Bob", p.Global("joined"));
                // Put stored label1 in t2, so t2.Dispose appended " (disposed)" to the text Put
                // had set; Dispose also removed t2 from the runner's controls.
                Assert.Equal("from the lib (disposed)", p.Control<CEnhancedLabel>("label1").Text);
                Assert.False(p.cr.htControls.Contains("t2"));
            }
        }

        /// <summary>
        /// Runs one sub directly through the runner with an empty parameter table, looked up by its
        /// lower-case name. Any error box is answered Yes, so the program keeps running, and its
        /// text is returned, or null when no box opened.
        /// </summary>
        static string RunSub(Program p, string sub)
        {
            return Program.Answer("Yes", () => p.cr.StartSub((Place)p.cr.htSubs[sub], new Hashtable()));
        }

        [Fact]
        public void UnknownClassAndCallBeforeNewGiveTheirMessagesAndStopTheSub()
        {
            // NoClass asks for a class the library lacks, Count calls t1 before t1 is constructed,
            // and Create constructs t1 with the no-argument constructor.
            string listing = Form + @"
library Tally.dll
object t1:Tally
> G:sub V:app_start
> C:form1 G:. P:show
> G:""end sub""
# Sub NoClass: AddObject(""t2"", ""Tallies"") : after = ""reached""
> G:sub V:noclass
> K:addobject G:( T[imm]:t2 G:, T[imm]:Tallies G:)
> V[asg,glob]:after G:= T[imm]:reached
> G:""end sub""
# Sub Count: n = t1.Add(4)
> G:sub V:count
> V[asg,glob]:n G:= C:t1 G:. P:add G:( N[imm]:4 G:)
> G:""end sub""
# Sub Create: t1.New1
> G:sub V:create
> C:t1 G:. P:new1
> G:""end sub""
";
            using (Program p = WithTally())
            {
                p.Start(listing);
                // The failed AddObject stops the sub before after is set and leaves no t2 behind.
                Assert.Contains("Class name does not exist.", RunSub(p, "noclass"));
                Assert.Null(p.Global("after"));
                Assert.False(p.cr.htControls.Contains("t2"));

                Assert.Contains("Object must first be created using New method.", RunSub(p, "count"));
                Assert.Null(p.Global("n"));

                // Once Create has run, Count succeeds: Total starts at 0, so Add(4) gives n = 4.
                Assert.Null(RunSub(p, "create"));
                Assert.Null(RunSub(p, "count"));
                Assert.Equal("4", p.Global("n"));
            }
        }

        static string[] Wavs(string dir)
        {
            // Sorting by name gives the files a fixed order for comparing sizes; a missing folder
            // gives an empty array instead of an exception.
            return Directory.Exists(dir) ? Directory.GetFiles(dir, "speech_*.wav").OrderBy(f => f).ToArray() : new string[0];
        }

        // Peak sample of a 16-bit WAV file after its 44-byte header.
        static int Peak(string wav)
        {
            byte[] b = File.ReadAllBytes(wav);
            int peak = 0;
            // The i + 1 bound keeps each two-byte read inside the array and drops an odd trailing
            // byte. Casting to int before Math.Abs lets -32768 become 32768 without overflow.
            for (int i = 44; i + 1 < b.Length; i += 2)
                peak = Math.Max(peak, Math.Abs((int)BitConverter.ToInt16(b, i)));
            return peak;
        }

        /// <summary>
        /// speech talks three times: once with its defaults, once at Volume 25, and once
        /// asynchronously at voice 0 and rate 10. Voice = voices selects a voice past the last one,
        /// so the SaySync in between says nothing. The event subs log S at the start, w per word, .
        /// per sentence and E at the end. mute has no event subs, so its speech adds nothing to the
        /// log.
        /// </summary>
        const string Speech = @"
library SpeechLibDesktop.dll
object speech:SpeechLibDesktop
object mute:SpeechLibDesktop
design form s:form1 s:Speech s:"""" c:#FFFFFF
# Sub App_Start
> G:sub V:app_start
#   Form1.Show : speech.New1 : log = """"
> C:form1 G:. P:show
> C:speech G:. P:new1
> V[asg,glob]:log G:= T[imm]:""""
#   voices = speech.Voices : version = speech.DLLVersion
> V[asg,glob]:voices G:= C:speech G:. P:voices
> V[asg,glob]:version G:= C:speech G:. P:dllversion
#   speech.SaySync(""Hello world. How are you?"")
> C[asg]:speech G:. P:saysync G:( T[imm]:""Hello world. How are you?"" G:)
#   speech.Volume = 25 : speech.SaySync(""Hello world. How are you?"")
> C[asg]:speech G:. P:volume G:= N[imm]:25
> C[asg]:speech G:. P:saysync G:( T[imm]:""Hello world. How are you?"" G:)
#   speech.Voice = voices : speech.SaySync(""Not spoken."")   (no such voice)
> C[asg]:speech G:. P:voice G:= V[imm,glob]:voices
> C[asg]:speech G:. P:saysync G:( T[imm]:""Not spoken."" G:)
#   speech.Voice = 0 : speech.SpeechRate = 10 : speech.SayAsync(""Hello world. How are you?"")
> C[asg]:speech G:. P:voice G:= N[imm]:0
> C[asg]:speech G:. P:speechrate G:= N[imm]:10
> C[asg]:speech G:. P:sayasync G:( T[imm]:""Hello world. How are you?"" G:)
#   log = log & ""|""
> V[asg,glob]:log G:= V[glob]:log O:& T:|
> G:""end sub""
# Sub speech_StartedSpeaking : log = log & ""S""   (EndedWord w, EndedSentence ., EndedSpeaking E)
> G:sub V:speech_startedspeaking
> V[asg,glob]:log G:= V[glob]:log O:& T:S
> G:""end sub""
> G:sub V:speech_endedword
> V[asg,glob]:log G:= V[glob]:log O:& T:w
> G:""end sub""
> G:sub V:speech_endedsentence
> V[asg,glob]:log G:= V[glob]:log O:& T:.
> G:""end sub""
> G:sub V:speech_endedspeaking
> V[asg,glob]:log G:= V[glob]:log O:& T:E
> G:""end sub""
# Sub Quiet: mute.New1 : mute.SayAsync(""One."") : mute.SayAsync(""Two."") : mute.Dispose   (mute has no event subs)
> G:sub V:quiet
> C:mute G:. P:new1
> C[asg]:mute G:. P:sayasync G:( T[imm]:One. G:)
> C[asg]:mute G:. P:sayasync G:( T[imm]:Two. G:)
> C:mute G:. P:dispose
> G:""end sub""
";

        // Starts the listing with SpeechLibDesktop and the SpeechLib stand-in in the program's folder and runs
        // the steps, the WAV files going to its folder wav.
        internal static void StartWithSpeech(Program p, string listing, Action steps)
        {
            // Copies both DLLs from the test's output folder into the program's folder, where the
            // listing's library line finds them.
            foreach (string dll in new[] { "SpeechLibDesktop.dll", "SpeechLib.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dll), Path.Combine(p.dir, dll));
            // The variable is cleared in finally even when Start or the steps throw, so speech in
            // later tests doesn't write into this folder.
            Environment.SetEnvironmentVariable("SPEECHLIB_OUTPUT_DIR", Path.Combine(p.dir, "wav"));
            try
            {
                p.Start(listing);
                steps();
            }
            finally { Environment.SetEnvironmentVariable("SPEECHLIB_OUTPUT_DIR", null); }
        }

        [Fact]
        public void SpeechLibDesktopSpeaksWithItsSettingsAndRunsTheEventSubs()
        {
            using (Program p = new Program())
            {
                string wavDir = Path.Combine(p.dir, "wav");
                string[] wavs = null;
                StartWithSpeech(p, Speech, () =>
                {
                    // SayAsync returns at once, so app_start logs "|" before the third pass. The
                    // pump waits up to 30000 for that pass's events and its WAV file.
                    Program.Pump(() => p.Global("log").EndsWith("|Sww.www.E") && Wavs(wavDir).Length == 3, 30000);
                    wavs = Wavs(wavDir);
                    // Dispose drops the queued speech: at most the speech already begun is written
                    Assert.Null(RunSub(p, "quiet"));
                    // The condition is never true, so this only waits two seconds for mute's
                    // speech to be written or dropped.
                    Program.Pump(() => false, 2000);
                    Assert.InRange(Wavs(wavDir).Length, 3, 4);
                });

                Assert.Equal("Sww.www.ESww.www.E|Sww.www.E", p.Global("log"));
                // Counts the voices that the speech engine's command line lists, one line per
                // voice after a header line; speech.Voices must give the same count.
                Process es = Process.Start(new ProcessStartInfo("espeak-ng", "--voices") { UseShellExecute = false, RedirectStandardOutput = true });
                int espeakVoices = es.StandardOutput.ReadToEnd().Trim().Split('\n').Length - 1;
                es.WaitForExit();
                Assert.Equal(espeakVoices.ToString(), p.Global("voices"));
                Assert.Equal("1.1", p.Global("version"));
                // Only three files are expected, because the call with no such voice writes none.
                Assert.Equal(3, wavs.Length);
                long[] sizes = wavs.Select(f => new FileInfo(f).Length).ToArray();
                // Volume 25 instead of 100: the same sound, a quarter as loud; SpeechRate 10: faster, so shorter
                Assert.Equal(sizes[0], sizes[1]);
                // Volume scales only the amplitude, so a peak near 20000 at the default should
                // fall near 5000 at 25, giving a ratio of about 25; the 15 to 35 range allows
                // slack.
                Assert.InRange(Peak(wavs[1]) * 100 / Peak(wavs[0]), 15, 35);
                // Rate 10 speaks the same text faster, so the third file must be under two thirds
                // of the second.
                Assert.True(sizes[2] < sizes[1] * 2 / 3, sizes[2] + " vs " + sizes[1]);
            }
        }
    }
}
