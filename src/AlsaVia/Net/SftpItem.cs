using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using AlsaVia.FileSystem;
using System.ComponentModel;

namespace AlsaVia.Net
{
    /// <summary>
    /// Represents file or directory info.
    /// </summary>
    /// <seealso cref="SftpItemCollection"/>
    /// <seealso cref="SftpClient.GetList"/>
    /// <example>
    ///   <code>
    ///     using (var client = new SftpClient("demo.example.net"))
    ///     {
    ///       client.Login("demo", "****");
    ///       SftpItemCollection files = client.GetList();
    ///
    ///       Console.WriteLine("FILENAME            LEN    PERMISSIONS  MODIFIED");
    ///       foreach (SftpItem file in files)
    ///       {
    ///         Console.WriteLine("{0,-15} {1,8} {2} {3}", file.Name, file.Length, file.Permissions, file.LastWriteTime);
    ///       }
    ///     }
    ///   </code>
    /// </example>
    [Serializable]
    public class SftpItem : FileItem
    {
        private string _filename;
        private string _path;
        private string _longname;
        readonly SftpAttributes _attrs;

        /// <summary>
        /// Reads one directory entry in wire order: filename, then for protocol versions below 4 a
        /// long listing name, then the attribute block. The path starts out equal to the bare
        /// filename until a caller resolves it.
        /// </summary>
        internal SftpItem(PacketReader data, int version, bool utf8names)
        {
            _path = _filename = data.ReadString();
            // Only versions 1 to 3 carry the long name. When utf8names is set it is read with the
            // UTF-8 workaround below rather than the reader's own encoding.
            if (version < 4)
                _longname = utf8names ? ReadUtf8String(data) : data.ReadString();

            _attrs = new SftpAttributes(data, version);
        }

        /// <summary>
        /// Builds an item from parts already parsed. The attributes object is used as given, not
        /// copied.
        /// </summary>
        internal SftpItem(string path, string filename, SftpAttributes attrs)
        {
            _path = path;
            _filename = filename;
            _attrs = attrs;
        }

        /// <summary>
        /// Initializes an instance of the <see cref="SftpItem"/> class with given values.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1054:UriParametersShouldNotBeStrings")]
        public SftpItem(
            string filename,
            long size,
            SftpItemType type,
            DateTime? accessed,
            DateTime? modified) : this(filename, filename, size, type, accessed, modified, null)
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="SftpItem"/> class with given values.
        /// </summary>
        public SftpItem(
            string filename,
            long size,
            SftpItemType type,
            DateTime? accessed,
            DateTime? modified,
            DateTime? created) : this(filename, filename, size, type, accessed, modified, created)
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="SftpItem"/> class with given values.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1054:UriParametersShouldNotBeStrings")]
        public SftpItem(
            string path,
            string filename,
            long size,
            SftpItemType type,
            DateTime? accessed,
            DateTime? modified,
            DateTime? created)
        {
            // Path and filename must both be non-null and non-empty. Size must not be negative and
            // type must be a defined SftpItemType.
            if (path == null)
                throw new ArgumentNullException("path");
            if (path.Length == 0)
                throw new ArgumentException("Path cannot be empty.", "path");

            if (filename == null)
                throw new ArgumentNullException("filename");
            if (filename.Length == 0)
                throw new ArgumentException("String cannot have zero length.", "filename");

            if (size < 0)
                throw ArgumentErrors.ArgumentOutOfRange("size", size, "Argument is out of range of valid values.");

            if (!Enum.IsDefined(typeof(SftpItemType), type))
                throw ArgumentErrors.ArgumentOutOfRange("type", type, "Argument is out of range of valid values.");

            // Times are converted to UTC before the range check, so a local time near a year
            // boundary can pass or fail depending on its offset. Only years 1970 through 2099 are
            // accepted, and a null time skips the check.
            var utcAccessed = accessed?.ToUniversalTime();
            if (utcAccessed.HasValue && (utcAccessed.Value.Year < 1970 || utcAccessed.Value.Year > 2099))
                throw ArgumentErrors.ArgumentOutOfRange("accessed", utcAccessed, "Index is out of the bounds of an array.");

            var utcModified = modified?.ToUniversalTime();
            if (utcModified.HasValue && (utcModified.Value.Year < 1970 || utcModified.Value.Year > 2099))
                throw ArgumentErrors.ArgumentOutOfRange("modified", utcModified, "Index is out of the bounds of an array.");

            var utcCreated = created?.ToUniversalTime();
            if (utcCreated.HasValue && (utcCreated.Value.Year < 1970 || utcCreated.Value.Year > 2099))
                throw ArgumentErrors.ArgumentOutOfRange("created", utcCreated, "Index is out of the bounds of an array.");

            _path = path;
            _filename = filename;

            // 511 is octal 777, which sets read, write and execute for owner, group and others.
            // OR-ing in the type puts the file-type bits above these permission bits, so Type and
            // IsDirectory can decode it later.
            const uint permissions = 511;

            _attrs = new SftpAttributes(size, permissions | (uint) type, utcAccessed, utcModified, utcCreated);
        }

