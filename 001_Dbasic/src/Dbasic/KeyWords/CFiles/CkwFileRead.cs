/*
 * Reads the next line from a text connection opened in reader mode and returns it as a string.
 */
using System.IO;

namespace Dbasic.KeyWords.CFiles
{
    public class CkwFileRead : CkeyWords
    {
        public CkwFileRead(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            string fileIO = CRunner.nextWord(true, ref place).Value;
            place.WordI++;
            var sr = (StreamReader)CRunner.htStreams[fileIO];
            // At the end of the file ReadLine yields null, which is turned into the marker @eof@
            // that scripts can test for.
            string strLine = sr.ReadLine() ?? "@eof@";
            return new MethodReturn(place, strLine, 0);
        }
    }
}
