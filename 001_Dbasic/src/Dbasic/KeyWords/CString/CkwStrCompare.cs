/*
 * Compares two evaluated strings with String.Compare under CRunner.cul and returns the result as
 * text: negative, zero or positive, by sort order.
 */
using System;

namespace Dbasic.KeyWords.CString
{
    public class CkwStrCompare : CkeyWords
    {
        public CkwStrCompare(CRunner CRunner)
            : base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;
            string s1 = rr.vString;
            place.WordI++;
            rr = CRunner.RunCode(place, true, true, ref locals);
            string s2 = rr.vString;
            place = rr.place;
            int i;
            // An optional third argument chooses the case handling: zero compares case-sensitively
            // and any other value ignores case. Without that argument the comparison ignores case,
            // so "abc" and "ABC" give 0.
            if (CRunner.nextWord(true, ref place).Value == ",")
            {
                rr = CRunner.RunCode(place, false, true, ref locals);
                place = rr.place;
                place.WordI++;

                if (rr.vDouble == 0)
                {
                    i = String.Compare(s1, s2, false, CRunner.cul);
                }
                else
                {
                    i = String.Compare(s1, s2, true, CRunner.cul);
                }
            }
            else
            {
                i = String.Compare(s1, s2, true, CRunner.cul);
            }

            return new MethodReturn(place, i.ToString(CRunner.cul), 0);
        }
    }
}
