/*
 * Reads and writes the AES record (tag 0x9901), made up of a version, a vendor id, a strength byte
 * mapped to an AES key size, and a compression method value. A parsed record is only re-serialised
 * after it becomes dirty; otherwise its bytes are copied raw.
 */
namespace AlsaVia.Compression {
  internal partial class ZipExtraData {

    public class AesExtraField : ZipExtraData.ExtraFieldBase {
      private const ushort VendorId = 0x4541;
      private ushort versionNumber;
      private EncryptionAlgorithm algorithm;
      private CompressionMethod compression;

      private AesExtraField(ZipExtraData owner, ushort size)
        : base(owner, 0, size, true) {
      }

      /// <summary>
      /// A new record is 11 bytes: 4 header, 2 version, 2 vendor id, 1 strength and 2 compression.
      /// </summary>
      public AesExtraField(ZipExtraData owner, EncryptionAlgorithm algorithm, int version, CompressionMethod compression)
        : this(owner, 4 + 4 + 3) {
        this.algorithm = algorithm;
        this.versionNumber = (ushort)version;
        this.compression = compression;
      }

      public AesExtraField(ZipExtraData owner, ref int position, ushort length)
        : base(owner, position - 4, (ushort)(length + 4), false) {
        // The 7 body bytes parsed below must exist; any further bytes are skipped and survive only
        // through CopyRaw or Serialize's tail copy.
        if (length < 7) {
          throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Corrupted extra field in ZIP item header.", ArchiveProblemType.CorruptedArchive));
        }
        byte[] buffer = owner.data;
        this.versionNumber = ByteBufferHelper.ReadUInt16(buffer, ref position);
        ushort tag = ByteBufferHelper.ReadUInt16(buffer, ref position);
        byte strength = buffer[position++];
        // With a different vendor id, algorithm keeps its default value; a strength outside 1–3
        // gives Unknown.
        if (tag == AesExtraField.VendorId) {
          switch (strength) {
          case 1:
            this.algorithm = EncryptionAlgorithm.Aes128;
            break;
          case 2:
            this.algorithm = EncryptionAlgorithm.Aes192;
            break;
          case 3:
            this.algorithm = EncryptionAlgorithm.Aes256;
            break;
          default:
            this.algorithm = EncryptionAlgorithm.Unknown;
            break;
          }
        }
        this.compression = (CompressionMethod)ByteBufferHelper.ReadUInt16(buffer, ref position);
        // Moves past bytes after the 7 parsed ones; for example, a length of 9 skips 2.
        position += length - 7;
      }

      public ushort VersionNumber {
        get {
          return this.versionNumber;
        }
      }

      public EncryptionAlgorithm Algorithm2 {
        get {
          return this.algorithm;
        }
      }

      public CompressionMethod Compression {
        get {
          return this.compression;
        }
      }

      public override void Serialize(byte[] buffer, ref int position) {
        // Bytes past the first 11 are copied from the old location, which has to happen before
        // offset is overwritten; a new 11-byte record copies nothing.
        if (this.owner.data.Length >= this.offset + this.size) {
          // Save ignored data from the original field.
          System.Array.Copy(this.owner.data, this.offset + 4 + 4 + 3, buffer, position + 4 + 4 + 3, this.size - (4 + 4 + 3));
        }
        this.offset = position;

        ByteBufferHelper.WriteUInt16(0x9901 /* 39169 */, buffer, ref position);
        ByteBufferHelper.WriteUInt16((ushort)(this.size - 4), buffer, ref position);
        ByteBufferHelper.WriteUInt16((ushort)this.versionNumber, buffer, ref position);
        switch (this.algorithm) {
        case EncryptionAlgorithm.Aes128:
          ByteBufferHelper.WriteUInt16(AesExtraField.VendorId, buffer, ref position);
          buffer[position++] = 0x01;
          break;
        case EncryptionAlgorithm.Aes192:
          ByteBufferHelper.WriteUInt16(AesExtraField.VendorId, buffer, ref position);
          buffer[position++] = 0x02;
          break;
        case EncryptionAlgorithm.Aes256:
          ByteBufferHelper.WriteUInt16(AesExtraField.VendorId, buffer, ref position);
          buffer[position++] = 0x03;
          break;
        // Zip20 writes no vendor id or strength, but the final reset still advances position by
        // the full size.
        case EncryptionAlgorithm.Zip20:
          break;
        // Unknown, for example one carried over from a parsed record by Clone or CopyAesField,
        // throws here when the block is rebuilt.
        default:
          throw new ZipException("Cannot perform operation. Invalid encryption algorithm.", ArchiveProblemType.InternalError);
        }
        ByteBufferHelper.WriteUInt16((ushort)this.compression, buffer, ref position);

        // Jumps past any copied trailing bytes, so the next record starts at offset + size
        // whatever was written.
        position = this.offset + this.size;
        this.isDirty = false;
      }
    }
  }
}
