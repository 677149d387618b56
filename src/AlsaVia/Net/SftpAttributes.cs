/*
 * Holds SFTP file attributes and converts them to and from the wire format for protocol version 3
 * and for version 4 and later. The packet-reading constructor and WriteAttributes walk the fields
 * in the same fixed order. Each field is gated by a bit in the flags, so it is present only when
 * its flag is set. Public setters store a value and raise its flag, so a later WriteAttributes
 * call sends it. Times are kept as unsigned Unix seconds and exposed as local DateTime values, and
 * permissions keep the POSIX file-type bits alongside the access bits.
 */
using AlsaVia.FileSystem;
namespace AlsaVia.Net
{
    using AlsaVia;
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;

    [Serializable]
    public class SftpAttributes
    {
        /// <summary>
        /// Says which optional fields are present; it is set from a received packet or raised by
        /// the setters, and WriteAttributes reads a copy of it.
        /// </summary>
        private SftpAttributeFlags _flags;
        private long _size;
        private uint _uid;
        private uint _gid;
        private string _user;
        private string _group;
        /// <summary>
        /// Full POSIX mode: file-type bits in 0xf000 plus access bits in the low 12 bits.
        /// </summary>
        private uint _permissions;
        /// <summary>
        /// Seconds since 1970-01-01 UTC, clamped to the uint range.
        /// </summary>
        private uint _atime;
        private uint _mtime;
        private uint _ctime;
        /// <summary>
        /// Record whether the matching time was supplied, because zero is also a storable time.
        /// </summary>
        private bool _atimeSet;
        private bool _mtimeSet;
        private bool _ctimeSet;

        /// <summary>
        /// Builds attributes from local values but raises no flag bits, so WriteAttributes sends
        /// none of these fields unless a setter raises their flags later; the Has* properties still
        /// report which times were given.
        /// </summary>
        internal SftpAttributes(long size, uint permissions, DateTime? accessed, DateTime? modified, DateTime? created)
        {
            this._size = size;
            this._permissions = permissions;
            if (accessed.HasValue)
            {
                this._atime = ToUnixTime(accessed.Value);
                this._atimeSet = true;
            }
            if (modified.HasValue)
            {
                this._mtime = ToUnixTime(modified.Value);
                this._mtimeSet = true;
            }
            if (created.HasValue)
            {
                this._ctime = ToUnixTime(created.Value);
                this._ctimeSet = true;
            }
        }

        public SftpAttributes()
        {
        }

