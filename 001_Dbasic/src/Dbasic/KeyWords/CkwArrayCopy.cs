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

            RunReturn cde = CRunner.RunCode(place, true, true, ref locals);
            place = cde.place;

            Array l1 = (Array)CRunner.returnObject;

            place.WordI++;   // ","

            cde = CRunner.RunCode(place, MATH, true, ref locals);
            place = cde.place;

            int srcIndx = (int)cde.vDouble;

            place.WordI++;   // ","

            cde = CRunner.RunCode(place, MATH, true, ref locals);

            place = cde.place;

            int length = (int)cde.vDouble;

            place.WordI++;  // ","


            cde = CRunner.RunCode(place, true, true, ref locals);
            place = cde.place;

            Array l2 = (Array)CRunner.returnObject;

            place.WordI++;  // ","

            cde = CRunner.RunCode(place, MATH, true, ref locals);

            place = cde.place;

            int targetIndx = (int)cde.vDouble;

            place.WordI++;  //")"

            Array.Copy(l1, srcIndx, l2, targetIndx, length);

            return new MethodReturn(place);
        }
    }
}