        /// <summary>
        /// Returns the long name from the server when there is one, otherwise builds one against
        /// the current local time.
        /// </summary>
        internal string LongName => _longname ?? FormatLongName(DateTime.Now);

        /// <summary>
        /// Builds an ls -l style line: type and mode, link count, owner, group, length, date and
        /// name. Taking "now" as a parameter keeps the year-or-time choice testable.
        /// </summary>
        internal string FormatLongName(DateTime now)
        {
            if (_longname != null)
                return _longname;

            var sb = new StringBuilder();
            switch (Type)
            {
                case SftpItemType.Directory:
                    sb.Append("drwx------   2 ");
                    break;
                case SftpItemType.RegularFile:
                    sb.Append("-rw-------   1 ");
                    break;
                case SftpItemType.Symlink:
                    sb.Append("lrwx------   1 ");
                    break;
                case SftpItemType.BlockDevice:
                    sb.Append("b---------   1 ");
                    break;
                default:
                    sb.Append("----------   1 ");
                    break;
            }

            // Owner and group are padded to 8 characters so the columns line up. When one is
            // missing, an 8-character placeholder keeps the same width.
            if (Owner != null)
                sb.Append(Owner.PadRight(8));
            else
                sb.Append("no-user ");

            sb.Append(' ');

            if (Group != null)
                sb.Append(Group.PadRight(8));
            else
                sb.Append("no-group");

            sb.Append(' ');
            // Length is formatted with the invariant culture and right-aligned to 9 characters, so
            // output does not depend on locale.
            sb.Append(Length.ToString(CultureInfo.InvariantCulture).PadLeft(9));
            sb.Append(' ');

            var t = Modified;
            // As with ls, a time in the current year (up to one day ahead) shows hour and minute;
            // anything else shows the year. For example, with now at 2024-05-10, 2024-03-01 prints
            // "Mar 01 12:00" but 2023-03-01 prints "Mar 01  2023".
            if (now.Year == t.Year && t <= now.AddDays(1))
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0:MMM dd HH:mm} ", t);
            else
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0:MMM dd  yyyy} ", t);

