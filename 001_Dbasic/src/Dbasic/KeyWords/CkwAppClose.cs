/*
 * Closes the main form when one exists, and otherwise calls CRunner.CloseProgram. In either case,
 * parsing continues from the unchanged place.
 */
using System.Windows.Forms;

namespace Dbasic.KeyWords
{
    public class CkwAppClose : CkeyWords
    {
        public CkwAppClose(CRunner CRunner) : base(CRunner)
        {
            
        }
        public override MethodReturn Method(Place place, ref Locals locals)
        {
            if (CRunner.mainForm != null)
            {
                CRunner.mainForm.Close();
            }
            else
            {
                CRunner.CloseProgram();
            }
            return new MethodReturn(place);
        }
    }
}
