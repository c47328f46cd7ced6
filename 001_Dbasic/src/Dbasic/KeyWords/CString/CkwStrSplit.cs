/*
 * Splits the first string at each single character of the second, not at the second as a whole, so
 * "a,b;c" with ",;" gives three parts. The array goes out through CRunner.returnObject, and the
 * ordinary result is empty.
 */
using System;

namespace Dbasic.KeyWords.CString
{
    public class CkwStrSplit : CkeyWords
    {
        public CkwStrSplit(CRunner CRunner)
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
            string s2 = rr.vString;
            place.WordI++;
            CRunner.returnObject = s1.Split(s2.ToCharArray());
            return new MethodReturn(place, "", 0);
        }
    }
}
