using Microsoft.Win32;
using QuabeLix.Utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuabeLix.LiveUpdate.Tests
{
	/// <summary>
	/// Each test starts with none of the program's registry keys.
	/// </summary>
	public static class TestEnv
	{
		public static void ClearRegistry()
		{
			UtilsPref.delSubKey(Registry.CurrentUser, @"Software\QuabeLix_v5");
			UtilsPref.delSubKey(Registry.LocalMachine, @"Software\QuabeLix_v5");
		}
	}
}
