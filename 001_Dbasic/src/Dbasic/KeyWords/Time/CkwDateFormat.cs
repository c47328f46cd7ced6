/*
 * Sets the date pattern that the Date and DateParse keywords use.
 */
using System;
namespace Dbasic.KeyWords.Time
{
    public class CkwDateFormat : CkeyWords
    {
        public CkwDateFormat(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn returnValue = CRunner.RunCode(place, true, true, ref locals);
            place = returnValue.place;
            place.WordI++;
            // Lowercasing first and then turning every m into M makes mm/dd/yyyy into MM/dd/yyyy,
            // the .NET month pattern; any hour letters end up as lowercase h.
            CRunner.dateFormat = returnValue.vString.ToLower().Replace("m", "M");
            return new MethodReturn(place);
        }
    }
}
