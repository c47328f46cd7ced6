/*
 * Negates a condition and returns "true" or "false". The Level of the word after Not, negated,
 * gives the word index to resume at when positive; otherwise, the place left by Condition is kept.
 */
using System;
using Dbasic;

namespace Dbasic.KeyWords
{
    public class CkwNot : CkeyWords
    {
        public CkwNot(CRunner CRunner):base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {

//Not(cond)

            int endWordI = -this.CRunner.nextWord(true,ref place).Level;
            bool condition = !this.CRunner.Condition(ref place, ref locals);
            if (endWordI > 0)
            {
                place.WordI = endWordI;
            }
            return new MethodReturn(place, condition.ToString(CRunner.cul).ToLower(), 0);
        }
    }
}
