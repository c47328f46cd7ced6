/*
 * Formats a number with a .NET numeric format string, using the runner's culture, and returns the
 * text.
 */
using System;
using Dbasic;
using Dbasic.KeyWords;

namespace Dbasic.KeyWords.CString
{
    public class CkwFormat : CkeyWords
    {
        public CkwFormat(CRunner CRunner):base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = this.CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            double number = rr.vDouble;
            place.WordI++;
            rr = this.CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;
            string format = rr.vString;
            place.WordI++;
            // Format strings starting with d or D accept only integers in .NET, so the number is
            // truncated to int first; 3.9 with D3 gives 003.
            if (format.ToLower().StartsWith("d"))
            {
                return new MethodReturn(place, ((int)number).ToString(format, CRunner.cul), 0);
            }
            else
            {
                return new MethodReturn(place, number.ToString(format, CRunner.cul), 0);
            }
        }
    }
}
