/*
 * Starts an external process. The program is first looked for under CRunner.b4pDir, and the name
 * is used as given when no such file exists there. The second argument is the argument string, and
 * the Process handle is disposed at once without waiting.
 */
using System.IO;
using System.Diagnostics;

namespace Dbasic.KeyWords
{
    public class CkwShell : CkeyWords
    {
        public CkwShell(CRunner CRunner)
            : base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;
            place.WordI++;

            string cmd = Path.Combine(CRunner.b4pDir, rr.vString);
            if (!File.Exists(cmd))
            {
                cmd = rr.vString;
            }

            rr = CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;
            place.WordI++;

            string args = rr.vString;

            Process.Start(cmd, args)?.Dispose();

            return new MethodReturn(place);
        }
    }
}
