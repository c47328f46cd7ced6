/*
 * Forwards the statement to CRunner.CListBox.addCombo and keeps only the parse position returned
 * by that call.
 */
namespace Dbasic.KeyWords.AddObjects
{
    public class CkwAddListBox : CkeyWords
    {
        public CkwAddListBox(CRunner CRunner)
            : base(CRunner)
        {

        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            return new MethodReturn(CRunner.CListBox.addCombo(place, ref locals).place);
        }
    }
}
