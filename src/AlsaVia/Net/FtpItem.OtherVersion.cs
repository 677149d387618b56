/*
 * One entry of a remote FTP listing, with name, full path, size, type, timestamps, permissions and
 * owner, exposed as a FileItem for shared file-system code. The internal constructor validates
 * every field. The public constructors mark items as manually created, and those without a path
 * use the filename as the path. Parse hands a raw listing line to FtpItemParser and then lets
 * handlers of the static ItemParse event replace or drop the result. SetPath rewrites path and
 * name after construction.
 */
using AlsaVia.FileSystem;
using System;
using System.ComponentModel;
using AlsaVia.IO;

namespace AlsaVia.Net
{
	[Serializable]
	public class FtpItem : FileItem
	{
		string _name;
		string _path;
		long _size;
		FtpItemType _type;
		bool _isLink;
		string _symlinkPath;
		DateTime _modified;
		DateTime? _creationTime;
		/// <summary>
		/// Tells a real timestamp from the DateTime.Now placeholder stored in _modified when none
		/// was supplied.
		/// </summary>
		bool _hasModified;
		FtpItemOrigin _origin;
		FtpItemPermissions? _permissions;
		string _owner;
		string _group;

		/// <summary>
		/// Static, so a handler applies to every Parse call in the process; it is raised with a
		/// null sender.
		/// </summary>
		public static event FtpItemParseEventHandler ItemParse;

		public override string Name
		{
			get { return this._name; }
		}

		public override string Path
		{
			get { return this._path; }
		}

		public FtpItemType Type
		{
			get { return this._type; }
		}

