/*
 * Tests registration storage on a registry emptied before each test. It covers install codes in
 * the user hive and in the machine hive, registration codes saved together with the module flags,
 * and their refusal by VerifyRegCode.
 */
using Microsoft.Win32;
using QuabeLix.App_Manager;
using QuabeLix.Utils;
using Xunit;

namespace QuabeLix.LiveUpdate.Tests
{
	public class RegManagerTests
	{
		private const string InstallKey = @"Software\QuabeLix_v5\InstallCode\";
		private const string RegCode = "1234-5678-9012-3456-7890-1234";
		private readonly RegManager rgMngr = new RegManager();

		public RegManagerTests()
		{
			TestEnv.ClearRegistry();
		}

		[Fact]
		public void InstallCodeIsStoredAndReadBack()
		{
			string installCode = rgMngr.GenInstallCode();
			// Two characters, then five dash-separated groups of four.
			Assert.Matches(@"^\w{2}(-\w{4}){5}$", installCode);
			Assert.Equal("", rgMngr.GetInstallCode());

			rgMngr.StoreInstallCode(installCode);

			Assert.Equal(installCode, rgMngr.GetInstallCode());
		}

		[Fact]
		public void InstallCodeOfOlderVersionsIsReadFromTheMachineAndInItsOwnForm()
		{
			string installCode = rgMngr.GenInstallCode();
			rgMngr.StoreInstallCode(installCode);
			// Copying every value to HKLM and deleting the HKCU key gives the machine-hive layout
			// that GetInstallCodePre6_4 reads.
			using (RegistryKey userKey = Registry.CurrentUser.OpenSubKey(InstallKey))
			{
				foreach (string name in userKey.GetValueNames())
				{
					UtilsPref.addKey(Registry.LocalMachine, InstallKey, name, userKey.GetValue(name));
				}
			}
			UtilsPref.delSubKey(Registry.CurrentUser, InstallKey);

			Assert.Equal("", rgMngr.GetInstallCode());
			Assert.Equal(installCode, rgMngr.GetInstallCodePre6_4());

			// Version digits 3.5: the four-group code of versions 3.2 to 4.
			UtilsPref.addKey(Registry.LocalMachine, InstallKey, "17", "3");
			UtilsPref.addKey(Registry.LocalMachine, InstallKey, "26", "5");
			// For a code AB-CDEF-GHIJ-KLMN-OPQR-STUV this gives 2-CDEF-G35J-KLMN-OPQR: the first
			// group becomes 2, the middle of the second group takes the digits, and the last group
			// is dropped.
			Assert.Equal("2-" + installCode.Substring(3, 4) + "-" + installCode[8] + "35" + installCode[11] + "-"
				+ installCode.Substring(13, 4) + "-" + installCode.Substring(18, 4), rgMngr.GetInstallCodePre6_4());
		}

		[Fact]
		public void RegCodeIsSavedReadClearedAndDeletedWithTheSpecialFlags()
		{
			BigBoss.LaPiEnabled = true;
			BigBoss.AnimationEnabled = false;
			rgMngr.SaveRegCode(RegCode);
			Assert.Equal(RegCode, rgMngr.GetRegCode());
			Assert.Equal("", rgMngr.GetRegCodePre6_4());

			BigBoss.RegFlagsToDemo();
			BigBoss.AnimationEnabled = true;
			// GetSpeclRegVal is expected to restore the flags as they were when the code was
			// saved, undoing both the demo reset and the changed animation flag.
			rgMngr.GetSpeclRegVal();
			Assert.True(BigBoss.LaPiEnabled);
			Assert.False(BigBoss.AnimationEnabled);

			rgMngr.ClearRegCode();
			// Clearing leaves the code 00-0000-0000 rather than removing it, and that code does
			// not verify.
			Assert.Equal("00-0000-0000", rgMngr.GetRegCode());
			Assert.Equal(0, rgMngr.VerifyRegCode().Status);

			rgMngr.DelRegCode(Enums.StoredRegType.CurrentUser);
			Assert.Equal("", rgMngr.GetRegCode());
		}

		[Fact]
		public void RegCodeWhoseCheckDigitsDoNotMatchTheInstallCodeIsRefused()
		{
			string installCode = rgMngr.GenInstallCode();
			rgMngr.StoreInstallCode(installCode);
			rgMngr.SaveRegCode(RegCode);

			// An arbitrary code fails against a freshly generated install code, whether it is
			// passed in or read from storage.
			Assert.Equal(0, rgMngr.VerifyRegCode(installCode, RegCode).Status);
			Assert.Equal(0, rgMngr.VerifyRegCode().Status);
		}

		[Fact]
		public void NoStoredRegCodeIsRefused()
		{
			rgMngr.StoreInstallCode(rgMngr.GenInstallCode());

			Assert.Equal(0, rgMngr.VerifyRegCode().Status);
		}
	}
}