            sb.Append(_filename);
            return sb.ToString();
        }

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        public override string Name => _filename;

        /// <summary>
        /// Gets the full path to the file.
        /// </summary>
        public override string Path => _path;

        /// <summary>
        /// Gets the length of the file in bytes. Scheduled for deprecation. Use <see cref="Length"/> instead.
        /// </summary>
        [Obsolete("Size property is deprecated. Please use Length property instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public long Size => Length;

        /// <summary>
        /// Gets the length of the file in bytes.
        /// </summary>
        public override long Length => _attrs.Size;

        /// <summary>
        /// Gets the numeric user id of the file owner. Scheduled for deprecation. Use <see cref="OwnerId"/> instead.
        /// </summary>
        [Obsolete("UserId property is deprecated. Please use OwnerId property instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public int UserId => OwnerId;

        /// <summary>
        /// Gets the numeric user id of the file owner.
        /// </summary>
        public int OwnerId => _attrs.UserId;

        /// <summary>
        /// Gets the numeric user id of the file group.
        /// </summary>
        public int GroupId => _attrs.GroupId;

        /// <summary>
        /// Gets the name of the user owning the file. Scheduled for deprecation. Use <see cref="Owner"/> instead.
        /// </summary>
        [Obsolete("User property is deprecated. Please use Owner property instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public string User => Owner;

        /// <summary>
        /// Gets the name of the user owning the file.
        /// </summary>
        public string Owner => _attrs.User;

        /// <summary>
        /// Gets the name of the group owning the file.
        /// </summary>
        public string Group => _attrs.Group;

        /// <summary>
        /// Gets an integer value representing file permissions
        /// </summary>
        public SftpPermissions Permissions => _attrs.Permissions;

        /// <summary>
        /// Gets the file access time. Scheduled for deprecation. Use LastAccessTime instead.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Accessed property is deprecated. Please use LastAccessTime property instead.")]
        [Browsable(false)]
        public DateTime Accessed => _attrs.Accessed;

        /// <summary>
        /// Gets the file modification time. Scheduled for deprecation. Use LastWriteTime instead.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public DateTime Modified => _attrs.Modified;

        /// <summary>
        /// Gets the creation time of this file. Scheduled for deprecation. Use CreationTime instead.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Created property is deprecated. Please use CreationTime property instead.")]
        [Browsable(false)]
        public DateTime Created => _attrs.Created;

        protected override DateTime? GetLastWriteTime()
        {
            return _attrs.HasModified ? _attrs.Modified : (DateTime?)null;
        }

        protected override DateTime? GetLastAccessTime()
        {
            return _attrs.HasAccessed ? _attrs.Accessed : (DateTime?)null;
        }

        protected override DateTime? GetCreationTime()
        {
            return _attrs.HasCreated ? _attrs.Created : (DateTime?)null;
        }

        /// <summary>
        /// Gets the type of file.
        /// </summary>
        public SftpItemType Type
        {
            get
            {
                // The top four permission bits (mask 0xF000) hold the POSIX file type. Values not
                // listed here map to Unknown.
                var type = _attrs.RawPermissions & 0xF000u;
                switch (type)
                {
                    case 0x8000: return SftpItemType.RegularFile;
                    case 0x4000: return SftpItemType.Directory;
                    case 0x2000: return SftpItemType.CharacterDevice;
                    case 0x6000: return SftpItemType.BlockDevice;
                    case 0xC000: return SftpItemType.Socket;
                    case 0xA000: return SftpItemType.Symlink;
                }
                return SftpItemType.Unknown;
            }
        }

        /// <summary>
        /// Listing-style operations, or a forced update, make the entry's type a regular file
        /// through EnsureRegularFileType. Only Dir and List results also get a time-zone
        /// adjustment.
        /// </summary>
        internal void ApplyAttributeUpdate(ServerVariant operation, bool force)
        {
            if (force || operation == ServerVariant.Dir || operation == ServerVariant.List || operation == ServerVariant.Longname || operation == ServerVariant.GetInfo)
                _attrs.EnsureRegularFileType();

            if (operation == ServerVariant.Dir || operation == ServerVariant.List)
                _attrs.AdjustForTimeZone();
        }

        /// <summary>
        /// Turns the bare filename into a full path under the given directory. An empty directory
        /// leaves the path equal to the filename.
        /// </summary>
        internal void ResolveFullPath(string path, SftpServerType serverType, ServerVariant operation)
        {
            if (string.IsNullOrEmpty(path))
            {
                _path = _filename;
                return;
            }

            var delimiter = '/';
            // On Windows servers the directory's own last delimiter, '/' or another accepted one,
            // is reused, so a path like "C:\dir" gets "\" appended instead of "/".
            if (serverType == SftpServerType.Windows)
            {
                var index = path.LastIndexOfAny(LibraryInitializer.PathDelimiterChars);
                if (index >= 0)
                    delimiter = path[index];
            }

            // A Stat reply may return a name that already contains a directory. In that case only
            // the last segment is kept as the name, and the given path is used as the full path
            // unchanged.
            if (operation == ServerVariant.Stat)
            {
                int index;
                if (serverType == SftpServerType.Windows)
                {
                    index = _filename.LastIndexOfAny(LibraryInitializer.PathDelimiterChars);
                }
                else
                {
                    index = _filename.LastIndexOf('/');
                }

                if (index >= 0)
                {
                    _filename = _filename.Substring(index + 1);
                    _path = path;
                    return;
                }
            }

            // Avoids a doubled delimiter when the directory already ends with one: "/home/" + "a"
            // gives "/home/a", and "/home" + "a" gives "/home/a".
            if (path[path.Length - 1] == delimiter)
                _path = path + _filename;
            else
                _path = path + delimiter + _filename;
        }

        /// <summary>
        /// Takes the name from the last segment of a path, ignoring trailing delimiters and "."
        /// segments. For example, "/a/b/." and "/a/b/" both give "b", and a path of length 0 or 1
        /// is its own name.
        /// </summary>
        internal void SetPathAndParseFileName(string path, SftpServerType serverType)
        {
            _path = path;
            if (path.Length <= 1)
            {
                _filename = path;
                return;
            }

            // The first character is kept so that a path made only of delimiters, such as "///",
            // gives that character ("/") as the name.
            char c = path[0];

            while (path.Length > 1)
            {
                if (serverType == SftpServerType.Windows)
                    path = path.TrimEnd(LibraryInitializer.PathDelimiterChars);
                else
                    path = path.TrimEnd('/');

                if (path.Length <= 1)
                    break;

                int i;
                if (serverType == SftpServerType.Windows)
                {
                    i = path.LastIndexOfAny(LibraryInitializer.PathDelimiterChars);
                }
                else
                {
                    i = path.LastIndexOf('/');
                }

                if (i < 0)
                {
                    _filename = path;
                    return;
                }

                _filename = path.Substring(i + 1);
                if (!_filename.Equals(".", StringComparison.Ordinal))
                    return;

                // A "." segment names the same directory, so it is dropped and the loop looks at
                // the segment before it.
                path = path.Substring(0, i);
            }

            _filename = c.ToString();
        }

        internal void SetPathAndName(string path, string filename)
        {
            _path = path;
            _filename = filename;
        }

        /// <summary>
        /// Gets a value indicating whether it is a directory.
        /// </summary>
        public override bool IsDirectory => (_attrs.RawPermissions & 0xF000u) == 0x4000u;

        /// <summary>
        /// Gets a value indicating whether it is a regular file.
        /// </summary>
        public override bool IsFile => (_attrs.RawPermissions & 0xF000u) == 0x8000u;

        /// <summary>
        /// Gets a value indicating whether it is a symbolic link. Deprecated. Please use IsLink instead.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public bool IsSymlink => IsLink;

        /// <summary>
        /// Gets a value indicating whether it is a symbolic link.
        /// </summary>
        public override bool IsLink => (_attrs.RawPermissions & 0xF000u) == 0xA000u;

        /// <summary>
        /// Workaround for the WS_FTP SFTPv3 server encoding bug.
        /// </summary>
        private static string ReadUtf8String(PacketReader message)
        {
            // Reads a string whose length prefix counts characters rather than bytes. The loop
            // walks one UTF-8 sequence per character to find the real byte length, then decodes
            // those bytes.
            var length = message.ReadUInt32();
            var data = message.GetBuffer();
            var start = message.Position;
            var available = message.Remaining;

            // Lengths above 65535 are rejected before scanning, which bounds the loop.
            if (length > ushort.MaxValue)
            {
                throw new InvalidOperationException("Data too long.");
            }

            if (available < length)
            {
                throw new InvalidOperationException("Not enough data.");
            }

            for (uint i = 0; i < length; i++)
            {
                var length8 = 0;
                // see http://en.wikipedia.org/wiki/UTF-8 for more info about UTF-8 encoding
                var b = data[start];
                // The lead byte decides the sequence length: below 127 is 1 byte, C2 to DF is 2,
                // E0 to EF is 3, F0 to F4 is 4. Any other lead byte, or a sequence running past
                // the available data, throws.
                if (b < 127)
                    length8 = 1;
                else if (b >= 0xc2 && b <= 0xdf)
                    length8 = 2;
                else if (b >= 0xe0 && b <= 0xef)
                    length8 = 3;
                else if (b >= 0xf0 && b <= 0xf4)
                    length8 = 4;

                if (length8 == 0 || available < length8)
                    throw new InvalidOperationException("Unable to apply workaround for WS_FTP SFTPv3 bug.");

                start += length8;
                available -= length8;
            }

            // Bytes consumed, counted from the reader's starting offset. Only this many bytes are
            // taken from the message.
            var length16 = start - message.Position;
            var buffer = message.ReadBytes(length16);
            return Encoding.UTF8.GetString(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Returns a string that represents this object.
        /// </summary>
        /// <returns>A string that represents this object.</returns>
        public override string ToString()
        {
            return _filename;
        }
    }
}
