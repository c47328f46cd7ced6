/*
 * Returns the text false without consuming any words, so the place passed in is handed back
 * unchanged.
 */
namespace Dbasic.KeyWords
{
    public class CkwCPPC : CkeyWords
    {
        public CkwCPPC(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            return new MethodReturn(place, "false", 0);
        }
    }
}
