/*
 * Runs an If statement in either single-line or block form. The single-line form gets the word
 * positions of its Then and Else parts from marker values on word 1 of the line. The block form
 * gets the places of its Else If, Else and End If lines from a table in the runner's alGotoWords,
 * indexed by the If word's Level. After running at most one branch, it returns the place to
 * continue from.
 */
using System;
using Dbasic;

namespace Dbasic.KeyWords
{
    public class CkwIf : CkeyWords
    {

        public CkwIf(CRunner CRunner):base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            RunReturn rr;
            bool blnCond;

            // A General-type word at index 1 of the line marks the single-line form.
            if (this.CRunner.GetWord(place.LineI, 1).wordType == Word.WordType.General)
            {
                place.WordI++;

                blnCond = this.CRunner.Condition( ref place , ref locals);
                if (blnCond)
                {
                    // That word's Level is the index of the first word of the Then part;
                    // afterwards, execution continues at the start of the next line.
                    place.WordI = this.CRunner.GetWord(place.LineI, 1).Level;
                    rr = this.CRunner.RunCode(place, true, true, ref locals);
                    place = rr.place;
                    place.WordI = -1;
                    place.LineI++;
                }
                else
                {
                    // Its KeyWord holds the negated index of the Else part, so a value of zero or
                    // less means the line has no Else and the rest of it is skipped.
                    int gotoNum = -this.CRunner.GetWord(place.LineI, 1).KeyWord;
                    if (gotoNum > 0)
                    {
                        place.WordI = gotoNum;
                        rr = this.CRunner.RunCode(place, true, true, ref locals);
                        place = rr.place;
                    }
                    else
                    {
                        place.LineI++;
                        place.WordI = -1;
                    }
                }
                return new MethodReturn(place);
            }
            else
            {

                //If a = 1 Then
                //Else if b = 1 Then
                //Else
                //End if

                int i = this.CRunner.GetWord(place.LineI, place.WordI).Level;
                // alGotoWords[i] is the table length max; the following entries hold branch names
                // and places in pairs, and alGotoWords[i + max] is the place after End If.
                int max = (int)this.CRunner.alGotoWords[i];
                blnCond = this.CRunner.Condition(ref place, ref locals);
                
                place.WordI++;
                if (blnCond)
                {
                    place.WordI = -1;
                    place.LineI++;
                    // Runs the true branch from the next line until a branch word stops it.
                    rr = this.CRunner.RunCode(place, true, false, ref locals);
                    place = (Place)this.CRunner.alGotoWords[i + max];
                    // The body must stop on a branch word of General type; stopping because of an
                    // Exit or Return is also accepted.
                    if (rr.word.wordType != Word.WordType.General && !this.CRunner.blnExitFlag && !this.CRunner.blnReturnFlag)
                    {
                        this.CRunner.ThrowError("Syntax error.",rr.place.LineI);
                    }
                    return new MethodReturn(place);
                }
                else
                {
                    string branchName;
                    // Pairs are read in order: with max 7, j takes 1, 3 and 5, reading offsets
                    // 1-2, 3-4 and 5-6.
                    for (int j = 1; j < max; )
                    {

                        branchName = (string)this.CRunner.alGotoWords[i + j];
                        place = (Place)this.CRunner.alGotoWords[i + j + 1];
                        j = j + 2;
                        switch (branchName)
                        {
                            case "else if":
                                // Each Else If condition is evaluated at its own line; when it is
                                // false, the break leaves only the switch, and the next pair is
                                // tried.
                                blnCond = this.CRunner.Condition(ref place, ref locals);
                                place.WordI = -1;
                                place.LineI++;
                                if (!blnCond) break;
                                // A true Else If runs its body exactly as an Else does, starting
                                // from the line after it.
                                goto case "else";
                            case "else":
                                rr = this.CRunner.RunCode(place, true, false, ref locals);
                                place = (Place)this.CRunner.alGotoWords[i + max];
                                if (rr.word.wordType != Word.WordType.General && !this.CRunner.blnExitFlag && !this.CRunner.blnReturnFlag)
                                {
                                    this.CRunner.ThrowError("Syntax error.", rr.place.LineI);
                                }
                                return new MethodReturn(place);
                            // Reaching End If with no branch taken continues at the place stored
                            // with End If.
                            case "end if":
                                return new MethodReturn(place);
                            // Any other branch name in the table is an error.
                            default:
                                throw new Exception("Syntax error.");
                        }
                    }
                    return new MethodReturn(place);
                }
            }
        }
    }
}
