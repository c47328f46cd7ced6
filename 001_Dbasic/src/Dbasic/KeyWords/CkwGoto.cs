/*
 * Looks up the label that follows goto in the runner's label table. When the label is found, it
 * sets the goto and return flags and stores the target place. Otherwise it raises an error naming
 * the label.
 */
using System;
using Dbasic;

namespace Dbasic.KeyWords
{
    public class CkwGoto : CkeyWords
    {
        public CkwGoto(CRunner CRunner):base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            string label = this.CRunner.nextWord(true,ref place).Value;
            if (this.CRunner.htLabels.Contains(label))
            {
                this.CRunner.blnGotoFlag = true;
                // The return flag makes enclosing code such as For loops stop running, so
                // execution unwinds before jumping.
                this.CRunner.blnReturnFlag = true; 
                this.CRunner.gotoPlace = (Place)this.CRunner.htLabels[label];
            }
            else
            {
                this.CRunner.ThrowError("Can't find Label: "+label+".", place.LineI);
            }
            return new MethodReturn(place);
        }
    }
}
