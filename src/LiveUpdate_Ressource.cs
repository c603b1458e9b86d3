using System.Resources;

namespace QuabeLix.LiveUpdate
{
	/// <summary>
	/// Use to simplify ressources management
	/// </summary>
	public class LiveUpdate_Ressource : QuabeLix.Utils.RessourceMng
	{
        /// <summary>
        /// One shared instance, made when the type is first used, answers all lookups.
        /// </summary>
        static LiveUpdate_Ressource instance = new LiveUpdate_Ressource();

		public static string getStringValue(string name)
		{
			return instance.getString(name);
		}
	}
}
