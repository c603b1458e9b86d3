using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using QuabeLix.Utils;
using Xunit;
using Timer = System.Windows.Forms.Timer;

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

		/// <summary>
		/// Points UpdateEngine at a server of the test's own that answers every command with this
		/// status, and gives the query values of each request it gets.
		/// </summary>
		public static List<NameValueCollection> UseServerAnswering(string status)
		{
			TcpListener port = new TcpListener(IPAddress.Loopback, 0);
			port.Start();
			string url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
			port.Stop();
			HttpListener server = new HttpListener();
			server.Prefixes.Add(url);
			server.Start();
			List<NameValueCollection> queries = new List<NameValueCollection>();
			byte[] reply = Encoding.ASCII.GetBytes("<QUABELIX><STATUS>" + status + "</STATUS><PARAMS></PARAMS></QUABELIX>");
			new Thread(() =>
			{
				while (true)
				{
					HttpListenerContext request = server.GetContext();
					queries.Add(request.Request.QueryString);
					request.Response.OutputStream.Write(reply, 0, reply.Length);
					request.Response.Close();
				}
			}) { IsBackground = true }.Start();
			UseServer(url + "apprequest");
			return queries;
		}

		public static T Find<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}
	}
}
