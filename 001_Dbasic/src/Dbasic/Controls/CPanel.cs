/*
 * Script support for panel controls. addPanel reads a parent, a name and four numeric geometry
 * values from the script, ShortAdd takes the same from a designer string, and both register the
 * panel in CRunner.htControls before adding it to its parent. Property forwards any member listed
 * in htSharedProperties to CRunner.SharedProperties. Mouse down, move and up are wired to subs
 * named name_mousedown, name_mousemove and name_mouseup, which receive the sender and the pointer
 * coordinates.
 */
using System;
using System.Windows.Forms;
using Dbasic.EnhancedControls;
using Dbasic.Other;

namespace Dbasic.Controls
{
	/// <summary>
	/// Summary description for CPanel.
	/// </summary>
	public class CPanel:CControls
	{
		public CPanel(CRunner CRunner):base(CRunner)
		{
		}


		/// <summary>
		/// Only shared properties are handled; any other member returns the place with no value.
		/// </summary>
		protected override MethodReturn Property(string name,Place place,bool assign,ref Locals locals)
		{
			WrapControl wc = (WrapControl) CRunner.htControls[name];
			CEnhancedPanel pnl = (CEnhancedPanel)wc.control;
			place.WordI++;
			string action = CRunner.nextWord(true,ref place).Value;
			if(assign)
			{
				place.WordI++;
			}
			if(CRunner.htSharedProperties.Contains(action))
			{
				return CRunner.SharedProperties(pnl,action,ref place,assign,ref locals);
			}
			return new MethodReturn(place);
		}

		/// <summary>
		/// Expects parent, name, left, top, width and height, with one separator word skipped after
		/// each. A bare word that is already a control name is taken literally as the parent;
		/// otherwise the parent is evaluated as a string expression, so a variable holding a form's
		/// name also works.
		/// </summary>
		public MethodReturn addPanel(Place place,ref Locals locals)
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
			// Casting the double truncates toward zero, e.g. 10.9 gives 10.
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
			
			CEnhancedPanel newObject = new CEnhancedPanel();
			// Registering happens before the parent lookup, so a name already in htControls makes
			// Hashtable.Add throw before anything is attached.
			CRunner.htControls.Add(name,new WrapControl(newObject,this));
			newObject.name = name;
			newObject.Left = left;
			newObject.Top = top;
			newObject.Height = height;
			newObject.Width = width;
			newObject.BackColor = System.Drawing.Color.White;
			newObject.Visible = true;
			// The parent must already be registered and be a Control; lookup uses the lowercased
			// name.
			Control parent = (Control) ((WrapControl)CRunner.htControls[parentName]).control;
			parent.Controls.Add(newObject);
			
			AddEvents(newObject);
			return new MethodReturn(place);
		}
		
		/// <summary>
		/// Words 2 and 3 of the sub's first line are used as the names that receive e.X and e.Y as
		/// strings, e.g. a press at 15,40 binds them to "15" and "40".
		/// </summary>
		private void MouseDown(object sender,System.Windows.Forms.MouseEventArgs e)
		{
			CEnhancedPanel pnl = (CEnhancedPanel)sender;
			Place p = (Place) CRunner.htSubs[pnl.name + "_mousedown"];
			System.Collections.Hashtable mapForRunMethod = new System.Collections.Hashtable();
			mapForRunMethod.Add("sender",pnl.name);
			mapForRunMethod.Add(((Word)((Line) CRunner.lines[p.LineI]).words[2]).Value,e.X.ToString(CRunner.cul));
			mapForRunMethod.Add(((Word)((Line) CRunner.lines[p.LineI]).words[3]).Value,e.Y.ToString(CRunner.cul));
			CRunner.StartSub(p,mapForRunMethod);
		}
		private void MouseMove(object sender,System.Windows.Forms.MouseEventArgs e)
		{
			CEnhancedPanel pnl = (CEnhancedPanel)sender;
			Place p = (Place) CRunner.htSubs[pnl.name + "_mousemove"];
			System.Collections.Hashtable mapForRunMethod = new System.Collections.Hashtable();
			mapForRunMethod.Add("sender",pnl.name);
			mapForRunMethod.Add(((Word)((Line) CRunner.lines[p.LineI]).words[2]).Value,e.X.ToString(CRunner.cul));
			mapForRunMethod.Add(((Word)((Line) CRunner.lines[p.LineI]).words[3]).Value,e.Y.ToString(CRunner.cul));
			CRunner.StartSub(p,mapForRunMethod);
		}
		private void MouseUp(object sender,System.Windows.Forms.MouseEventArgs e)
		{
			CEnhancedPanel pnl = (CEnhancedPanel)sender;
			Place p = (Place) CRunner.htSubs[pnl.name + "_mouseup"];
			System.Collections.Hashtable mapForRunMethod = new System.Collections.Hashtable();
			mapForRunMethod.Add("sender",pnl.name);
			mapForRunMethod.Add(((Word)((Line) CRunner.lines[p.LineI]).words[2]).Value,e.X.ToString(CRunner.cul));
			mapForRunMethod.Add(((Word)((Line) CRunner.lines[p.LineI]).words[3]).Value,e.Y.ToString(CRunner.cul));
			CRunner.StartSub(p,mapForRunMethod);
		}

		/// <summary>
		/// A handler is attached only when its sub exists, because each handler indexes htSubs
		/// directly.
		/// </summary>
		private void AddEvents(CEnhancedPanel pnl)
		{
			if(CRunner.htSubs.Contains(pnl.name + "_mousedown"))
			{
				pnl.MouseDown += new System.Windows.Forms.MouseEventHandler(MouseDown);
			}			
			if(CRunner.htSubs.Contains(pnl.name + "_mousemove"))
			{					
				pnl.MouseMove += new System.Windows.Forms.MouseEventHandler(MouseMove);
			}			
			if(CRunner.htSubs.Contains(pnl.name + "_mouseup"))
			{
				pnl.MouseUp += new System.Windows.Forms.MouseEventHandler(MouseUp);
			}
		}

		/// <summary>
		/// Unknown event names are ignored; subscribing the same event twice runs the sub twice per
		/// event.
		/// </summary>
		public override void AddRunTimeEvent(object sender,string eventName)
		{
			CEnhancedPanel pnl = (CEnhancedPanel) sender;
			switch(eventName)
			{			
				case "mousedown":
					
					pnl.MouseDown += new System.Windows.Forms.MouseEventHandler(MouseDown);
					break;
					
				case "mousemove":
					
					pnl.MouseMove += new System.Windows.Forms.MouseEventHandler(MouseMove);
					break;
					
				case "mouseup":
					
					pnl.MouseUp += new System.Windows.Forms.MouseEventHandler(MouseUp);
					break;
			}			
		}

		public void ShortAdd(string s)
		{
			CBuildDesigner.PanelGetProperties(s,out string parentName,out string name, out int left, out int top, out int width, out int height, out System.Drawing.Color bgColor, out bool enabled,out bool visible);

			CEnhancedPanel panel = new CEnhancedPanel();
			panel.name = name.ToLower();
			panel.Left = left;
			panel.Top = top;
			panel.Width = width;
			panel.Height = height;
			panel.BackColor = bgColor;
			panel.Enabled = enabled;
			panel.Visible = visible;
			CRunner.htControls.Add(panel.name, new WrapControl(panel, this));
			// Here the parent is cast to Form, whereas addPanel accepts any Control.
			System.Windows.Forms.Form parent = (System.Windows.Forms.Form) ((WrapControl)CRunner.htControls[parentName.ToLower()]).control;
			parent.Controls.Add(panel);

			AddEvents(panel);
		}
	}
}
