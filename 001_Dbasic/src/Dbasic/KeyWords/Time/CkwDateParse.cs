/*
 * Parses a date string with CRunner.dateFormat and returns its tick count.
 */
using System;
namespace Dbasic.KeyWords.Time
{
    public class CkwDateParse : CkeyWords
    {
        public CkwDateParse(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn returnValue = CRunner.RunCode(place, true, true, ref locals);
            place = returnValue.place;
            place.WordI++;
            DateTime tmp;
            // ParseExact needs the text to match the pattern exactly. Any mismatch is caught and
            // gives 0 ticks, so a script can test for 0 to detect a failed parse.
            try
            {
                tmp = DateTime.ParseExact(returnValue.vString, CRunner.dateFormat, CRunner.cul);
            }
            catch
            {
                tmp = new DateTime(0);
            }

            return new MethodReturn(place, tmp.Ticks.ToString(CRunner.cul), 0);
        }
    }
}
