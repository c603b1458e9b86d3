/*
 * Tests for frmAccessCode, run by filling in and clicking its controls inside TestEnv.ShowDialog.
 * The callbacks read labels and button states before closing the dialog. After it closes, the
 * tests check the dialog result, GlobalPrefs and LimitedAccessMng. Each test starts with a cleared
 * registry, a fresh access log and the default server. This matters because the stored code and
 * the earlier-success date decide which buttons the dialog offers.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using QuabeLix.Utils;
using Xunit;

namespace QuabeLix.LiveUpdate.Tests
{
	public class frmAccessCodeTests : IDisposable
	{
		private const string Code = "ABCDEF-123456";

		public frmAccessCodeTests()
		{
			TestEnv.ClearRegistry();
			// Without a fresh log, an earlier success time could make the offline button appear in
			// tests that expect only Quit.
			TestEnv.FreshAccessLog();
			TestEnv.UseServer(null);
		}

		public void Dispose()
		{
			TestEnv.ClearRegistry();
			TestEnv.UseServer(null);
		}

		[Fact]
		public void RefusedCodeLeavesTheDialogOpenWithTheCodeEditable()
		{
			string status = null;
			bool readOnly = true, canLogIn = false;

			DialogResult result = TestEnv.ShowDialog(new frmAccessCode(), f =>
			{
				TextBox code = TestEnv.Find<TextBox>(f, "txtAccessCode");
				code.Focus();
				code.Text = Code;
				TestEnv.Find<Button>(f, "btLogIn").PerformClick();
				// The label and control states are read while the dialog is still open, before
				// Quit closes it.
				status = TestEnv.Find<Label>(f, "lbLogin").Text;
				readOnly = code.ReadOnly;
				canLogIn = TestEnv.Find<Button>(f, "btLogIn").Enabled;
				TestEnv.Find<Button>(f, "btQuit").PerformClick();
			});

			Assert.Equal(LiveUpdate_Ressource.getStringValue("frmAccessCode.LoginFailed_CodeInvld.text"), status);
			Assert.False(readOnly);
			Assert.True(canLogIn);
			Assert.Equal(DialogResult.Cancel, result);
			// A refused code must not be saved, while the install code is still stored and must
			// match RegManager's value.
			Assert.Equal("", GlobalPrefs.AccessCode);
			Assert.Equal(new RegManager().GetInstallCode(), GlobalPrefs.InstallCode);
			// The install code has two word characters, then five groups of four, as in
			// 12-3456-7890-1234-5678-9012.
			Assert.Matches(@"^\w{2}(-\w{4}){5}$", GlobalPrefs.InstallCode);
		}

		[Fact]
		public void ExpiredCodeLeavesQuitUsable()
		{
			// Unlike a refused code, an expired code is kept in GlobalPrefs, and Quit stays
			// enabled.
			TestEnv.UseServerAnswering("ACCESS_CODE_EXPIRED");
			bool canQuit = false;

			TestEnv.ShowDialog(new frmAccessCode(), f =>
			{
				TextBox code = TestEnv.Find<TextBox>(f, "txtAccessCode");
				code.Focus();
				code.Text = Code;
				TestEnv.Find<Button>(f, "btLogIn").PerformClick();
				canQuit = TestEnv.Find<Button>(f, "btQuit").Enabled;
				f.Close();
			});

			Assert.True(canQuit);
			Assert.Equal(Code, GlobalPrefs.AccessCode);
		}

		[Fact]
		public void DemoClosesTheDialogInDemoMode()
		{
			frmAccessCode dialog = new frmAccessCode();

			// Demo closes the dialog with OK and sets DemoModeRequest, so a caller can tell demo
			// from a real login.
			DialogResult result = TestEnv.ShowDialog(dialog, f => TestEnv.Find<Button>(f, "btDemo").PerformClick());

			Assert.Equal(DialogResult.OK, result);
			Assert.True(dialog.DemoModeRequest);
		}

		[Fact]
		public void StoredCodeWithNoServerAndNoEarlierSuccessOffersOnlyQuit()
		{
			GlobalPrefs.AccessCode = Code;
			// Nothing is expected to listen on port 1, so the stored code can't be checked at
			// startup.
			TestEnv.UseServer("http://127.0.0.1:1/apprequest");
			string status = null;
			bool[] shown = null;

			DialogResult result = TestEnv.ShowDialog(new frmAccessCode(), f =>
			{
				status = TestEnv.Find<Label>(f, "lbLogin").Text;
				shown = new[] { "btQuit", "btDemo", "btContinue", "sbContOffLine" }.Select(name => TestEnv.Find<Button>(f, name).Visible).ToArray();
				TestEnv.Find<Button>(f, "btQuit").PerformClick();
			});

			Assert.Equal(LiveUpdate_Ressource.getStringValue("frmAccessCode.Invalid_System_Date.text"), status);
			// Only Quit is visible, in the order Quit, Demo, Continue, offline.
			Assert.Equal(new[] { true, false, false, false }, shown);
			Assert.Equal(DialogResult.Cancel, result);
		}

		[Fact]
		public void StoredCodeWithNoServerAfterAnEarlierSuccessContinuesOffline()
		{
			GlobalPrefs.AccessCode = Code;
			// A success recorded a day earlier is what makes the offline button appear when the
			// server can't be reached.
			LimitedAccessMng.setLastSuccess(DateTime.Now.AddDays(-1));
			TestEnv.UseServer("http://127.0.0.1:1/apprequest");
			bool offline = false;

			DialogResult result = TestEnv.ShowDialog(new frmAccessCode(), f =>
			{
				offline = TestEnv.Find<Button>(f, "sbContOffLine").Visible;
				TestEnv.Find<Button>(f, "sbContOffLine").PerformClick();
			});

			Assert.True(offline);
			Assert.Equal(DialogResult.OK, result);
			// Continuing offline must record a failure time in LimitedAccessMng.
			Assert.NotEqual("", LimitedAccessMng.getLastFailed());
		}
	}
}
