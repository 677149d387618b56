/*
 * Represents one entry of an FTP directory listing: name, path, size, kind, link flag, times,
 * permissions, owner and group. The public constructors use the filename as the path when none is
 * given. The internal constructor checks every argument. Items also come from ParseCore, which
 * turns one raw listing line into an item through ListingParser. Any ItemParse subscribers may
 * then swap that item for their own or drop it. SplitPathWithSeparators and SetPathAndName can
 * rewrite the path and name after construction. The ItemParse handler is static, so all items and
 * threads share it.
 */
using AlsaVia.FileSystem;
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading;

namespace AlsaVia.Net
{
	[Serializable]
	public class FtpItem : FileItem
	{
		private string _filename;

		private string _path;

		private long _size;

		private FtpItemType _type;

		private bool _isSymlink;

		private string _symlinkPath;

		private DateTime _lastModified;

		private DateTime? _creationTime;

		private bool _lastModifiedSet;

		private FtpItemType2 _system;

		private FtpItemPermissions? _permissions;

		private string _owner;

		private string _group;

		/// <summary>
		/// Backing delegate for the static ItemParse event, shared by all threads; ParseCore reads
		/// it directly.
		/// </summary>
		private static FtpItemParseEventHandler _itemParse;

		public static event FtpItemParseEventHandler ItemParse
		{
			// A lock-free compare-and-swap loop builds a new combined delegate and retries if
			// another thread replaced the field between the read and the swap, so concurrent
			// subscriptions are not lost.
			add
			{
				FtpItemParseEventHandler value2;
				FtpItemParseEventHandler itemParse = FtpItem._itemParse;
				do
				{
					value2 = itemParse;
					FtpItemParseEventHandler value3 = (FtpItemParseEventHandler)Delegate.Combine(value2, value);
					itemParse = Interlocked.CompareExchange<FtpItemParseEventHandler>(ref FtpItem._itemParse, value3, value2);
				}
				while ((object)itemParse != (object)value2);
			}
			// Same compare-and-swap loop as add, using Delegate.Remove instead of Combine.
			remove
			{
				FtpItemParseEventHandler value2;
				FtpItemParseEventHandler itemParse = FtpItem._itemParse;
				do
				{
					value2 = itemParse;
					FtpItemParseEventHandler value3 = (FtpItemParseEventHandler)Delegate.Remove(value2, value);
					itemParse = Interlocked.CompareExchange<FtpItemParseEventHandler>(ref FtpItem._itemParse, value3, value2);
				}
				while ((object)itemParse != (object)value2);
			}
		}

		public override string Name
		{
			get
			{
				return this._filename;
			}
		}

		public override string Path
		{
			get
			{
				return this._path;
			}
		}

		public FtpItemType Type
		{
			get
			{
				return this._type;
			}
		}