        /// <summary>
        /// Every read must stay in this order, because the fields sit back to back on the wire and
        /// skipping one misaligns the rest. Version 4 and later carry a type byte, owner and group
        /// names and 64-bit times; earlier versions carry numeric ids and 32-bit access and modify
        /// times.
        /// </summary>
        internal SftpAttributes(PacketReader reader, int version)
        {
            uint rawFlags = reader.ReadUInt32();
            this._flags = (SftpAttributeFlags)(rawFlags & 0x800001ff);
            if (version >= 4)
            {
                // The version 4 type byte becomes POSIX type bits, and 0x180 (owner read and
                // write) is added after the switch. A directory also gets 0x40 (owner execute),
                // and an unknown type keeps only 0x180.
                SftpFileType typeCode = (SftpFileType) reader.ReadByte();
                switch (typeCode)
                {
                    case SftpFileType.Regular:
                        this._permissions = 0x8000;
                        break;

                    case SftpFileType.Directory:
                        this._permissions = 0x4040;
                        break;

                    case SftpFileType.Symlink:
                        this._permissions = 0xa000;
                        break;
                }
                this._permissions |= 0x180;
            }
            if ((this._flags & SftpAttributeFlags.Size) != 0)
            {
                this._size = reader.ReadInt64();
            }
            if (version >= 4)
            {
                if ((this._flags & SftpAttributeFlags.OwnerGroup) != 0)
                {
                    this._user = reader.ReadString();
                    this._group = reader.ReadString();
                }
            }
            else if ((this._flags & SftpAttributeFlags.UidGid) != 0)
            {
                this._uid = reader.ReadUInt32();
                this._gid = reader.ReadUInt32();
            }
            if ((this._flags & SftpAttributeFlags.Permissions) != 0)
            {
                uint permissions = reader.ReadUInt32();
                // A received mode without type bits is merged into the type taken from the type
                // byte, and one with type bits replaces it. Example: a directory gives 0x41c0, and
                // a received 0x1ed then yields 0x41ed.
                if ((permissions & 0xf000) == 0)
                {
                    this._permissions |= permissions;
                }
                else
                {
                    this._permissions = permissions;
                }
            }
            if (version >= 4)
            {
                if ((this._flags & SftpAttributeFlags.AccessTime) != 0)
                {
                    // 64-bit times are clamped into the uint range: a negative value becomes 0,
                    // and anything above uint.MaxValue becomes uint.MaxValue.
                    long accessTime = reader.ReadInt64();
                    this._atime = (uint) Math.Max((double) 0.0, Math.Min((double) accessTime, (double) uint.MaxValue));
                    this._atimeSet = true;
                    if ((this._flags & SftpAttributeFlags.SubsecondTimes) != 0)
                    {
                        // The nanosecond part is read only to step past it; stored times keep
                        // whole seconds.
                        reader.ReadUInt32();
                    }
                }
                // In version 4 the time order is access, create, modify, which WriteAttributes
                // also follows.
                if ((this._flags & SftpAttributeFlags.CreateTime) != 0)
                {
                    long createTime = reader.ReadInt64();
                    this._ctime = (uint) Math.Max((double) 0.0, Math.Min((double) createTime, (double) uint.MaxValue));
                    this._ctimeSet = true;
                    if ((this._flags & SftpAttributeFlags.SubsecondTimes) != 0)
                    {
                        reader.ReadUInt32();
                    }
                }
                if ((this._flags & SftpAttributeFlags.ModifyTime) != 0)
                {
                    long modifyTime = reader.ReadInt64();
                    this._mtime = (uint) Math.Max((double) 0.0, Math.Min((double) modifyTime, (double) uint.MaxValue));
                    this._mtimeSet = true;
                    if ((this._flags & SftpAttributeFlags.SubsecondTimes) != 0)
                    {
                        reader.ReadUInt32();
                    }
                }
            }
            else if ((this._flags & SftpAttributeFlags.AccessTime) != 0)
            {
                // Version 3 sends access and modify times together under the single AccessTime
                // flag, so both are read here.
                this._atime = reader.ReadUInt32();
                this._atimeSet = true;
                this._mtime = reader.ReadUInt32();
                this._mtimeSet = true;
            }
            if ((this._flags & SftpAttributeFlags.Acl) != 0)
            {
                // ACL data and extended pairs are read and discarded so that the reader ends past
                // this attribute block.
                reader.ReadPrefixedBytes();
            }
            if ((this._flags & SftpAttributeFlags.Extended) != 0)
            {
                // Count of extended name/value pairs, each pair being two length-prefixed strings;
                // a count of zero reads nothing more.
                for (uint i = reader.ReadUInt32(); i > 0; i--)
                {
                    reader.ReadPrefixedBytes();
                    reader.ReadPrefixedBytes();
                }
            }
        }

        /// <summary>
        /// Splits the seconds into whole days (0x15180 is 86400) and leftover seconds, then adds
        /// both to the 1970 epoch. The epoch has unspecified kind, which ToLocalTime treats as UTC.
        /// Example: 90000 gives 1 day and 3600 s, so 1970-01-02 01:00 UTC, then converted to local
        /// time.
        /// </summary>
        private static DateTime FromUnixTime(uint seconds)
        {
            int days = (int) (seconds / 0x15180);
            int remainder = (int) (seconds % 0x15180);
            DateTime time = new DateTime(0x7b2, 1, 1);
            DateTime time2 = time.AddDays((double) days);
            return time2.AddSeconds((double) remainder).ToLocalTime();
        }

        /// <summary>
        /// Any date whose own Year is before 1970 maps to 0. Otherwise the value is converted to
        /// UTC, and its seconds since the epoch are clamped to 0..uint.MaxValue and truncated to
        /// whole seconds.
        /// </summary>
        private static uint ToUnixTime(DateTime dateTime)
        {
            if (dateTime.Year < 0x7b2)
            {
                return 0;
            }
            return (uint) Math.Max((double) 0.0, Math.Min((dateTime.ToUniversalTime() - new DateTime(0x7b2, 1, 1)).TotalSeconds, 4.294967295E+09));
        }

        /// <summary>
        /// Gives a mode with no type bits the regular-file type and leaves any existing type
        /// untouched.
        /// </summary>
        internal void EnsureRegularFileType()
        {
            if ((this._permissions & 0xf000) == 0)
            {
                this._permissions |= 0x8000;
            }
        }

        /// <summary>
        /// Shifts the stored modify and access times by the current local UTC offset minus the
        /// offset that applied at that stored time, such as a daylight saving gap. Example: now at
        /// UTC+2 with the modified time at UTC+1 adds 3600 seconds. Each shift reads its own stored
        /// time first.
        /// </summary>
        internal void AdjustForTimeZone()
        {
            DateTime modified = this.Modified;
            DateTime now = DateTime.Now;
            TimeSpan span = now - now.ToUniversalTime() - (modified - modified.ToUniversalTime());
            this._mtime = (uint) (this._mtime + ((long) span.TotalSeconds));
            modified = this.Accessed;
            now = DateTime.Now;
            span = now - now.ToUniversalTime() - (modified - modified.ToUniversalTime());
            this._atime = (uint) (this._atime + ((long) span.TotalSeconds));
        }

