/*
 * Delegates to CRunner.CObject.AddObject for parsing and creation. Only the returned place is
 * passed back.
 */
namespace Dbasic.KeyWords.AddObjects
{
    public class CkwAddObject : CkeyWords
    {
        public CkwAddObject(CRunner CRunner) : base(CRunner)
        {

        }
        public override MethodReturn Method(Place place, ref Locals locals)
        {
            return new MethodReturn(CRunner.CObject.AddObject(place, ref locals).place);
        }
    }
}
