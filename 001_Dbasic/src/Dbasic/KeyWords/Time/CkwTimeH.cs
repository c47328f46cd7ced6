/*
 * Returns the current local hour, 0 to 23, as text; it takes no arguments and leaves the place
 * unchanged.
 */
using System;

namespace Dbasic.KeyWords.Time
{
    public class CkwTimeH : CkeyWords
    {
        public CkwTimeH(CRunner CRunner)
            : base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            return new MethodReturn(place, DateTime.Now.Hour.ToString(CRunner.cul), 0);
        }
    }
}
