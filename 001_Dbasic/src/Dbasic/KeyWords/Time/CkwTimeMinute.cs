/*
 * Evaluates a tick count, truncates it to long and returns the minute of that moment, 0 to 59, as
 * text. For example, 9,000,000,000 ticks is fifteen minutes and gives 15.
 */
using System;

namespace Dbasic.KeyWords.Time
{
    public class CkwTimeMinute : CkeyWords
    {
        public CkwTimeMinute(CRunner CRunner)
            : base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            long l = (long)rr.vDouble;
            place.WordI++;
            DateTime dt = new DateTime(l);
            return new MethodReturn(place, dt.Minute.ToString(CRunner.cul), 0);
        }
    }
}
