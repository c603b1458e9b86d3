/*
 * Tests the access log on the shipped empty copy, which the constructor reloads before each test.
 * It covers the checks of the system clock against stored success and failure times, the
 * fifteen-day countdown to a lock, and saving and restoring the log file.
 */
using System;
using System.IO;
using Xunit;

namespace QuabeLix.LiveUpdate.Tests
{
	public class LimitedAccessMngTests
	{
		public LimitedAccessMngTests()
		{
			TestEnv.FreshAccessLog();
		}

		[Fact]
		public void SystemDateIsValidOnlyAfterASuccessAndNotBeforeAStoredDate()
		{
			Assert.Equal("", LimitedAccessMng.getLastSuccess());
			// With no success stored yet, the system date counts as invalid.
			Assert.False(LimitedAccessMng.isValidSystemDate());

			LimitedAccessMng.setLastSuccess(DateTime.Now);
			Assert.True(LimitedAccessMng.isValidSystemDate());

			LimitedAccessMng.setLastSuccess(DateTime.Now.AddDays(2));
			// A success stored two days ahead means the clock is behind it.
			Assert.False(LimitedAccessMng.isValidSystemDate());

			LimitedAccessMng.setLastSuccess(DateTime.Now);
			LimitedAccessMng.setLastFail(DateTime.Now.AddDays(2));
			Assert.False(LimitedAccessMng.isValidSystemDate());
		}

		[Fact]
		public void LockCountsFifteenDaysFromTheFirstFailureAndNeedsAWarning()
		{
			LimitedAccessMng.setLastSuccess(DateTime.Now.AddDays(-30));
			// A last success 30 days back records a first failure, and the full 15 days remain.
			Assert.Equal(15, LimitedAccessMng.isLockedInDays());
			Assert.NotEqual("", LimitedAccessMng.getFirstFailed());

			LimitedAccessMng.setFirstFail(DateTime.Now.AddDays(-10));
			Assert.Equal(5, LimitedAccessMng.isLockedInDays());

			LimitedAccessMng.setFirstFail(DateTime.Now.AddDays(-20));
			// Twenty days after the first failure the count stops at 0, yet the lock still waits
			// for a warning.
			Assert.Equal(0, LimitedAccessMng.isLockedInDays());
			Assert.False(LimitedAccessMng.isLocked());

			LimitedAccessMng.addWarning(DateTime.Now);
			LimitedAccessMng.addWarning(DateTime.Now);
			// Two warnings on the same day count as one.
			Assert.Equal(1, LimitedAccessMng.getCountWarning());
			Assert.True(LimitedAccessMng.isLocked());

			LimitedAccessMng.ClearDB();
			Assert.Equal(0, LimitedAccessMng.getCountWarning());
			Assert.False(LimitedAccessMng.isLocked());
		}

		[Fact]
		public void SavedLogIsReadBackAndAnUnreadableOneIsRestoredFromTheLastGoodCopy()
		{
			LimitedAccessMng.setLastSuccess(new DateTime(2026, 1, 5, 10, 0, 0));
			LimitedAccessMng.addWarning(new DateTime(2026, 1, 6));
			LimitedAccessMng.ResetDB();
			string lastSuccess = LimitedAccessMng.getLastSuccess();
			Assert.Equal(new DateTime(2026, 1, 5, 10, 0, 0), DateTime.Parse(lastSuccess, QuabeLix.Utils.XmlGenUtils.XMLCulture));
			Assert.True(LimitedAccessMng.FindWarning(new DateTime(2026, 1, 6)));

			File.WriteAllText(Path.Combine(TestEnv.UserDataFolder, "AccessLog.db"), "not an archive");
			// The log no longer opens as an archive, so reloading falls back to AccessLog_Last.db
			// and its values.
			LimitedAccessMng.ResetDB();

			Assert.Equal(lastSuccess, LimitedAccessMng.getLastSuccess());
			Assert.Equal(1, LimitedAccessMng.getCountWarning());
			LimitedAccessMng.ResetDB();
			Assert.Equal(lastSuccess, LimitedAccessMng.getLastSuccess());
		}

		[Fact]
		public void MissingLogStopsTheManager()
		{
			File.Delete(Path.Combine(TestEnv.UserDataFolder, "AccessLog.db"));
			File.Delete(Path.Combine(TestEnv.UserDataFolder, "AccessLog_Last.db"));

			// Assert.Throws passes only for exactly Exception, not for a subclass.
			Assert.Throws<Exception>(() => LimitedAccessMng.ResetDB());
		}
	}
}
