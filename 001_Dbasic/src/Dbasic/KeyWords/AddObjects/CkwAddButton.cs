/*
 * Hands the statement to CRunner.Cbutton.addButton and keeps only the parse position that the call
 * returns.
 */
namespace Dbasic.KeyWords.AddObjects
{
    public class CkwAddButton : CkeyWords
    {
        public CkwAddButton(CRunner CRunner)
            : base(CRunner)
        {
            
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            return new MethodReturn(CRunner.Cbutton.addButton(place, ref locals).place);
        }
    }
}
