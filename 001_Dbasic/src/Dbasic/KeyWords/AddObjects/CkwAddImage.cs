/*
 * Delegates to CRunner.CImage.addImage, which parses the parent, name and bounds. Only the
 * resulting place is kept.
 */
namespace Dbasic.KeyWords.AddObjects
{
    public class CkwAddImage : CkeyWords
    {
        public CkwAddImage(CRunner CRunner)
            : base(CRunner)
        {

        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            return new MethodReturn(CRunner.CImage.addImage(place, ref locals).place);
        }
    }
}
