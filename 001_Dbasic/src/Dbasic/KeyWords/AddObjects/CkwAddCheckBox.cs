/*
 * Delegates to CRunner.CCheckBox.addCheckBox, which parses and creates the control. Only its
 * returned place is passed on.
 */
namespace Dbasic.KeyWords.AddObjects
{
    public class CkwAddCheckBox : CkeyWords
    {
        public CkwAddCheckBox(CRunner CRunner)
            : base(CRunner)
        {

        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            return new MethodReturn(CRunner.CCheckBox.addCheckBox(place, ref locals).place);
        }
    }
}
