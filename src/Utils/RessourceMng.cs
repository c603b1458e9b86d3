using System.Resources;

namespace QuabeLix.Utils
{
	/// <summary>
	/// Base of a module's text table: the strings come from the resx named after the derived class,
	/// in that class's assembly (LiveUpdate_Ressource.resx for LiveUpdate_Ressource).
	/// </summary>
	public class RessourceMng
	{
		private ResourceManager resources;

		public RessourceMng()
		{
			resources = new ResourceManager(GetType());
		}

		/// <summary>
		/// Returns null for a name the table does not hold.
		/// </summary>
		public string getString(string name)
		{
			return resources.GetString(name);
		}
	}
}
