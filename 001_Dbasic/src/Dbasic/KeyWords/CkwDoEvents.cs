/*
 * Lets the Windows Forms message loop process pending events, such as repaints and clicks, while a
 * script is running.
 */
namespace Dbasic.KeyWords
{
    public class CkwDoEvents : CkeyWords
    {
        public CkwDoEvents(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            System.Windows.Forms.Application.DoEvents();
            return new MethodReturn(place);
        }
    }
}
