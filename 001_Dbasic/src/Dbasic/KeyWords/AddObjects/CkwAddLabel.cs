/*
 * Hands the statement to CRunner.CLabel.addLabel, which does all the parsing and creation. Only
 * the returned place travels on.
 */
using System.Windows.Forms;
using Dbasic.EnhancedControls;

namespace Dbasic.KeyWords.AddObjects
{
    public class CkwAddLabel : CkeyWords
    {
        public CkwAddLabel(CRunner CRunner)
            : base(CRunner)
        {

        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            return new MethodReturn(CRunner.CLabel.addLabel(place, ref locals).place);
        }
    }
}
