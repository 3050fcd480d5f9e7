using System;
using System.IO;
using System.Xml;

namespace Minoza.DSS.RepositoryService.Core.Repository
{
	internal class ProfileStreamDCM : IDisposable
	{
		private string targetName;
		private bool needLock;
		private FileStream stream;
		private bool created;
		private DateTime lockedTime;

		private enum OpenPurpose
		{
			ForRead = 1,
			ForWrite = 2
		}

		private OpenPurpose currentPurpose = OpenPurpose.ForRead;


		internal ProfileStreamDCM(string target, bool bLock)
		{
			targetName = target;
			needLock = bLock;
		}

		~ProfileStreamDCM()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing && stream != null)
			{
				stream.Close();
				stream = null;
			}
		}

		private void Open(OpenPurpose purpose)
		{
			if (stream != null)
			{
				// A stream opened for reading is reopened with write access. Any other open stream
				// is reused as is, so a read after a write keeps the exclusive handle.
				if (purpose == OpenPurpose.ForWrite && currentPurpose == OpenPurpose.ForRead)
				{
					Close();
				}
				else
				{
					return;
				}
			}

			string completePath = GetProfileFullPath();
			FileMode om = FileMode.Open;
			FileAccess oa = FileAccess.Read;
			FileShare os = FileShare.Read;

			// With locking on, even a read opens read-write with no sharing and creates a missing
			// file. It is then marked as created so CancelClose can remove it.
			if (needLock || purpose == OpenPurpose.ForWrite)
			{
				oa = FileAccess.ReadWrite;
				os = FileShare.None;

				if (!File.Exists(completePath))
				{
					om = FileMode.CreateNew;
					created = true;
				}
				lockedTime = DateTime.Now;
			}

			stream = new FileStream(completePath, om, oa, os);
			currentPurpose = purpose;
		}

		internal void Close() 
		{
			Dispose(true);
		}

		internal void CancelClose()
		{
			// Length must be read before Close nulls the stream. Only a file this instance created
			// and left empty is deleted.
			long length = 0;
			if (stream != null)
			{
				length = stream.Length;
			}

			Close();

			if (created && length == 0)
			{
				Delete();
			}
		}

		internal byte[] ReadAll()
		{
			Open(OpenPurpose.ForRead);
			byte[] data = new byte[stream.Length];
			stream.Read(data, 0, (int)stream.Length);
			return data;
		}

		internal XmlDocument ReadXml()
		{
			Open(OpenPurpose.ForRead);
			XmlDocument xdata = new XmlDocument();
			// With no resolver, external entities and DTDs referenced by the profile are not
			// fetched.
			xdata.XmlResolver = null;
			xdata.Load(stream);
			return xdata;
		}

		internal void Overwrite(byte[] data)
		{
			Open(OpenPurpose.ForWrite);
			if (data != null)
			{
				stream.SetLength(0);
				stream.Write(data, 0, data.Length);
			}
		}

		internal void Empty()
		{
			Open(OpenPurpose.ForWrite);
			stream.SetLength(0);
		}

		internal void Delete()
		{
			if (stream != null)
			{
				Empty();
				stream.Close();
				stream = null;
			}

			File.Delete(GetProfileFullPath());
		}

		internal string GetProfileFullPath()
		{
			string filename = targetName + ".xml";
			string path = Path.Combine(RepositoryManagerDCM.Instance.UserProfileRepositoryPath, filename);
			string rootPrefix = Path.GetFullPath(RepositoryManagerDCM.Instance.UserProfileRepositoryPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			if (!Path.GetFullPath(path).StartsWith(rootPrefix, StringComparison.OrdinalIgnoreCase))
			{
				throw new ArgumentException("Profile target name is outside the profile repository.");
			}
			return path;
		}
	}
}
