/*
 * Runs a Select Case block. The select expression is evaluated once as a string. The code then
 * walks the branch table in the runner's alGotoWords, compares the value with each Case's
 * comma-separated values, and runs the first matching body.
 */
using Dbasic;

namespace Dbasic.KeyWords
{
    public class CkwSelect : CkeyWords
    {
        public CkwSelect(CRunner CRunner):base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            RunReturn rr;
            // The Select word's Level indexes the table: entry i is its length max, then come
            // branch-name and place pairs, and entry i + max is the place after End Select.
            int i = this.CRunner.GetWord(place.LineI, place.WordI).Level;
            int max= (int) this.CRunner.alGotoWords[i];
            rr = this.CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;
            string selectValue = rr.vString;

            // The word type is kept so that an empty variable can later be matched against 0.
            Word.WordType selectWordType = rr.word.wordType;
            string branchName;
            string caseValue;
            for (int j = 1; j < max; )
            {
                branchName = (string)this.CRunner.alGotoWords[i + j];
                place=(Place)this.CRunner.alGotoWords[i + j + 1];
                j = j + 2;
                if (branchName == "end select") break;

                while (true)
                {
                    // Each Case value is evaluated as a string; the loop repeats for values
                    // separated by commas.
                    rr = this.CRunner.RunCode(place, true, true, ref locals);
                    place = rr.place;
                    caseValue = rr.vString;
                    // An Else branch matches any value, by copying the select value.
                    if (rr.word.Value == "else")
                    {
                        caseValue = selectValue;
                        place.WordI++;
                    }

                    // An empty variable counts as 0: if x was never set, Case 0 matches Select x,
                    // and Select 0 matches a Case on an empty variable.
                    if (selectValue == "0" || caseValue == "0")
                    {
                        if ((selectValue == "" && selectWordType == Word.WordType.Variable) || (caseValue == "" && rr.word.wordType == Word.WordType.Variable))
                        {
                            caseValue = selectValue;
                        }
                    }

                    // The comparison is on the evaluated strings, not on numbers.
                    if (selectValue == caseValue)
                    {
                        // A match runs the body from the next line until a branch word, then jumps
                        // past End Select.
                        place.LineI++;
                        place.WordI = -1;
                        rr = this.CRunner.RunCode(place, true, false, ref locals);
                        place = (Place)this.CRunner.alGotoWords[i + max];
                        return new MethodReturn(place);
                    }
                    // When no further comma follows on the Case line, the next branch is tried.
                    if (!this.CRunner.CheckNextWord(place)) break;
                    if (this.CRunner.nextWord(false,ref place).Value != ",") break;
                    place.WordI++;
                }
            }

            // When no branch matches, the place of the last branch read is returned; that is End
            // Select's place when the loop broke there.
            return new MethodReturn(place);
        }
    }
}