        /// <summary>
        /// Works on a copy of _flags, so the object's own flags stay unchanged. Version 4 and later
        /// map AccessTime to ModifyTime plus AccessTime, dropping the access time for the
        /// NoAccessTime server variant, and map UidGid to OwnerGroup. Earlier versions drop
        /// CreateTime, which they cannot carry.
        /// </summary>
        internal void WriteAttributes(PacketWriter stream, SftpVersionPacket versionPacket)
        {
            int version = versionPacket.Version;
            SftpAttributeFlags flags = this._flags;
            if (version >= 4)
            {
                if ((flags & SftpAttributeFlags.AccessTime) != 0)
                {
                    flags &= ~SftpAttributeFlags.AccessTime;
                    flags |= SftpAttributeFlags.ModifyTime;
                    if (versionPacket.Variant != ServerVariant.NoAccessTime)
                    {
                        flags |= SftpAttributeFlags.AccessTime;
                    }
                }
                if ((flags & SftpAttributeFlags.UidGid) != 0)
                {
                    flags &= ~SftpAttributeFlags.UidGid;
                    flags |= SftpAttributeFlags.OwnerGroup;
                }
            }
            else
            {
                flags &= ~SftpAttributeFlags.CreateTime;
            }
            BinarySerializable.WriteUInt32(stream, (uint) flags & 0xbf);
            if (version >= 4)
            {
                SftpFileType typeCode;
                // The version 4 type byte comes from the POSIX type bits; any other type,
                // including none, is sent as Unknown.
                switch ((SftpItemType) (this._permissions & 0xf000))
                {
                    case SftpItemType.RegularFile:
                        typeCode = SftpFileType.Regular;
                        break;

                    case SftpItemType.Directory:
                        typeCode = SftpFileType.Directory;
                        break;

                    case SftpItemType.Symlink:
                        typeCode = SftpFileType.Symlink;
                        break;

                    default:
                        typeCode = SftpFileType.Unknown;
                        break;
                }
                BinarySerializable.WriteByte(stream, (byte) typeCode);
            }
            if ((flags & SftpAttributeFlags.Size) != 0)
            {
                BinarySerializable.WriteInt64(stream, this._size);
            }
            if (version >= 4)
            {
                if ((flags & SftpAttributeFlags.OwnerGroup) != 0)
                {
                    // When no name is set, the numeric id is sent as a decimal string; for
                    // example, uid 1000 becomes 1000 in text.
                    if (this._user != null)
                    {
                        BinarySerializable.WriteString(stream, this._user);
                    }
                    else
                    {
                        BinarySerializable.WriteString(stream, this._uid.ToString());
                    }
                    if (this._group != null)
                    {
                        BinarySerializable.WriteString(stream, this._group);
                    }
                    else
                    {
                        BinarySerializable.WriteString(stream, this._gid.ToString());
                    }
                }
            }
            else if ((flags & SftpAttributeFlags.UidGid) != 0)
            {
                BinarySerializable.WriteUInt32(stream, this._uid);
                BinarySerializable.WriteUInt32(stream, this._gid);
            }
            if ((flags & SftpAttributeFlags.Permissions) != 0)
            {
                BinarySerializable.WriteUInt32(stream, this._permissions);
            }
            if (version >= 4)
            {
                // Times are widened to 64 bits and written in the access, create, modify order
                // that the reader expects.
                if ((flags & SftpAttributeFlags.AccessTime) != 0)
                {
                    BinarySerializable.WriteInt64(stream, this._atime);
                }
                if ((flags & SftpAttributeFlags.CreateTime) != 0)
                {
                    BinarySerializable.WriteInt64(stream, this._ctime);
                }
                if ((flags & SftpAttributeFlags.ModifyTime) != 0)
                {
                    BinarySerializable.WriteInt64(stream, this._mtime);
                }
            }
            else if ((flags & SftpAttributeFlags.AccessTime) != 0)
            {
                // Version 3 sends access and then modify time together whenever AccessTime is set.
                BinarySerializable.WriteUInt32(stream, this._atime);
                BinarySerializable.WriteUInt32(stream, this._mtime);
            }
        }

        internal SftpAttributeFlags Flags
        {
            get
            {
                return this._flags;
            }
        }

