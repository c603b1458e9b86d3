using System.Globalization;
using QuabeLix.Utils;

namespace QuabeLix.Version
{
	/// <summary>
	/// Version of the program, as it is sent to the update server and written into install codes.
	/// </summary>
	public class QuabelixVersion
	{
		/// <summary>
		/// Format "d.dd"; from 4.0 on, install codes have six groups.
		/// </summary>
		public const string InstallCodeVersion = "6.40";
		public const float progVersionNum = 6.4f;
		public const int progSubVersionNum = 0;

		/// <summary>
		/// "fr" on a French system, "en" everywhere else.
		/// </summary>
		public static readonly string progLanguage = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "fr" ? "fr" : "en";

		/// <summary>
		/// Appended to the query of each request to the server.
		/// </summary>
		public static string VersionInfoHttp
		{
			get
			{
				return "&ProgVersion=" + progVersionNum.ToString("0.00", XmlGenUtils.XMLCulture)
					+ "&ProgSubVersion=" + progSubVersionNum.ToString(XmlGenUtils.XMLCulture);
			}
		}
	}
}
