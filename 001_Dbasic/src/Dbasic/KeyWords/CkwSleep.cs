/*
 * Evaluates a millisecond count, truncated to int, and blocks the calling thread for that long; a
 * count of 0 only gives up the rest of the time slice.
 */
using System.Threading;

namespace Dbasic.KeyWords
{
    public class CkwSleep : CkeyWords
    {
        public CkwSleep(CRunner CRunner)
            : base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            place.WordI++;
            Thread.Sleep((int)rr.vDouble);
            return new MethodReturn(place);
        }
    }
}
