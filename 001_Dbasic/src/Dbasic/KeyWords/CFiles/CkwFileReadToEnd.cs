/*
 * Implements a keyword that takes a stream name, looks up its StreamReader in the runner's shared
 * stream table, and returns everything still unread in that stream as one string.
 */
using Dbasic;

namespace Dbasic.KeyWords.CFiles
{
    public class CkwFileReadToEnd : CkeyWords
    {
        public CkwFileReadToEnd(CRunner CRunner):base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            string name = this.CRunner.nextWord(true,ref place).Value;
            place.WordI++;
            System.IO.StreamReader sr = (System.IO.StreamReader)this.CRunner.htStreams[name];
            return new MethodReturn(place, sr.ReadToEnd(), 0);
        }
    }
}
