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
            int vttype = word.KeyWord;

            int numSub = 0;
            int sub1 = 0;
            int sub2 = 0;
            int sub3 = 0;
            word = this.CRunner.nextWord(true, ref place);
            if (word.Value == "(")
            {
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
                RunReturn rr7 = this.CRunner.RunCode(place, false, true, ref locals);
                place = rr7.place;
                sub1 = (int)rr7.vDouble;

                word = this.CRunner.nextWord(true, ref place);
                if (word.Value == ",")
                {
                    numSub++;
                    rr7 = this.CRunner.RunCode(place, false, true, ref locals);
                    place = rr7.place;
                    sub2 = (int)rr7.vDouble;

                    word = this.CRunner.nextWord(true, ref place);
                    if (word.Value == ",")
                    {
                        numSub++;
                        rr7 = this.CRunner.RunCode(place, false, true, ref locals);
                        place = rr7.place;
                        sub3 = (int)rr7.vDouble;

                        place.WordI++;
                    }
                }

                word = this.CRunner.nextWord(true, ref place);
            }

            if (word.Value != "=") this.CRunner.ThrowError("Syntax error.", place.LineI);

            if (numSub > 0)
            {
                System.Array array = (System.Array)this.CRunner.globals.Arrays[name];
                Type t = array.GetType().GetElementType();

                object vari;
                if (t == typeof(string) || t == typeof(char) || t == typeof(bool))
                {
                    RunReturn rr = this.CRunner.RunCode(place, true, true, ref locals);
                    vari = Convert.ChangeType(rr.vString, t, CRunner.cul);
                    place = rr.place;
                }
                else
                {
                    RunReturn rr = this.CRunner.RunCode(place, false, true, ref locals);
                    vari = Convert.ChangeType(rr.vDouble, t, CRunner.cul);
                    place = rr.place;
                }

                switch (numSub)
                {
                    case 1:
                        array.SetValue(vari, sub1);
                        break;
                    case 2:
                        int[] sub = new int[] { sub1, sub2 };
                        array.SetValue(vari, sub);
                        break;
                    case 3:
                        sub = new int[] { sub1, sub2, sub3 };
                        array.SetValue(vari, sub);
                        break;
                }
            }
            else
            {
                if ((vttype & CConstants.Global) == CConstants.Global)
                {
                    RunReturn rr = this.CRunner.RunCode(place, true, true, ref locals);
                    place = rr.place;
                    value = rr.vString;
                    this.CRunner.globals.Reg[name] = value;
                }
                else
                {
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
