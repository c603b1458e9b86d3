using System.Globalization;

namespace QuabeLix.Utils
{
	public class XmlGenUtils
	{
		/// <summary>
		/// Culture of the dates and numbers the program writes to its files and requests and parses
		/// back, the same on every machine whatever its regional settings.
		/// </summary>
		public static readonly CultureInfo XMLCulture = CultureInfo.InvariantCulture;
	}
}
