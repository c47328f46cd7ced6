/*
 * Gives script code access to list box controls. Property reads the property word after a control
 * name and hands shared properties to the runner. Otherwise it evaluates any argument expressions
 * with RunCode and writes the advanced Place back, so parsing resumes after them. addCombo and
 * ShortAdd create a list box, register it in htControls under its lowercased name, attach it to a
 * parent already registered there, and then call AddEvents. The event handlers look up the
 * matching script sub in htSubs and start it with a "sender" argument. The selectionEvent flag is
 * cleared around item changes so that selection-change subs are skipped while they happen.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using Dbasic.EnhancedControls;
using Dbasic.Other;

namespace Dbasic.Controls
{
	public class CListBox : CControls
	{
		public CListBox( CRunner CRunner):base(CRunner)
		{}
		/// <summary>
		/// Place is advanced as a value and handed back inside the MethodReturn, so the caller
		/// learns where the statement ended. For an assignment, one extra word after the property
		/// name is stepped over before the value expression is read.
		/// </summary>
		protected override MethodReturn Property(string name, Place place, bool assign, ref Locals locals)
		{
			CEnhancedListBox listBox;
			WrapControl wrap = (WrapControl)this.CRunner.htControls[name];
			listBox = (CEnhancedListBox)wrap.control;
			
			place.WordI++;
			Word word = this.CRunner.nextWord(true, ref place);
			string property = word.Value;
			if (assign)
				place.WordI++;

			// Shared properties are checked before the switch, so a shared name takes precedence
			// over any case below with the same name.
			if(this.CRunner.htSharedProperties.Contains(property))
				return this.CRunner.SharedProperties(listBox, property, ref place, assign, ref locals);

			switch(property)
			{
				// The "(" check only looks at the current word. RunCode evaluates from there, and
				// the following increment skips one word past the expression.
				case "add":
					word = this.CRunner.GetWord(place.LineI, place.WordI);
					if(word.Value != "(")
						this.CRunner.ThrowError(@"Missing ""("".", place.LineI);
					// With the first flag true the result is read from vString, as in every call
					// here that passes true; the calls passing false read vDouble instead.
					RunReturn runReturn = this.CRunner.RunCode(place, true, true, ref locals);
					place = runReturn.place;
					place.WordI++;
					listBox.Items.Add( runReturn.vString );
					return new MethodReturn(place);

				case "insert":
					word = this.CRunner.GetWord(place.LineI, place.WordI);
					if(word.Value != "(")
						this.CRunner.ThrowError(@"Missing ""("".", place.LineI);
					// Two expressions are read in order, index then text, with one word skipped
					// between them. The index is truncated toward zero, so 1.9 inserts at position
					// 1.
					runReturn = this.CRunner.RunCode(place, false, true, ref locals);
								place = runReturn.place;
					place.WordI++;
					int index = (int)runReturn.vDouble;

					runReturn = this.CRunner.RunCode(place, true, true, ref locals);
					place = runReturn.place;
					place.WordI++;
					listBox.Items.Insert(index, runReturn.vString );
					return new MethodReturn(place);

				case "count":
					// The count is returned as text formatted with the runner's culture, with 0 as
					// the third value like the other getters.
					return new MethodReturn(place, listBox.Items.Count.ToString(CRunner.cul), 0);

				case "removeat":
					word = this.CRunner.GetWord(place.LineI, place.WordI);
					if(word.Value != "(")
						this.CRunner.ThrowError(@"Missing ""("".", place.LineI);
					runReturn = this.CRunner.RunCode(place, false, true, ref locals);
					place = runReturn.place;
					place.WordI++;
					// Clearing selectionEvent makes SelectedIndexChanged return early while the
					// removal shifts the selection; the flag is set back right after.
					listBox.selectionEvent = false;
					listBox.Items.RemoveAt((int)runReturn.vDouble );
					listBox.selectionEvent = true;
					return new MethodReturn(place);

				case "remove":
					word = this.CRunner.GetWord(place.LineI, place.WordI);
					if(word.Value != "(")
						this.CRunner.ThrowError(@"Missing ""("".", place.LineI);
					runReturn = this.CRunner.RunCode(place, true, true, ref locals);
					place = runReturn.place;
					place.WordI++;
					listBox.selectionEvent = false;
					// Items.Remove takes the item equal to the evaluated string and does nothing
					// if none matches.
					listBox.Items.Remove(runReturn.vString );
					listBox.selectionEvent = true;
					return new MethodReturn(place);

				case "selectedindex":
					if(assign)
					{
						runReturn = this.CRunner.RunCode(place, false, true, ref locals);
						place = runReturn.place;
						// selectionEvent is not cleared here, so setting the index from script
						// also runs an attached "_selectionchanged" sub.
						listBox.SelectedIndex = (int)runReturn.vDouble;
						return new MethodReturn(place);
					}else
						return new MethodReturn(place, listBox.SelectedIndex.ToString(CRunner.cul), 0);

				case "clear":
					listBox.selectionEvent = false;
					listBox.Items.Clear();
					listBox.selectionEvent = true;
					return new MethodReturn(place);

				case "item":
					if(assign)
					{
						// In the assignment form the index expression is evaluated first, then two
						// words are skipped before the value expression.
						runReturn = this.CRunner.RunCode(place, false, true, ref locals);
								place = runReturn.place;
						int itemIndex = (int)runReturn.vDouble;

						place.WordI++;
						place.WordI++;
						runReturn = this.CRunner.RunCode(place, true, true, ref locals);
						place = runReturn.place;

						// Replacing an item can change the selection, so the flag suppresses the
						// script event around the write.
						listBox.selectionEvent = false;
						listBox.Items[itemIndex] = runReturn.vString;
						listBox.selectionEvent = true;
						return new MethodReturn(place);
					}else
					{
						// In the read form one word is skipped before the index and one after it,
						// and the item's ToString text is returned.
						place.WordI++;
						runReturn = this.CRunner.RunCode(place, false, true, ref locals);
						place = runReturn.place;
						int itemIndex = (int)runReturn.vDouble;
						place.WordI++;
						return new MethodReturn(place, listBox.Items[itemIndex].ToString(), 0);
					}
			}
			// Any other property name reaches this default-constructed MethodReturn rather than
			// one built from place.
			return new MethodReturn();
		}


		
		/// <summary>
		/// Creates a list box from script arguments read in this order: parent, name, x, y, width,
		/// height, each preceded by one skipped word. A parent given as an immediate word that
		/// already names a control is taken literally; anything else is evaluated as a string
		/// expression. Both names are lowercased. The control is added to htControls before the
		/// parent lookup, so a duplicate name makes Hashtable.Add throw before anything is placed,
		/// and the parent must already be registered.
		/// </summary>
		public MethodReturn addCombo(Place place, ref Locals locals)
		{
			CEnhancedListBox listBox;
			Color fore = Color.Black;
			RunReturn runReturn;
			
			place.WordI++;
			Word word = this.CRunner.nextWord(false, ref place);
			string parent;
			if((word.KeyWord & CConstants.Immediate) == CConstants.Immediate &&
				this.CRunner.htControls.Contains(word.Value.ToLower())
				)
				parent = this.CRunner.nextWord(true, ref place).Value.ToLower();
			else
			{
				runReturn = this.CRunner.RunCode(place, true, true, ref locals);
				place = runReturn.place;
				parent = runReturn.vString.ToLower();
			}
			
			place.WordI++;
			runReturn = this.CRunner.RunCode(place, true, true, ref locals);
			place = runReturn.place;
			string name = runReturn.vString.ToLower();
			place.WordI++;
			runReturn = this.CRunner.RunCode(place, false, true, ref locals);
			place = runReturn.place;
			int x = (int)runReturn.vDouble;
			
			place.WordI++;
			runReturn = this.CRunner.RunCode(place, false, true, ref locals);
			place = runReturn.place;
			int y = (int)runReturn.vDouble;
			
			place.WordI++;
			runReturn = this.CRunner.RunCode(place, false, true, ref locals);
			place = runReturn.place;
			int width = (int)runReturn.vDouble;
			
			place.WordI++;
			runReturn = this.CRunner.RunCode(place, false, true, ref locals);
			place = runReturn.place;
			int height = (int)runReturn.vDouble;
			
			Color back = Color.White;
			place.WordI++;
			listBox = new CEnhancedListBox();
			this.CRunner.htControls.Add(name, new WrapControl(listBox, this));
			listBox.name = name;
			listBox.Left = x;
			listBox.Top = y;
			listBox.Height = height;
			listBox.Width = width;
			listBox.Text = "";
			listBox.BackColor = back;
			listBox.ForeColor = fore;
			listBox.Visible = true;

			Control parentControl = (Control)((WrapControl)this.CRunner.htControls[parent]).control;
			parentControl.Controls.Add( listBox );
			
			this.AddEvents(listBox);
			return new MethodReturn(place);
		}


		/// <summary>
		/// A handler is attached only for events whose sub, named as the control name plus a
		/// suffix, is already in htSubs, so a list box without such a sub raises nothing into the
		/// script.
		/// </summary>
		private void AddEvents(CEnhancedListBox listBox)
		{
			if(this.CRunner.htSubs.Contains(listBox.name + "_selectionchanged"))
				listBox.SelectedIndexChanged +=new System.EventHandler(SelectedIndexChanged);
			if(this.CRunner.htSubs.Contains(listBox.name + "_gotfocus"))
				listBox.GotFocus +=new System.EventHandler(GotFocus);
			if(this.CRunner.htSubs.Contains(listBox.name + "_lostfocus"))
				listBox.LostFocus +=new System.EventHandler(LostFocus);
		}

		
		private void SelectedIndexChanged(object sender, System.EventArgs e)
		{ 
			CEnhancedListBox listBox = (CEnhancedListBox)sender;
			// selectionEvent is false only inside the item changes made in Property, so selection
			// changes they cause are ignored here.
			if(!listBox.selectionEvent)
				return;

			Place place = (Place)this.CRunner.htSubs[listBox.name + "_selectionchanged"];
			Hashtable args = new Hashtable();
			args.Add("sender", listBox.name);
			// The sub's declaration line supplies the parameter names. Its third word receives the
			// selected index (-1 when none) and its fourth the selected item's text, which
			// Convert.ToString turns into an empty string when no item is selected.
			args.Add(((Word)((Line)this.CRunner.lines[place.LineI]).words[2]).Value, listBox.SelectedIndex.ToString(CRunner.cul));
			args.Add(((Word)((Line)this.CRunner.lines[place.LineI]).words[3]).Value, Convert.ToString(listBox.SelectedItem));
			this.CRunner.StartSub(place, args);	
		}
				
		
		private void GotFocus(object sender, System.EventArgs e)
		{ 
			CEnhancedListBox listBox = (CEnhancedListBox)sender;
			Place place = (Place)this.CRunner.htSubs[listBox.name + "_gotfocus"];
			Hashtable args = new Hashtable();
			args.Add("sender", listBox.name);
			this.CRunner.StartSub(place, args);	
		}
				

		
		private void LostFocus(object sender, System.EventArgs e)
		{ 
			CEnhancedListBox listBox = (CEnhancedListBox)sender;
			Place place = (Place)this.CRunner.htSubs[listBox.name + "_lostfocus"];
			Hashtable args = new Hashtable();
			args.Add("sender", listBox.name);
			this.CRunner.StartSub(place, args);	
		}
		
		
		#region add a control to the event table for a control added while the program is running
		/// <summary>
		/// Attaches one handler by event name to a control created while the program runs.
		/// Unrecognized names are ignored, and each call adds another subscription.
		/// </summary>
		public override void AddRunTimeEvent(object sender, string eventName)
		{
			CEnhancedListBox listBox = (CEnhancedListBox)sender;
			switch(eventName)
			{
				case "selectionchanged":
					listBox.SelectedIndexChanged += new System.EventHandler(this.SelectedIndexChanged);
					break;

				case "gotfocus":
					listBox.GotFocus += new System.EventHandler(GotFocus);
					break;

				case "lostfocus":
					listBox.LostFocus += new System.EventHandler(LostFocus);
					break;

			}
		}
		#endregion
		

		#region short add
		/// <summary>
		/// Builds a list box from a designer description string parsed by
		/// CBuildDesigner.ListBoxGetProperties, including text, colors, enabled state, visibility,
		/// font size and initial items. Items are added before AddEvents, so filling the list
		/// starts no sub. The font keeps its current family and style and only takes the new size;
		/// for example, a size of 12 gives the same family at 12 points.
		/// </summary>
		public void ShortAdd(string s)
		{
			CEnhancedListBox listBox = new CEnhancedListBox();
			string name;
			string parent;
			string text;
			float fontSize;
			int x;
			int y;
			int width;
			int height;
			Color fore;
			Color back;
			bool enabled;
			bool visible;
			string[] list;
			CBuildDesigner.ListBoxGetProperties(s, out parent, out name, out x, out y, out width, out height, out text, out back, out fore, out enabled, out visible, out list, out fontSize);
			
			listBox.name = name.ToLower();
			listBox.Left = x;
			listBox.Top = y;
			listBox.Width = width;
			listBox.Height = height;
			listBox.Text = text;
			listBox.BackColor = back;
			listBox.ForeColor = fore;
			listBox.Enabled = enabled;
			listBox.Visible = visible;
			listBox.Font = new Font(listBox.Font.Name, fontSize, listBox.Font.Style);
			foreach(string o in list)
				listBox.Items.Add(o);
			
			// Both the registration and the parent lookup use lowercased names, so the letter case
			// in the description does not matter.
			this.CRunner.htControls.Add(listBox.name, new WrapControl(listBox, this));
			Control parentControl = (Control)((WrapControl)this.CRunner.htControls[parent.ToLower()]).control;
			parentControl.Controls.Add( listBox );

			this.AddEvents(listBox);

		}
		#endregion
	}
	

}
