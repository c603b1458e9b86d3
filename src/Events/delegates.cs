namespace QuabeLix.LiveUpdate.Events
{
	/*** delegate definition ***/

	public delegate void EventDownload(int newvalue);
}
