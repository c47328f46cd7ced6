/*
 * Implements a statement keyword that evaluates one string argument and creates that directory
 * under CRunner.b4pDir, along with any missing parent directories.
 */
using System.IO;

namespace Dbasic.KeyWords.CFiles
{
    public class CkwDirCreate : CkeyWords
    {
        public CkwDirCreate(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn returnValue = CRunner.RunCode(place, true, true, ref locals);
            place = returnValue.place;
            place.WordI++;
            // Path.Combine returns the argument unchanged when it is already rooted, so an
            // absolute path ignores b4pDir.
            Directory.CreateDirectory(Path.Combine(CRunner.b4pDir, returnValue.vString));
            return new MethodReturn(place);
        }
    }
}
