using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using QuabeLix.Utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuabeLix.LiveUpdate.Tests
{
	/// <summary>
	/// The tests' user data folder (a temporary one) and the program's registry keys, emptied
	/// before each test.
	/// </summary>
	public static class TestEnv
	{
		public static readonly string UserDataFolder = Path.Combine(Path.GetTempPath(), "QuabeLixTests");

		static TestEnv()
		{
			Directory.CreateDirectory(UserDataFolder);
			GlobalPrefs.UserDataFolder = UserDataFolder;
		}

		public static void ClearRegistry()
		{
			UtilsPref.delSubKey(Registry.CurrentUser, @"Software\QuabeLix_v5");
			UtilsPref.delSubKey(Registry.LocalMachine, @"Software\QuabeLix_v5");
		}

		/// <summary>
		/// Puts the shipped, empty access log into the user data folder, as the program's setup
		/// does, and loads it.
		/// </summary>
		public static void FreshAccessLog()
		{
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AccessLog.db"), Path.Combine(UserDataFolder, "AccessLog.db"), true);
			File.Delete(Path.Combine(UserDataFolder, "AccessLog_Last.db"));
			LimitedAccessMng.initDB();
			LimitedAccessMng.ResetDB();
		}

		/// <summary>
		/// Shows the form as a dialog and, once it is on screen, does what a user would.
		/// </summary>
		public static DialogResult ShowDialog(Form form, Action<Form> user)
		{
			form.Shown += delegate { user(form); };
			return form.ShowDialog();
		}

		public static T Find<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}
	}
}
