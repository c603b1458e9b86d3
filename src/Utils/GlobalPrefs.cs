/*
 * Program-wide settings as static members: the plain fields last for this run only, while each
 * property reads and writes one named value under the user's preference key through UtilsPref.
 * Nothing is cached, so every get goes back to the registry and sees a set made just before it,
 * and a missing value yields the getter's default.
 */
using System;
using System.IO;

namespace QuabeLix.Utils
{
	/// <summary>
	/// Settings shared by the whole program. What must be found again at the next start (access
	/// code, proxy, licence title and modules) is kept in the user's preferences; the rest lives
	/// for this run only.
	/// </summary>
	public class GlobalPrefs
	{
		public enum ProxyType
		{
			Default,
			Manual
		}

		/// <summary>
		/// Password of the access-log archive.
		/// </summary>
		public const string InfoLapi = "QuabeLix-AccessLog";

		/// <summary>
		/// Not readonly, so a caller can point the whole program at another folder before using it,
		/// as the tests do.
		/// </summary>
		public static string UserDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "QuabeLix");
		public static bool IgnoreAccLg = false;
		public static string InstallCode = "";
		public static string ClientInfo_DateExpiration = "";
		public static string ClientInfo_Name = "";
		public static string ClientInfo_Email = "";
		public static string RemoteBankConnections = "";
		public static string UserRemoteBankConnections = "";
		public static bool RenewAndSave = false;

		public static string AccessCode
		{
			get { return UtilsPref.getUserPref("AccessCode", "").ToString(); }
			set { UtilsPref.setUserPref("AccessCode", value); }
		}

		public static ProxyType Proxy_Type
		{
			// The member's name is stored, such as "Manual", and Enum.Parse turns it back; with
			// nothing stored, the default's name "Default" is parsed.
			get { return (ProxyType)Enum.Parse(typeof(ProxyType), UtilsPref.getUserPref("Proxy_Type", ProxyType.Default).ToString()); }
			set { UtilsPref.setUserPref("Proxy_Type", value.ToString()); }
		}

		public static string Proxy_URL
		{
			get { return UtilsPref.getUserPref("Proxy_URL", "").ToString(); }
			set { UtilsPref.setUserPref("Proxy_URL", value); }
		}

		public static int Proxy_Port
		{
			// With nothing stored, the port reads as 8080.
			get { return Convert.ToInt32(UtilsPref.getUserPref("Proxy_Port", 8080)); }
			set { UtilsPref.setUserPref("Proxy_Port", value); }
		}

		public static string Proxy_Login
		{
			get { return UtilsPref.getUserPref("Proxy_Login", "").ToString(); }
			set { UtilsPref.setUserPref("Proxy_Login", value); }
		}

		public static string Proxy_Password
		{
			get { return UtilsPref.getUserPref("Proxy_Password", "").ToString(); }
			set { UtilsPref.setUserPref("Proxy_Password", value); }
		}

		public static string LicenseTitle
		{
			get { return UtilsPref.getUserPref("LicenseTitle", "").ToString(); }
			set { UtilsPref.setUserPref("LicenseTitle", value); }
		}

		public static string LicenseExtraMods
		{
			get { return UtilsPref.getUserPref("LicenseExtraMods", "").ToString(); }
			set { UtilsPref.setUserPref("LicenseExtraMods", value); }
		}
	}
}
