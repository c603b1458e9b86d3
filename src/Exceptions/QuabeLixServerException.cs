/*
 * Exception for a server reply that could not be parsed; the two-string constructor appends the
 * raw reply to the message under a "Protocol Stack" heading and keeps it in ServerError.
 */
using System;

namespace QuabeLix.LiveUpdate.Exceptions 
{
	public class QuabeLixServerException : Exception 
	{
		private string _valServerErr;
		public QuabeLixServerException()
		{
		}

		public QuabeLixServerException(string message) : base(message) 
		{
		}
		public QuabeLixServerException(string message, string ValReceived) : base(message+"\n Protocol Stack : \n"+ValReceived) 
		{
			this._valServerErr = ValReceived;
		}

		public string ServerError
		{
			get
			{
				return this._valServerErr;
			}
			set
			{
				this._valServerErr = value;
			}

		}
	}
}
