/*
 * Lets script code read and set menu items. Property reads or sets text, enabled and checked, and
 * reads the name. ShortAdd builds an item from a designer description, registers it in htControls,
 * and places it under a form's main menu or under another menu item. A click handler is attached
 * only when a matching "_click" sub exists in htSubs, and it starts that sub with the item's name
 * as "sender".
 */
using System;
using System.Windows.Forms;
using System.Collections;
using Dbasic.EnhancedControls;

namespace Dbasic.Controls
{
	public class CMenu : CControls
	{
		public CMenu( CRunner CRunner):base(CRunner)
		{
		}


		/// <summary>
		/// Unlike the other controls, no shared properties are consulted here. Every path that
		/// leaves the switch, including unknown names, returns the advanced place.
		/// </summary>
		protected override MethodReturn Property(string name, Place place, bool assign, ref Locals locals)
		{
			CEnhancedMenu menu;
			WrapControl wrap = (WrapControl)this.CRunner.htControls[name];
			menu = (CEnhancedMenu)wrap.control;
			
			place.WordI++;
			Word word = this.CRunner.nextWord(true, ref place);
			string property = word.Value;
			if (assign)
				place.WordI++;

			switch(property)
			{
				case "text":
					if (assign)
					{
						RunReturn runReturn = this.CRunner.RunCode(place, true, true, ref locals);
						place = runReturn.place;
									menu.Text = runReturn.vString;
						break;
					}
					else
						return new MethodReturn(place, menu.Text, 0);

				// The name is read-only: with an assignment the name is still returned and no
				// expression is evaluated.
				case "name":
					return new MethodReturn(place, menu.name, 0);

				case "enabled":
					if (assign)
					{
						RunReturn runReturn = this.CRunner.RunCode(place, true, true, ref locals);
						place = runReturn.place;
									// Only the exact strings "false", "0", "true" and "1" are
									// accepted; a value such as "2" raises a syntax error.
									if (runReturn.vString == "false" || runReturn.vString == "0")
									{
										menu.Enabled = false;
										break;
									} else if (runReturn.vString == "true" || runReturn.vString == "1")
									{
										menu.Enabled = true;
										break;
									}
									else
										this.CRunner.ThrowError("Syntax error.", place.LineI);
						break;
					}
					else
						return new MethodReturn(place, menu.Enabled.ToString(CRunner.cul).ToLower(), 0);

				case "checked":
					if (assign)
					{
						// Checked is refused for items sitting directly on the main menu and for
						// items that own sub-items, and this check happens before the value is
						// evaluated.
						if (menu.Parent is MainMenu || menu.MenuItems.Count > 0)
							this.CRunner.ThrowError("Can't set checked property for main menu items or menus with child menus.", place.LineI);
						RunReturn runReturn = this.CRunner.RunCode(place, true, true, ref locals);
						place = runReturn.place;
						if (runReturn.vString == "false" || runReturn.vString == "0")
						{
							menu.Checked = false;
							break;
						}
						else if (runReturn.vString == "true" || runReturn.vString == "1")
						{
							menu.Checked = true;
							break;
						}
						else
							this.CRunner.ThrowError("Syntax error.", place.LineI);
					}
					else
						return new MethodReturn(place, menu.Checked.ToString(CRunner.cul).ToLower(), 0);
						break;
			}
			return new MethodReturn(place);
		}

		
		private void AddEvents(CEnhancedMenu mnu)
		{
			if(this.CRunner.htSubs.Contains(mnu.name + "_click"))
				mnu.Click += new System.EventHandler(Click);
		}


		#region add a control to the event table for a control added while the program is running
		/// <summary>
		/// Only "click" is recognized, and each call adds another Click subscription.
		/// </summary>
		public override void AddRunTimeEvent(object sender, string eventName)
		{
			CEnhancedMenu mnu = (CEnhancedMenu)sender;
			switch(eventName)
			{
				case "click":
					mnu.Click += new System.EventHandler(this.Click);
					break;
			}
		}
		#endregion


		private void Click(object sender, System.EventArgs e)
		{ 
			CEnhancedMenu mnu = (CEnhancedMenu)sender;
			Place place = (Place)this.CRunner.htSubs[mnu.name + "_click"];
			Hashtable args = new Hashtable();
			args.Add("sender", mnu.name);
			this.CRunner.StartSub(place, args);	
		}

		#region short add
		/// <summary>
		/// Builds an item from the description's parent, name, text, enabled and checked values.
		/// The name is lowercased before registration, and the parent is looked up lowercased.
		/// </summary>
		public void ShortAdd(string s)
		{
			CEnhancedMenu mnu = new CEnhancedMenu();
			string parent;
			string name;
			string text;
			bool enabled;
			bool isChecked;
			CBuildDesigner.MenuGetProperties(s, out parent, out name, out text, out enabled, out isChecked);

			mnu.name = name.ToLower();
			mnu.Text = text;
			mnu.Enabled = enabled;
			mnu.Checked = isChecked;

			this.CRunner.htControls.Add(mnu.name, new WrapControl(mnu, this));
			object parentControl = ((WrapControl)this.CRunner.htControls[parent.ToLower()]).control;
			// A Form parent gets a MainMenu created on first use, so later items join the same
			// menu. Any other parent is cast to MenuItem and receives the item as a sub-item.
			if (parentControl is Form)
			{
				Form form = (Form)parentControl;
				if (form.Menu == null)
					form.Menu = new MainMenu();
				form.Menu.MenuItems.Add(mnu);
			}
			else
				((MenuItem)parentControl).MenuItems.Add(mnu);

			this.AddEvents(mnu);
		}
		#endregion

	}
}
