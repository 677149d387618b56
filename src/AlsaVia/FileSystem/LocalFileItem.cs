using System;
using System.IO;

namespace AlsaVia.FileSystem
{
	/// <summary>
	/// A file or directory on the local disk.
	/// </summary>
	public class LocalFileItem : FileItem
	{
		private readonly FileSystemInfo info;

		public LocalFileItem(string path)
			: this(Directory.Exists(path) ? (FileSystemInfo)new DirectoryInfo(path) : new FileInfo(path))
		{
		}

		public LocalFileItem(FileSystemInfo info)
		{
			if (info == null)
				throw new ArgumentNullException("info");
			this.info = info;
		}

		/// <summary>True when the file or directory stands on the disk.</summary>
		public bool Exists
		{
			get { info.Refresh(); return info.Exists; }
		}

		public override string Name
		{
			get { return info.Name; }
		}

		public override string Path
		{
			get { return info.FullName; }
		}

		public string FullPath
		{
			get { return info.FullName; }
		}

		public override long Length
		{
			get { return IsFile ? ((FileInfo)info).Length : 0; }
		}

		/// <summary>For a link, whether it points to a file.</summary>
		public override bool IsFile
		{
			get { return info is FileInfo; }
		}

		/// <summary>For a link, whether it points to a directory.</summary>
		public override bool IsDirectory
		{
			get { return info is DirectoryInfo; }
		}

		public override bool IsLink
		{
			get { return info.LinkTarget != null; }
		}

		protected override DateTime? GetLastWriteTime()
		{
			return info.LastWriteTime;
		}

		protected override DateTime? GetLastAccessTime()
		{
			return info.LastAccessTime;
		}

		protected override DateTime? GetCreationTime()
		{
			return info.CreationTime;
		}

		/// <summary>Sets the times of the file or directory on the disk (restoring a transferred item's times).</summary>
		public void SetCreationTime(DateTime time)
		{
			info.CreationTime = time;
		}

		public void SetLastWriteTime(DateTime time)
		{
			info.LastWriteTime = time;
		}

		public void SetLastAccessTime(DateTime time)
		{
			info.LastAccessTime = time;
		}
	}
}
