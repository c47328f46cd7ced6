/*
 * Writes one line to a named stream. The first word is the stream name, used as the key into the
 * runner's stream table. The following expression is evaluated as a string and written with a line
 * terminator. The keyword returns no value.
 */
using Dbasic;

namespace Dbasic.KeyWords.CFiles
{
    public class CkwFileWrite : CkeyWords
    {
        public CkwFileWrite(CRunner CRunner):base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            string lname = this.CRunner.nextWord(true,ref place).Value;
            place.WordI++;
            RunReturn rr = this.CRunner.RunCode(place,true,true,ref locals);
            place = rr.place;
            place.WordI++;
            System.IO.StreamWriter sw = (System.IO.StreamWriter)this.CRunner.htStreams[lname];
            sw.WriteLine(rr.vString);
            return new MethodReturn(place);
        }
    }
}
