/*
 * Returns the arc sine, in radians, of one numeric argument, formatted with CRunner.cul.
 */
using System;

namespace Dbasic.KeyWords.CMath
{
    public class CkwASin : CkeyWords
    {
        public CkwASin(CRunner CRunner)
            : base(CRunner)
        {

        }
        public override MethodReturn Method(Place place, ref Locals locals)
        {
            // The opening bracket is consumed and checked by nextWord rather than skipped blindly;
            // if it is missing, a script error is raised.
            if (CRunner.nextWord(true, ref place).Value != "(")
            {
                CRunner.ThrowError("Missing \"(\"", place.LineI);
            }

            RunReturn rr = CRunner.RunCode(place, MATH, true, ref locals);

            place = rr.place;
            place.WordI++;
            return new MethodReturn(place, Math.Asin(rr.vDouble).ToString(CRunner.cul), 0);
        }
    }
}
