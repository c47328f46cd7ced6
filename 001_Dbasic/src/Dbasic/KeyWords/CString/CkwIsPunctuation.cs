/*
 * Evaluates a string argument and returns "true" when its first character is punctuation,
 * otherwise "false"; an empty string also gives "false".
 */
using System;
using Dbasic;
using Dbasic.KeyWords;

namespace Dbasic.KeyWords.CString
{
    public class CkwIsPunctuation : CkeyWords
    {
        public CkwIsPunctuation(CRunner CRunner):base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = this.CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;
            place.WordI++;
            return new MethodReturn(place, (rr.vString.Length > 0 && char.IsPunctuation(rr.vString[0])).ToString(CRunner.cul).ToLower(), 0);
        }
    }
}