        /// <summary>
        /// Setting Size raises the Size flag, so the value is sent on the next write.
        /// </summary>
        internal long Size
        {
            get
            {
                return this._size;
            }
            set
            {
                this._size = value;
                this._flags |= SftpAttributeFlags.Size;
            }
        }

        /// <summary>
        /// Numeric ids are filled only from version 3 packets or from SetUserAndGroup(int, int).
        /// </summary>
        public int UserId
        {
            get
            {
                return (int) this._uid;
            }
        }

        public int GroupId
        {
            get
            {
                return (int) this._gid;
            }
        }

        /// <summary>
        /// Names are filled only from version 4 packets or from SetUserAndGroup(string, string);
        /// otherwise they are null.
        /// </summary>
        public string Group
        {
            get
            {
                return this._group;
            }
        }

        public string User
        {
            get
            {
                return this._user;
            }
        }

        /// <summary>
        /// Rejects negative ids, then raises UidGid. A version 4 write turns this into OwnerGroup
        /// and sends the ids as decimal strings unless names are also set.
        /// </summary>
        public void SetUserAndGroup(int userId, int groupId)
        {
            if (userId < 0)
            {
                throw ArgumentErrors.ArgumentOutOfRange("userId", userId, "Argument is out of range of valid values.");
            }
            if (groupId < 0)
            {
                throw ArgumentErrors.ArgumentOutOfRange("groupId", groupId, "Argument is out of range of valid values.");
            }
            this._uid = (uint) userId;
            this._gid = (uint) groupId;
            this._flags |= SftpAttributeFlags.UidGid;
        }

        /// <summary>
        /// Both names are required. This raises OwnerGroup, which writes for version 4 and later
        /// send as strings; a version 3 write sends no names.
        /// </summary>
        public void SetUserAndGroup(string user, string group)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            if (group == null)
            {
                throw new ArgumentNullException("group");
            }
            this._user = user;
            this._group = group;
            this._flags |= SftpAttributeFlags.OwnerGroup;
        }

        /// <summary>
        /// Get returns only the low 12 access bits. Set replaces the whole mode, including any type
        /// bits, and raises the Permissions flag.
        /// </summary>
        public SftpPermissions Permissions
        {
            get
            {
                return (SftpPermissions) (4095 & this._permissions);
            }
            set
            {
                this._permissions = (uint) value;
                this._flags |= SftpAttributeFlags.Permissions;
            }
        }

        /// <summary>
        /// Exposes the full mode with its type bits; unlike Permissions, setting it leaves the
        /// flags unchanged.
        /// </summary>
        internal uint RawPermissions
        {
            get
            {
                return this._permissions;
            }
            set
            {
                this._permissions = value;
            }
        }

        internal DateTime Accessed
        {
            get
            {
                return FromUnixTime(this._atime);
            }
        }

        /// <summary>
        /// Set converts to UTC and accepts only the years 1970 to 2099 (0x7b2 to 0x833). It stores
        /// the same time as both modify and access time under the AccessTime flag, which writes
        /// translate per version.
        /// </summary>
        public DateTime Modified
        {
            get
            {
                return FromUnixTime(this._mtime);
            }
            set
            {
                value = value.ToUniversalTime();
                if ((value.Year < 0x7b2) || (value.Year > 0x833))
                {
                    throw ArgumentErrors.ArgumentOutOfRange("value", value, "Index is out of the bounds of an array.");
                }
                this._mtime = ToUnixTime(value);
                this._mtimeSet = true;
                this._atime = ToUnixTime(value);
                this._atimeSet = true;
                this._flags |= SftpAttributeFlags.AccessTime;
            }
        }

        /// <summary>
        /// Set accepts the same 1970 to 2099 range and raises CreateTime, which only writes for
        /// version 4 and later send.
        /// </summary>
        public DateTime Created
        {
            get
            {
                return FromUnixTime(this._ctime);
            }
            set
            {
                value = value.ToUniversalTime();
                if ((value.Year < 0x7b2) || (value.Year > 0x833))
                {
                    throw ArgumentErrors.ArgumentOutOfRange("value", value, "Index is out of the bounds of an array.");
                }
                this._ctime = ToUnixTime(value);
                this._ctimeSet = true;
                this._flags |= SftpAttributeFlags.CreateTime;
            }
        }

        /// <summary>
        /// These report whether a time was supplied, because when none was, the getters return the
        /// epoch converted to local time.
        /// </summary>
        internal bool HasAccessed
        {
            get
            {
                return this._atimeSet;
            }
        }

        internal bool HasModified
        {
            get
            {
                return this._mtimeSet;
            }
        }

        internal bool HasCreated
        {
            get
            {
                return this._ctimeSet;
            }
        }
    }
}
