/*
 * Returns the UTF-16 code of the first character of a string argument, so "AB" gives "65". The
 * argument must be non-empty, since character 0 is read.
 */
namespace Dbasic.KeyWords.CString
{
    public class CkwAsc : CkeyWords
    {
        public CkwAsc(CRunner CRunner)
            : base(CRunner)
        {
           
        }
        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = CRunner.RunCode(place, STRING, true, ref locals);
            place = rr.place;

            place.WordI++;

            return new MethodReturn(place, ((int)rr.vString[0]).ToString(CRunner.cul), 0);
        }
    }
}
