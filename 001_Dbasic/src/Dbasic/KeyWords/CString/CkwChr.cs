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
            RunReturn cde = CRunner.RunCode(place, MATH, true, ref locals);

            place = cde.place;

            place.WordI++;

            double d = cde.vDouble;
            return new MethodReturn(place, ((char)d).ToString(CRunner.cul), 0);
        }
    }
}
