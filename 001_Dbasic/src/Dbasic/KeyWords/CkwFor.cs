/*
 * Runs a For loop. It reads the counter name, which may be a one-dimensional array element, runs
 * the start assignment, and evaluates the limit and an optional step. It then repeatedly runs the
 * body up to its Next. Counters live as strings in the local or global register, or in a global
 * string array, so each pass parses the current value, adds the step and writes it back. The loop
 * ends when the counter passes the limit or when a Return or Exit flag is raised. Control then
 * moves to the place the runner's jump table holds for this loop's level.
 */
using System;
using System.Collections;
using Dbasic;

namespace Dbasic.KeyWords
{
    public class CkwFor : CkeyWords
    {
        public CkwFor(CRunner CRunner):base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            RunReturn rr;
            double finish;
            double step=0;

            double num;
            string lname;
            int index=0;
            bool blnSubscripts = false;

            // Cleared first so an Exit left over from an earlier loop cannot end this one before
            // its first pass.
            this.CRunner.blnExitFlag = false;
            // The For word's Level is its index into alGotoWords, where the place to resume after
            // the loop is stored.
            int level = this.CRunner.GetWord(place.LineI, place.WordI).Level;
            lname = this.CRunner.GetWord(place.LineI, place.WordI + 1).Value;
            // A bracket right after the counter name means the counter is an array element; its
            // subscript is evaluated starting from that bracket word.
            if (this.CRunner.GetWord(place.LineI, place.WordI + 2).Value == "(")
            {
                blnSubscripts = true;
                rr = this.CRunner.RunCode(new Place(place.LineI,place.WordI+2), false, true, ref locals);
                index = (int)rr.vDouble;
                // Only one subscript is accepted, so a comma after the first one raises an error.
                if (this.CRunner.nextWord(false, ref rr.place).Value == ",") this.CRunner.ThrowError("Counter maximum dimension is 1.", place.LineI);

            }
            
            // Runs the start assignment from the For word itself; the increment then skips the
            // word separating it from the limit.
            rr = this.CRunner.RunCode(place,true,true, ref locals);
            place=rr.place;
            place.WordI++;
            
            rr = this.CRunner.RunCode(place, false,true, ref locals);
            finish = rr.vDouble;
            place = rr.place;
            // When a word follows the limit, it is checked for step; when no word follows, the
            // step defaults to 1.
            if (this.CRunner.CheckNextWord(place))
            {
                if (this.CRunner.nextWord(true, ref place).Value == "step")
                {
                    rr = this.CRunner.RunCode(place, false, true, ref locals);
                    step = rr.vDouble;
                    place = rr.place;
                }
            }
            else
            {
                step = 1;
            }
            Hashtable ht = null;
            if (!blnSubscripts)
            {
                // A local counter shadows a global one with the same name.
                if (locals.Reg.Contains(lname))
                {
                    ht = locals.Reg;
                }
                else
                {
                    ht = this.CRunner.globals.Reg;
                }
                // The starting value is read only after the start assignment has stored it.
                num = double.Parse((string)ht[lname],CRunner.cul);
            }
            else
            {
                ht = this.CRunner.globals.Arrays;
                // Array counters are read from a string array among the globals, at the evaluated
                // index.
                num = double.Parse(((string[])this.CRunner.globals.Arrays[lname])[index], CRunner.cul);
            }
            if (!blnSubscripts)
            {
                // A step of zero matches neither branch, so the body never runs. Example: For i =
                // 1 To 3 runs the body with 1, 2 and 3, then stores 4 and stops.
                if (step > 0)
                {
                    while (num <= finish)
                    {
                        // Runs the body until execution stops on a word; that word must be next
                        // unless a Return or Exit flag ended the pass first.
                        rr = this.CRunner.RunCode(place, true, false, ref locals);
                        if (this.CRunner.blnReturnFlag || this.CRunner.blnExitFlag) break;
                        if (rr.word.Value != "next") this.CRunner.ThrowError("Syntax error.",rr.place.LineI);
                        // The counter is re-read on every pass, so body code that assigns to it
                        // changes how many passes run.
                        num = double.Parse((string)ht[lname], CRunner.cul);
                        num += step;
                        ht[lname] = num.ToString(CRunner.cul);
                    }
                }
                else if (step < 0)
                {
                    while (num >= finish)
                    {
                        rr = this.CRunner.RunCode(place, true, false, ref locals);
                        if (this.CRunner.blnReturnFlag || this.CRunner.blnExitFlag) break;
                        if (rr.word.Value != "next") this.CRunner.ThrowError("Syntax error.", rr.place.LineI);
                        num = double.Parse((string)ht[lname], CRunner.cul);
                        num += step;
                        ht[lname] = num.ToString(CRunner.cul);
                    }
                }
            }
            else
            {
                if (step > 0)
                {
                    while (num <= finish)
                    {
                        rr = this.CRunner.RunCode(place, true, false, ref locals);
                        if (this.CRunner.blnReturnFlag || this.CRunner.blnExitFlag) break;
                        if (rr.word.Value != "next") this.CRunner.ThrowError("Syntax error.", rr.place.LineI);
                        num = double.Parse(((string[])this.CRunner.globals.Arrays[lname])[index], CRunner.cul);
                        num += step;
                        ((string[])this.CRunner.globals.Arrays[lname])[index] = num.ToString(CRunner.cul);
                    }
                }
                else if (step < 0)
                {
                    while (num >= finish)
                    {
                        rr = this.CRunner.RunCode(place, true, false, ref locals);
                        if (this.CRunner.blnReturnFlag || this.CRunner.blnExitFlag) break;
                        if (rr.word.Value != "next") this.CRunner.ThrowError("Syntax error.", rr.place.LineI);
                        num = double.Parse(((string[])this.CRunner.globals.Arrays[lname])[index], CRunner.cul);
                        num += step;
                        ((string[])this.CRunner.globals.Arrays[lname])[index] = num.ToString(CRunner.cul);
                    }
                }
            }
            // Cleared again so an Exit taken inside this loop does not also end an enclosing loop.
            this.CRunner.blnExitFlag = false;
            // Resumes at the place stored for this loop's level, whether the loop ended normally
            // or by Exit or Return.
            place = (Place)this.CRunner.alGotoWords[level];
            return new MethodReturn(place);
        }
    }
}
