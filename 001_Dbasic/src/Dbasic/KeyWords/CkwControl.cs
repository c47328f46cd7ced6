using System;
using Dbasic.Controls;
// ReSharper disable UnusedAutoPropertyAccessor.Local

namespace Dbasic.KeyWords
{
    public class CkwControl : CkeyWords
    {
        public CkwControl(CRunner CRunner) : base(CRunner){}

        public override MethodReturn Method(Place place, ref Locals locals)
        {
	  // Control Interface. 
			//This class calls the functions of the appropriate B4P controls.
            place.WordI++;
            int sbStart = place.WordI;
            RunReturn nameReturn = this.CRunner.RunCode(place, true, true, ref locals);
            place = nameReturn.place;
            place.WordI++;
            string nameOfItem = nameReturn.vString.ToLower();
            WrapControl wcItem = (WrapControl)this.CRunner.htControls[nameOfItem];
            CControls cItem = wcItem.cControl;
            bool blnSetProperty;
            if (sbStart == 1)
            {
                blnSetProperty = true;
            }
            else
            {
                Word prevWord = this.CRunner.GetWord(place.LineI, sbStart - 2);
                if (prevWord.KeyWord == 5 || prevWord.Value == "then" || prevWord.Value == "else")
                {
                    blnSetProperty = true;
                }
                else
                {
                    blnSetProperty = false;
                }
            }
            MethodReturn mreturn = cItem.Run(nameOfItem, place, blnSetProperty, ref locals);
            return mreturn;
        }

    }
}
