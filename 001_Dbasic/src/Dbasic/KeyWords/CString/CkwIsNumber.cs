/*
 * Returns "true" or "false" depending on whether the evaluated string parses as a double in the
 * runner's culture.
 */
using System;
using Dbasic;
using Dbasic.KeyWords;

namespace Dbasic.KeyWords.CString
{
    public class CkwIsNumber : CkeyWords
    {
        public CkwIsNumber(CRunner CRunner):base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = this.CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;
            place.WordI++;
            bool ok;
            // Any parse failure, including empty text, is caught and reported as "false" instead
            // of being raised to the script.
            try
            {
                double number = double.Parse(rr.vString, CRunner.cul);
                ok = true;
            }
            catch
            {
                ok = false;
            }
            return new MethodReturn(place, ok.ToString(CRunner.cul).ToLower(),0);
        }
    }
}
