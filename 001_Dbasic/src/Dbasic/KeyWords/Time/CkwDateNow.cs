/*
 * Returns the current local date and time as a tick count, the form the other date keywords
 * accept.
 */
using System;
namespace Dbasic.KeyWords.Time
{
    public class CkwDateNow : CkeyWords
    {
        public CkwDateNow(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            return new MethodReturn(place, DateTime.Now.Ticks.ToString(CRunner.cul), 0);
        }
    }
}