		public string SymlinkPath
		{
			get { return this._symlinkPath; }
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public long Size
		{
			get { return this._size; }
		}

		public override long Length
		{
			get { return this.Size; }
		}

		public override bool IsDirectory
		{
			get { return this._type == FtpItemType.Directory; }
		}

		public override bool IsFile
		{
			get { return this._type == FtpItemType.File; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public bool IsSymlink
		{
			// True for the Symlink type, and also for a file or directory that the internal
			// constructor flagged as a link.
			get { return this._type == FtpItemType.Symlink || this._isLink; }
		}

		public override bool IsLink
		{
			get { return this.IsSymlink; }
		}

		public DateTime Modified
		{
			get { return this._modified; }
		}

		/// <summary>
		/// Reports null when no timestamp was given, although Modified still returns the
		/// placeholder.
		/// </summary>
		protected override DateTime? GetLastWriteTime()
		{
			if (!this._hasModified)
				return null;

			return this._modified;
		}

		/// <summary>
		/// Listings carry no access time, so this is always null.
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
			get { return base.LastWriteTime; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public new DateTime? LastAccessTime
		{
			get { return base.LastAccessTime; }
		}

		public new DateTime? CreationTime
		{
			get { return base.CreationTime; }
		}

		internal FtpItemOrigin Origin
		{
			get { return this._origin; }
			set { this._origin = value; }
		}

		public FtpItemPermissions? Permissions
		{
			get { return this._permissions; }
		}

		public string Owner
		{
			get { return this._owner; }
		}

		public string Group
		{
			get { return this._group; }
		}

		/// <summary>
		/// Path and filename must be non-empty, symlinkPath may be null but not empty, size must be
		/// zero or more, and type must be a defined FtpItemType value; anything else throws before
		/// any field is set.
		/// </summary>
		internal FtpItem(FtpItemOrigin origin, string path, string filename, long size, FtpItemType type, bool isLink, DateTime? modified, DateTime? creationTime, string symlinkPath, FtpItemPermissions? permissions, string owner, string group)
		{
			if (path == null)
				throw new ArgumentNullException("path");
			if (path.Length == 0)
				throw new ArgumentException("Path cannot be empty.", "path");
			if (filename == null)
				throw new ArgumentNullException("filename");
			if (filename.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "filename");
			if (symlinkPath != null && symlinkPath.Length == 0)
				throw new ArgumentException("String cannot have zero length.", "symlinkPath");
			if (size < 0)
				throw ExceptionHelper.ArgumentOutOfRange("size", size, "Argument is out of range of valid values.");
			if (!Enum.IsDefined(typeof(FtpItemType), type))
				throw ExceptionHelper.ArgumentOutOfRange("type", type, "Argument is out of range of valid values.");

			this._path = path;
			this._name = filename;
			this._size = size;
			this._type = type;
			this._isLink = isLink;

			if (modified.HasValue)
			{
				this._modified = modified.Value;
				this._hasModified = true;
			}
			else
			{
				// Local time at construction serves only as a placeholder; _hasModified stays
				// false so GetLastWriteTime reports null.
				this._modified = DateTime.Now;
				this._hasModified = false;
			}

			this._creationTime = creationTime;
			this._symlinkPath = symlinkPath;
			this._permissions = permissions;
			this._owner = owner;
			this._group = group;
		}

		/// <summary>
		/// The filename also serves as the path.
		/// </summary>
		public FtpItem(string filename, long size, FtpItemType type)
			: this(FtpItemOrigin.Manual, filename, filename, size, type, false, null, null, null, null, null, null)
		{ }

		public FtpItem(string filename, long size, FtpItemType type, DateTime lastModified, string symlinkPath)
			: this(FtpItemOrigin.Manual, filename, filename, size, type, false, lastModified, null, symlinkPath, null, null, null)
		{ }

		public FtpItem(string filename, long size, FtpItemType type, DateTime lastModified, string symlinkPath, FtpItemPermissions? permissions, string owner, string group)
			: this(FtpItemOrigin.Manual, filename, filename, size, type, false, lastModified, null, symlinkPath, permissions, owner, group)
		{ }

		public FtpItem(string path, string filename, long size, FtpItemType type)
			: this(FtpItemOrigin.Manual, path, filename, size, type, false, null, null, null, null, null, null)
		{ }

		public FtpItem(string path, string filename, long size, FtpItemType type, DateTime lastModified, string symlinkPath)
			: this(FtpItemOrigin.Manual, path, filename, size, type, false, lastModified, null, symlinkPath, null, null, null)
		{ }

		public FtpItem(string path, string filename, long size, FtpItemType type, DateTime lastModified, string symlinkPath, FtpItemPermissions? permissions, string owner, string group)
			: this(FtpItemOrigin.Manual, path, filename, size, type, false, lastModified, null, symlinkPath, permissions, owner, group)
		{ }

		/// <summary>
		/// Stores the path unchanged and derives the name from its last segment. For separators
		/// {'/'}: "/pub/docs/" gives "docs", "/pub/." drops the "." segment and gives "pub", "///"
		/// trims to empty and gives "/", and "file" gives "file".
		/// </summary>
		internal void SetPath(string path, char[] separators)
		{
			this._path = path;

			// A one-character path such as "/" names itself.
			if (path.Length <= 1)
			{
				this._name = path;
				return;
			}

			// Kept so a path made only of separators, which trims to nothing, is named by its
			// first character.
			char first = path[0];
			while (true)
			{
				path = path.TrimEnd(separators);
				if (path.Length <= 1)
				{
					this._name = first.ToString();
					return;
				}

				int index = StringHelper.LastIndexOfAny(path, separators);
				if (index < 0)
				{
					this._name = path;
					return;
				}

				this._name = path.Substring(index + 1);
				// A "." segment names nothing, so it is cut off and the loop retries on the
				// shorter path; ".." is kept as a name.
				if (!this._name.Equals(".", StringComparison.Ordinal))
					break;

				path = path.Substring(0, index);
			}
		}

		internal void SetPath(string path, string name)
		{
			this._path = path;
			this._name = name;
		}

		public static FtpItem Parse(string rawLine)
		{
			// Uses the List listing type with no settings.
			return Parse(rawLine, (FtpSettings)null);
		}

		internal static FtpItem Parse(string rawLine, FtpSettings settings)
		{
			return Parse(rawLine, FtpListingType.List, settings);
		}

		public static FtpItem Parse(string rawLine, FtpListingType listingType)
		{
			return Parse(rawLine, listingType, null);
		}

		internal static FtpItem Parse(string rawLine, FtpListingType listingType, FtpSettings settings)
		{
			FtpItem item = FtpItemParser.ParseLine(rawLine, listingType, settings);

			if (ItemParse != null)
			{
				var args = new FtpItemParseEventArgs(rawLine, item);
				ItemParse(null, args);

				// A handler may drop the line by setting Item to null.
				if (args.Item == null)
					return null;

				// Items substituted by a handler are marked as coming from the event; an unchanged
				// item keeps the origin the parser gave it.
				if (args.Item != item)
					args.Item.Origin = FtpItemOrigin.ParseEvent;

				return args.Item;
			}

			return item;
		}

		public override string ToString()
		{
			return this._name;
		}
	}
}
