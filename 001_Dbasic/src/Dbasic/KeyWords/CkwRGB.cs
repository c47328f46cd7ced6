/*
 * Evaluates red, green and blue arguments, each truncated to int, and returns the packed ARGB
 * integer of that fully opaque colour as a string.
 */
using System.Drawing;
using Dbasic;

namespace Dbasic.KeyWords
{
    public class CkwRGB : CkeyWords
    {
        public CkwRGB(CRunner CRunner):base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            int red, green, blue;
            RunReturn rr = this.CRunner.RunCode(place, false, true , ref locals);
            place = rr.place;
            place.WordI++;
            red = (int)rr.vDouble;
            rr = this.CRunner.RunCode(place, false, true , ref locals);
            place = rr.place;
            place.WordI++;
            green = (int)rr.vDouble;
            rr = this.CRunner.RunCode(place, false, true , ref locals);
            place = rr.place;
            place.WordI++;
            blue = (int)rr.vDouble;
            // For example, 255, 0, 0 gives -65536, because the alpha byte 255 sets the sign bit; a
            // component outside 0 to 255 makes Color.FromArgb throw.
            return new MethodReturn(place, Color.FromArgb(red, green, blue).ToArgb().ToString(CRunner.cul), 0);
        }
    }
}
