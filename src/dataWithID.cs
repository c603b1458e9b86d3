namespace QuabeLix.LiveUpdate
{
	/// <summary>
	/// dataWithID is a simple class used to create combo list containinng a text and an ID.
	/// </summary>
	public class dataWithID
	{
		/// <summary>
		/// Plain backing fields; the class only holds the pair and does no checks.
		/// </summary>
		private string _ID;
		private string _Text;

		/// <summary>
		/// Constructor.
		/// </summary>
		public dataWithID()
		{
		}

		/// <summary>
		/// Constructor.
		/// ID and Text are the same.
		/// </summary>
		/// <param name="pID">string value to put in field ID and Text</param>
		public dataWithID( string pID)
		{
			// Both ID and Text hold the same string, so a combo shows the value it stores.
			this.ID = pID;
			this.Text = pID;
		}


		/// <summary>
		/// Constructor with ID and Text set to different value.
		/// </summary>
		/// <param name="pID">string value to put in field ID</param>
		/// <param name="pText">string value to put in field Text</param>
		public dataWithID( string pID, string pText)
		{
			// ID is what the code reads back and Text is what the list shows; either may be null.
			this.ID = pID;
			this.Text = pText;
		}

		/// <summary>
		/// Accessor to ID field.
		/// </summary>
		public string ID
		{
			set
			{
				_ID = value;
			}
            get
			{
				return _ID;
			}
		}

		/// <summary>
		/// Accessor to Text field.
		/// </summary>
		public string Text
		{
			set
			{
				_Text = value;
			}
            get
			{
				return _Text;
			}
		}
	}
}
