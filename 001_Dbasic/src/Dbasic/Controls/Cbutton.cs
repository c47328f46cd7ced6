/*
 * Script-side handling for buttons. addButton evaluates a creation statement through CRunner, and
 * ShortAdd builds a button from a designer string. Both register the button under its lower-cased
 * name in htControls and add it to its parent. Property accepts only shared property names and
 * otherwise does nothing. Click and key-press events start the script subs "<name>_click" and
 * "<name>_keypress" when those exist, passing the button's name as "sender".
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using Dbasic.EnhancedControls;
using Dbasic.Other;


namespace Dbasic.Controls
{
	public class Cbutton : CControls
	{
		public Cbutton(CRunner CRunner) : base(CRunner)
		{}
  
	
		/// <summary>
		/// The word after the dot is read as the property name. Buttons have no properties of their
		/// own, so a name outside htSharedProperties returns the place unchanged without touching
		/// the button.
		/// </summary>
		protected override MethodReturn Property(string name, Place place, bool assign, ref Locals locals)
		{
			WrapControl wControl = (WrapControl)this.CRunner.htControls[name];
			CEnhancedButton btn = (CEnhancedButton)wControl.control;

			place.WordI += 1;			
			string property = this.CRunner.nextWord(true, ref place).Value;			

			if(assign) place.WordI += 1;

			if(this.CRunner.htSharedProperties.Contains(property))
				return this.CRunner.SharedProperties(btn, property, ref place, assign, ref locals);


			switch(property)
			{
				default :
					return new MethodReturn(place);
			}
		}

		/// <summary>
		/// Arguments are parent, name, x, y, width, height, text, one word apart. A bare parent
		/// word flagged Immediate that names a registered control is used directly; otherwise it is
		/// evaluated as a string. Numeric arguments are truncated, e.g. 99.9 gives 99.
		/// </summary>
		public MethodReturn addButton(Place place, ref Locals locals)
		{
			place.WordI += 1;
			Word pc = this.CRunner.nextWord(false, ref place);
			string parent;
			if((pc.KeyWord & CConstants.Immediate) == CConstants.Immediate && this.CRunner.htControls.Contains(pc.Value.ToLower()))
				parent = this.CRunner.nextWord(true, ref place).Value.ToLower();
			else
			{
				RunReturn parentRet = this.CRunner.RunCode(place, true, true, ref locals);
				place = parentRet.place;
				parent = parentRet.vString.ToLower();
			}
			place.WordI += 1;		
			RunReturn nameRet = this.CRunner.RunCode(place, true, true, ref locals); 
			place = nameRet.place;
			string name = nameRet.vString.ToLower();

			place.WordI += 1;
			RunReturn xRet = this.CRunner.RunCode(place, false, true, ref locals);
			place = xRet.place;
			int x = (int)xRet.vDouble;

			place.WordI += 1;
			RunReturn yRet = this.CRunner.RunCode(place, false, true, ref locals);
			place = yRet.place;
			int y = (int)yRet.vDouble;
	
			place.WordI += 1;
			RunReturn widthRet = this.CRunner.RunCode(place, false, true, ref locals);
			place = widthRet.place;
			int width = (int)widthRet.vDouble;

			place.WordI += 1;
			RunReturn heightRet = this.CRunner.RunCode(place, false, true, ref locals);
			place = heightRet.place;
			int height = (int)heightRet.vDouble;

			place.WordI += 1;
			RunReturn textRet = this.CRunner.RunCode(place, true, true, ref locals);
			place = textRet.place;
			string text = textRet.vString;
			Color color = System.Drawing.Color.FromArgb(255, 212, 208, 200);
			Color textColor = Color.Black;

			place.WordI += 1;
			CEnhancedButton btn = new CEnhancedButton();
			// Hashtable.Add throws if the lower-cased name is already taken.
			this.CRunner.htControls.Add(name, new WrapControl(btn, this));
			
			btn.name = name;
			btn.Left = x;
			btn.Top = y;
			btn.Height = height;
			btn.Width = width;
			btn.Text = text;
			btn.BackColor = color;
			btn.ForeColor = textColor;
			btn.Visible = true;
			
			// The parent must already be in htControls under its lower-cased name.
			Control parentP = (Control)((WrapControl)this.CRunner.htControls[parent]).control;
			parentP.Controls.Add(btn);

			AddEvents(btn);

			return new MethodReturn(place);
		}
		
		/// <summary>
		/// Handlers are wired only for subs the script defines, so a button without
		/// "&lt;name&gt;_keypress" raises no key events into the script.
		/// </summary>
		private void AddEvents(CEnhancedButton btn)
		{
			if(this.CRunner.htSubs.Contains(btn.name + "_click")) btn.Click += new EventHandler(Click);
			if(this.CRunner.htSubs.Contains(btn.name + "_keypress")) btn.KeyPress += new KeyPressEventHandler(KeyPress);
		}
		
		/// <summary>
		/// Lets a sub defined later attach to an existing button; unknown event names are ignored.
		/// </summary>
		public override void AddRunTimeEvent(object sender, string eventName)
		{
			CEnhancedButton btn = (CEnhancedButton)sender;
		
			switch(eventName)
			{
				case "click":
				{
					btn.Click  += new EventHandler(Click);
					break;
				}
				case "keypress":
				{
					btn.KeyPress += new KeyPressEventHandler(KeyPress);
					break;
				}
			}
		}
		
		private void Click(object sender,System.EventArgs e) 
		{
			CEnhancedButton btn = (CEnhancedButton)sender;
		
			Place p = (Place)this.CRunner.htSubs[btn.name + "_" + "click"];
				
			Hashtable vars = new Hashtable(2);
			vars.Add("sender", btn.name);

			this.CRunner.StartSub(p, vars);
		}

		/// <summary>
		/// Word 2 of the sub's declaration line names the parameter that receives the typed
		/// character, e.g. pressing "a" binds "a".
		/// </summary>
		private void KeyPress(object sender,System.Windows.Forms.KeyPressEventArgs e)
		{
			CEnhancedButton btn = (CEnhancedButton)sender;
		
			Place p = (Place)this.CRunner.htSubs[btn.name + "_" + "keypress"];
			Line line = (Line)this.CRunner.lines[p.LineI];

			Hashtable vars = new Hashtable(2);
			vars.Add("sender", btn.name);
			vars.Add(((Word)line.words[2]).Value, e.KeyChar.ToString(CRunner.cul));
			

			this.CRunner.StartSub(p, vars);
		}
		
		/// <summary>
		/// Enabled, visible and font size also come from the designer string. Only the font size is
		/// changed; the font's name and style are kept.
		/// </summary>
		public void ShortAdd(string s)
		{
			CEnhancedButton btn = new CEnhancedButton();

			CBuildDesigner.ButtonGetProperties(s, out string parent, out string name, out int x, out int y, out int width, out int height, out string text, out Color color, out Color textColor, out bool enabled, out bool visible, out float fontSize);

			btn.name = name.ToLower();
			btn.Left = x;
			btn.Top = y;
			btn.Width = width;
			btn.Height = height;
			btn.Text = text;
			btn.BackColor = color;
			btn.ForeColor = textColor;
			btn.Enabled = enabled;
			btn.Visible = visible;
			btn.Font = new Font(btn.Font.Name, fontSize, btn.Font.Style);


			this.CRunner.htControls.Add(btn.name, new WrapControl(btn, this));

			Control parentP = (Control)((WrapControl)this.CRunner.htControls[parent.ToLower()]).control;
			parentP.Controls.Add(btn);

			AddEvents(btn);
		}
	}
}
