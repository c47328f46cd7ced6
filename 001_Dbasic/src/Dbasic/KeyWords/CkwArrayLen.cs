/*
 * Returns the length of one dimension of an array obtained through CRunner.returnObject. The
 * optional second argument picks the dimension, counted from 1.
 */
using System;

namespace Dbasic.KeyWords
{
    public class CkwArrayLen : CkeyWords
    {
        public CkwArrayLen(CRunner CRunner)
            : base(CRunner)
        {

        }
        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = CRunner.RunCode(place, true, true, ref locals);

            place = rr.place;
            Array l = (Array)CRunner.returnObject;

            int rank = 1;

            // The dimension is read only when a comma follows the array; otherwise rank stays 1.
            if (CRunner.nextWord(false, ref place).Value == ",")
            {
                place.WordI++;
                rr = CRunner.RunCode(place, MATH, true, ref locals);
                place = rr.place;
                rank = (int)rr.vDouble;
            }

            place.WordI++;
            // GetLength counts from zero, so for a 3 by 4 array a dimension of 2 gives "4".
            return new MethodReturn(place, l.GetLength(rank - 1).ToString(CRunner.cul), 0);
        }
    }
}
