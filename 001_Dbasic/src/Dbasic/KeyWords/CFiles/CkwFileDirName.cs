/*
 * Returns the directory part of a path string without touching the disk or applying
 * CRunner.b4pDir.
 */
using System.IO;

namespace Dbasic.KeyWords.CFiles
{
    public class CkwFileDirName : CkeyWords
    {
        public CkwFileDirName(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn returnValue = CRunner.RunCode(place, true, true, ref locals);
            place = returnValue.place;
            place.WordI++;
            // For example, a\b\c.txt yields a\b, and a bare file name yields an empty string.
            return new MethodReturn(place, Path.GetDirectoryName(returnValue.vString), 0);
        }
    }
}
