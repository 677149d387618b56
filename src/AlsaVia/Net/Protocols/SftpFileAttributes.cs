/*
 * Reads and writes the file attribute block of SFTP packets, whose layout depends on the protocol
 * version each constructor receives. One constructor builds attributes from local values and the
 * other parses them from a ByteBuffer. WriteTo emits fields in the same order the parser reads
 * them, each field present only when its bit is set in flags. Times are kept as Unix seconds plus
 * nanoseconds and turned back into DateTime by the time properties. Below version 4 the block uses
 * numeric owner and group ids and 32-bit times; from version 4 it adds a type byte, owner and
 * group names, 64-bit times, optional subsecond parts and an ACL.
 */
using System;
using System.Linq;
using global::FileSystem;

namespace AlsaVia.Net.Protocols
{
    internal class SftpFileAttributes
    {
        public SftpFileAttributes(int version, FileAttributeFlags flags, long size, int ownerId, int groupId, string owner, string group, uint permissions, FileType type, DateTime createTime, DateTime accessTime, DateTime modifyTime)
        {
            this.version = version;
            // The caller's flags are masked with a fixed constant, so some bits are never stored
            // and never written back by WriteTo.
            this.flags = flags & (FileAttributeFlags)2147483583u;
            this.type = type;
            this.size = size;
            this.owner = owner;
            this.group = group;
            this.ownerId = ownerId;
            this.groupId = groupId;
            this.permissions = permissions;
            // Each DateTime is split into whole Unix seconds and a nanosecond remainder, the same
            // pair the wire format and the time properties use.
            createSeconds = AlsaVia.TimeConverter.ToUnixSeconds(createTime);
            createNanoseconds = AlsaVia.TimeConverter.GetNanoseconds(createTime);
            accessSeconds = AlsaVia.TimeConverter.ToUnixSeconds(accessTime);
            accessNanoseconds = AlsaVia.TimeConverter.GetNanoseconds(accessTime);
            modifySeconds = AlsaVia.TimeConverter.ToUnixSeconds(modifyTime);
            modifyNanoseconds = AlsaVia.TimeConverter.GetNanoseconds(modifyTime);
        }

        public SftpFileAttributes(ByteBuffer buffer, int version)
        {
            this.version = version;
            // The flag word comes first and decides which of the fields below follow, so reading
            // must keep this exact order or every later field is misread.
            flags = (FileAttributeFlags)buffer.ReadUInt32();
            if (this.version >= 4)
            {
                // The type byte is on the wire only from version 4; for older versions type keeps
                // its default value.
                type = (FileType)buffer.ReadByte();
            }
            if ((flags & FileAttributeFlags.Size) != 0)
            {
                size = buffer.ReadInt64();
            }
            // The same flag bit selects two numeric ids below version 4 and two name strings from
            // version 4 on.
            if ((flags & FileAttributeFlags.OwnerGroup) != 0)
            {
                if (this.version < 4)
                {
                    ownerId = buffer.ReadInt32();
                    groupId = buffer.ReadInt32();
                }
                else
                {
                    owner = buffer.ReadString();
                    group = buffer.ReadString();
                }
            }
            if ((flags & FileAttributeFlags.Permissions) != 0)
            {
                permissions = buffer.ReadUInt32();
            }
            if (this.version < 4)
            {
                // Before version 4 one flag covers both times: access and then modify seconds are
                // read as 32-bit values and parsing stops, so create time and all nanoseconds stay
                // zero.
                if ((flags & FileAttributeFlags.AccessTime) != 0)
                {
                    accessSeconds = buffer.ReadUInt32();
                    modifySeconds = buffer.ReadUInt32();
                    return;
                }
            }
            else
            {
                if ((flags & FileAttributeFlags.AccessTime) != 0)
                {
                    // 64-bit seconds above long.MaxValue are clamped instead of wrapping negative,
                    // so the largest unsigned value becomes 9223372036854775807.
                    accessSeconds = (long)Math.Min(buffer.ReadUInt64(), 9223372036854775807ul);
                    if ((flags & FileAttributeFlags.SubsecondTimes) != 0)
                    {
                        // Nanoseconds are clamped to 999999999 so the part stays below one second.
                        accessNanoseconds = (int)Math.Min(buffer.ReadUInt32(), 999999999u);
                    }
                }
                if ((flags & FileAttributeFlags.CreateTime) != 0)
                {
                    createSeconds = (long)Math.Min(buffer.ReadUInt64(), 9223372036854775807ul);
                    if ((flags & FileAttributeFlags.SubsecondTimes) != 0)
                    {
                        createNanoseconds = (int)Math.Min(buffer.ReadUInt32(), 999999999u);
                    }
                }
                if ((flags & FileAttributeFlags.ModifyTime) != 0)
                {
                    modifySeconds = (long)Math.Min(buffer.ReadUInt64(), 9223372036854775807ul);
                    if ((flags & FileAttributeFlags.SubsecondTimes) != 0)
                    {
                        modifyNanoseconds = (int)Math.Min(buffer.ReadUInt32(), 999999999u);
                    }
                }
                if ((flags & FileAttributeFlags.Acl) != 0)
                {
                    // The ACL bytes are skipped and the flag is cleared, so the stored flags never
                    // claim an ACL, which WriteTo does not write.
                    buffer.ReadSizedBytes();
                    flags &= ~FileAttributeFlags.Acl;
                }
            }
        }

