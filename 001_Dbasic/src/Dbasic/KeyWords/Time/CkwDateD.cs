/*
 * Returns today's day of the month, 1 to 31, from the local clock; it takes no arguments.
 */
using System;
namespace Dbasic.KeyWords.Time
{
    public class CkwDateD : CkeyWords
    {
        public CkwDateD(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            return new MethodReturn(place, DateTime.Now.Day.ToString(CRunner.cul), 0);
        }
    }
}
