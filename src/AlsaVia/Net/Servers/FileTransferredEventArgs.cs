using System;
using System.IO;

namespace AlsaVia.Net.Servers
{
	/// <summary>
	/// Event arguments for <see cref="FileServer.FileTransferredIn"/> and <see cref="FileServer.FileTransferredOut"/> events.
	/// </summary>
	public class FileTransferredEventArgs : EventArgs
	{
		internal FileTransferredEventArgs(FileServerUser user, string path, string rootPath, long bytesTransferred)
		{
			this.user = user;
			this.path = path;
			this.rootPath = rootPath;
			this.bytesTransferred = bytesTransferred;
		}

		/// <summary>
		/// Path to object on virtual file system. Paths are case-sensitive.
		/// </summary>
		public string Path
		{
			get
			{
				return this.path;
			}
		}

		/// <summary>
		/// Full path to object on physical file system.
		/// </summary>
		public string FullPath
		{
			get
			{
				// The leading slash is removed because Path.Combine would treat a rooted second
				// part as absolute and ignore rootPath. For example, "/a/b" with root "C:\srv"
				// gives "C:\srv\a/b".
				string relativePath = this.path;
				if (relativePath.StartsWith("/"))
				{
					relativePath = relativePath.Substring(1);
				}
				return System.IO.Path.Combine(this.rootPath, relativePath);
			}
		}

		/// <summary>
		/// User to whom request applies.
		/// </summary>
		public FileServerUser User
		{
			get
			{
				return this.user;
			}
		}

		/// <summary>
		/// Bytes transferred.
		/// </summary>
		public long BytesTransferred
		{
			get
			{
				return this.bytesTransferred;
			}
		}

		private readonly FileServerUser user;
		private readonly string path;
		private readonly string rootPath;
		private readonly long bytesTransferred;
	}
}
