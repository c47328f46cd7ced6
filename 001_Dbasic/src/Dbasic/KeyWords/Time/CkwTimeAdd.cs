/*
 * Evaluates a tick count and then hour, minute and second offsets, each truncated, and returns the
 * shifted moment as a tick count in text.
 */
using System;

namespace Dbasic.KeyWords.Time
{
    public class CkwTimeAdd : CkeyWords
    {
        public CkwTimeAdd(CRunner CRunner)
            : base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            long l = (long)rr.vDouble;
            int h;
            place.WordI++;

            rr = CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            place.WordI++;
            h = (int)rr.vDouble;

            int m;
            rr = CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            place.WordI++;
            m = (int)rr.vDouble;

            int s;
            rr = CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            place.WordI++;
            s = (int)rr.vDouble;

            // Offsets may be negative and are applied as hours, then minutes, then seconds. For
            // example, 1, 30, -60 adds 89 minutes, which is 53,400,000,000 ticks; a result outside
            // DateTime's range throws.
            DateTime dt = new DateTime(l);
            dt = dt.AddHours(h);
            dt = dt.AddMinutes(m);
            dt = dt.AddSeconds(s);

            return new MethodReturn(place, dt.Ticks.ToString(CRunner.cul), 0);
        }
    }
}
