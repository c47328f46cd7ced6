/*
 * Writes at a byte position of a random-access connection: either a string encoded with
 * CRunner.ae, or a double as 8 raw bytes. The arguments are the connection name, the position, a
 * true or false word that chooses text or number, and the value.
 */
using System;
using System.IO;
using System.Text;

namespace Dbasic.KeyWords.CFiles
{
    public class CkwFilePut : CkeyWords
    {
        public CkwFilePut(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            Word nameWord = CRunner.nextWord(true, ref place);
            string fileIO = nameWord.Value;
            place.WordI++;
            RunReturn returnValue = CRunner.RunCode(place, false, true, ref locals);
            place = returnValue.place;
            // Fractional positions are truncated, so 3.9 writes at byte 3.
            long lngPosition = (long)returnValue.vDouble;
            place.WordI++;
            nameWord = CRunner.nextWord(true, ref place);
            string putType = nameWord.Value;
            place.WordI++;
            var fs = (FileStream)CRunner.htStreams[fileIO];
            // Only the lowercase words true and false are recognised; any other word writes
            // nothing.
            switch (putType)
            {
                case "true":
                    returnValue = CRunner.RunCode(place, true, true, ref locals);
                    place = returnValue.place;
                    place.WordI++;
                    // The string's byte length depends on the encoding, so a later FileGet needs
                    // that same count to read it back.
                    byte[] strBytes = CRunner.ae.GetBytes(returnValue.vString);
                    fs.Seek(lngPosition, SeekOrigin.Begin);
                    fs.Write(strBytes, 0, strBytes.Length);
                    break;
                case "false":
                    returnValue = CRunner.RunCode(place, false, true, ref locals);
                    place = returnValue.place;
                    place.WordI++;
                    // For example, 1.5 becomes 8 bytes, which FileGet without a count turns back
                    // into 1.5.
                    byte[] tmp = BitConverter.GetBytes(returnValue.vDouble);
                    fs.Seek(lngPosition, SeekOrigin.Begin);
                    fs.Write(tmp, 0, tmp.Length);
                    break;
            }
            return new MethodReturn(place);
        }
    }
}
