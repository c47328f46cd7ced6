/*
 * Evaluates a file path relative to the program directory and returns that file's length in bytes
 * as a string, formatted with the runner's culture.
 */
using System.IO;

using Dbasic;

namespace Dbasic.KeyWords.CFiles
{
    public class CkwFileSize : CkeyWords
    {
        public CkwFileSize(CRunner CRunner):base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = this.CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;
            place.WordI++;
            FileInfo fi = new FileInfo(Path.Combine(CRunner.b4pDir, rr.vString));
            return new MethodReturn(place, fi.Length.ToString(CRunner.cul), 0);
        }
    }
}
