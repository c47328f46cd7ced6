/*
 * Script-side handling for combo boxes. addCombo evaluates a creation statement through CRunner,
 * and ShortAdd builds a combo box from a designer string. Both register the control under its
 * lower-cased name in htControls and add it to its parent. Property parses the member after the
 * dot and either defers to CRunner's shared properties or runs a list operation: add, insert,
 * removeat, remove, clear, item, count or selectedindex. Selection-changed and focus events start
 * the matching "<name>_<event>" sub, and the selectionEvent flag on the control lets removals keep
 * the selection sub from running.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using Dbasic.EnhancedControls;
using Dbasic.Other;


namespace Dbasic.Controls
{
	public class CCombo : CControls
	{
		public CCombo(CRunner CRunner) : base(CRunner)
		{}

		/// <summary>
		/// Unlike the check box, a property name is required: the word after the dot is always
		/// read. Shared properties are checked first, so a name in htSharedProperties hides any
		/// list operation of the same name.
		/// </summary>
		protected override MethodReturn Property(string name, Place place, bool assign, ref Locals locals)
		{
			WrapControl wControl = (WrapControl)this.CRunner.htControls[name];
			CEnhancedCombo combo = (CEnhancedCombo)wControl.control;
	
			//read next word.
			place.WordI += 1;
			Word pc = this.CRunner.nextWord(true, ref place);
			string property = pc.Value;
			if(assign) place.WordI += 1;

			if(this.CRunner.htSharedProperties.Contains(property))
				return this.CRunner.SharedProperties(combo, property, ref place, assign, ref locals);

			switch(property)
			{
				case "add" :
				{
					// The word at the current place must be "("; evaluation then starts from it,
					// and the word after the result is skipped.
					pc = this.CRunner.GetWord(place.LineI, place.WordI);
					if(pc.Value != "(") this.CRunner.ThrowError("Missing \"(\".", place.LineI);
		
					RunReturn ret = this.CRunner.RunCode(place, true, true, ref locals);
					place = ret.place;

					place.WordI += 1;

					combo.Items.Add(ret.vString);
					return new MethodReturn(place);
				}
				
				case "insert":
				{
					pc = this.CRunner.GetWord(place.LineI, place.WordI);
					if(pc.Value != "(") this.CRunner.ThrowError("Missing \"(\".", place.LineI); 
		
					// Arguments are index then text, one word apart; e.g. insert(0, "a") puts "a"
					// at the top and shifts the rest down. Items.Insert throws for an index below
					// zero or above Count.
					RunReturn indexRet = this.CRunner.RunCode(place, false, true, ref locals);
					place = indexRet.place;
					place.WordI += 1;
					int index = (int)indexRet.vDouble;

					RunReturn ret = this.CRunner.RunCode(place, true, true, ref locals);
					place = ret.place;

					place.WordI += 1;

					combo.Items.Insert(index, ret.vString);
					return new MethodReturn(place);
				}


				case "count" :
				{
					return new MethodReturn(place, combo.Items.Count.ToString(CRunner.cul), 0);
				}

				case "removeat" :
				{
					pc = this.CRunner.GetWord(place.LineI, place.WordI);
					if(pc.Value != "(") this.CRunner.ThrowError("Missing \"(\".", place.LineI);  
		
					RunReturn ret = this.CRunner.RunCode(place, false, true, ref locals);
					place = ret.place;

					place.WordI += 1;

					// selectionEvent is cleared around the removal so that a selection change
					// caused by removing the selected item does not start the selectionchanged
					// sub; it is set back afterwards.
					combo.selectionEvent = false;
					combo.Items.RemoveAt((int)ret.vDouble);
					combo.selectionEvent = true;
					return new MethodReturn(place);
				}

				case "remove" :
				{
					pc = this.CRunner.GetWord(place.LineI, place.WordI);
					if(pc.Value != "(") this.CRunner.ThrowError("Missing \"(\".", place.LineI); 
		
					RunReturn ret = this.CRunner.RunCode(place, true, true, ref locals);
					place = ret.place;

					place.WordI += 1;

					combo.selectionEvent = false;
					combo.Items.Remove(ret.vString);
					combo.selectionEvent = true;
					return new MethodReturn(place);
				}

				// Assigning -1 clears the selection, and reading gives "-1" when nothing is
				// selected.
				case "selectedindex" :
				{
					if(assign)
					{
						RunReturn ret = this.CRunner.RunCode(place, false, true, ref locals);
						place = ret.place;

						combo.SelectedIndex = (int)ret.vDouble;
						return new MethodReturn(place);
					}
					return new MethodReturn(place, combo.SelectedIndex.ToString(CRunner.cul), 0);
				}

				case "clear" :
				{
					combo.Items.Clear();
					return new MethodReturn(place);
				}

				// The assign form evaluates the index, skips two words, then evaluates the new
				// text. The read form skips one word before the index and one after it.
				// Items[index] throws when the index is outside 0 to Count-1.
				case "item" :
				{
					if(assign)
					{
						RunReturn ret = this.CRunner.RunCode(place, false, true, ref locals);
						place = ret.place;
						int index = (int)ret.vDouble;

						place.WordI += 1;
						place.WordI += 1;

						ret = this.CRunner.RunCode(place, true, true, ref locals);
						place = ret.place;

						combo.Items[index] = ret.vString;
						return new MethodReturn(place);
					}
					else
					{
						place.WordI += 1;
						RunReturn ret = this.CRunner.RunCode(place, false, true, ref locals);
						place = ret.place;
						int index = (int)ret.vDouble;

						place.WordI += 1;

						return new MethodReturn(place, combo.Items[index].ToString(), 0);
					}
				}

				default :
					return default(MethodReturn);
			}
		}

		/// <summary>
		/// Arguments are parent, name, x, y, width, height, with no text argument. The parent
		/// follows the same bare-word-or-expression rule as the other controls. The list starts
		/// empty, with a white back color and black text.
		/// </summary>
		public MethodReturn addCombo(Place place, ref Locals locals)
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
			
			Color color = System.Drawing.Color.White;
			Color textColor = Color.Black;

			place.WordI += 1;
			CEnhancedCombo combo = new CEnhancedCombo();
			// Registration happens before the properties are set, and Hashtable.Add throws on a
			// name already in use.
			this.CRunner.htControls.Add(name, new WrapControl(combo, this));
			
			combo.name = name;
			combo.Left = x;
			combo.Top = y;
			combo.Height = height;
			combo.Width = width;
			combo.Text = "";
			combo.BackColor = color;
			combo.ForeColor = textColor;
			combo.Visible = true;
			
			Control parentP = (Control)((WrapControl)this.CRunner.htControls[parent]).control;

			parentP.Controls.Add(combo);

			AddEvents(combo);

			return new MethodReturn(place);
		}

		/// <summary>
		/// Each handler is attached only if the script defines its sub, keyed as
		/// "&lt;name&gt;_selectionchanged", "&lt;name&gt;_gotfocus" or "&lt;name&gt;_lostfocus".
		/// </summary>
		private void AddEvents(CEnhancedCombo combo)
		{
			if(this.CRunner.htSubs.Contains(combo.name + "_" + "selectionchanged")) combo.SelectedIndexChanged += new EventHandler(this.SelectedIndexChanged);
			if(this.CRunner.htSubs.Contains(combo.name + "_" + "gotfocus")) combo.GotFocus += new EventHandler(this.GotFocus);
			if(this.CRunner.htSubs.Contains(combo.name + "_" + "lostfocus")) combo.LostFocus += new EventHandler(this.LostFocus);
		}
		
		/// <summary>
		/// Lets a sub defined later attach to an existing combo box; event names other than the
		/// three listed are ignored.
		/// </summary>
		public override void AddRunTimeEvent(object sender, string eventName)
		{
			CEnhancedCombo combo = (CEnhancedCombo)sender;
		
			switch(eventName)
			{
				case "selectionchanged":
				{
					combo.SelectedIndexChanged += new EventHandler(this.SelectedIndexChanged);
					break;
				}
				case "gotfocus":
				{
					combo.GotFocus  += new EventHandler(this.GotFocus);
					break;
				}
				case "lostfocus":
				{
					combo.LostFocus += new EventHandler(this.LostFocus);
					break;
				}
			}
		}
		
		/// <summary>
		/// The sub's declaration line supplies the parameter names: word 2 receives the new index
		/// and word 3 the selected item's text. Picking the second item "Red" binds "1" and "Red".
		/// With no selection the index is "-1", and Convert.ToString(null) yields "" for the item.
		/// </summary>
		private void SelectedIndexChanged(object sender, EventArgs e) 
		{
			CEnhancedCombo combo = (CEnhancedCombo)sender;
			if(!combo.selectionEvent)
				return;
		
			Place p = (Place)this.CRunner.htSubs[combo.name + "_" + "selectionchanged"];
			Line line = (Line)this.CRunner.lines[p.LineI];

			Hashtable vars = new Hashtable(2);
			vars.Add("sender", combo.name);
			vars.Add(((Word)line.words[2]).Value, combo.SelectedIndex.ToString(CRunner.cul));
			vars.Add(((Word)line.words[3]).Value, Convert.ToString(combo.SelectedItem));

			this.CRunner.StartSub(p, vars);
		}

		/// <summary>
		/// Focus subs receive only the sender name, with no further parameters.
		/// </summary>
		private void GotFocus(object sender, EventArgs e)
		{
			CEnhancedCombo combo = (CEnhancedCombo)sender;
		
			Place p = (Place)this.CRunner.htSubs[combo.name + "_" + "gotfocus"];
				
			Hashtable vars = new Hashtable(2);
			vars.Add("sender", combo.name);

			this.CRunner.StartSub(p, vars);
		}

		private void LostFocus(object sender, EventArgs e)
		{
			CEnhancedCombo combo = (CEnhancedCombo)sender;
		
			Place p = (Place)this.CRunner.htSubs[combo.name + "_" + "lostfocus"];
				
			Hashtable vars = new Hashtable(2);
			vars.Add("sender", combo.name);

			this.CRunner.StartSub(p, vars);
		}
		
		/// <summary>
		/// Items from the designer string are added in array order after the other properties are
		/// set, and the control is registered before its parent is looked up.
		/// </summary>
		public void ShortAdd(string s)
		{
			CEnhancedCombo combo = new CEnhancedCombo();

			CBuildDesigner.ComboGetProperties(s, out string parent, out string name, out int x, out int y, out int width, out int height, out string text, out Color color, out Color textColor, out bool enabled, out bool visible, out string[] items, out float fontSize);

			combo.name = name.ToLower();
			combo.Left = x;
			combo.Top = y;
			combo.Width = width;
			combo.Height = height;
			combo.Text = text;
			combo.BackColor = color;
			combo.ForeColor = textColor;
			combo.Enabled = enabled;
			combo.Visible = visible;
			combo.Font = new Font(combo.Font.Name, fontSize, combo.Font.Style);

			foreach(string item in items)
				combo.Items.Add(item);

			this.CRunner.htControls.Add(combo.name, new WrapControl(combo, this));

			Control parentP = (Control)((WrapControl)this.CRunner.htControls[parent.ToLower()]).control;
			parentP.Controls.Add(combo);

			AddEvents(combo);
		}

	}
}
