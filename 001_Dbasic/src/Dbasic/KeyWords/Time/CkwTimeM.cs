/*
 * Returns the current local minute, 0 to 59, as text; it takes no arguments and leaves the place
 * unchanged.
 */
using System;

namespace Dbasic.KeyWords.Time
{
    public class CkwTimeM : CkeyWords
    {
        public CkwTimeM(CRunner CRunner)
            : base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            return new MethodReturn(place, DateTime.Now.Minute.ToString(CRunner.cul), 0);
        }
    }
}
