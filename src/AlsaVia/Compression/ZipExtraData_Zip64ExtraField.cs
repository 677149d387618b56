/*
 * Reads and writes the Zip64 record (tag 0x0001), whose body holds a 64-bit uncompressed size,
 * compressed size and local header offset and a 32-bit disk start, each only when present. Which
 * values a parsed body contains depends on whether the header is central or local, and on the body
 * length or the header's marker values. Each setter marks the field and its owner for rebuild and
 * recomputes size, shifting the owner's dataLength by the same amount. Serialize then writes
 * exactly the present values in a fixed order.
 */
namespace AlsaVia.Compression {
  internal partial class ZipExtraData {

    public class Zip64ExtraField : ZipExtraData.ExtraFieldBase {
      private long? uncompressedSize;
      private long? compressedSize;
      private long? localHeaderOffset;
      private uint? diskStart;

      private Zip64ExtraField(ZipExtraData owner, ushort size)
        : base(owner, 0, size, true) {
      }

      /// <summary>
      /// An empty record is just the 4-byte header; values are added later through the setters.
      /// </summary>
      public Zip64ExtraField(ZipExtraData owner)
        : this(owner, 4) {
      }

      public Zip64ExtraField(ZipExtraData owner, ref int position, ushort length)
        : base(owner, position - 4, (ushort)(length + 4), false) {
        IZipHeaderFields headerFields = owner.header;
        // An empty body leaves every value null.
        if (length == 0) {
          return;
        }
        byte[] buffer = owner.data;
        // For a central header, a length of 28, 24 or 4 is read as a fixed layout. Any other length
        // is read according to which header values hold the 0xFFFFFFFF or 0xFFFF marker.
        if (headerFields.IsCentralHeader) {
          // Read Zip64 sizes set.
          if (length == 28) {
            uncompressedSize = ByteBufferHelper.ReadInt64(buffer, ref position);
            compressedSize = ByteBufferHelper.ReadInt64(buffer, ref position);
            localHeaderOffset = ByteBufferHelper.ReadInt64(buffer, ref position);
            diskStart = ByteBufferHelper.ReadUInt32(buffer, ref position);
          } else if (length == 24) {
            uncompressedSize = ByteBufferHelper.ReadInt64(buffer, ref position);
            compressedSize = ByteBufferHelper.ReadInt64(buffer, ref position);
            localHeaderOffset = ByteBufferHelper.ReadInt64(buffer, ref position);
          } else if (length == 4) {
            diskStart = ByteBufferHelper.ReadUInt32(buffer, ref position);
          } else {
            // Unknown sizes set, we assume they are valid for this entry.
            if (headerFields.UncompressedSize == uint.MaxValue) {
              // Marked values follow in fixed order, and each needs its width left in the body;
              // for example, with both sizes marked, length 16 reads two 8-byte values and ends at
              // 0.
              if (length < 8) {
                throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Corrupted extra field in ZIP item header.", ArchiveProblemType.CorruptedArchive));
              }
              uncompressedSize = ByteBufferHelper.ReadInt64(buffer, ref position);
              length -= 8;
            }
            if (headerFields.CompressedSize == uint.MaxValue) {
              if (length < 8) {
                throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Corrupted extra field in ZIP item header.", ArchiveProblemType.CorruptedArchive));
              }
              compressedSize = ByteBufferHelper.ReadInt64(buffer, ref position);
              length -= 8;
            }
            if (headerFields.LocalHeaderOffset == uint.MaxValue) {
              if (length < 8) {
                throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Corrupted extra field in ZIP item header.", ArchiveProblemType.CorruptedArchive));
              }
              localHeaderOffset = ByteBufferHelper.ReadInt64(buffer, ref position);
              length -= 8;
            }
            if (headerFields.DiskStart == ushort.MaxValue) {
              if (length < 4) {
                throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Corrupted extra field in ZIP item header.", ArchiveProblemType.CorruptedArchive));
              }
              diskStart = ByteBufferHelper.ReadUInt32(buffer, ref position);
              length -= 4;
            }
            // Bytes left over throw; for example, length 20 with only the uncompressed size marked
            // leaves 12.
            if (length != 0) {
              throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Corrupted extra field in ZIP item header.", ArchiveProblemType.CorruptedArchive));
            }
          }
        } else {
          // Read optional set.
          if (length == 16) {
            // A local body of 16 is taken as both sizes whatever the markers say.
            uncompressedSize = ByteBufferHelper.ReadInt64(buffer, ref position);
            compressedSize = ByteBufferHelper.ReadInt64(buffer, ref position);
          } else if (length == 8) {
            long value = ByteBufferHelper.ReadInt64(buffer, ref position);
            // An 8-byte local body goes to whichever size holds the marker. With both marked it is
            // too short, and with neither it must equal one of the 32-bit sizes and is then not
            // stored.
            if (headerFields.UncompressedSize == uint.MaxValue && headerFields.CompressedSize != uint.MaxValue) {
              uncompressedSize = value;
            } else if (headerFields.UncompressedSize != uint.MaxValue && headerFields.CompressedSize == uint.MaxValue) {
              compressedSize = value;
            } else if (headerFields.UncompressedSize == uint.MaxValue && headerFields.CompressedSize == uint.MaxValue) {
              throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Corrupted extra field in ZIP item header.", ArchiveProblemType.CorruptedArchive));
            } else if ((long)headerFields.UncompressedSize != value && (long)headerFields.CompressedSize != value) {
              throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Corrupted extra field in ZIP item header.", ArchiveProblemType.CorruptedArchive));
            }
          } else if (length != 0) {
            // Any other local length, for example 24, throws.
            throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Corrupted extra field in ZIP item header.", ArchiveProblemType.CorruptedArchive));
          }
        }
      }

