/*
 * Reads a colour argument through the runner's GetColor and stores it in the runner's shared
 * TransColor; the keyword returns no value.
 */
using Dbasic;

namespace Dbasic.KeyWords
{
    public class CkwSetTransparentColor : CkeyWords
    {
        public CkwSetTransparentColor(CRunner CRunner):base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            this.CRunner.TransColor = this.CRunner.GetColor( ref place , ref locals);
            place.WordI++;
            return new MethodReturn(place);
        }
    }
}
