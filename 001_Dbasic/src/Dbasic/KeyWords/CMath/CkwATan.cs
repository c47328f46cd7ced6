/*
 * Evaluates one numeric argument and returns its arc tangent in radians, in the range -π/2 to π/2,
 * formatted with CRunner.cul. ATan(1) gives about 0.785.
 */
using System;

namespace Dbasic.KeyWords.CMath
{
    public class CkwATan : CkeyWords
    {
        public CkwATan(CRunner CRunner)
            : base(CRunner)
        {

        }
        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = CRunner.RunCode(place, MATH, true, ref locals);

            place = rr.place;
            place.WordI++;
            return new MethodReturn(place, Math.Atan(rr.vDouble).ToString(CRunner.cul), 0);
        }
    }
}
