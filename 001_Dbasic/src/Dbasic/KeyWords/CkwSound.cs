/*
 * Evaluates a file name, combines it with CRunner.b4pDir and plays it through Other.Sound;
 * Path.Combine returns a rooted name unchanged, so absolute paths also work.
 */
using System.IO;

namespace Dbasic.KeyWords
{
    public class CkwSound : CkeyWords
    {
        public CkwSound(CRunner CRunner)
            : base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;
            place.WordI++;

            new Other.Sound(Path.Combine(CRunner.b4pDir, rr.vString)).Play();
            return new MethodReturn(place);
        }
    }
}
