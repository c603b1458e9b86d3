using System.Text.RegularExpressions;

namespace QuabeLix.LiveUpdate
{
	/// <summary>
	/// An e-mail address as typed: valid when it reads name@domain.tld with no spaces.
	/// </summary>
	public class EmailAddress
	{
		private static readonly Regex pattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s.]{2,}$");
		private string address;

		public EmailAddress(string address)
		{
			this.address = address;
		}

		public bool IsValid
		{
			get { return pattern.IsMatch(address); }
		}
	}
}
