/*
 * Reads and writes the ASi Unix record (tag 0x756E): a CRC, then permissions, a size/device value,
 * uid, gid and an optional symlink string in the header's name encoding. Parsing compares the
 * stored CRC with a checksum of the bytes after it and may treat the body as 4 bytes longer than
 * declared. Serialize writes the body first and then fills in the reserved CRC slot.
 */
using System;

namespace AlsaVia.Compression {
  internal partial class ZipExtraData {
    public class AsiUnixExtraField : ZipExtraData.ExtraFieldBase {
      private uint crc;
      private ushort permissions;
      private uint sizeDev;
      private ushort uid;
      private ushort gid;
      private string symlink;

      private AsiUnixExtraField(ZipExtraData owner, ushort size)
        : base(owner, 0, size, true) {
      }

      public AsiUnixExtraField(ZipExtraData owner, int permissions, int uid, int gid, int sizeDev, string symlink)
        : this(owner, (ushort)(18 + owner.header.NameEncoding.GetByteCount(symlink))) {
        if (symlink.Length + 14 > 65535) {
          throw new ZipException("Cannot perform operation. Symlink path is too long.", ArchiveProblemType.OperationFailure);
        }
        this.Permissions = (ushort)permissions;
        this.Uid = (ushort)uid;
        this.Gid = (ushort)gid;
        this.SizeDev = (uint)sizeDev;
        this.Symlink = symlink;
      }

      public AsiUnixExtraField(ZipExtraData owner, ref int position, ushort length, int remaining)
        : base(owner, position - 4, (ushort)(length + 4), false) {
        // The declared body must reach gid (10 bytes), and at least 14 bytes must remain after the
        // header even when the declared length is 10–13.
        if (length < 10 || remaining < 14) {
          throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Corrupted extra field in ZIP item header.", ArchiveProblemType.CorruptedArchive));
        }
        int backup = position;
        byte[] buffer = owner.data;
        this.crc = ByteBufferHelper.ReadUInt32(buffer, ref position);
        this.Permissions = ByteBufferHelper.ReadUInt16(buffer, ref position);
        this.SizeDev = ByteBufferHelper.ReadUInt32(buffer, ref position);
        this.Uid = ByteBufferHelper.ReadUInt16(buffer, ref position);
        this.Gid = ByteBufferHelper.ReadUInt16(buffer, ref position);

        // True when exactly 4 bytes follow the declared body or at least 8 do; only then may the
        // field take 4 extra bytes.
        bool last = (length + 4 == remaining) || (length + 4 <= (remaining - 4));
        bool isShort = false;
        // A declared length of 10–13 is read as 4 bytes longer; for example, 10 becomes 14 with no
        // symlink.
        if ((isShort = length < 14)) {
          if (!last) {
            throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Corrupted extra field in ZIP item header.", ArchiveProblemType.CorruptedArchive));
          }
          length += 4;
          this.size += 4;
        }

        // Check CRC.
        Crc32 checksum = new Crc32();
        checksum.method_2(buffer, backup + 4, length - 4);
        // On a mismatch, a full-length field gets one retry that also covers the next 4 bytes, and
        // a match then grows length and size by 4. A short field is compared with the same value
        // again and so throws.
        if (this.crc != (uint)~checksum.Int64_0) {
          if (!isShort && last) {
            checksum.method_2(buffer, backup + length, 4);
          }
          if (this.crc != (uint)~checksum.Int64_0) {
            throw new ZipException("Invalid or corrupted ZIP archive. CRC-32 check of the ASi Unix Extra Field failed.", new ZipException("Corrupted extra field in ZIP item header.", ArchiveProblemType.CorruptedArchive));
          }
          length += 4;
          this.size += 4;
        }

        // Bytes past the 14 fixed ones are the symlink; for example, length 20 gives a 6-byte
        // string, read at position backup + 14.
        if (length > 14) {
          this.Symlink = ZipUtilities.LittleEndianCodec.smethod_14(buffer, ref position, length - 14, owner.header.NameEncoding);
        } else {
          this.Symlink = string.Empty;
        }
      }

      public long? FileSize {
        get {
          // FileSize is SizeDev only when Permissions mark a device; otherwise it is null.
          if (!UnixFileTypes.IsDevice(this.Permissions)) {
            return null;
          }
          return this.SizeDev;
        }
      }

      public string SymlinkTarget {
        get {
          // SymlinkTarget is null unless Permissions mark a symbolic link.
          if (!UnixFileTypes.IsSymbolicLink(this.Permissions)) {
            return null;
          }
          return this.Symlink;
        }
      }

      public ushort Permissions {
        get {
          return this.permissions;
        }
        private set {
          this.permissions = value;
        }
      }

      public uint SizeDev {
        get {
          return this.sizeDev;
        }
        private set {
          this.sizeDev = value;
        }
      }

      public ushort Uid {
        get {
          return this.uid;
        }
        private set {
          this.uid = value;
        }
      }

      public ushort Gid {
        get {
          return this.gid;
        }
        private set {
          this.gid = value;
        }
      }

      public string Symlink {
        get {
          return this.symlink;
        }
        private set {
          this.symlink = value;
        }
      }

      public override void Serialize(byte[] buffer, ref int position) {
        this.offset = position;
        ByteBufferHelper.WriteUInt16(0x756E, buffer, ref position);
        ByteBufferHelper.WriteUInt16((ushort)(this.size - 4), buffer, ref position);
        position += 4; // Reserve CRC.

        int backup = position;
        ByteBufferHelper.WriteUInt16(this.Permissions, buffer, ref position);
        ByteBufferHelper.WriteUInt32(this.SizeDev, buffer, ref position);
        ByteBufferHelper.WriteUInt16(this.Uid, buffer, ref position);
        ByteBufferHelper.WriteUInt16(this.Gid, buffer, ref position);

        // Writes as many bytes as the encoding produces; size must already count them, as the
        // creating constructor does.
        if (this.Symlink.Length > 0) {
          byte[] symlinkBytes = this.owner.header.NameEncoding.GetBytes(this.Symlink);
          Array.Copy(symlinkBytes, 0, buffer, position, symlinkBytes.Length);
          position += symlinkBytes.Length;
        }

        // Let's finally calculate the CRC. But we can't put the CRC itself to
        // the CRC-32 calculation pool, so it is written afterwards.
        Crc32 checksum = new Crc32();
        checksum.method_2(buffer, backup, position - backup);
        this.crc = (uint)~checksum.Int64_0;
        // Steps back over the reserved 4 bytes to store the CRC, which covers permissions through
        // the symlink.
        backup -= 4;
        ByteBufferHelper.WriteUInt32((uint)this.crc, buffer, ref backup);
        this.isDirty = false;
      }
    }
  }
}
