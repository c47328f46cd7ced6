/*
 * Connects script code to text boxes. addTextBox builds a CEnhancedTextBox from seven script
 * arguments in order: parent, name, left, top, width, height and text. ShortAdd builds one from a
 * designer description string. Both register the box in CRunner.htControls, add it to its parent
 * control's Controls and call AddEvents. Property resolves a property name and hands shared ones
 * to CRunner.SharedProperties; it handles the text-box-specific ones itself. KeyPress, GotFocus
 * and LostFocus are wired only when a sub named name+"_keypress", "_gotfocus" or "_lostfocus"
 * exists, and each starts that sub with a "sender" value. During a keypress sub the script can
 * call "ignorekey", which sets the box's handled flag so the handler suppresses the key.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using Dbasic.Other;
using Word = Dbasic.Word;
using Line = Dbasic.Line;
using Place = Dbasic.Place;
using Dbasic.EnhancedControls;

namespace Dbasic.Controls
{
    public class CtextBox : CControls
    {
        //#####################################################################
        public CtextBox(CRunner CRunner) : base(CRunner)
        {
        }
        
        //#####################################################################
        protected override MethodReturn Property(string name, Place place, bool assign,  ref Locals locals)
        {

            CEnhancedTextBox txt = (CEnhancedTextBox)((WrapControl)CRunner.htControls[name]).control;
            string p;
            RunReturn r;
            
            // A bare control name, with no further word or with a next word other than ".", means
            // the "text" property. So assigning to the name alone sets its text.
            if(CRunner.CheckNextWord(place))
            {   
            
              Word w = CRunner.nextWord(false, ref place);
              if(w.Value != ".")
              {
                 p = "text";
              }
              else
              {
                // Skips the "." and reads the property name that follows it.
                place.WordI += 1;
                w = CRunner.nextWord(true, ref place);
                p = w.Value;
              }
            }
            else
            {
                p = "text";
            }
            
            // When assigning, one word is skipped before the value expression is evaluated.
            if(assign) place.WordI += 1;
            
            // Shared properties are tested before the switch, so a shared name takes precedence
            // over a case of the same name below.
            if(CRunner.htSharedProperties.Contains(p))
            { 
               return CRunner.SharedProperties(txt, p, ref place, assign, ref locals);
            }
 

            switch(p)
            {
            
                case "multiline" : {
                  if(assign)
                   { 
                    r = CRunner.RunCode(place, true, true, ref locals);
                    place = r.place;
                    txt.Multiline = bool.Parse(r.vString);
                    // Switching multiline also sets the scroll bars: vertical when on, none when
                    // off.
                    if(txt.Multiline) txt.ScrollBars = ScrollBars.Vertical;
                    else txt.ScrollBars = ScrollBars.None;
                    return new MethodReturn(place);
                   }
                   return new MethodReturn(place, txt.Multiline.ToString(CRunner.cul).ToLower(),0);
                }
                
                // An action rather than a value; it ignores assign and returns no value.
                case "scrolltocaret" : {

                  txt.ScrollToCaret();
                  return new MethodReturn(place);
                }
                
                
                case "selectionstart" : {
                   if(assign)
                   { 
                    r = CRunner.RunCode(place, false, true, ref locals);
                    place = r.place;
                    // The cast truncates toward zero, so 3.9 selects from index 3.
                    txt.SelectionStart = (int)r.vDouble;
                    return new MethodReturn(place);
                   }
                   return new MethodReturn(place,txt.SelectionStart.ToString(CRunner.cul),0);
                }
                
                case "selectionlength" : {
                   if(assign)
                   { 
                    r = CRunner.RunCode(place, false, true, ref locals);
                    place = r.place;
                    txt.SelectionLength = (int)r.vDouble;
                    return new MethodReturn(place);
                   }
                   return new MethodReturn(place,txt.SelectionLength.ToString(CRunner.cul),0);
                }

 
                // Only sets a flag. The KeyPress handler reads it after the keypress sub returns
                // and then marks the key as handled.
                case "ignorekey" : {
                  txt.handled = true;
                  return new MethodReturn(place);
                }

            }
            
            // Unrecognised property names return a MethodReturn built with no place.
            return new MethodReturn();
        }
        
        
        //###############################################################################    
        public MethodReturn addTextBox(Place place, ref Locals locals)
        {

          CEnhancedTextBox txt;
          RunReturn r;
          
          Color foreColor = Color.Black;
          
          place.WordI += 1;
          Word w;
          
          int left,top,width,height;
          string name, parentName, text; 
          Color backColor;

          w = CRunner.nextWord(false, ref place);

          // If the next word is an Immediate keyword naming an existing control, it is taken
          // directly as the parent name. Otherwise the parent name is evaluated as a string
          // expression.
          if(((w.KeyWord & CConstants.Immediate) == CConstants.Immediate) && CRunner.htControls.Contains(w.Value.ToLower()))
          {
            parentName = CRunner.nextWord(true, ref place).Value.ToLower();
          }
          else
          {
             r = CRunner.RunCode(place, true,true, ref locals);
             place = r.place;
             parentName = r.vString.ToLower();
          }
                    
          // Each following argument is reached by skipping one word before evaluating it. The
          // second argument of RunCode chooses a string result (true) or a numeric one (false).
          place.WordI += 1;
          r = CRunner.RunCode(place, true, true, ref locals);
          place = r.place;
          name = r.vString.ToLower();

          place.WordI += 1;
          r = CRunner.RunCode(place, false, true, ref locals);
          place = r.place;
          left = (int)r.vDouble;

          place.WordI += 1;
          r = CRunner.RunCode(place, false,true, ref locals);
          place = r.place;
          top = (int)r.vDouble;

          place.WordI += 1;
          r = CRunner.RunCode(place, false, true, ref locals);
          place = r.place;
          width = (int)r.vDouble;


          place.WordI += 1;
          r = CRunner.RunCode(place, false,true, ref locals);
          place = r.place;
          height = (int)r.vDouble;

          place.WordI += 1;
          r = CRunner.RunCode(place, true,true, ref locals);
          place = r.place;
          text = r.vString;

          // New boxes get a white background (255, 255, 255) and black text.
          backColor = Color.FromArgb(255, 255, 255);

          place.WordI += 1;
                     
          txt = new CEnhancedTextBox();
          // Throws ArgumentException on a duplicate name. Because the box is registered before the
          // parent lookup, a failed lookup leaves it registered but not placed on any form.
          CRunner.htControls.Add(name, new WrapControl(txt, this));
          txt.name = name;
          txt.Left = left;
          txt.Top = top;
          txt.Height = height;
          txt.Width = width;
          txt.Text = text;
          txt.BackColor = backColor;
          txt.ForeColor = foreColor;
          txt.Visible = true;
          
          // The parent must already be registered, and its control must be a Control so it can
          // host the box.
          Control ctrl =  (Control)((WrapControl)CRunner.htControls[parentName]).control;
                     
          ctrl.Controls.Add(txt);

          AddEvents(txt);

          return new MethodReturn(place);
        } 
        
      
      
      
       //####################################################################
        private void AddEvents(CEnhancedTextBox txt)
        {
          // Each handler is attached only when its sub exists. Without this check the handlers'
          // htSubs lookups would return null.
          if(CRunner.htSubs.Contains(txt.name+"_keypress")) txt.KeyPress += new KeyPressEventHandler(KeyPress);
          if(CRunner.htSubs.Contains(txt.name+"_gotfocus")) txt.GotFocus += new EventHandler(GotFocus);
          if(CRunner.htSubs.Contains(txt.name+"_lostfocus")) txt.LostFocus += new EventHandler(LostFocus);
        }
       
      
        //####################################################################
        public override void AddRunTimeEvent(object sender, string eventName)
        {

          CEnhancedTextBox txt = (CEnhancedTextBox)sender;

          switch(eventName)
          {
            case "keypress" : {
              // Each call adds another subscription, so the sub would run once per subscription.
              txt.KeyPress += new KeyPressEventHandler(KeyPress);
              break;
            }
            
            case "gotfocus" : {
              txt.GotFocus += new EventHandler(GotFocus);
              break;
            }

            case "lostfocus" : {
              txt.LostFocus += new EventHandler(LostFocus);
              break;
            }
            
            
          }
        }
        
        
        //####################################################################
        void KeyPress(Object sender, KeyPressEventArgs e)
        {

          CEnhancedTextBox txt = (CEnhancedTextBox)sender;
          // Cleared before the sub runs, so an "ignorekey" from an earlier keypress does not
          // suppress this one.
          txt.handled = false;
            
          Place place;
          place = (Place)CRunner.htSubs[txt.name+"_keypress"];
          Hashtable valueHash = new Hashtable();
          valueHash.Add("sender", txt.name);
          // The third word of the sub's starting line becomes a key in valueHash, paired with the
          // typed character.
          valueHash.Add(((Word)((Line)CRunner.lines[place.LineI]).words[2]).Value, e.KeyChar.ToString(CRunner.cul));
          CRunner.StartSub(place, valueHash);
          // Setting e.Handled stops the character from reaching the text box.
          if(txt.handled) e.Handled = true;
        }
       //####################################################################
        void GotFocus(Object sender, EventArgs e)
        {

          CEnhancedTextBox txt = (CEnhancedTextBox)sender;
          Place place  = (Place)CRunner.htSubs[txt.name+"_gotfocus"];
          Hashtable valueHash = new Hashtable();
          valueHash.Add("sender", txt.name);
          CRunner.StartSub(place, valueHash);
        }
       //####################################################################
        void LostFocus(Object sender, EventArgs e)
        {

          CEnhancedTextBox txt = (CEnhancedTextBox)sender;
          Place place = (Place)CRunner.htSubs[txt.name+"_lostfocus"];
          Hashtable valueHash = new Hashtable();
          valueHash.Add("sender", txt.name);
          CRunner.StartSub(place, valueHash);
        }        

        public void ShortAdd(string s)
        {

          CEnhancedTextBox txt = new CEnhancedTextBox();
         
          float FontSize;
          int left,top,width,height;
          string text,parentName,name ;
          System.Drawing.Color backColor, foreColor;
          bool enabled,visible,multiline;

          // Every property, including font size, comes out of the designer string. Parsing
          // failures there surface from TextBoxGetProperties.
          CBuildDesigner.TextBoxGetProperties(s, out parentName, out name, out left, out top, out width, 
                     out height, out text, out backColor, out foreColor, out enabled,out visible, out multiline,  out FontSize);

           
          txt.name = name.ToLower();
          txt.Left = left;
          txt.Top = top;
          txt.Width = width;
          txt.Height = height;
          txt.Text = text;
          txt.BackColor = backColor;
          txt.ForeColor = foreColor;
          txt.Enabled = enabled;
          txt.Visible = visible;
          txt.Multiline = multiline;
          // Unlike the multiline property, this only adds vertical scroll bars and leaves the
          // default when multiline is false.
          if(multiline) txt.ScrollBars= ScrollBars.Vertical;
          // Keeps the current font family and style and changes only the size.
          txt.Font = new Font(txt.Font.Name, FontSize, txt.Font.Style);
          
          CRunner.htControls.Add(txt.name, new WrapControl(txt, this));

          // The parent name is lowercased to match the lowercase keys used in htControls.
          Control ctrl =  (Control)((WrapControl)CRunner.htControls[parentName.ToLower()]).control;
          ctrl.Controls.Add(txt);

          AddEvents(txt);
        }

    }
}
