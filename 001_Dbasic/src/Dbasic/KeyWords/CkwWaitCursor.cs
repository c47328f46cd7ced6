/*
 * Evaluates one argument as a string and shows the wait cursor when it equals "true" in any letter
 * case. Any other value, such as "1", restores the default cursor.
 */
using System;
using System.Windows.Forms;

namespace Dbasic.KeyWords
{
    public class CkwWaitCursor : CkeyWords
    {
        public CkwWaitCursor(CRunner CRunner)
            : base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;
            place.WordI++;
            if (rr.vString.ToLower() == "true")
            {
                Cursor.Current = Cursors.WaitCursor;
            }
            else
            {
                Cursor.Current = Cursors.Default;
            }
            return new MethodReturn(place);
        }
    }
}
