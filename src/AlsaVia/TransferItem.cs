/*
 * Wraps a FileSystem.FileItem under a chosen name and full path: Name and Path come from the
 * constructor, while length, type and timestamps are read from the wrapped item.
 */
using System;

namespace AlsaVia
{
	internal class TransferItem : FileSystem.FileItem
	{
		private FileSystem.FileItem fileSystemItem;
		private string name;
		private string _fullPath;
		private FileSystem.FileItem _originalLink;

		public TransferItem(FileSystem.LocalFileItem localItem)
			: this(localItem, localItem.Name, localItem.FullPath)
		{
		}

		public TransferItem(FileSystem.FileItem fileSystemItem, string name, string fullPath)
		{
			this.fileSystemItem = fileSystemItem;
			this.name = name;
			this._fullPath = fullPath;
		}

		/// <summary>
		/// Creates a directory SizedItem that uses the path as both name and full path, so
		/// IsVirtualLink is true for the result.
		/// </summary>
		public static TransferItem FromPath(string path)
		{
			return new TransferItem(SizedItem.CreateDirectory(path, path), path, path);
		}

		public FileSystem.FileItem InnerItem
		{
			get { return this.fileSystemItem; }
		}

		public bool IsVirtualLink
		{
			get { return this.fileSystemItem is SizedItem; }
		}

		/// <summary>
		/// Settable later; when non-null it makes IsLink true even if the wrapped item is not a
		/// link.
		/// </summary>
		public FileSystem.FileItem OriginalLink
		{
			get
			{
				return this._originalLink;
			}
			set
			{
				this._originalLink = value;
			}
		}

		public override string Name
		{
			get { return this.name; }
		}

		public override string Path
		{
			get { return this._fullPath; }
		}

		public override bool IsLink
		{
			get { return this.fileSystemItem.IsLink || this.OriginalLink != null; }
		}

		public override long Length
		{
			get { return this.fileSystemItem.Length; }
		}

		public override bool IsFile
		{
			get { return this.fileSystemItem.IsFile; }
		}

		public override bool IsDirectory
		{
			get { return this.fileSystemItem.IsDirectory; }
		}

		protected override DateTime? GetLastWriteTime()
		{
			return this.fileSystemItem.LastWriteTime;
		}

		protected override DateTime? GetLastAccessTime()
		{
			return this.fileSystemItem.LastAccessTime;
		}

		protected override DateTime? GetCreationTime()
		{
			return this.fileSystemItem.CreationTime;
		}

		public override string ToString()
		{
			return this._fullPath;
		}
	}
}
