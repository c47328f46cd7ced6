/*
 * Returns the name of the control that raised the current event, read from the sender entry of the
 * locals. When a dot follows, it hands the property access on that control to the control's
 * CControls object.
 */
using Dbasic;
using Dbasic.Controls;
using Dbasic.KeyWords;

namespace Dbasic.KeyWords
{
    public class CkwSender : CkeyWords
    {
        public CkwSender(CRunner CRunner):base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            string sender = (string)locals.Reg["sender"];

            // Without a following dot, the sender name itself is the value.
            if (!this.CRunner.CheckNextWord(place) || this.CRunner.nextWord(false, ref place).Value != ".")
            {
                return new MethodReturn(place, sender, 0);
            }

            Dbasic.Controls.CControls parent = ((WrapControl)this.CRunner.htControls[sender]).cControl;

            bool blnSetProperty;
            // Sender is treated as the target of a property assignment when it starts the line or
            // follows for, then or else; anywhere else, the property is read.
            if (place.WordI == 0)
            {
                blnSetProperty = true;
            }
            else
            {
                string prevWordValue = this.CRunner.GetWord(place.LineI, place.WordI - 1).Value;
                if (prevWordValue == "for" || prevWordValue == "then" || prevWordValue == "else")
                {
                    blnSetProperty = true;
                }
                else
                {
                    blnSetProperty = false;
                }
            }

            return parent.Run(sender, place, blnSetProperty ,ref locals);
        }

    }
}
