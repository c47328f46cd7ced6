/*
 * Script-side handling for check boxes. A check box is created either from a script statement
 * (addCheckBox, which evaluates each argument through CRunner) or from a designer description
 * string (ShortAdd). Either way it is registered under its lower-cased name in CRunner.htControls
 * and added to its parent control. Property reads or assigns the checked state and hands any other
 * property name to CRunner's shared property handler. Click handlers are wired only for controls
 * whose "<name>_click" sub exists in htSubs, at creation or later through AddRunTimeEvent, and
 * each click starts that sub with a "sender" variable holding the control's name.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Dbasic.Other;
using Dbasic.EnhancedControls;


namespace Dbasic.Controls
{
	public class CCheckBox : CControls
	{
		public CCheckBox(CRunner CRunner) : base(CRunner)
		{}

		/// <summary>
		/// The control is looked up by name in htControls and cast, so the name must belong to a
		/// check box. When there is no next word, or the word after the name is not ".", the
		/// property defaults to "checked", so both "chk = 1" and "chk.checked = 1" set the state.
		/// </summary>
		protected override MethodReturn Property(string name, Place place, bool assign, ref Locals locals)
		{
			//checkBox.method -----------------------------------------------------------------------
			WrapControl wControl = (WrapControl)this.CRunner.htControls[name];
			CEnhancedCheckBox cb = (CEnhancedCheckBox)wControl.control;
			string property;
			if(this.CRunner.CheckNextWord(place) == true)
			{
				Word word = this.CRunner.nextWord(false, ref place);
				if(word.Value != ".")
				{
					property = "checked";

				}
				else
				{
					place.WordI += 1;
					word = this.CRunner.nextWord(true, ref place);
					property = word.Value;
				}
			}
			else property = "checked";

			// In assign mode one more word is skipped so that evaluation starts at the value.
			if(assign) place.WordI += 1;
		    
			switch(property)
			{
				// Reading returns the state as lower-case text, e.g. Checked true gives "True" and
				// then "true".
				case "checked" :
				{
					if(assign)
					{
						// Only "true", "false", "1" and "0" set the state; anything else, such as
						// "yes", reaches ThrowError.
						RunReturn ret = this.CRunner.RunCode(place, true, true, ref locals);
						place = ret.place;
						if(ret.vString == "false" || ret.vString == "0") 
						{
							cb.Checked = false;
							return new MethodReturn(place);
						}
						if(ret.vString == "true" || ret.vString == "1") 
						{
							cb.Checked = true;
							return new MethodReturn(place);
						}
						this.CRunner.ThrowError("Syntax error.", place.LineI);
					}
					else return new MethodReturn(place, cb.Checked.ToString(CRunner.cul).ToLower(), 0);
					break;
				}
			}

			// Property names other than "checked" reach here; names not in htSharedProperties
			// leave the control untouched and return the place unchanged.
			if(this.CRunner.htSharedProperties.Contains(property))
				return this.CRunner.SharedProperties(cb, property, ref place, assign, ref locals);
			return new MethodReturn(place);
		}
		
		/// <summary>
		/// Arguments are read in the order parent, name, x, y, width, height, text, with one word
		/// skipped between each. A parent written as a bare word flagged Immediate that already
		/// names a control is used as is; anything else is evaluated as a string expression.
		/// Coordinates are truncated by the int cast, so 10.7 becomes 10.
		/// </summary>
		public MethodReturn addCheckBox(Place place, ref Locals locals)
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
			CEnhancedCheckBox chk = new CEnhancedCheckBox();
			// Hashtable.Add throws if the lower-cased name is already registered, so two controls
			// cannot share a name even when written in different case.
			this.CRunner.htControls.Add(name, new WrapControl(chk, this));
			
			chk.name = name;
			chk.Left = x;
			chk.Top = y;
			chk.Height = height;
			chk.Width = width;
			chk.Text = text;			
			chk.BackColor = color;
			chk.ForeColor = textColor;

			chk.Visible = true;
			
			// The parent must already be registered in htControls under its lower-cased name.
			Control parentP = (Control)((WrapControl)this.CRunner.htControls[parent]).control;
			parentP.Controls.Add(chk);

			AddEvents(chk);

			return new MethodReturn(place);
		}
		
		private void AddEvents(CEnhancedCheckBox chk)
		{
			// The handler is attached only when the script defines the matching sub, so a check
			// box without one starts no script code.
			if(this.CRunner.htSubs.Contains(chk.name + "_click")) chk.Click += new EventHandler(Click);
		}
		
		public override void AddRunTimeEvent(object sender, string eventName)
		{
			CEnhancedCheckBox chk = (CEnhancedCheckBox)sender;
		
			switch(eventName)
			{
				case "click":
				{
					chk.Click  += new EventHandler(Click);
					break;
				}
			}
		}

		/// <summary>
		/// Clicks are ignored while the owning form's activeState is false. For a nested check box
		/// the form is found by walking up Parent until the next parent is a CEnhancedForm.
		/// </summary>
		private void Click(object sender,System.EventArgs e) 
		{
			CEnhancedCheckBox chk = (CEnhancedCheckBox)sender;
			Control c = chk;

			if(chk.Parent is Form) 
			{
				if(((CEnhancedForm)(chk.Parent)).activeState == false) return;
			}
			else
			{
				while(!(c.Parent is CEnhancedForm)) c = c.Parent;
				if(((CEnhancedForm)c.Parent).activeState == false) return; 
			}

			Place p = (Place)this.CRunner.htSubs[chk.name + "_" + "click"];
				
			Hashtable vars = new Hashtable(2);
			vars.Add("sender", chk.name);

			this.CRunner.StartSub(p, vars);
		}
		
		/// <summary>
		/// Works like addCheckBox, but every value, including enabled, visible, checked state and
		/// font size, comes from the designer string. The font keeps its name and style and only
		/// its size changes.
		/// </summary>
		public void ShortAdd(string s)
		{
			CEnhancedCheckBox chk = new CEnhancedCheckBox();

			CBuildDesigner.CheckBoxGetProperties(s, out string parent, out string name, out int x, out int y, out int width, out int height, out string text, out Color color, out Color textColor, out bool enabled, out bool visible, out bool check, out float fontSize);

			chk.name = name.ToLower();
			chk.Left = x;
			chk.Top = y;
			chk.Width = width;
			chk.Height = height;
			chk.Text = text;
			chk.BackColor = color;
			chk.ForeColor = textColor;
			chk.Enabled = enabled;
			chk.Visible = visible;
			chk.Checked = check;
			chk.Font = new Font(chk.Font.Name, fontSize, chk.Font.Style);

			this.CRunner.htControls.Add(chk.name, new WrapControl(chk, this));

			Control parentP = (Control)((WrapControl)this.CRunner.htControls[parent.ToLower()]).control;
			parentP.Controls.Add(chk);

			AddEvents(chk);
		}
	}
}
