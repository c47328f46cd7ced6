/*
 * Evaluates a text, a search string and a start index, and returns the zero-based position of the
 * first match at or after the start, or -1 when there is none. For example, "banana", "an", 2
 * gives 3, skipping the match at 1.
 */
using System;

namespace Dbasic.KeyWords.CString
{
    public class CkwStrIndexOf : CkeyWords
    {
        public CkwStrIndexOf(CRunner CRunner)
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
            place = rr.place;
            place.WordI++;
            string s2 = rr.vString;
            rr = CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            place.WordI++;
            int i = (int)rr.vDouble;
            return new MethodReturn(place, s1.IndexOf(s2, i).ToString(CRunner.cul), 0);
        }
    }
}
