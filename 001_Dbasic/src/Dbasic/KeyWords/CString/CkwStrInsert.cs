/*
 * Evaluates a text, a numeric position and a string to insert, and returns the text with that
 * string placed before the zero-based position. For example, "abc", 1, "X" gives "aXbc"; a
 * position beyond the length throws.
 */
namespace Dbasic.KeyWords.CString
{
    public class CkwStrInsert : CkeyWords
    {
        public CkwStrInsert(CRunner CRunner)
            : base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;
            string s1 = rr.vString;
            place.WordI++;
            rr = CRunner.RunCode(place, false, true, ref locals);
            place = rr.place;
            place.WordI++;
            int i = (int)rr.vDouble;
            string s2;
            rr = CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;
            place.WordI++;
            s2 = rr.vString;
            return new MethodReturn(place, s1.Insert(i, s2), 0);
        }
    }
}
