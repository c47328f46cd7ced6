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
            RunReturn cde = CRunner.RunCode(place, CkeyWords.STRING, true, ref locals);
            place = cde.place;

            place.WordI++;

            string s = cde.vString;
            return new MethodReturn(place, ((int)s[0]).ToString(CRunner.cul), 0);
        }
    }
}
