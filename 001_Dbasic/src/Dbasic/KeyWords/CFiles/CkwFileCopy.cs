/*
 * Copies one file to another, both named relative to CRunner.b4pDir. An optional third argument
 * controls whether an existing target is replaced.
 */
using System.IO;

namespace Dbasic.KeyWords.CFiles
{
    public class CkwFileCopy : CkeyWords
    {
        public CkwFileCopy(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn returnValue = CRunner.RunCode(place, true, true, ref locals);
            place = returnValue.place;
            string fileNameOne = returnValue.vString;
            place.WordI++;
            returnValue = CRunner.RunCode(place, true, true, ref locals);
            place = returnValue.place;
            string fileNameTwo = returnValue.vString;
            // Overwriting is on by default and is turned off only by the exact strings false or 0.
            // Any other value, such as False or no, leaves it on.
            bool blnOverWrite = true;
            if (CRunner.nextWord(true, ref place).Value == ",")
            {
                returnValue = CRunner.RunCode(place, true, true, ref locals);
                place = returnValue.place;
                place.WordI++;
                if (returnValue.vString == "false" || returnValue.vString == "0")
                {
                    blnOverWrite = false;
                }
            }
            // With overwrite off, File.Copy throws IOException if the target already exists.
            File.Copy(Path.Combine(CRunner.b4pDir, fileNameOne), Path.Combine(CRunner.b4pDir, fileNameTwo),
                      blnOverWrite);
            return new MethodReturn(place);
        }
    }
}
