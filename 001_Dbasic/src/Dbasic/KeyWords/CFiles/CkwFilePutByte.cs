/*
 * Writes one byte at a given position of a random-access connection. It takes the connection name,
 * the position and the byte value.
 */
using System.IO;

namespace Dbasic.KeyWords.CFiles
{
    public class CkwFilePutByte : CkeyWords
    {
        public CkwFilePutByte(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            string fileIO = CRunner.nextWord(true, ref place).Value;
            place.WordI++;
            RunReturn returnValue = CRunner.RunCode(place, false, true, ref locals);
            place = returnValue.place;
            // The seek counts from the start of the file, so a position beyond the current end
            // extends the file when the byte is written.
            long lngPosition = (long)returnValue.vDouble;
            place.WordI++;
            returnValue = CRunner.RunCode(place, false, true, ref locals);
            place = returnValue.place;
            place.WordI++;
            var fs = (FileStream)CRunner.htStreams[fileIO];
            fs.Seek(lngPosition, SeekOrigin.Begin);
            // The value is cast from double, which drops any fraction, so 65.9 writes 65.
            fs.WriteByte((byte)returnValue.vDouble);
            return new MethodReturn(place);
        }
    }
}
