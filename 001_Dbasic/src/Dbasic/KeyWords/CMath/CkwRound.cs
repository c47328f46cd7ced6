/*
 * Rounds a number to an optional count of decimal places and returns it as a string; when no count
 * is given, it rounds to a whole number.
 */
using System;
using Dbasic;
using Dbasic.KeyWords;

namespace Dbasic.KeyWords.CMath
{
    public class CkwRound : CkeyWords
    {
        public CkwRound(CRunner CRunner):base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            Word word = this.CRunner.nextWord(true,ref place);
            // Unlike the other math keywords, this one reads and checks the opening bracket
            // itself, so a missing bracket raises an error instead of being silently skipped.
            if (word.Value != "(") throw new Exception("Missing \"(\"");

            RunReturn rr = this.CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;

            double number = rr.vDouble;
            int digits=0;

            // A comma after the number introduces the digits argument; the int cast drops its
            // fraction, so 2.9 means 2 places.
            if (this.CRunner.nextWord(false, ref place).Value == ",")
            {
                place.WordI++;
                rr = this.CRunner.RunCode(place, false, true, ref locals);
                place = rr.place;

                digits = (int)rr.vDouble;
            }

            place.WordI++;

            // Math.Round rounds halves to even by default, so 2.5 gives 2 and 3.5 gives 4.
            return new MethodReturn(place, Math.Round(number, digits).ToString(CRunner.cul), 0);
        }
    }
}
