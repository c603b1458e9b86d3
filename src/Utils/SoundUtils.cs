/*
 * Plays the system's Hand sound to signal an error to the user.
 */
using System.Media;

namespace QuabeLix.Utils
{
	public class SoundUtils
	{
		public static void ErrorSound()
		{
			SystemSounds.Hand.Play();
		}
	}
}
