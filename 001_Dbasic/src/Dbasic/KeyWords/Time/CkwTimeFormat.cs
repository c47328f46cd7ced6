/*
 * Sets CRunner.timeFormat for the later time keywords, turning every M, S and T into lower case.
 * For example, "HH:MM" becomes "HH:mm", which means minutes rather than months.
 */
using System;

namespace Dbasic.KeyWords.Time
{
    public class CkwTimeFormat : CkeyWords
    {
        public CkwTimeFormat(CRunner CRunner)
            : base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;
            place.WordI++;
            CRunner.timeFormat = rr.vString.Replace("M", "m").Replace("S", "s").Replace("T", "t");
            return new MethodReturn(place);
        }
    }
}
