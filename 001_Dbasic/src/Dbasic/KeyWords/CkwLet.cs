/*
 * Assigns a value to a variable, to an array element with up to three subscripts, or to a whole
 * array. Scalars are stored as strings in the global or local register, chosen by a flag on the
 * name word. Elements are written into the existing System.Array among the globals, after
 * conversion to its element type. The empty-bracket form stores the runner's returnObject as the
 * array.
 */
using System;
using Dbasic;
using Dbasic.Other;

namespace Dbasic.KeyWords
{
    public class CkwLet : CkeyWords
    {

        public CkwLet(CRunner CRunner) : base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            Word word;
            string name;
            string value;

            word = this.CRunner.nextWord(true,ref place);
            name = word.Value;
            // The name word's KeyWord carries flag bits; the Global bit decides which register
            // receives a scalar.
            int varFlags = word.KeyWord;

            int numSub = 0;
            int sub1 = 0;
            int sub2 = 0;
            int sub3 = 0;
            word = this.CRunner.nextWord(true, ref place);
            if (word.Value == "(")
            {
                // Empty brackets, as in a() = ..., assign a whole array: the closing bracket and
                // the equals sign are skipped, and the right side is run so that it sets
                // returnObject.
                if (this.CRunner.nextWord(false, ref place).Value == ")")
                {
                    place.WordI = place.WordI + 2;


                    RunReturn rr;
                    rr = this.CRunner.RunCode(place, true, true, ref locals);
                    place = rr.place;
                    this.CRunner.globals.Arrays[name] = this.CRunner.returnObject;

                    return new MethodReturn(place);
                }

                numSub++;
                RunReturn subscriptReturn = this.CRunner.RunCode(place, false, true, ref locals);
                place = subscriptReturn.place;
                // Subscripts are cast to int, which truncates, so 2.7 selects index 2.
                sub1 = (int)subscriptReturn.vDouble;

                // This word is either a comma before another subscript or the closing bracket.
                word = this.CRunner.nextWord(true, ref place);
                if (word.Value == ",")
                {
                    numSub++;
                    subscriptReturn = this.CRunner.RunCode(place, false, true, ref locals);
                    place = subscriptReturn.place;
                    sub2 = (int)subscriptReturn.vDouble;

                    word = this.CRunner.nextWord(true, ref place);
                    if (word.Value == ",")
                    {
                        numSub++;
                        subscriptReturn = this.CRunner.RunCode(place, false, true, ref locals);
                        place = subscriptReturn.place;
                        sub3 = (int)subscriptReturn.vDouble;

                        // No word is read after a third subscript, so its closing bracket is
                        // skipped here; every subscript path then leaves the equals sign as the
                        // next word.
                        place.WordI++;
                    }
                }

                word = this.CRunner.nextWord(true, ref place);
            }

            // Every form except the empty-bracket one must reach an equals sign at this point.
            if (word.Value != "=") this.CRunner.ThrowError("Syntax error.", place.LineI);

            if (numSub > 0)
            {
                System.Array array = (System.Array)this.CRunner.globals.Arrays[name];
                // The element type of the existing array decides how the right side is evaluated.
                Type t = array.GetType().GetElementType();

                object elementValue;
                // String, char and bool elements take the value as text; Convert requires exactly
                // one character for char, and text such as true or false for bool.
                if (t == typeof(string) || t == typeof(char) || t == typeof(bool))
                {
                    RunReturn rr = this.CRunner.RunCode(place, true, true, ref locals);
                    elementValue = Convert.ChangeType(rr.vString, t, CRunner.cul);
                    place = rr.place;
                }
                else
                {
                    RunReturn rr = this.CRunner.RunCode(place, false, true, ref locals);
                    // Other element types take the numeric value; Convert rounds, so 2.7 stored
                    // into an int array becomes 3, unlike the truncated subscripts.
                    elementValue = Convert.ChangeType(rr.vDouble, t, CRunner.cul);
                    place = rr.place;
                }

                // The subscript count selects the index form passed to SetValue; it must match the
                // array's rank, or SetValue throws.
                switch (numSub)
                {
                    case 1:
                        array.SetValue(elementValue, sub1);
                        break;
                    case 2:
                        int[] sub = new int[] { sub1, sub2 };
                        array.SetValue(elementValue, sub);
                        break;
                    case 3:
                        sub = new int[] { sub1, sub2, sub3 };
                        array.SetValue(elementValue, sub);
                        break;
                }
            }
            else
            {
                // Scalars are always stored as the evaluated string, whatever value they hold.
                if ((varFlags & CConstants.Global) == CConstants.Global)
                {
                    RunReturn rr = this.CRunner.RunCode(place, true, true, ref locals);
                    place = rr.place;
                    value = rr.vString;
                    this.CRunner.globals.Reg[name] = value;
                }
                else
                {
                    // Without the Global flag, the value goes into the current locals, and the
                    // entry is created if it is missing.
                    RunReturn rr = this.CRunner.RunCode(place, true, true, ref locals);
                    place = rr.place;
                    value = rr.vString;
                    locals.Reg[name] = value;
                }
            }
            return new MethodReturn(place);
        }
    }
}
