/*
 * Forwards the statement to CRunner.CArrayList.addArrayList, which does all the parsing. Only the
 * returned parse position is kept.
 */
namespace Dbasic.KeyWords.AddObjects
{
    public class CkwAddArrayList : CkeyWords
    {
        public CkwAddArrayList(CRunner CRunner) : base(CRunner)
        {

        }
        public override MethodReturn Method(Place place, ref Locals locals)
        {
            return new MethodReturn(CRunner.CArrayList.addArrayList(place, ref locals).place);
        }
    }
}
