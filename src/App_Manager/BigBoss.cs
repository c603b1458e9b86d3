namespace QuabeLix.App_Manager
{
	/// <summary>
	/// What the licence of this run allows: the extra modules, all off in demo mode.
	/// </summary>
	public class BigBoss
	{
		public static bool LaPiEnabled;
		public static bool AnimationEnabled;
		public static bool LiveTmplEditEnabled;
		public static bool MAHGExpSpcl;
		public static bool UpdateDebug;

		public static void RegFlagsToDemo()
		{
			LaPiEnabled = false;
			AnimationEnabled = false;
			LiveTmplEditEnabled = false;
			MAHGExpSpcl = false;
		}
	}
}
