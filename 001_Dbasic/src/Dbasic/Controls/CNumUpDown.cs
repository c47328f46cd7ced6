/*
 * Lets script code read and set numeric up-down controls. Property hands shared properties to the
 * runner and otherwise reads or sets Value, Minimum, Maximum and Increment. On write it converts
 * the script's double to decimal; on read it formats with the runner's culture. ShortAdd creates
 * the control from a designer description, registers it under its lowercased name, adds it to its
 * parent, and attaches a value-changed handler only when a "_valuechanged" sub exists.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using Dbasic.EnhancedControls;

namespace Dbasic.Controls
{
	public class CNumUpDown : CControls
	{
		public CNumUpDown( CRunner CRunner):base(CRunner)
		{
		}
		protected override MethodReturn Property(string name, Place place, bool assign, ref Locals locals)
		{
			CEnhancedNumUpDown numUpDown;
			WrapControl wrap = (WrapControl)this.CRunner.htControls[name];
			numUpDown = (CEnhancedNumUpDown)wrap.control;
			place.WordI++;
			Word word = this.CRunner.nextWord(true, ref place);
			string property = word.Value;
			
			if (assign)
				place.WordI++;

			
			if(this.CRunner.htSharedProperties.Contains(property))
				return this.CRunner.SharedProperties(numUpDown, property, ref place, assign, ref locals);

			switch(property)
			{
				case "value":
					if (assign)
					{
						RunReturn runReturn = this.CRunner.RunCode(place, false, true, ref locals);
						place = runReturn.place;
						// The double from the expression is cast to decimal, which throws
						// OverflowException for NaN or for magnitudes beyond decimal's range; the
						// same holds for the other three setters.
						numUpDown.Value = (decimal)runReturn.vDouble;
						return new MethodReturn(place);
					}
					else
						return new MethodReturn(place, numUpDown.Value.ToString(CRunner.cul), 0);

				case "minimum":
					if (assign)
					{
						RunReturn runReturn = this.CRunner.RunCode(place, false, true, ref locals);
						place = runReturn.place;
						numUpDown.Minimum = (decimal)runReturn.vDouble;
						return new MethodReturn(place);
					}
					else
						return new MethodReturn(place, numUpDown.Minimum.ToString(CRunner.cul), 0);

				case "maximum":
					if (assign)
					{
						RunReturn runReturn = this.CRunner.RunCode(place, false, true, ref locals);
						place = runReturn.place;
						numUpDown.Maximum = (decimal)runReturn.vDouble;
						return new MethodReturn(place);
					}
					else
						return new MethodReturn(place, numUpDown.Maximum.ToString(CRunner.cul), 0);

				case "increment":
					if (assign)
					{
						RunReturn runReturn = this.CRunner.RunCode(place, false, true, ref locals);
						place = runReturn.place;
						numUpDown.Increment = (decimal)runReturn.vDouble;
						return new MethodReturn(place);
					}
					else
						return new MethodReturn(place, numUpDown.Increment.ToString(CRunner.cul), 0);
			}
			// Any other property name reaches this default-constructed MethodReturn rather than
			// one built from place.
			return new MethodReturn();
		}

		private void AddEvents(CEnhancedNumUpDown num)
		{
			if(this.CRunner.htSubs.Contains(num.name + "_valuechanged"))
				num.ValueChanged += new System.EventHandler(ValueChanged);
		}

		/// <summary>
		/// Only "valuechanged" is recognized, and each call adds another subscription.
		/// </summary>
		public override void AddRunTimeEvent(object sender, string eventName)
		{
			if(eventName == "valuechanged")
				((CEnhancedNumUpDown)sender).ValueChanged += new System.EventHandler(ValueChanged);
		}
		
		/// <summary>
		/// The sub's Place is looked up by the control's name plus "_valuechanged", and only the
		/// sender name is passed; the new value is not.
		/// </summary>
		private void ValueChanged(object sender, System.EventArgs e)
		{ 
			CEnhancedNumUpDown num = (CEnhancedNumUpDown)sender;
			Place place = (Place)this.CRunner.htSubs[num.name + "_valuechanged"];
			Hashtable args = new Hashtable();
			args.Add("sender", num.name);
			this.CRunner.StartSub(place, args);	
		}


		#region short add
		public void ShortAdd(string s)
		{
			CEnhancedNumUpDown num = new CEnhancedNumUpDown();
			string parent;
			string name;
			int x;
			int y;
			int width;
			int max;
			int value;
			Color back;
			bool enabled;
			bool visible;
			CBuildDesigner.NumUpDownGetProperties(s, out parent, out name, out x, out y, out width, out value, out max, out back, out enabled, out visible);
			
			num.name = name.ToLower();
			num.Left = x;
			num.Top = y;
			num.Width = width;
			// Maximum is set before Value, so a value above the control's previous maximum is
			// already in range when assigned. With max 500 and value 250, the opposite order would
			// test 250 against the old limit. Minimum is left unchanged.
			num.Maximum = (decimal)max;
			num.Value = (decimal)value;
			num.BackColor = back;
			num.Enabled = enabled;
			num.Visible = visible;
			
			this.CRunner.htControls.Add(num.name, new WrapControl(num, this));
			Control parentWrap = (Control)((WrapControl)this.CRunner.htControls[parent.ToLower()]).control;
			parentWrap.Controls.Add( num );

			// Events are attached after Value is set, so the initial value starts no sub.
			this.AddEvents(num);

		}
		#endregion

	}

}
