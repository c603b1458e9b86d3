using System;
using System.IO;
using System.Linq;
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
		public static readonly string StandIn = Environment.GetEnvironmentVariable("QUABELIX_UPDATE_SERVER");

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
		/// Shows the form as a dialog and, once it is active and done with its own start, does what
		/// a user would.
		/// </summary>
		public static DialogResult ShowDialog(Form form, Action<Form> user)
		{
			EventHandler activated = null;
			activated = delegate
			{
				form.Activated -= activated;
				form.BeginInvoke(new Action(() => user(form)));
			};
			form.Activated += activated;
			return form.ShowDialog();
		}

		/// <summary>
		/// Does what a user would in the next form of type T that the library opens.
		/// </summary>
		public static void WhenShown<T>(Action<T> user) where T : Form
		{
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
				if (form != null)
				{
					timer.Dispose();
					user(form);
				}
			};
			timer.Start();
		}

		/// <summary>
		/// Points UpdateEngine at another server for this process; null restores the stand-in that
		/// the test command started.
		/// </summary>
		public static void UseServer(string url)
		{
			Environment.SetEnvironmentVariable("QUABELIX_UPDATE_SERVER", url ?? StandIn);
		}

		public static T Find<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}
	}
}
