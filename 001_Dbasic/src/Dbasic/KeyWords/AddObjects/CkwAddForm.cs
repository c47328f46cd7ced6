/*
 * Forwards to CRunner.Cform.addForm, which does all the parsing. The returned value is reduced to
 * its place.
 */
namespace Dbasic.KeyWords.AddObjects
{
    public class CkwAddForm : CkeyWords
    {
        public CkwAddForm(CRunner CRunner) : base(CRunner)
        {

        }
        public override MethodReturn Method(Place place, ref Locals locals)
        {           
            return new MethodReturn(CRunner.Cform.addForm(place, ref locals).place);
        }
    }
}
