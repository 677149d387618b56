using System;

namespace AlsaVia.FileSystem
{
	/// <summary>
	/// A file, directory or link on either side of a transfer (local disk, FTP/SFTP server, archive).
	/// </summary>
	public abstract class FileItem
	{
		public abstract string Name { get; }

		public abstract string Path { get; }

		public abstract long Length { get; }

		public abstract bool IsFile { get; }

		public abstract bool IsDirectory { get; }

		public abstract bool IsLink { get; }

		public DateTime? LastWriteTime
		{
			get { return GetLastWriteTime(); }
		}

		public DateTime? LastAccessTime
		{
			get { return GetLastAccessTime(); }
		}

		public DateTime? CreationTime
		{
			get { return GetCreationTime(); }
		}

		protected abstract DateTime? GetLastWriteTime();

		protected abstract DateTime? GetLastAccessTime();

		protected abstract DateTime? GetCreationTime();

		public override string ToString()
		{
			return Path;
		}
	}
}
