// Stand-in for the Chilkat zip library (Chilkat.Zip, Chilkat.ZipEntry), which no registry here
// serves. Only the members LimitedAccessMng calls; the archive work is handed on to SharpZipLib,
// which reads and writes password-protected zip files.
using System;
using System.Collections.Generic;
using System.IO;
using SharpZip = ICSharpCode.SharpZipLib.Zip;

namespace Chilkat
{
	/// <summary>
	/// An archive held in memory: OpenZip reads every entry with the password given, WriteZip writes
	/// them all back to the file that was opened.
	/// </summary>
	public class Zip : IDisposable
	{
		private readonly List<ZipEntry> entries = new List<ZipEntry>();
		private string password;
		private string fileName;

		public string LastErrorText { get; private set; } = "";

		public bool PasswordProtect { get; set; }

		public void SetPassword(string password)
		{
			this.password = password;
		}

		public bool OpenZip(string path)
		{
			CloseZip();
			try
			{
				using (SharpZip.ZipFile file = new SharpZip.ZipFile(path))
				{
					file.Password = password;
					foreach (SharpZip.ZipEntry entry in file)
					{
						using (Stream input = file.GetInputStream(entry))
						using (MemoryStream data = new MemoryStream())
						{
							input.CopyTo(data);
							entries.Add(new ZipEntry(entry.Name, data.ToArray()));
						}
						PasswordProtect |= entry.IsCrypted;
					}
				}
				fileName = path;
				return true;
			}
			catch (Exception ex)
			{
				entries.Clear();
				LastErrorText = ex.Message;
				return false;
			}
		}

		public ZipEntry GetEntryByName(string name)
		{
			return entries.Find(e => e.FileName == name);
		}

		public bool WriteZip()
		{
			try
			{
				using (SharpZip.ZipOutputStream output = new SharpZip.ZipOutputStream(File.Create(fileName)))
				{
					if (PasswordProtect)
					{
						output.Password = password;
					}
					foreach (ZipEntry entry in entries)
					{
						byte[] data = entry.Inflate();
						output.PutNextEntry(new SharpZip.ZipEntry(entry.FileName));
						output.Write(data, 0, data.Length);
						output.CloseEntry();
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				LastErrorText = ex.Message;
				return false;
			}
		}

		public void CloseZip()
		{
			entries.Clear();
			fileName = null;
		}

		public void Dispose()
		{
			CloseZip();
		}
	}

	public class ZipEntry
	{
		private byte[] data;

		public ZipEntry(string fileName, byte[] data)
		{
			FileName = fileName;
			this.data = data;
		}

		public string FileName { get; private set; }

		public byte[] Inflate()
		{
			return data;
		}

		public bool ReplaceData(byte[] data)
		{
			this.data = data;
			return true;
		}
	}
}
