/*
 * Reads and writes the NTFS record (tag 0x000A): 4 reserved bytes followed by inner tag/length
 * records. The times record (inner tag 1) holds up to three FILETIMEs, in the order last write,
 * last access, creation. timesLength tracks how many bytes of times the record carries, with -1
 * meaning no times record, and the Has properties derive from it. Other inner records are kept as
 * unknown fields and copied back unchanged. Setting a time in a central header grows the record to
 * all three times, while in a local header only an existing time can change.
 */
using System;
using System.Collections.Generic;

namespace AlsaVia.Compression {
  internal partial class ZipExtraData {

    public class NtfsTimesExtraField : ZipExtraData.ExtraFieldBase {
      private const ushort TimesTag = 0x0001;
      private DateTime? lastWriteTime;
      private DateTime? lastAccessTime;
      private DateTime? creationTime;
      private int timesLength;
      private List<ZipExtraData.UnknownExtraField> innerFields;

      /// <summary>
      /// A new record is 36 bytes: 4 header, 4 reserved, 4 times header and 3 × 8 times.
      /// </summary>
      public NtfsTimesExtraField(ZipExtraData owner)
        : base(owner, 0, 4 + 4 + 2 + 2 + 3 * 8, true) {
        this.timesLength = 3 * 8;
      }

      public NtfsTimesExtraField(ZipExtraData owner, ref int position, ushort length)
        : base(owner, position - 4, (ushort)(length + 4), false) {
        byte[] buffer = owner.data;
        // end marks the body's end, so no inner record can run past it.
        int end = position + length;
        if (length < 4) {
          throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Corrupted extra field in ZIP item header.", ArchiveProblemType.CorruptedArchive));
        }
        position += 4; // Skip reserved data.
        this.timesLength = -1; // Lets see whether we find any timestamp.
        while (position < end) {
          if (position + 4 > end) {
            throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Corrupted extra field in ZIP item header.", ArchiveProblemType.CorruptedArchive));
          }

          // Read an inner field.
          ushort tag;
          ushort len;
          tag = ByteBufferHelper.ReadUInt16(buffer, ref position);
          len = ByteBufferHelper.ReadUInt16(buffer, ref position);
          if (position + len > end) {
            throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Corrupted extra field in ZIP item header.", ArchiveProblemType.CorruptedArchive));
          }

          switch (tag) {
          case TimesTag:
            this.timesLength = len;
            // Only 0, 8, 16 or 24 bytes are accepted; 16, for instance, yields write and access
            // times but no creation time.
            if (len > 3 * 8 || (len & 7) != 0) {
              throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Corrupted extra field in ZIP item header.", ArchiveProblemType.CorruptedArchive));
            }
            if (this.HasLastWriteTime) {
              this.lastWriteTime = ReadFileTime(buffer, ref position);
            }
            if (this.HasLastAccessTime) {
              this.lastAccessTime = ReadFileTime(buffer, ref position);
            }
            if (this.HasCreationTime) {
              this.creationTime = ReadFileTime(buffer, ref position);
            }
            break;
          default: {
              if (this.innerFields == null) {
                this.innerFields = new List<UnknownExtraField>();
              }
              // These inner fields are owned by ZipExtraData, so their offsets point into
              // owner.data and CopyRaw moves them like top-level records.
              this.innerFields.Add(new UnknownExtraField(this.owner, ref position, len));
            }
            break;
          }
        }
      }

      /// <summary>
      /// A timesLength of 8, 16 or 24 means one, two or three times are present; -1 and 0 mean
      /// none.
      /// </summary>
      public bool HasLastWriteTime {
        get {
          return this.timesLength >= 8;
        }
      }

      public bool HasLastAccessTime {
        get {
          return this.timesLength >= 2 * 8;
        }
      }

      public bool HasCreationTime {
        get {
          return this.timesLength >= 3 * 8;
        }
      }

