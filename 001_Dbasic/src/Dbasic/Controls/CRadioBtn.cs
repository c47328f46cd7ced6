/*
 * Script support for radio buttons. addRadioBtn and ShortAdd create a CEnhancedRadioBtn, register
 * it by lowercased name and add it to its parent. Property reads or sets the checked state, which
 * is the default when the name appears without a dotted member, and forwards other members to
 * CRunner.SharedProperties. Clicks run the sub name_click only while the containing CEnhancedForm
 * is active.
 */
using System;
using System.Windows.Forms;
using Dbasic.Other;

namespace Dbasic.Controls
{
	/// <summary>
	/// Summary description for CRadioBtn.
	/// </summary>
	public class CRadioBtn : CControls
	{
		public CRadioBtn(CRunner CRunner):base(CRunner)
		{
		}

		/// <summary>
		/// The member defaults to "checked" when no word follows or the next word is not a dot, so
		/// "rb1 = true" sets Checked while "rb1.text" goes to shared properties.
		/// </summary>
		protected override MethodReturn Property(string name,Place place,bool assign,ref Locals locals)
		{
			WrapControl wc = (WrapControl) CRunner.htControls[name];
			EnhancedControls.CEnhancedRadioBtn rdo = (EnhancedControls.CEnhancedRadioBtn)wc.control;
			string action;
			if(CRunner.CheckNextWord(place))
			{
				Word w = CRunner.nextWord(false,ref place);
				if(w.Value != ".")
				{
					action = "checked";
				}
				else
				{
					place.WordI++;
					Word w2 = CRunner.nextWord(true,ref place);
					action = w2.Value;
				}
			}
			else
			{
				action = "checked";
			}
			
			if(assign)
			{
				// Skips the assignment sign before the value expression.
				place.WordI ++;
			}
			if(action == "checked")
			{
				if(assign)
				{
					RunReturn rr2 = CRunner.RunCode(place,true,true,ref locals);
					place = rr2.place;
					// Only the exact strings "false", "0", "true" and "1" are accepted; anything
					// else, including "True", raises a syntax error.
					if(rr2.vString == "false" || rr2.vString == "0")
					{
						rdo.Checked = false;
						return new MethodReturn(place);
					}
					else if(rr2.vString == "true" || rr2.vString == "1")
					{
						rdo.Checked = true;
						return new MethodReturn(place);
					}
					else
					{
						CRunner.ThrowError("Syntax error.",place.LineI);
					}
				}
				else
				{
					// Lowercased so a read gives "true" or "false", the same literals accepted on
					// assignment.
					return new MethodReturn(place,rdo.Checked.ToString(CRunner.cul).ToLower(),0);
				}
			}
			if(CRunner.htSharedProperties.Contains(action))
			{
				return CRunner.SharedProperties(rdo,action,ref place,assign,ref locals);
			}
			return new MethodReturn(place);
		}

		/// <summary>
		/// Same argument sequence as panels, plus a seventh caption argument evaluated as a string.
		/// </summary>
		public MethodReturn addRadioBtn(Place place,ref Locals locals)
		{
			place.WordI++;
			string parentName;
			
			Word word = CRunner.nextWord(false,ref place);
			if((word.KeyWord & CConstants.Immediate) == CConstants.Immediate && CRunner.htControls.Contains(word.Value.ToLower()))
			{
				parentName = CRunner.nextWord(true,ref place).Value.ToLower();
			}
			else
			{
				RunReturn rr = CRunner.RunCode(place,true,true,ref locals);
				place = rr.place;
				parentName = rr.vString.ToLower();
			}
			place.WordI++;
			
			RunReturn rr2 = CRunner.RunCode(place,true,true,ref locals);
			place = rr2.place;
			string name = rr2.vString.ToLower();
			place.WordI++;
			
			rr2 = CRunner.RunCode(place,false,true,ref locals);
			place = rr2.place;
			int left = (int) rr2.vDouble;
			place.WordI++;
			
			rr2 = CRunner.RunCode(place,false,true,ref locals);
			place = rr2.place;
			int top = (int) rr2.vDouble;
			place.WordI++;
			
			rr2 = CRunner.RunCode(place,false,true,ref locals);
			place = rr2.place;
			int width = (int) rr2.vDouble;
			place.WordI++;
			
			rr2 = CRunner.RunCode(place,false,true,ref locals);
			place = rr2.place;
			int height = (int) rr2.vDouble;
			place.WordI++;
			
			rr2 = CRunner.RunCode(place,true,true,ref locals);
			place = rr2.place;
			string caption = rr2.vString;
			
			// Back colour packed as alpha 255 with red 212, green 208, blue 200; fore colour is
			// black.
			System.Drawing.Color backColor = System.Drawing.Color.FromArgb(255 << 24 | 212 << 16 | 208 << 8 | 200); 
			System.Drawing.Color foreColor  = System.Drawing.Color.Black;
			place.WordI++;
			
			EnhancedControls.CEnhancedRadioBtn newObject = new EnhancedControls.CEnhancedRadioBtn();
			CRunner.htControls.Add(name,new WrapControl(newObject,this));
			newObject.name = name;
			newObject.Left = left;
			newObject.Top = top;
			newObject.Height = height;
			newObject.Width = width;
			newObject.Text = caption;
			newObject.BackColor = backColor;
			newObject.ForeColor = foreColor;
			newObject.Visible = true;
			Control parent = (Control) ((WrapControl)CRunner.htControls[parentName]).control;
			parent.Controls.Add(newObject);
			
			AddEvents(newObject);
			return new MethodReturn(place);
		}

