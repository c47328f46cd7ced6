/*
 * Evaluates a string and a numeric index, truncating the index to int, and returns the single
 * character at that zero-based position as text. For example, "abc" with 1.9 gives "b"; an index
 * outside the string throws.
 */
namespace Dbasic.KeyWords.CString
{
    public class CkwStrAt : CkeyWords
    {
        public CkwStrAt(CRunner CRunner)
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
            return new MethodReturn(place, s[i].ToString(CRunner.cul), 0);
        }
    }
}
