/*
 * Adds years, months and days to a date given in ticks and returns the result in ticks. The
 * arguments are the base date and the three amounts, any of which may be zero or negative.
 */
using System;
namespace Dbasic.KeyWords.Time
{
    public class CkwDateAdd : CkeyWords
    {
        public CkwDateAdd(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn returnValue = CRunner.RunCode(place, false, true, ref locals);
            place = returnValue.place;
            long baseDate = (long)returnValue.vDouble;
            place.WordI++;
            returnValue = CRunner.RunCode(place, false, true, ref locals);
            place = returnValue.place;
            // Amounts are truncated, so 1.9 years adds one year.
            int year = (int)returnValue.vDouble;
            place.WordI++;
            returnValue = CRunner.RunCode(place, false, true, ref locals);
            place = returnValue.place;
            int month = (int)returnValue.vDouble;
            place.WordI++;
            returnValue = CRunner.RunCode(place, false, true, ref locals);
            place = returnValue.place;
            int day = (int)returnValue.vDouble;
            place.WordI++;
            // Years are added first, then months, then days. AddMonths clamps to the month's end,
            // so 31 January plus one month gives the last day of February before the days are
            // added.
            DateTime tmp = new DateTime(baseDate);
            tmp = tmp.AddYears(year);
            tmp = tmp.AddMonths(month);
            tmp = tmp.AddDays(day);
            return new MethodReturn(place, tmp.Ticks.ToString(CRunner.cul), 0);
        }
    }
}
