/*
 * Evaluates one string argument and returns it in lower case using the current culture's rules,
 * with place left past the closing word.
 */
using System;

namespace Dbasic.KeyWords.CString
{
    public class CkwStrToLower : CkeyWords
    {
        public CkwStrToLower(CRunner CRunner)
            : base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;
            place.WordI++;
            return new MethodReturn(place, rr.vString.ToLower(), 0);
        }
    }
}
