/*
 * Runs a Do ... Loop block. After Loop While it repeats the body while the condition holds; after
 * any other word, such as Until, it repeats until the condition becomes true.
 */
using Dbasic;

namespace Dbasic.KeyWords
{
    public class CkwDo : CkeyWords
    {
        public CkwDo(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            CRunner.blnExitFlag = false;
            int level = CRunner.GetWord(place.LineI, place.WordI).Level;
            var DoPlace = new Place(place.LineI+1, -1);
            RunReturn returnValue;

            while (true)
            {
                returnValue = CRunner.RunCode(DoPlace, true, false, ref locals);
                place = returnValue.place;
                place.WordI++;
                // If the body sets blnReturnFlag or blnExitFlag, the loop stops before the
                // condition is read.
                if (CRunner.blnReturnFlag || CRunner.blnExitFlag) break;
                if (returnValue.word.Value != "loop") CRunner.ThrowError("Syntax error.", returnValue.place.LineI);
                var checkedValue = CRunner.nextWord(true, ref place).Value == "while";
                // With While, checkedValue is true, so x < 3 keeps the loop going while it is
                // true. With Until it is false, so the loop continues only while the condition is
                // false.
                if (CRunner.Condition(ref place, ref locals) != checkedValue) break;
                place = DoPlace;
            }

            // Clearing the flag again stops an Exit from also ending an enclosing loop.
            CRunner.blnExitFlag = false;
            // Execution resumes on the line after the place stored in alGotoWords for this Do's
            // nesting level.
            place = (Place)CRunner.alGotoWords[level];
            place.LineI++;
            place.WordI = -1;
            return new MethodReturn(place);
        }
    }
}
