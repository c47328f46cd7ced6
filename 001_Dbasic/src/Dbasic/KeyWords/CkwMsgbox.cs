/*
 * Shows a modal message box and returns the number of the button the user pressed. The arguments
 * are the message, then an optional title, button-style code and icon code, each introduced by a
 * comma. Each later argument is read only when the ones before it are present.
 */
using System.Windows.Forms;
using Dbasic;
using Dbasic.KeyWords;

namespace Dbasic.KeyWords
{
    public class CkwMsgbox : CkeyWords
    {
        public CkwMsgbox(CRunner CRunner):base(CRunner)
        {
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;
            RunReturn rr = this.CRunner.RunCode(place, true, true, ref locals);
            string message = rr.vString;
            string title="";
            place = rr.place;
            MessageBoxButtons buttons = MessageBoxButtons.OK;
            // Defaults are the OK button and the question icon, used when an argument is omitted
            // or its code is not matched.
            MessageBoxIcon icon = MessageBoxIcon.Question;

            if (this.CRunner.nextWord(false, ref place).Value == ",")
            {
                place.WordI++;
                rr = this.CRunner.RunCode(place, true, true,ref locals);
                place = rr.place;
                title = rr.vString;

                if (this.CRunner.nextWord(false, ref place).Value == ",")
                {
                    place.WordI++;
                    rr = this.CRunner.RunCode(place, false, true, ref locals);
                    place = rr.place;
                    // Button codes: 0 OK, 1 OK and Cancel, 2 Abort, Retry and Ignore, 3 Yes, No
                    // and Cancel, 4 Yes and No, 5 Retry and Cancel; other values keep the default.
                    switch ((int)rr.vDouble)
                    {
                        case 2:
                            buttons = MessageBoxButtons.AbortRetryIgnore;
                            break;
                        case 0:
                            buttons = MessageBoxButtons.OK;
                            break;
                        case 1:
                            buttons = MessageBoxButtons.OKCancel;
                            break;
                        case 5:
                            buttons = MessageBoxButtons.RetryCancel;
                            break;
                        case 4:
                            buttons = MessageBoxButtons.YesNo;
                            break;
                        case 3:
                            buttons = MessageBoxButtons.YesNoCancel;
                            break;
                    }
                }
                if (this.CRunner.nextWord(false, ref place).Value == ",")
                {
                    place.WordI++;
                    rr = this.CRunner.RunCode(place, false, true, ref locals);
                    place = rr.place;
                    // Icon codes: 0 none, 0x10 hand, 0x20 question, 0x30 exclamation, 0x40
                    // information; the value is truncated to int first.
                    switch ((int)rr.vDouble)
                    {
                        case 0x30:
                            icon = MessageBoxIcon.Exclamation;
                            break;
                        case 0x10:
                            icon = MessageBoxIcon.Hand;
                            break;
                        case 0:
                            icon = MessageBoxIcon.None;
                            break;
                        case 0x20:
                            icon = MessageBoxIcon.Question;
                            break;
                        case 0x40:
                            icon = MessageBoxIcon.Information;
                            break;
                    }
                }
            }
            place.WordI++;
            // The DialogResult is returned as its integer value, for example 1 for OK, 2 for
            // Cancel, 6 for Yes and 7 for No; the first button is the default.
            int result = (int)MessageBox.Show(message, title, buttons, icon, MessageBoxDefaultButton.Button1);
            return new MethodReturn(place, result.ToString(CRunner.cul), 0);
        }
    }
}
