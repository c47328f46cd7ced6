/*
 * Parses the evaluated text exactly against CRunner.timeFormat and CRunner.cul and returns its
 * tick count as text. Any parse failure, such as text not matching the format, gives 0 instead of
 * raising an error.
 */
using System;

namespace Dbasic.KeyWords.Time
{
    public class CkwTimeParse : CkeyWords
    {
        public CkwTimeParse(CRunner CRunner)
            : base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;
            place.WordI++;
            DateTime dt;
            try
            {
                dt = DateTime.ParseExact(rr.vString, CRunner.timeFormat, CRunner.cul);
            }
            catch
            {
                dt = new DateTime(0);
            }
            return new MethodReturn(place, dt.Ticks.ToString(CRunner.cul), 0);
        }
    }
}
