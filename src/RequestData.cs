/*
 * Holds one parsed server reply: a status string plus parameter tables keyed by string, which
 * ConvertResult fills as "1", "2", and so on. The indexer returns null for a missing key and
 * overwrites on set, while Add throws on a duplicate key.
 */
using System;
using System.Collections;

namespace QuabeLix.LiveUpdate
{
	public class RequestData
	{
		private String status;
		private Hashtable parametres;

		public RequestData()
		{
			this.parametres = new Hashtable();
		}

		public RequestData(String NewStatus)
		{
			this.Status = NewStatus;
			this.parametres = new Hashtable();
		}

		public String Status
		{
			get{return this.status;}
			set
			{
				this.status = value;
			}
		}

		public Int32 Count
		{
			get{return this.parametres.Count;}
		}

		public Hashtable this[string index] {
			get {
				return (Hashtable)this.parametres[index];
			}
			set {
				this.parametres[index] = value;
			}
		}
		public void Add(string key, Hashtable values)
		{
			this.parametres.Add(key, values);
		}
	}
}
