/*
 * Delegates to CRunner.CtextBox.addTextBox, which parses and creates the control. Just the
 * returned parse position is kept.
 */
namespace Dbasic.KeyWords.AddObjects
{
    public class CkwAddTextBox : CkeyWords
    {
        public CkwAddTextBox(CRunner CRunner)
            : base(CRunner)
        {
           
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            return new MethodReturn(CRunner.CtextBox.addTextBox(place, ref locals).place);
        }
    }
}
