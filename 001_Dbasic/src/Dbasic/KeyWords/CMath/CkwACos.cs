/*
 * Evaluates one numeric argument between two skipped tokens and returns its arc cosine in radians,
 * formatted with CRunner.cul. ACos(1) gives "0", and inputs outside -1 to 1 give NaN.
 */
using System;

namespace Dbasic.KeyWords.CMath
{
    public class CkwACos : CkeyWords
    {
        public CkwACos(CRunner CRunner)
            : base(CRunner)
        {

        }
        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = CRunner.RunCode(place, MATH, true, ref locals);

            place = rr.place;
            place.WordI++;
            return new MethodReturn(place, Math.Acos(rr.vDouble).ToString(CRunner.cul), 0);
        }
    }
}
