/*
 * Evaluates a path string and returns the text true or false, telling whether that directory
 * exists under CRunner.b4pDir.
 */
using System;
using System.IO;

namespace Dbasic.KeyWords.CFiles
{
    public class CkwDirExist : CkeyWords
    {
        public CkwDirExist(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn returnValue = CRunner.RunCode(place, true, true, ref locals);
            place = returnValue.place;
            place.WordI++;
            // ToLower turns the .NET spelling True/False into lowercase, matching literals such as
            // the false that CkwFileCopy tests.
            return new MethodReturn(place, Directory.Exists(Path.Combine(CRunner.b4pDir, returnValue.vString)).ToString(CRunner.cul).ToLower(), 0);
        }
    }
}
