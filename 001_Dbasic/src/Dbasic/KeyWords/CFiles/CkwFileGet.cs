/*
 * Reads from a random-access connection at a byte position. With a byte count it returns those
 * bytes decoded as text; without one it reads 8 bytes and returns them as a double. The connection
 * must hold a FileStream, as the cast requires. Each read seeks from the start of the file, so a
 * call does not depend on earlier positions.
 */
using System;
using System.IO;
using System.Text;

namespace Dbasic.KeyWords.CFiles
{
    public class CkwFileGet : CkeyWords
    {
        public CkwFileGet(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            string fileIO = CRunner.nextWord(true, ref place).Value;
            place.WordI++;
            RunReturn returnValue = CRunner.RunCode(place, false, true, ref locals);
            place = returnValue.place;
            // The position is truncated toward zero, so 10.7 seeks to byte 10.
            long lngPosition = (long)returnValue.vDouble;
            var fs = (FileStream)CRunner.htStreams[fileIO];
            if (CRunner.nextWord(true, ref place).Value == ",")
            {
                returnValue = CRunner.RunCode(place, false, true, ref locals);
                place = returnValue.place;
                place.WordI++;
                var iNumberOfBytes = (int)returnValue.vDouble;
                var tmpBytes = new byte[iNumberOfBytes];
                fs.Seek(lngPosition, SeekOrigin.Begin);
                int bytesRead = fs.Read(tmpBytes, 0, tmpBytes.Length);
                // Decoding stops at bytesRead, so a request for 20 bytes with only 5 left returns
                // just those 5 as text.
                return new MethodReturn(place, CRunner.ae.GetString(tmpBytes, 0, bytesRead), 0);
            }
            var buffer = new byte[8];
            fs.Seek(lngPosition, SeekOrigin.Begin);
            fs.Read(buffer, 0, 8);
            // BitConverter reads the 8 bytes in the machine's byte order, matching what CkwFilePut
            // writes with GetBytes.
            return new MethodReturn(place, BitConverter.ToDouble(buffer, 0).ToString(CRunner.cul), 0);
        }
    }
}
