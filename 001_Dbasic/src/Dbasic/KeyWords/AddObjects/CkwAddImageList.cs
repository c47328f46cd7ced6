/*
 * Forwards to CRunner.CImageList.addImageList, which registers an empty bitmap list. Only the
 * parse position it returns is kept.
 */
namespace Dbasic.KeyWords.AddObjects
{
    public class CkwAddImageList : CkeyWords
    {
        public CkwAddImageList(CRunner CRunner)
            : base(CRunner)
        {
            
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            return new MethodReturn(CRunner.CImageList.addImageList(place, ref locals).place);
        }
    }
}
