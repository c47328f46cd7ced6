/*
 * Starts the desktop runner. It reads the program embedded as manifest resource B4PDesktop.n.b4p,
 * gives a new CRunner empty global tables with the command-line arguments stored under "args",
 * loads the stream through CBuildDesigner, and runs the shown form when a main form exists.
 */
using Dbasic.Other;
using System.Reflection;
using System.IO;
using System.Collections;
using Dbasic;
using System.Windows.Forms;

namespace B4PDesktop
{
    class Class1
    {
        [System.STAThread]
        static void Main(string[] args)
        {
            //load the B4P here and run
            Assembly asm = Assembly.GetExecutingAssembly();
            Stream s = asm.GetManifestResourceStream("B4PDesktop.n.b4p");

            CRunner cr = new CRunner();
            cr.globals.Arrays = new Hashtable();
            cr.globals.Reg = new Hashtable();
            cr.globals.Arrays.Add("args", args);
            CRunner.b4pDir = Dbasic.CReturnPath.AppPath();
            cr.alFormsDisplayOrder = new ArrayList();
            cr.CBuildDesigner = new CBuildDesigner(cr);

            cr.CBuildDesigner.OpenCompiled3(s);
            if (cr.mainForm != null)
                Application.Run(cr.shownForm);
        }
    }
}
