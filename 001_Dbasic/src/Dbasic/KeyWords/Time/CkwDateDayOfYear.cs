/*
 * Returns the day's number within its year, for a date given in ticks.
 */
using System;
namespace Dbasic.KeyWords.Time
{
    public class CkwDateDayOfYear : CkeyWords
    {
        public CkwDateDayOfYear(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn returnValue = CRunner.RunCode(place, false, true, ref locals);
            place = returnValue.place;
            long lngValue = (long)returnValue.vDouble;
            place.WordI++;
            DateTime tmp = new DateTime(lngValue);
            // The result runs from 1 to 365, or to 366 in leap years; 1 February is day 32.
            return new MethodReturn(place, tmp.DayOfYear.ToString(CRunner.cul), 0);
        }
    }
}
