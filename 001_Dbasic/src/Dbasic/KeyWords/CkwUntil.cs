/*
 * Runs a loop body until its condition becomes true, testing the condition before each pass from
 * the saved condition place.
 */
namespace Dbasic.KeyWords
{
    public class CkwUntil : CkeyWords
    {
        public CkwUntil(CRunner CRunner)
            : base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            CRunner.blnExitFlag = false;

            RunReturn rr;

            Place conditionPlace;
            conditionPlace = place;
            // The condition word's Level indexes alGotoWords, which gives the place where
            // execution continues once the loop ends.
            int i = CRunner.GetWord(place.LineI, place.WordI).Level;
            while (!CRunner.Condition(ref place, ref locals))
            {
                place.LineI++;
                place.WordI = -1;
                rr = CRunner.RunCode(place, true, false, ref locals);

                // A return or exit raised inside the body ends the loop; exit is cleared
                // afterwards so it does not also end an enclosing loop.
                if (CRunner.blnReturnFlag || CRunner.blnExitFlag)
                {
                    break;
                }

                // Each pass must stop at the loop word; otherwise a syntax error is raised for the
                // line where it stopped.
                if (rr.word.Value != "loop")
                {
                    CRunner.ThrowError("Syntax error.", rr.place.LineI);
                }

                place = conditionPlace;
            }

            CRunner.blnExitFlag = false;

            place = (Place)CRunner.alGotoWords[i];
            return new MethodReturn(place);
        }
    }
}
