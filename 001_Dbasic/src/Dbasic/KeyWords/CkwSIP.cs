/*
 * Evaluates one string argument only to advance the place, discards its value, and returns the
 * place past the closing word with no result.
 */
namespace Dbasic.KeyWords
{
    public class CkwSIP : CkeyWords
    {
        public CkwSIP(CRunner CRunner)
            : base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            place = CRunner.RunCode(place, true, true, ref locals).place;
            place.WordI++;
            return new MethodReturn(place);
        }
    }
}
