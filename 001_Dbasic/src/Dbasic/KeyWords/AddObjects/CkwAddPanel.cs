/*
 * Passes the statement to CRunner.CPanel.addPanel, which parses and creates the control. The
 * result is reduced to its parse position.
 */
using System.Windows.Forms;
using Dbasic.EnhancedControls;

namespace Dbasic.KeyWords.AddObjects
{
    public class CkwAddPanel : CkeyWords
    {
        public CkwAddPanel(CRunner CRunner)
            : base(CRunner)
        {

        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            return new MethodReturn(CRunner.CPanel.addPanel(place, ref locals).place);
        }
    }
}
