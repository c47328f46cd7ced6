/*
 * Evaluates its argument only for the effect on the runner's returnObject, then returns "true"
 * when that object is null and "false" otherwise; the evaluated string itself is ignored.
 */
using System;
using Dbasic;
using Dbasic.KeyWords;

namespace Dbasic.KeyWords
{
    public class CkwIsNull : CkeyWords
    {
        public CkwIsNull(CRunner CRunner):base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = this.CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;
            place.WordI++;
            return new MethodReturn(place, (this.CRunner.returnObject == null).ToString(CRunner.cul).ToLower(CRunner.cul), 0);
        }
    }
}
