/*
 * Forwards to CRunner.CRadioBtn.addRadioBtn, which does all the parsing. Only the place from its
 * result is returned.
 */
namespace Dbasic.KeyWords.AddObjects
{
    public class CkwAddRadioBtn : CkeyWords
    {
        public CkwAddRadioBtn(CRunner CRunner)
            : base(CRunner)
        {

        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {          
            return new MethodReturn(CRunner.CRadioBtn.addRadioBtn(place, ref locals).place);
        }
    }
}
