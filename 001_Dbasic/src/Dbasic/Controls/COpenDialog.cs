/*
 * Binds a script name to an OpenFileDialog: ShortAdd builds it from a designer string, and
 * Property serves file and filter as readable and assignable text and show as a call that opens
 * the dialog modally. Unknown members return the place with no value.
 */
using System;
using System.Windows.Forms;
using Dbasic.Other;
using Dbasic.EnhancedControls;

namespace Dbasic.Controls
{
	/// <summary>
	/// Summary description for COpenDialog.
	/// </summary>
	/// 

	public class COpenDialog:CControls
	{
		public COpenDialog(CRunner CRunner):base(CRunner)
		{
		}

		protected override MethodReturn Property(string name,Place place,bool assign,ref Locals locals)
		{
			WrapControl wc = (WrapControl) CRunner.htControls[name];
			OpenFileDialog OD = (OpenFileDialog)wc.control;
			place.WordI++;
			string action = CRunner.nextWord(true,ref place).Value;
			// In assign mode the assignment sign is skipped here, so file and filter both evaluate
			// the following expression as a string.
			if(assign)
			{
				place.WordI ++;
			}
			switch(action)
			{
				case "file":
					if(assign)
					{
						RunReturn rr = CRunner.RunCode(place,true,true,ref locals);
						place = rr.place;
                        OD.FileName = rr.vString;
						return new MethodReturn(place);
					}
					else
					{
                        return new MethodReturn(place, OD.FileName, 0);
					}
					
				case "filter":
					if(assign)
					{
						RunReturn rr = CRunner.RunCode(place,true,true,ref locals);
						place = rr.place;
                        OD.Filter = rr.vString;
						return new MethodReturn(place);
					}
					else
					{
                        return new MethodReturn(place, OD.Filter, 0);
					}
				case "show":
                    DialogResult r = OD.ShowDialog();
					// The DialogResult is returned as its integer, e.g. OK gives "1" and Cancel
					// "2".
					return new MethodReturn(place,((int)r).ToString(CRunner.cul),0);
			}
			return new MethodReturn(place);
		}

		public void ShortAdd(string s)
		{
			CBuildDesigner.OpenDialogGetProperties(s,out string parentName, out string name, out int left, out int top, out string filter);
			CEnhancedOpenDialog EOpenDialog = new CEnhancedOpenDialog();
			// The dialog is registered under its lowercased name.
			EOpenDialog.name = name.ToLower();
			EOpenDialog.control.Filter = filter;
			
            CRunner.htControls.Add(EOpenDialog.name, new WrapControl(EOpenDialog.control, this));
		}

		/// <summary>
		/// No events are supported, so nothing is attached.
		/// </summary>
		public override void AddRunTimeEvent(object sender,string name)
		{
		
		}
	}
}
