namespace QuabeLix.Utils
{
	/// <summary>
	/// A server reply read by WebUtils: the same STATUS and numbered rows as RequestData.
	/// </summary>
	public class RequestDataUtils : QuabeLix.LiveUpdate.RequestData
	{
	}
}
