/*
 * Returns the file-name part of a path string, extension included, without disk access or
 * CRunner.b4pDir.
 */
using System.IO;

namespace Dbasic.KeyWords.CFiles
{
    public class CkwFileName : CkeyWords
    {
        public CkwFileName(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn returnValue = CRunner.RunCode(place, true, true, ref locals);
            place = returnValue.place;
            place.WordI++;
            // For example, a\b\c.txt gives c.txt, and a path ending in a separator gives an empty
            // string.
            return new MethodReturn(place, Path.GetFileName(returnValue.vString), 0);
        }
    }
}
