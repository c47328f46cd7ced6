/*
 * Converts a numeric argument to a character. The double is truncated by the cast, so 65.9 gives
 * "A".
 */
namespace Dbasic.KeyWords.CString
{
    public class CkwChr : CkeyWords
    {
        public CkwChr(CRunner CRunner)
            : base(CRunner)
        {

        }
        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = CRunner.RunCode(place, MATH, true, ref locals);

            place = rr.place;

            place.WordI++;

            return new MethodReturn(place, ((char)rr.vDouble).ToString(CRunner.cul), 0);
        }
    }
}
