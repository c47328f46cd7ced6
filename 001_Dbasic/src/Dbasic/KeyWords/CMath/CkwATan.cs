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
            RunReturn cde = CRunner.RunCode(place, MATH, true, ref locals);

            place = cde.place;
            place.WordI++;
            return new MethodReturn(place, Math.Atan(cde.vDouble).ToString(CRunner.cul), 0);
        }
    }
}
