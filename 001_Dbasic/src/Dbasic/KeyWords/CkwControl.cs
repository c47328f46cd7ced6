/*
 * Dispatches a control keyword to the CControls handler of the named control. It tells the handler
 * whether this use is a statement that sets a property or an expression that reads one.
 */
using System;
using Dbasic.Controls;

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
            // startWordI is the index after the keyword, so the keyword itself sits at startWordI
            // - 1.
            int startWordI = place.WordI;
            RunReturn nameReturn = this.CRunner.RunCode(place, true, true, ref locals);
            place = nameReturn.place;
            place.WordI++;
            string nameOfItem = nameReturn.vString.ToLower();
            WrapControl wcItem = (WrapControl)this.CRunner.htControls[nameOfItem];
            CControls cItem = wcItem.cControl;
            bool blnSetProperty;
            // Index 1 means the keyword opened the line, which can only be a statement.
            if (startWordI == 1)
            {
                blnSetProperty = true;
            }
            else
            {
                // The word before the keyword decides. After then, else or a word whose KeyWord is
                // 5, the keyword begins a statement; anywhere else it sits inside an expression.
                Word prevWord = this.CRunner.GetWord(place.LineI, startWordI - 2);
                if (prevWord.KeyWord == 5 || prevWord.Value == "then" || prevWord.Value == "else")
                {
                    blnSetProperty = true;
                }
                else
                {
                    blnSetProperty = false;
                }
            }
            return cItem.Run(nameOfItem, place, blnSetProperty, ref locals);
        }

    }
}
