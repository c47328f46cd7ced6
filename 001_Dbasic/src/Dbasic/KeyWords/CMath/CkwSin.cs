/*
 * Evaluates one numeric argument, read as radians, steps past the closing word and returns
 * Math.Sin of it as text formatted with CRunner.cul.
 */
using System;

namespace Dbasic.KeyWords.CMath
{
    public class CkwSin : CkeyWords
    {
        public CkwSin(CRunner CRunner)
            : base(CRunner)
        { }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            place.WordI++;
            return new MethodReturn(place, Math.Sin(rr.vDouble).ToString(CRunner.cul), 0);
        }
    }
}
