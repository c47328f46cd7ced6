/*
 * Sets CRunner.blnExitFlag, which CkwDo checks after its body to leave the loop; no words are
 * consumed.
 */
namespace Dbasic.KeyWords
{
    public class CkwExit : CkeyWords
    {
        public CkwExit(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            CRunner.blnExitFlag = true;
            return new MethodReturn(place);
        }
    }
}