		private void AddEvents(EnhancedControls.CEnhancedRadioBtn rdo)
		{
			if(CRunner.htSubs.Contains(rdo.name + "_click"))
			{
				rdo.Click += new System.EventHandler(Click);
			}
		}

		public override void AddRunTimeEvent(object sender,string eventName)
		{
			EnhancedControls.CEnhancedRadioBtn rdo = (EnhancedControls.CEnhancedRadioBtn)sender;
			switch(eventName)
			{				
				case "click":
					
					rdo.Click += new System.EventHandler(Click);
					break;					
			}
		}

		/// <summary>
		/// The click is ignored while the owning form's activeState is false. A button placed
		/// directly on a Form is cast to CEnhancedForm; a nested one walks up Parent until the
		/// parent is a CEnhancedForm.
		/// </summary>
		private void Click(object sender,EventArgs e)
		{
			EnhancedControls.CEnhancedRadioBtn rdo = (EnhancedControls.CEnhancedRadioBtn) sender;
			if(rdo.Parent is Form)
			{
				if(!((EnhancedControls.CEnhancedForm)rdo.Parent).activeState)
				{
					return;
				}
			}
			else
			{
				Control c = rdo;
				while(!(c.Parent is EnhancedControls.CEnhancedForm))
				{
					c = c.Parent;
				}
				if(!((EnhancedControls.CEnhancedForm)c.Parent).activeState)
				{
					return;
				}
			}
			// The sub receives only the sender name.
			Place p = (Place) CRunner.htSubs[rdo.name + "_click"];
			System.Collections.Hashtable mapForRunMethod = new System.Collections.Hashtable();
			mapForRunMethod.Add("sender",rdo.name);
			CRunner.StartSub(p,mapForRunMethod);
		}
		public void ShortAdd(string s)
		{
			// All settings, including checked state and font size, come from the designer string.
			CBuildDesigner.RadioBtnGetProperties(s, out string parentName, out string name, out int left, out int top, out int width , out int height, out string caption,
																							out System.Drawing.Color backColor, out System.Drawing.Color foreColor, out bool enabled, out bool visible, out bool isChecked,
																							out float fontSize);


			EnhancedControls.CEnhancedRadioBtn radioBtn = new EnhancedControls.CEnhancedRadioBtn();
			radioBtn.name = name.ToLower();
			radioBtn.Left = left;
			radioBtn.Top = top;
			radioBtn.Width = width;
			radioBtn.Height = height;
			radioBtn.Text = caption; 
			radioBtn.BackColor = backColor;
			radioBtn.ForeColor = foreColor;
			radioBtn.Enabled = enabled;
			radioBtn.Visible = visible;
			radioBtn.Checked = isChecked;
			// A new Font keeps the current family and style but takes the designer's size.
			radioBtn.Font = new System.Drawing.Font(radioBtn.Font.Name,fontSize,radioBtn.Font.Style);
			CRunner.htControls.Add(radioBtn.name, new WrapControl(radioBtn, this));
			Control parent = (Control) ((WrapControl)CRunner.htControls[parentName.ToLower()]).control;
			parent.Controls.Add(radioBtn);

			AddEvents(radioBtn);
		}
	}
}
