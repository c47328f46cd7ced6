/*
 * Lets an interpreted script create and drive timers. addTimer builds a timer from a name
 * expression in the script, and ShortAdd builds one from a designer description string. Both
 * register it in CRunner.htControls under its lowercased name, start it disabled and wire Tick
 * only when a sub called name+"_tick" exists. Property reads or assigns "enabled" and "interval".
 * Each tick starts that sub with a "sender" value set to the timer's name.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Dbasic;
using Dbasic.Other;
using Dbasic.EnhancedControls;

namespace Dbasic.Controls
{
	public class CTimer : CControls
	{
		public CTimer(CRunner CRunner) : base(CRunner)
		{
		}
        //#####################################################################
        protected override MethodReturn Property(string name, Place place, bool assign, 
                                                 ref Locals locals)
        {
          
            CEnhancedTimer tmr;
            string p; 
            RunReturn r;
            
            // A name missing from htControls yields null here, and reading wc.control then throws
            // NullReferenceException.
            WrapControl wc = (WrapControl)CRunner.htControls[name];
            tmr = (CEnhancedTimer)wc.control;
            
             // Steps one word past the control name and reads the property name with nextWord.
             place.WordI += 1;
             Word w = CRunner.nextWord(true, ref place);
             p = w.Value;
            
            // When assigning, one more word is skipped, so the value expression starts at the
            // following word.
            if(assign) place.WordI += 1;

            switch(p)
            {

                case "enabled" : {
                   if(assign)
                   { 
                    r = CRunner.RunCode(place, true, true, ref locals);
                    place = r.place;
                    // bool.Parse accepts "true" or "false" in any case and throws FormatException
                    // on anything else.
                    tmr.Enabled = bool.Parse(r.vString);
                    return new MethodReturn(place);
                   }
                   // The result is lowercased to "true" or "false", so a read value can be
                   // assigned back through bool.Parse.
                   return new MethodReturn(place,tmr.Enabled.ToString(CRunner.cul).ToLower(), 0);
                }

                case "interval" : {
                   if(assign)
                   { 
                    r = CRunner.RunCode(place, false, true, ref locals);
                    place = r.place;
                    // The cast truncates toward zero: an expression giving 1500.7 sets an interval
                    // of 1500.
                    tmr.Interval = (int)r.vDouble;
                    return new MethodReturn(place);
                   }
                   return new MethodReturn(place,tmr.Interval.ToString(CRunner.cul),0);
                }

            }
            // Unrecognised property names fall through and return only the updated place.
            return new MethodReturn(place);
        }
        
        
        //###############################################################################    
        public MethodReturn addTimer(Place place, ref Locals locals)
        {

          place.WordI += 1;
          
          RunReturn r;
          CEnhancedTimer tmr;
          string n;

          r = CRunner.RunCode(place, true,true, ref locals);
          place = r.place;
          n = r.vString.ToLower();

          place.WordI += 1;
                     
          tmr = new CEnhancedTimer();

          // Hashtable.Add throws ArgumentException if a control with this name is already
          // registered.
          CRunner.htControls.Add(n, new WrapControl(tmr, this));
          tmr.name = n;
          tmr.Enabled = false;
          // tmr.name must be set first, because AddEvents builds the sub key from it.
          AddEvents(tmr);
          return new MethodReturn(place);
        } 
 
        //####################################################################
        private void AddEvents(CEnhancedTimer tmr)
        {
          // With no matching sub the timer still runs but nothing is subscribed to Tick.
          if(CRunner.htSubs.Contains(tmr.name+"_tick")) tmr.Tick += new EventHandler(Tick);
        }
       
        //####################################################################
        void Tick(Object sender, EventArgs e)
        {

          CEnhancedTimer tmr = (CEnhancedTimer)sender;
            
          Place place;
          // htSubs maps each sub name to the Place where its code starts.
          place = (Place)CRunner.htSubs[tmr.name+"_tick"];
          Hashtable valueHash = new Hashtable();
          valueHash.Add("sender", tmr.name);
          CRunner.StartSub(place, valueHash);
        }
       
        //####################################################################
        public override void AddRunTimeEvent(object sender, string eventName)
        {

          CEnhancedTimer tmr = (CEnhancedTimer)sender;

          // Only "tick" is recognised and other event names are ignored; each call adds another
          // subscription.
          switch(eventName)
          {
            case "tick" : {
              tmr.Tick += new EventHandler(Tick);
              break;
            }
     
          }
        }
 
        public void ShortAdd(string s)
        {
          CEnhancedTimer tmr = new CEnhancedTimer();

          int left,top;
          string  parentName, name, interval;


          CBuildDesigner.TimerGetProperties(s, out parentName, out name, out left, out top, out interval);
          
          tmr.name = name.ToLower();
          tmr.Enabled = false;
          // Throws FormatException if the designer string's interval is not an integer.
          tmr.Interval = int.Parse(interval, CRunner.cul);
          
          CRunner.htControls.Add(tmr.name, new WrapControl(tmr, this));

          AddEvents(tmr);

        }

    }
}
