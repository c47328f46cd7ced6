/*
 * Binds a script sub to a control event at run time. It reads an object name, an event name and a
 * sub name, maps "<object>_<event>" in htSubs to that sub's place, then asks the control's handler
 * to attach the event.
 */
using System;

namespace Dbasic.KeyWords
{
    public class CkwAddEvent : CkeyWords
    {
        public CkwAddEvent(CRunner CRunner)
            : base(CRunner)
        {
            
        }

        public override MethodReturn Method(Place place, ref Locals locals)
        {
            place.WordI++;

            RunReturn rr = CRunner.RunCode(place, true, true, ref locals);
            string objName = rr.vString.ToLower();
            place = rr.place;

            place.WordI++;

            string eventName= CRunner.nextWord(true, ref place).Value.ToLower();

            place.WordI++;

            rr = CRunner.RunCode(place, true, true, ref locals);
            place = rr.place;
            string funcName = rr.vString.ToLower();

            place.WordI++;

            // An existing mapping is overwritten, so the last binding wins. Handlers look the
            // place up when the event fires, so "img1_click" then runs the newly bound sub.
            if (CRunner.htSubs.Contains(objName + "_" + eventName))
            {
                CRunner.htSubs[objName + "_" + eventName] = (Place)CRunner.htSubs[funcName];
            }
            else
            {
                CRunner.htSubs.Add(objName + "_" + eventName, (Place)CRunner.htSubs[funcName]);
            }

            // raise the add event

            Controls.CControls con = ((WrapControl)CRunner.htControls[objName]).cControl;

            // The wrapped object, not the wrapper, is passed as the sender. Handlers ignore event
            // names they do not support.
            con.AddRunTimeEvent(((WrapControl)CRunner.htControls[objName]).control, eventName);

            return new MethodReturn(place);
        }
    }
}
