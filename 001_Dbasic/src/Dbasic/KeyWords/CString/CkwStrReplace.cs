/*
 * Evaluates three strings and returns the first with every occurrence of the second replaced by
 * the third, matched ordinally. For example, "aXbX", "X", "-" gives "a-b-"; an empty search string
 * makes String.Replace throw.
 */
using System;

namespace Dbasic.KeyWords.CString
{
    public class CkwStrReplace : CkeyWords
    {
        public CkwStrReplace(CRunner CRunner)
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
            rr = CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;
            place.WordI++;
            string s3 = rr.vString;
            return new MethodReturn(place, s1.Replace(s2, s3), 0);
        }
    }
}
