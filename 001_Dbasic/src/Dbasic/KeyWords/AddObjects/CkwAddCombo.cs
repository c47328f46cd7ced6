/*
 * Passes the statement to CRunner.CCombo.addCombo and returns just the parse position it reports.
 */
namespace Dbasic.KeyWords.AddObjects
{
    public class CkwAddCombo : CkeyWords
    {
        public CkwAddCombo(CRunner CRunner)
            : base(CRunner)
        {
            
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            return new MethodReturn(CRunner.CCombo.addCombo(place, ref locals).place);
        }
    }
}
