using System.Windows.Forms;

namespace Dbasic
{
	/// <summary>
	/// Summary description for CReturnPath.
	/// </summary>
	public class CReturnPath
	{
		public CReturnPath()
		{
			
		}

		static public string AppPath()
		{
			return Application.StartupPath;
		}
	}
}
