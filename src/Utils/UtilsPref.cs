using Microsoft.Win32;

namespace QuabeLix.Utils
{
	/// <summary>
	/// Registry access of the program: raw keys, and its preferences per user (HKCU) and per machine
	/// (HKLM). Mono keeps the registry in files, so this works there as well.
	/// </summary>
	public class UtilsPref
	{
		private const string c_PREF_KEY = @"Software\QuabeLix_v5\Prefs";

		public static void addKey(RegistryKey root, string subKey, string name, object value)
		{
			using (RegistryKey key = root.CreateSubKey(subKey))
			{
				key.SetValue(name, value);
			}
		}

		/// <summary>
		/// Returns defaultValue when the key or the value does not exist.
		/// </summary>
		public static object getKey(RegistryKey root, string subKey, string name, object defaultValue)
		{
			using (RegistryKey key = root.OpenSubKey(subKey))
			{
				return key == null ? defaultValue : key.GetValue(name, defaultValue);
			}
		}

		public static void delSubKey(RegistryKey root, string subKey)
		{
			root.DeleteSubKeyTree(subKey, false);
		}

		public static void setUserPref(string name, object value)
		{
			addKey(Registry.CurrentUser, c_PREF_KEY, name, value);
		}

		public static object getUserPref(string name, object defaultValue)
		{
			return getKey(Registry.CurrentUser, c_PREF_KEY, name, defaultValue);
		}

		public static void setMachinePref(string name, object value)
		{
			addKey(Registry.LocalMachine, c_PREF_KEY, name, value);
		}

		public static object getMachinePref(string name, object defaultValue)
		{
			return getKey(Registry.LocalMachine, c_PREF_KEY, name, defaultValue);
		}
	}
}
