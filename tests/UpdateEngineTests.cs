/*
 * Tests for UpdateEngine's server replies, the proxy dialog and the registration dialog, all run
 * against endpoints chosen through TestEnv. xUnit builds a new instance for each test, so the
 * constructor and Dispose reset the registry and the server endpoint around every test. Settings
 * saved through forms or GlobalPrefs in one test can't change the outcome of the next. The
 * assertions fix the status strings that callers of UpdateEngine depend on.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using QuabeLix.LiveUpdate.Exceptions;
using QuabeLix.Utils;
using Xunit;

namespace QuabeLix.LiveUpdate.Tests
{
	public class UpdateEngineTests : IDisposable
	{
		/// <summary>
		/// A new engine for each test, since xUnit creates one class instance per test.
		/// </summary>
		private readonly UpdateEngine engine = new UpdateEngine();

		public UpdateEngineTests()
		{
			// Earlier runs may have left stored settings or a custom server behind, so both are
			// reset before any call.
			TestEnv.ClearRegistry();
			TestEnv.UseServer(null);
		}

		public void Dispose()
		{
			// Resetting again here keeps a manual proxy or a fake server from reaching later test
			// classes.
			TestEnv.ClearRegistry();
			TestEnv.UseServer(null);
		}

		[Fact]
		public void LogInAndCloudBackupInfoAreRefused()
		{
			// With the default server, both the login call and the cloud backup call must report
			// the code as invalid.
			RequestData reply = engine.LogIn("ABCDEF-123456", "12-3456-7890-1234-5678-9012-6.40", "", "6.40-0", "");
			RequestDataUtils cloudReply = engine.CloudBackup_GetInfo("ABCDEF-123456", "ABCDEF123456", "en", "6.40", "", "Unix", "6.18", "");

			Assert.Equal("ACCESS_CODE_INVALID", reply.Status);
			Assert.Equal("ACCESS_CODE_INVALID", cloudReply.Status);
		}

		[Fact]
		public void UpdateIsFoundOnlyForAnOlderVersion()
		{
			// Version 6.4 with argument 3 gets two entries keyed "1" and "2", the second naming
			// 6.50-0; version 6.5 with argument 0 gets NO_UPDATE.
			RequestData older = engine.updateStatus(6.4f, 3);
			Assert.Equal("UPDATE_FOUND", older.Status);
			Assert.Equal(2, older.Count);
			Assert.Equal("ASK", older["1"]["UPDATETYPE"]);
			Assert.Contains("6.50-0", (string)older["2"]["UPDATEMESSAGE"]);

			Assert.Equal("NO_UPDATE", engine.updateStatus(6.5f, 0).Status);
		}

		[Fact]
		public void UnknownCommandThrowsWithTheRawReply()
		{
			// The exception must carry the server's raw reply, not a translated message.
			QuabeLixServerException error = Assert.Throws<QuabeLixServerException>(() => engine.DoLogInCmd("NOT_A_COMMAND", "ABCDEF-123456", "", "", "6.40-0", ""));

			Assert.Equal("Error: unknown command 'NOT_A_COMMAND'", error.ServerError);
		}

		[Fact]
		public void ManualProxyThatNothingAnswersGivesConnectionFail()
		{
			// Port 0 lets the system pick a free port, which is read back from LocalEndpoint when
			// the dialog is filled.
			TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
			proxy.Start();
			Task<TcpClient> connection = proxy.AcceptTcpClientAsync();
			// The accepted socket is closed without a reply, so the request reaches the proxy but
			// gets no answer.
			connection.ContinueWith(t => t.Result.Close());
			// The settings are entered through the proxy form's own controls, and the test checks
			// that they reach GlobalPrefs.Proxy_Type.
			TestEnv.ShowDialog(new frmProxy(), f =>
			{
				TestEnv.Find<RadioButton>(f, "rbManual").Checked = true;
				TestEnv.Find<TextBox>(f, "txtURL").Text = "http://127.0.0.1";
				TestEnv.Find<NumericUpDown>(f, "numPort").Value = ((IPEndPoint)proxy.LocalEndpoint).Port;
				TestEnv.Find<Button>(f, "btOK").PerformClick();
			});
			// A host of no address: only the proxy can take the request.
			TestEnv.UseServer("http://updates.quabelix.test/apprequest");

			try
			{
				Assert.Equal(GlobalPrefs.ProxyType.Manual, GlobalPrefs.Proxy_Type);
				Assert.Equal("CONNECTION_FAIL", engine.LogIn("ABCDEF-123456", "", "", "6.40-0", "").Status);
				// A completed accept proves the request went through the proxy and did not fail
				// before reaching it.
				Assert.True(connection.IsCompleted);
			}
			finally
			{
				// Stopping in finally frees the port even when an assertion fails.
				proxy.Stop();
			}
		}

		[Fact]
		public void RegistrationIsCancelledWithTheFormOrAnsweredByTheServer()
		{
			// Cancelling the form must produce CANCEL_REGISTRATION from sendRegistration itself.
			TestEnv.WhenShown<FrmRegistration>(f => TestEnv.Find<Button>(f, "btCancel").PerformClick());
			Assert.Equal("CANCEL_REGISTRATION", engine.sendRegistration("ABCDEF-123456"));

			TestEnv.WhenShown<FrmRegistration>(f =>
			{
				TestEnv.Find<TextBox>(f, "txtName").Text = "Marie Tremblay";
				TestEnv.Find<ComboBox>(f, "cmbProvince").SelectedValue = "QC";
				TestEnv.Find<ComboBox>(f, "cmbCountry").SelectedValue = "CA";
				TestEnv.Find<TextBox>(f, "txtEmail").Text = "marie@example.com";
				TestEnv.Find<Button>(f, "btSend").PerformClick();
			});
			Assert.Equal("REGISTRATION_INVALID", engine.sendRegistration("ABCDEF-123456"));

			// The fake server records each posted form, so the test can check which fields it
			// received.
			List<NameValueCollection> sent = TestEnv.UseServerAnswering("REGISTRATION_INVALID");
			TestEnv.WhenShown<FrmRegistration>(f =>
			{
				TestEnv.Find<TextBox>(f, "txtAddress").Text = "12 #4 rue Tremblay & fils";
				TestEnv.Find<Button>(f, "btSend").PerformClick();
			});
			Assert.Equal("REGISTRATION_INVALID", engine.sendRegistration("ABCDEF-123456"));
			// The characters # and & must not cut or split the posted fields; the address has to
			// arrive unchanged.
			Assert.Equal("12 #4 rue Tremblay & fils", sent[0]["Address"]);
		}
	}
}
