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
            RunReturn cde = CRunner.RunCode(place, true, true, ref locals);

            place = cde.place;
            Array l = (Array)CRunner.returnObject;

            int rank = 1;

            if (CRunner.nextWord(MATH, ref place).Value == ",")
            {
                place.WordI++;
                cde = new RunReturn();
                cde = CRunner.RunCode(place, MATH, true, ref locals);
                place = cde.place;
                rank = (int)cde.vDouble;
            }

            place.WordI++;
            return new MethodReturn(place, l.GetLength(rank - 1).ToString(CRunner.cul), 0);
        }
    }
}
