/*
 * Evaluates a numeric argument and returns its floor as a string, so negative values round down:
 * -2.5 becomes -3, not -2.
 */
using System;
using Dbasic;
using Dbasic.KeyWords;

namespace Dbasic.KeyWords.CMath
{
    public class CkwInt : CkeyWords
    {
        public CkwInt(CRunner CRunner):base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = this.CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            place.WordI++;
            return new MethodReturn(place, Math.Floor(rr.vDouble).ToString(CRunner.cul),0);
        }
    }
}
