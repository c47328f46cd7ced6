/*
 * Returns CRunner.b4pDir as this keyword's string value at the unchanged place. When that
 * directory text is empty, a script error is raised asking for the source to be saved first.
 */
namespace Dbasic.KeyWords.CFiles
{
    public class CkwAppPath : CkeyWords
    {
        public CkwAppPath(CRunner CRunner)
            : base(CRunner)
        {
           
        }
        public override MethodReturn Method(Place place, ref Locals locals)
        {
            if (CRunner.b4pDir == "")
            {
                CRunner.ThrowError("Source code must be saved first.", place.LineI);
            }
            
            return new MethodReturn(place, CRunner.b4pDir, 0);
        }
    }
}
