/*
 * Evaluates one numeric argument and returns its square root as text formatted with CRunner.cul; a
 * negative argument gives NaN, formatted like any other result.
 */
using System;

namespace Dbasic.KeyWords.CMath
{
    public class CkwSqrt : CkeyWords
    {
        public CkwSqrt(CRunner CRunner)
            : base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            place.WordI++;
            return new MethodReturn(place, Math.Sqrt(rr.vDouble).ToString(CRunner.cul), 0);
        }
    }
}