        public void WriteTo(ByteBuffer buffer)
        {
            // Uses the same field order and the same flag and version tests as the parsing
            // constructor, so a parsed object can be written back for its version.
            buffer.WriteUInt32((uint)flags);
            if (version >= 4)
            {
                buffer.WriteByte((byte)type);
            }
            if ((flags & FileAttributeFlags.Size) != 0)
            {
                buffer.WriteInt64(size);
            }
            if ((flags & FileAttributeFlags.OwnerGroup) != 0)
            {
                if (version < 4)
                {
                    buffer.WriteInt32(ownerId);
                    buffer.WriteInt32(groupId);
                }
                else
                {
                    buffer.WriteString(owner);
                    buffer.WriteString(group);
                }
            }
            if ((flags & FileAttributeFlags.Permissions) != 0)
            {
                buffer.WriteUInt32(permissions);
            }
            if (version < 4)
            {
                if ((flags & FileAttributeFlags.AccessTime) != 0)
                {
                    // Seconds are clamped to the unsigned 32-bit range: -5 is written as 0 and
                    // 5000000000 as 4294967295.
                    buffer.WriteUInt32((uint)Math.Min(4294967295L, Math.Max(0L, accessSeconds)));
                    buffer.WriteUInt32((uint)Math.Min(4294967295L, Math.Max(0L, modifySeconds)));
                    return;
                }
            }
            else
            {
                if ((flags & FileAttributeFlags.AccessTime) != 0)
                {
                    // Negative seconds, meaning times before 1970, are written as 0 because the
                    // field is unsigned.
                    buffer.WriteUInt64((ulong)Math.Max(0L, accessSeconds));
                    if ((flags & FileAttributeFlags.SubsecondTimes) != 0)
                    {
                        // The nanosecond field is four bytes, the same width the parser reads as
                        // UInt32.
                        buffer.WriteInt32(accessNanoseconds);
                    }
                }
                if ((flags & FileAttributeFlags.CreateTime) != 0)
                {
                    buffer.WriteUInt64((ulong)Math.Max(0L, createSeconds));
                    if ((flags & FileAttributeFlags.SubsecondTimes) != 0)
                    {
                        buffer.WriteInt32(createNanoseconds);
                    }
                }
                if ((flags & FileAttributeFlags.ModifyTime) != 0)
                {
                    buffer.WriteUInt64((ulong)Math.Max(0L, modifySeconds));
                    if ((flags & FileAttributeFlags.SubsecondTimes) != 0)
                    {
                        buffer.WriteInt32(modifyNanoseconds);
                    }
                }
            }
        }

        public int Version
        {
            get
            {
                return this.version;
            }
        }

        public int EncodedLength
        {
            get
            {
                return 48;
            }
        }

        public FileAttributeFlags Flags
        {
            get
            {
                return this.flags;
            }
        }

        public FileType Type
        {
            get
            {
                return this.type;
            }
        }

        public long Size
        {
            get
            {
                return this.size;
            }
        }

        public int OwnerId
        {
            get
            {
                return this.ownerId;
            }
        }

        public int GroupId
        {
            get
            {
                return this.groupId;
            }
        }

        public uint Permissions
        {
            get
            {
                return this.permissions;
            }
        }

        /// <summary>
        /// Rebuilds the DateTime from the stored seconds and nanoseconds; a time missing from a
        /// parsed block comes back from zero seconds.
        /// </summary>
        public DateTime CreateTime
        {
            get
            {
                return AlsaVia.TimeConverter.FromUnixTime(this.createSeconds, this.createNanoseconds);
            }
        }

        public DateTime AccessTime
        {
            get
            {
                return AlsaVia.TimeConverter.FromUnixTime(this.accessSeconds, this.accessNanoseconds);
            }
        }

        public DateTime ModifyTime
        {
            get
            {
                return AlsaVia.TimeConverter.FromUnixTime(this.modifySeconds, this.modifyNanoseconds);
            }
        }

        private int version;
        private readonly FileAttributeFlags flags;
        private readonly FileType type;
        private readonly long size;
        /// <summary>
        /// The numeric ids go on the wire only below version 4 and the owner and group names only
        /// from version 4.
        /// </summary>
        private readonly int ownerId;
        private readonly int groupId;
        private readonly string owner;
        private readonly string group;
        private readonly uint permissions;
        /// <summary>
        /// Times are kept as Unix seconds plus nanoseconds, filled from a DateTime by the first
        /// constructor or from the wire by the second.
        /// </summary>
        private readonly long accessSeconds;
        private readonly int accessNanoseconds;
        private readonly long createSeconds;
        private readonly int createNanoseconds;
        private readonly long modifySeconds;
        private readonly int modifyNanoseconds;
    }
}
