/*
 * Returns a random integer between two evaluated bounds, each truncated to int.
 */
using System;
using Dbasic;
using Dbasic.KeyWords;

namespace Dbasic.KeyWords
{
    public class CkwRnd : CkeyWords
    {
        /// <summary>
        /// Created once per keyword object, so repeated calls continue one sequence instead of
        /// reseeding.
        /// </summary>
        Random rnd;
        public CkwRnd(CRunner CRunner):base(CRunner)
        {
            rnd = new Random();
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = this.CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            place.WordI++;
            int n1 = (int)rr.vDouble;
            rr = this.CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            place.WordI++;
            int n2 = (int)rr.vDouble;

            // Random.Next excludes the upper bound, so bounds 1 and 7 give 1 to 6; a lower bound
            // above the upper one throws.
            return new MethodReturn(place, rnd.Next(n1, n2).ToString(CRunner.cul), 0);
        }
    }
}
