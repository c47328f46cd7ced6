/*
 * Evaluates two numeric arguments in order and returns the smaller as a string formatted with the
 * runner's culture.
 */
using System;
using Dbasic;
using Dbasic.KeyWords;

namespace Dbasic.KeyWords.CMath
{
    public class CkwMin : CkeyWords
    {
        public CkwMin(CRunner CRunner):base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = this.CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            // Steps over the separator so the second evaluation starts at the next argument.
            place.WordI++;
            double n1 = rr.vDouble;
            rr = this.CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            // Steps past the word after the second argument, so the caller resumes beyond the
            // call.
            place.WordI++;
            double n2 = rr.vDouble;

            return new MethodReturn(place, Math.Min(n1, n2).ToString(CRunner.cul), 0);
        }
    }
}