      public DateTime? LastWriteTime {
        get {
          return this.lastWriteTime;
        }
        set {
          // In a local header, only times already present can be changed, because the record's
          // size cannot grow.
          if (!this.owner.header.IsCentralHeader && !this.HasLastWriteTime) {
            throw new ZipException("Cannot perform operation. Last modification date is not present.", ArchiveProblemType.InternalError);
          }
          // Marking both the owner and the field makes the next WriteTo re-serialise this record.
          this.owner.needsRebuild = true;
          this.isDirty = true;
          this.lastWriteTime = value;
          // In a central header the record grows to all three times, so the new value always has a
          // slot.
          if (this.owner.header.IsCentralHeader) {
            this.EnsureAllTimes();
          }
        }
      }

      public DateTime? LastAccessTime {
        get {
          return this.lastAccessTime;
        }
        set {
          if (!this.owner.header.IsCentralHeader && !this.HasLastAccessTime) {
            throw new ZipException("Cannot perform operation. Last access date is not present.", ArchiveProblemType.InternalError);
          }
          this.owner.needsRebuild = true;
          this.isDirty = true;
          this.lastAccessTime = value;
          if (this.owner.header.IsCentralHeader) {
            this.EnsureAllTimes();
          }
        }
      }

      public DateTime? CreationTime {
        get {
          return this.creationTime;
        }
        set {
          if (!this.owner.header.IsCentralHeader && !this.HasCreationTime) {
            throw new ZipException("Cannot perform operation. Creation date is not present.", ArchiveProblemType.InternalError);
          }
          this.owner.needsRebuild = true;
          this.isDirty = true;
          this.creationTime = value;
          if (this.owner.header.IsCentralHeader) {
            this.EnsureAllTimes();
          }
        }
      }

      /// <summary>
      /// Grows the times record to 24 bytes and adds the growth to size and the owner's dataLength:
      /// 28 when no times record existed (4 header + 24), otherwise 24 - timesLength, for example
      /// 16 when only the write time was there.
      /// </summary>
      private void EnsureAllTimes() {
        // Check the original data's length is right.
        if (timesLength != 3 * 8) {
          // Adjust the total length.
          int delta = timesLength < 0 ? 2 + 2 + 3 * 8 : 3 * 8 - timesLength;
          this.size += (ushort)delta;
          this.owner.dataLength += (ushort)delta;
          timesLength = 3 * 8;
        }
      }

      private static DateTime? ReadFileTime(byte[] buffer, ref int position) {
        long fileTime = ByteBufferHelper.ReadInt64(buffer, ref position);
        // A zero FILETIME stands for no time; DateTime.FromFileTime returns local time.
        if (fileTime == 0) {
          return null;
        }
        return DateTime.FromFileTime(fileTime);
      }

      public override void Serialize(byte[] buffer, ref int position) {
        this.offset = position;
        ByteBufferHelper.WriteUInt16(0x000a, buffer, ref position);
        ByteBufferHelper.WriteUInt16((ushort)(this.size - 4), buffer, ref position);

        ByteBufferHelper.WriteUInt32(0x00000000, buffer, ref position); // Reserved.
        // Without a times record, only the reserved bytes and any inner records are written.
        if (timesLength > 0) {
          ByteBufferHelper.WriteUInt16(NtfsTimesExtraField.TimesTag, buffer, ref position);
          ByteBufferHelper.WriteUInt16((ushort)timesLength, buffer, ref position);

          if (this.HasLastWriteTime) {
            WriteFileTime(lastWriteTime, buffer, ref position);
          }
          if (this.HasLastAccessTime) {
            WriteFileTime(lastAccessTime, buffer, ref position);
          }
          if (this.HasCreationTime) {
            WriteFileTime(creationTime, buffer, ref position);
          }
        }
        if (innerFields != null) {
          for (int i = 0; i < innerFields.Count; i++) {
            innerFields[i].CopyRaw(buffer, ref position);
          }
        }
        this.isDirty = false;
      }

      private static void WriteFileTime(DateTime? time, byte[] buffer, ref int position) {
        // A null time is written as 0, which ReadFileTime reads back as null; ToFileTime converts
        // local time to the UTC-based FILETIME.
        if (time == null) {
          ByteBufferHelper.WriteInt64(0, buffer, ref position);
        } else {
          ByteBufferHelper.WriteInt64(((DateTime?)time).Value.ToFileTime(), buffer, ref position);
        }
      }
    }
  }
}