		public string SymlinkPath
		{
			get
			{
				return this._symlinkPath;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Size property is deprecated. Please use Length property instead.", false)]
		public long Size
		{
			get
			{
				return this.Length;
			}
		}

		public override long Length
		{
			get
			{
				return this._size;
			}
		}

		public override bool IsDirectory
		{
			get
			{
				return this._type == FtpItemType.Directory;
			}
		}

		public override bool IsFile
		{
			get
			{
				return this._type == FtpItemType.File;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("IsSymlink property is deprecated. Please use IsLink property instead.", false)]
		public bool IsSymlink
		{
			get
			{
				return this.IsLink;
			}
		}

		public override bool IsLink
		{
			get
			{
				// An entry counts as a link either by its type or by the separate flag, so an item
				// typed File can still report IsLink.
				return this._type == FtpItemType.Symlink || this._isSymlink;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public DateTime Modified
		{
			get
			{
				return this._lastModified;
			}
		}

		protected override DateTime? GetLastWriteTime()
		{
			// The flag tells a real listing time from the placeholder stored by the constructor.
			if (!this._lastModifiedSet)
			{
				return null;
			}
			return this._lastModified;
		}

		/// <summary>
		/// Access times are not tracked for FTP items, so this is always null.
		/// </summary>
		protected override DateTime? GetLastAccessTime()
		{
			return null;
		}

		protected override DateTime? GetCreationTime()
		{
			return this._creationTime;
		}

		public new DateTime? LastWriteTime
		{
			get
			{
				return base.LastWriteTime;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new DateTime? LastAccessTime
		{
			get
			{
				return base.LastAccessTime;
			}
		}

		public new DateTime? CreationTime
		{
			get
			{
				return base.CreationTime;
			}
		}

		internal FtpItemType2 ItemType
		{
			get
			{
				return this._system;
			}
			set
			{
				this._system = value;
			}
		}

		public FtpItemPermissions? Permissions
		{
			get
			{
				return this._permissions;
			}
		}

		public string Owner
		{
			get
			{
				return this._owner;
			}
		}

		public string Group
		{
			get
			{
				return this._group;
			}
		}

		/// <summary>
		/// Rejects a null or empty path or filename, an empty (but allowed null) symlinkPath, a
		/// negative size, and a type value not defined in FtpItemType; for example, a size of -1
		/// throws ArgumentOutOfRange.
		/// </summary>
		internal FtpItem(FtpItemType2 system, string path, string filename, long size, FtpItemType type, bool isSymlink, DateTime? lastModified, DateTime? creationTime, string symlinkPath, FtpItemPermissions? permissions, string owner, string group)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}
			if (path.Length == 0)
			{
				throw new ArgumentException("Path cannot be empty.", "path");
			}
			if (filename == null)
			{
				throw new ArgumentNullException("filename");
			}
			if (filename.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "filename");
			}
			if (symlinkPath != null && symlinkPath.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "symlinkPath");
			}
			if (size < 0L)
			{
				throw ArgumentChecks.CreateArgumentOutOfRange("size", size, "Argument is out of range of valid values.");
			}
			if (!Enum.IsDefined(typeof(FtpItemType), type))
			{
				throw ArgumentChecks.CreateArgumentOutOfRange("type", type, "Argument is out of range of valid values.");
			}
			this._path = path;
			this._filename = filename;
			this._size = size;
			this._type = type;
			this._isSymlink = isSymlink;
			// Without a known time, DateTime.Now is stored only as a placeholder and the flag
			// stays false, so GetLastWriteTime reports null.
			if (lastModified.HasValue)
			{
				this._lastModified = lastModified.Value;
				this._lastModifiedSet = true;
			}
			else
			{
				this._lastModified = DateTime.Now;
				this._lastModifiedSet = false;
			}
			this._creationTime = creationTime;
			this._symlinkPath = symlinkPath;
			this._permissions = permissions;
			this._owner = owner;
			this._group = group;
		}

		/// <summary>
		/// The filename doubles as the path, so both must be non-empty.
		/// </summary>
		public FtpItem(string filename, long size, FtpItemType type)
			: this(FtpItemType2.Unknown, filename, filename, size, type, false, default(DateTime?), default(DateTime?), null, default(FtpItemPermissions?), null, null)
		{
		}

		public FtpItem(string filename, long size, FtpItemType type, DateTime lastModified, string symlinkPath)
			: this(FtpItemType2.Unknown, filename, filename, size, type, false, new DateTime?(lastModified), default(DateTime?), symlinkPath, default(FtpItemPermissions?), null, null)
		{
		}

		public FtpItem(string filename, long size, FtpItemType type, DateTime lastModified, string symlinkPath, FtpItemPermissions? permissions, string owner, string group)
			: this(FtpItemType2.Unknown, filename, filename, size, type, false, new DateTime?(lastModified), default(DateTime?), symlinkPath, permissions, owner, group)
		{
		}

		public FtpItem(string path, string filename, long size, FtpItemType type)
			: this(FtpItemType2.Unknown, path, filename, size, type, false, default(DateTime?), default(DateTime?), null, default(FtpItemPermissions?), null, null)
		{
		}

		public FtpItem(string path, string filename, long size, FtpItemType type, DateTime lastModified, string symlinkPath)
			: this(FtpItemType2.Unknown, path, filename, size, type, false, new DateTime?(lastModified), default(DateTime?), symlinkPath, default(FtpItemPermissions?), null, null)
		{
		}

		public FtpItem(string path, string filename, long size, FtpItemType type, DateTime lastModified, string symlinkPath, FtpItemPermissions? permissions, string owner, string group)
			: this(FtpItemType2.Unknown, path, filename, size, type, false, new DateTime?(lastModified), default(DateTime?), symlinkPath, permissions, owner, group)
		{
		}

		/// <summary>
		/// Stores the full path and takes the name as its last component, skipping trailing
		/// separators and "." components. Example with '/': "/a/b/./" trims to "/a/b/.", the last
		/// segment "." is dropped leaving "/a/b", and the name becomes "b".
		/// </summary>
		internal void SplitPathWithSeparators(string fullPath, char[] dirSeparators)
		{
			this._path = fullPath;
			// An empty or one-character path such as "/" is its own name.
			if (fullPath.Length <= 1)
			{
				this._filename = fullPath;
				return;
			}
			// The first character is kept for paths that reduce to nothing. For example, "/." or
			// "///" ends the loop empty, so the name becomes "/".
			char c = fullPath[0];
			fullPath = fullPath.TrimEnd(dirSeparators);
			while (fullPath.Length > 1)
			{
				int num = PathSplitter.LastIndexOfAnyChar(fullPath, dirSeparators);
				// No separator is left, so the whole remaining text is the name; for example,
				// "a/file.txt" trimmed to "file.txt" would arrive here only if no separator
				// matched.
				if (num < 0)
				{
					this._filename = fullPath;
					return;
				}
				this._filename = fullPath.Substring(num + 1);
				if (!this._filename.Equals(".", StringComparison.Ordinal))
				{
					return;
				}
				fullPath = fullPath.Substring(0, num);
				fullPath = fullPath.TrimEnd(dirSeparators);
			}
			this._filename = c.ToString();
		}

		internal void SetPathAndName(string directory, string name)
		{
			this._path = directory;
			this._filename = name;
		}

		/// <summary>
		/// Uses the List listing format and no settings.
		/// </summary>
		public static FtpItem Parse(string rawLine)
		{
			return FtpItem.ParseWithSettings(rawLine, null);
		}

		internal static FtpItem ParseWithSettings(string rawLine, FtpSettings ftpSettings)
		{
			return FtpItem.ParseCore(rawLine, FtpListingType.List, ftpSettings);
		}

		public static FtpItem Parse(string rawLine, FtpListingType listingType)
		{
			return FtpItem.ParseCore(rawLine, listingType, null);
		}

		/// <summary>
		/// The parser's result goes to subscribers inside the event args. A handler that sets Item
		/// to null makes this return null, so the line is skipped. A handler that sets a different
		/// item gets that item back, tagged Custom. With no subscribers, the parsed item is
		/// returned as is.
		/// </summary>
		internal static FtpItem ParseCore(string rawLine, FtpListingType listingType, FtpSettings ftpSettings)
		{
			FtpItem ftpItem = ListingParser.ParseListingLine(rawLine, listingType, ftpSettings);
			if (FtpItem._itemParse != null)
			{
				FtpItemParseEventArgs ftpItemParseEventArgs = new FtpItemParseEventArgs(rawLine, ftpItem);
				FtpItem._itemParse(null, ftpItemParseEventArgs);
				if ((object)ftpItemParseEventArgs.Item == null)
				{
					return null;
				}
				// The comparison is by reference: only a replacement object is tagged Custom, not
				// the parser's own item after a handler changes it.
				if ((object)ftpItemParseEventArgs.Item != (object)ftpItem)
				{
					ftpItemParseEventArgs.Item.ItemType = FtpItemType2.Custom;
				}
				return ftpItemParseEventArgs.Item;
			}
			return ftpItem;
		}

		public override string ToString()
		{
			return this._filename;
		}
	}
}
