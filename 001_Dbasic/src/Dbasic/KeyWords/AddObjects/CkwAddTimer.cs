/*
 * Hands the statement to CRunner.CTimer.addTimer and returns only the parse position from its
 * result.
 */
namespace Dbasic.KeyWords.AddObjects
{
    public class CkwAddTimer : CkeyWords
    {
        public CkwAddTimer(CRunner CRunner)
            : base(CRunner)
        {

        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
                 return new MethodReturn(CRunner.CTimer.addTimer(place, ref locals).place);      
        }
    }
}