      public long? UncompressedSize {
        get {
          return this.uncompressedSize;
        }
        set {
          this.owner.needsRebuild = true;
          this.isDirty = true;
          this.uncompressedSize = value;
          this.UpdateSize();
        }
      }

      public long? CompressedSize {
        get {
          return this.compressedSize;
        }
        set {
          this.owner.needsRebuild = true;
          this.isDirty = true;
          this.compressedSize = value;
          this.UpdateSize();
        }
      }

      public long? LocalHeaderOffset {
        get {
          return this.localHeaderOffset;
        }
        set {
          this.owner.needsRebuild = true;
          this.isDirty = true;
          this.localHeaderOffset = value;
          this.UpdateSize();
        }
      }

      /// <summary>
      /// DiskStart has no setter, so only parsing gives it a value.
      /// </summary>
      public uint? DiskStart {
        get {
          return this.diskStart;
        }
      }

      /// <summary>
      /// Recomputes size as 4, plus 8 per long and 4 for the disk start, and moves dataLength by
      /// the difference. For example, going from 4 to 12 casts the int difference -8 to 65528, and
      /// subtracting that wraps to dataLength + 8. Setting a value to null shrinks both the same
      /// way.
      /// </summary>
      private void UpdateSize() {
        // Calculate data length from the fields set.
        ushort newSize = 4;
        if (this.uncompressedSize != null) {
          newSize += 8;
        }
        if (this.compressedSize != null) {
          newSize += 8;
        }
        if (this.localHeaderOffset != null) {
          newSize += 8;
        }
        if (this.diskStart != null) {
          newSize += 4;
        }
        this.owner.dataLength -= (ushort)(this.size - newSize);
        this.size = newSize;
      }

      /// <summary>
      /// Carries only the two sizes, dropping local header offset and disk start; it returns null
      /// when neither size is set, for example for a field holding only a disk start.
      /// </summary>
      public ZipExtraData.Zip64ExtraField CloneFor(ZipExtraData newOwner) {
        // Calculate data length from the fields set.
        ushort newSize = 4;
        if (this.uncompressedSize != null) {
          newSize += 8;
        }
        if (this.compressedSize != null) {
          newSize += 8;
        }
        if (newSize == 4) {
          return null;
        }
        // The private constructor makes the field dirty with its size already matching, for
        // example 20 with both sizes.
        ZipExtraData.Zip64ExtraField clone = new ZipExtraData.Zip64ExtraField(newOwner, newSize);
        clone.uncompressedSize = this.uncompressedSize;
        clone.compressedSize = this.compressedSize;
        return clone;
      }

      public override void Serialize(byte[] buffer, ref int position) {
        // The write order matches the order the central-header parsing reads in.
        this.offset = position;
        ByteBufferHelper.WriteUInt16(0x0001, buffer, ref position);
        ByteBufferHelper.WriteUInt16((ushort)(this.size - 4), buffer, ref position);
        if (this.uncompressedSize != null) {
          ByteBufferHelper.WriteInt64((long)this.uncompressedSize, buffer, ref position);
        }
        if (this.compressedSize != null) {
          ByteBufferHelper.WriteInt64((long)this.compressedSize, buffer, ref position);
        }
        if (this.localHeaderOffset != null) {
          ByteBufferHelper.WriteInt64((long)this.localHeaderOffset, buffer, ref position);
        }
        if (this.diskStart != null) {
          ByteBufferHelper.WriteUInt32((uint)this.diskStart, buffer, ref position);
        }
        this.isDirty = false;
      }
    }
  }
}
