using System;
using System.IO;
using System.Windows.Forms;
using QuabeLix.LiveUpdate;
using QuabeLix.Utils;

namespace QuabeLix.LiveUpdate.Example
{
	/// <summary>
	/// Does the host program's part: the setup's access log in the user data folder, then the
	/// access-code dialog at start-up, and what came out of it.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main()
		{
			string accessLog = Path.Combine(GlobalPrefs.UserDataFolder, "AccessLog.db");
			if (!File.Exists(accessLog))
			{
				Directory.CreateDirectory(GlobalPrefs.UserDataFolder);
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AccessLog.db"), accessLog);
			}

			frmAccessCode dialog = new frmAccessCode();
			DialogResult result = dialog.ShowDialog();

			Console.WriteLine("Dialog result: " + result);
			Console.WriteLine("DemoModeRequest: " + dialog.DemoModeRequest);
			Console.WriteLine("RegistrationChanged: " + dialog.RegistrationChanged);
			Console.WriteLine("Registration code status: " + new RegManager().VerifyRegCode().Status);
		}
	}
}
