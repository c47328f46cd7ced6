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
            if (CRunner.nextWord(true, ref place).Value != "(")
            {
                CRunner.ThrowError("Missing \"(\"", place.LineI);
            }

            RunReturn cde = CRunner.RunCode(place, MATH, true, ref locals);

            place = cde.place;
            place.WordI++;
            return new MethodReturn(place, Math.Asin(cde.vDouble).ToString(CRunner.cul), 0);
        }
    }
}
