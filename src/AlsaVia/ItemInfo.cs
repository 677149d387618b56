/*
 * Wraps another FileItem under its own name and path. Length, type flags and timestamps are
 * forwarded to the wrapped item. It counts as a link when the wrapped item is one or when an
 * original link has been recorded.
 */
using System;
using AlsaVia.FileSystem;

namespace AlsaVia {
	class ItemInfo : FileItem {
		FileItem innerItem;
		string name;
		string path;
		FileItem originalLink;

		/// <summary>
		/// The local item's Name and FullPath become the name and path.
		/// </summary>
		public ItemInfo(LocalFileItem localItem)
			: this(localItem, localItem.Name, localItem.FullPath) {
		}

		public ItemInfo(FileItem item, string itemName, string itemPath) {
			this.innerItem = item;
			this.name = itemName;
			this.path = itemPath;
		}

		public static ItemInfo FromPath(string fullPath) {
			// A path-only entry passes the full path as both arguments to TransferItem.Create and
			// also uses it as name and path.
			return new ItemInfo(TransferItem.Create(fullPath, fullPath), fullPath, fullPath);
		}

		public FileItem InnerItem {
			get { return innerItem; }
		}

		public bool IsTransferItem {
			get { return innerItem is TransferItem; }
		}

		public FileItem OriginalLink {
			get { return originalLink; }
			set { originalLink = value; }
		}

		public override string Name {
			get { return name; }
		}

		public override string Path {
			get { return path; }
		}

		public override bool IsLink {
			get { return innerItem.IsLink || OriginalLink != null; }
		}

		public override long Length {
			get { return innerItem.Length; }
		}

		public override bool IsFile {
			get { return innerItem.IsFile; }
		}

		public override bool IsDirectory {
			get { return innerItem.IsDirectory; }
		}

		protected override DateTime? GetLastWriteTime() {
			return innerItem.LastWriteTime;
		}

		protected override DateTime? GetLastAccessTime() {
			return innerItem.LastAccessTime;
		}

		protected override DateTime? GetCreationTime() {
			return innerItem.CreationTime;
		}

		public override string ToString() {
			return path;
		}
	}
}
