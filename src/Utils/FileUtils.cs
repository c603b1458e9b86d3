using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;

namespace QuabeLix.Utils
{
	public class FileUtils
	{
		[DllImport("libc", SetLastError = true)]
		private static extern int chmod(string path, uint mode);

		/// <summary>
		/// Lets every user of the machine read and write the file, so a file written by one account
		/// stays usable by the others: the Users group gets full control on Windows, and the file
		/// mode becomes rw-rw-rw- where there are no access lists (Mono on Unix).
		/// </summary>
		public static void SetUsersFullControl(string path)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				if (chmod(Path.GetFullPath(path.Replace('\\', '/')), 0x1B6) != 0)
				{
					throw new IOException("chmod failed on " + path + ", error " + Marshal.GetLastWin32Error());
				}
				return;
			}
			FileSecurity security = File.GetAccessControl(path);
			security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
				FileSystemRights.FullControl, AccessControlType.Allow));
			File.SetAccessControl(path, security);
		}
	}
}
