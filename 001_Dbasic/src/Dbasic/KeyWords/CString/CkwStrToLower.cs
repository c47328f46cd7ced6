using System;

namespace Dbasic.KeyWords.CString
{
    public class CkwStrToLower : CkeyWords
    {
        public CkwStrToLower(CRunner CRunner)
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
            return new MethodReturn(place, s.ToLower(), 0);
        }
    }
}
