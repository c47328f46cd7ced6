using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Dbasic;
using Dbasic.EnhancedControls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dbasic.Tests
{
    // Runs a compiled program the way B4PDesktop.Class1.Main does, on the one thread that owns all WinForms work.
    public class Program : IDisposable
    {
        /// <summary>
        /// Every WinForms action of every test goes through this queue and runs in order on a
        /// single STA thread.
        /// </summary>
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        /// <summary>
        /// The static initializer starts this thread once for the whole test run. All programs
        /// share it.
        /// </summary>
        static readonly Thread uiThread = StartUiThread();

        public CRunner cr;
        public readonly string dir;

        static Thread StartUiThread()
        {
            // GetConsumingEnumerable blocks while the queue is empty. Adding is never completed,
            // so this loop never ends.
            Thread t = new Thread(() => { foreach (Action a in queue.GetConsumingEnumerable()) a(); });
            // Background, so the test process can exit while this thread waits for work.
            t.IsBackground = true;
            // WinForms needs STA for message boxes and other COM-backed parts.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            return t;
        }

        // Runs f on the UI thread and hands back its result or its exception.
        public static T Ui<T>(Func<T> f)
        {
            // A queued action that calls Ui again would wait for itself forever, so it runs
            // directly instead.
            if (Thread.CurrentThread == uiThread)
                return f();
            T result = default(T);
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                queue.Add(() =>
                {
                    // Catching here keeps the shared thread alive for later tests.
                    try { result = f(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                throw new TargetInvocationException(error);
            return result;
        }

        public static void Ui(Action a)
        {
            Ui<object>(() => { a(); return null; });
        }

        // Compiles the listing with the IDE stand-in and starts it: Sub Globals, then App_Start.
        public Program(string listing, params string[] args)
        {
            dir = Path.Combine(Path.GetTempPath(), "dbasic-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Start(listing, args);
        }

        // A program whose folder (CRunner.b4pDir) is prepared by the test before it starts.
        public Program()
        {
            dir = Path.Combine(Path.GetTempPath(), "dbasic-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
        }

        public void Start(string listing, params string[] args)
        {
            Start(B4PCompiler.ListingCompiler.Compile(listing), args);
        }

        public void Start(byte[] compiled, params string[] args)
        {
            Ui(() =>
            {
                cr = new CRunner();
                // Fresh tables for each program. The program's arguments appear as its array
                // "args".
                cr.globals.Arrays = new Hashtable();
                cr.globals.Reg = new Hashtable();
                cr.globals.Arrays.Add("args", args);
                // b4pDir is static, so only one program's folder holds at a time. Tests therefore
                // run one after another.
                CRunner.b4pDir = dir;
                cr.alFormsDisplayOrder = new ArrayList();
                cr.CBuildDesigner = new CBuildDesigner(cr);
                cr.CBuildDesigner.OpenCompiled3(new MemoryStream(compiled));
                // Lets messages posted during start-up run before the test reads any state.
                Application.DoEvents();
            });
        }

        public object Control(string name)
        {
            return Ui(() => ((WrapControl)cr.htControls[name]).control);
        }

        public T Control<T>(string name)
        {
            return (T)Control(name);
        }

        public string Global(string name)
        {
            return (string)cr.globals.Reg[name];
        }

        public string[] Array(string name)
        {
            return (string[])cr.globals.Arrays[name];
        }

        // Lets the UI thread run its messages (timers, and events that other threads hand to it with
        // Control.Invoke, which waits for this thread) until done() or ms have passed.
        public static void Pump(Func<bool> done, int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            // Each round takes at least 10 ms, so done() is checked about every 10 ms.
            while (!done() && DateTime.Now < end)
                Ui(() => { Application.DoEvents(); Thread.Sleep(10); });
        }

        // Runs a on the UI thread, then lets the queued window messages run.
        public void Do(Action a)
        {
            Ui(() => { a(); Application.DoEvents(); });
        }

        // Runs a and answers the message box that it opens with the button named answer.
        // Returns the box's title and text ("title|text"), or null when no box opened.
        public static string Answer(string answer, Action a)
        {
            List<string> seen = AnswerAll(answer, a);
            return seen.Count == 0 ? null : seen[0];
        }

        // Runs a and answers every message box that it opens with the button named answer; returns their
        // titles and texts ("title|text") in the order they opened.
        public static List<string> AnswerAll(string answer, Action a)
        {
            List<string> seen = new List<string>();
            Ui(() =>
            {
                HashSet<Form> done = new HashSet<Form>();
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                // This WinForms timer still fires while a message box runs its own modal loop
                // inside a().
                timer.Interval = 50;
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms)
                    {
                        // Add returns false for a box already recorded, so a box still open at the
                        // next tick is not recorded twice.
                        if (!f.GetType().FullName.Contains("MessageBox") || !done.Add(f))
                            continue;
                        // If the field is absent, the text is recorded as "".
                        FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        seen.Add(f.Text + "|" + (text == null ? "" : (string)text.GetValue(f)));
                        foreach (System.Windows.Forms.Control c in f.Controls)
                            if (c is Button && c.Text.Replace("&", "") == answer)
                            {
                                ((Button)c).PerformClick();
                                // At most one box is answered per tick. The next box opened is
                                // handled 50 ms later.
                                return;
                            }
                    }
                };
                timer.Start();
                // The finally stops the timer even when a throws, so it cannot answer boxes of a
                // later call.
                try { a(); Application.DoEvents(); }
                finally { timer.Stop(); timer.Dispose(); }
            });
            return seen;
        }

        public void Dispose()
        {
            Ui(() =>
            {
                if (cr != null)
                {
                    // The flag is set before the forms are disposed.
                    cr.blnQuitFlag = true;
                    // The loop walks a copy, since disposing a form may change htControls while it
                    // is being walked.
                    if (cr.htControls != null)
                        foreach (DictionaryEntry de in new Hashtable(cr.htControls))
                            if (((WrapControl)de.Value).control is Form)
                                ((Form)((WrapControl)de.Value).control).Dispose();
                }
                Application.DoEvents();
            });
            // Failures are ignored, for example a file that a child process still holds open.
            try { Directory.Delete(dir, true); } catch { }
        }
    }
}
