/*
 * Sets the runner's return flag and records where it was hit; the flag makes enclosing code, such
 * as For loops, stop running.
 */
using Dbasic;

namespace Dbasic.KeyWords
{
    public class CkwReturn : CkeyWords
    {
        public CkwReturn(CRunner CRunner) : base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            this.CRunner.blnReturnFlag = true;
            this.CRunner.ReturnPlace = place;
            return new MethodReturn(place);
        }
    }
}
