/*
 * Evaluates a text, a start index and a length, both numbers truncated to int, and returns that
 * part of the text.
 */
namespace Dbasic.KeyWords.CString
{
    public class CkwSubString : CkeyWords
    {
        public CkwSubString(CRunner CRunner)
            : base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;
            string s = rr.vString;
            place.WordI++;

            rr = CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            place.WordI++;
            int i = (int)rr.vDouble;

            rr = CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            place.WordI++;
            int j = (int)rr.vDouble;

            // A range past the end pads the text with spaces first instead of throwing, so "ab",
            // 1, 4 gives "b" followed by three spaces.
            if (i + j > s.Length)
            {
                string t = new string(' ', (i + j) - s.Length);
                s = s + t;
            }

            return new MethodReturn(place, s.Substring(i, j), 0);
        }
    }
}
