/*
 * Evaluates a numeric argument and returns its cosine as text formatted with CRunner.cul.
 */
using System;

namespace Dbasic.KeyWords.CMath
{
    public class CkwCos : CkeyWords
    {
        public CkwCos(CRunner CRunner) : base(CRunner) {  }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn returnValue = CRunner.RunCode(place, false, true, ref locals);
            place = returnValue.place;
            place.WordI++;
            // Math.Cos takes radians, so 0 gives 1 and 3.14159 gives about -1.
            return new MethodReturn(place, Math.Cos(returnValue.vDouble).ToString(CRunner.cul), 0);
        }
    }
}
