/*
 * Copies a range between two arrays that are obtained through CRunner.returnObject. The script
 * gives source, source index, length, target and target index in that order, and they are
 * reordered for Array.Copy.
 */
using System;

namespace Dbasic.KeyWords
{
    public class CkwArrayCopy : CkeyWords
    {
        public CkwArrayCopy(CRunner CRunner)
            : base(CRunner)
        {
            
        }
        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;

            RunReturn rr = CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;

            // The source must be taken right away, because evaluating the target later replaces
            // returnObject.
            Array l1 = (Array)CRunner.returnObject;

            place.WordI++;   // ","

            rr = CRunner.RunCode(place, MATH, true, ref locals);
            place = rr.place;

            int srcIndx = (int)rr.vDouble;

            place.WordI++;   // ","

            rr = CRunner.RunCode(place, MATH, true, ref locals);

            place = rr.place;

            int length = (int)rr.vDouble;

            place.WordI++;  // ","


            rr = CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;

            Array l2 = (Array)CRunner.returnObject;

            place.WordI++;  // ","

            rr = CRunner.RunCode(place, MATH, true, ref locals);

            place = rr.place;

            int targetIndx = (int)rr.vDouble;

            place.WordI++;  //")"

            // For example, ArrayCopy(a, 1, 3, b, 0) copies a[1] to a[3] into b[0] to b[2]. A range
            // that runs past either array makes Array.Copy throw.
            Array.Copy(l1, srcIndx, l2, targetIndx, length);

            return new MethodReturn(place);
        }
    }
}
