/*
 * Parses the strong encryption header record (tag 0x0017) into an algorithm, a bit length and
 * flags. The certificate bytes after the fixed part are skipped when reading and kept byte for
 * byte when writing.
 */
namespace AlsaVia.Compression {
  internal partial class ZipExtraData {

    public class StrongEncryptionExtraField : ZipExtraData.ExtraFieldBase {
      private EncryptionAlgorithm algorithm;
      private GeneralPurposeFlags flags;
      private int bitLength;

      private StrongEncryptionExtraField(ZipExtraData owner, ushort size)
        : base(owner, 0, size, true) {
      }

      public StrongEncryptionExtraField(ZipExtraData owner, ref int position, ushort length)
        : base(owner, position - 4, (ushort)(length + 4), false) {
        // The 8 parsed body bytes are 2 format, 2 encryption id, 2 bit length and 2 flags.
        if (length < 8) {
          throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Corrupted extra field in ZIP item header.", ArchiveProblemType.CorruptedArchive));
        }
        byte[] buffer = owner.data;
        // The format value is read only to advance position.
        ByteBufferHelper.ReadUInt16(buffer, ref position); // Format.
        ushort encryption = ByteBufferHelper.ReadUInt16(buffer, ref position);
        // The id is matched against the ZipErrorCode members ErrorFive, ErrorSix and ErrorSeven;
        // any other id gives Unknown.
        switch ((ZipErrorCode)encryption) {
        case ZipErrorCode.ErrorFive:
          this.Algorithm = EncryptionAlgorithm.Aes128;
          break;
        case ZipErrorCode.ErrorSix:
          this.Algorithm = EncryptionAlgorithm.Aes192;
          break;
        case ZipErrorCode.ErrorSeven:
          this.Algorithm = EncryptionAlgorithm.Aes256;
          break;
        default:
          this.Algorithm = EncryptionAlgorithm.Unknown;
          break;
        }
        this.BitLength = ByteBufferHelper.ReadUInt16(buffer, ref position);
        this.Flags = (GeneralPurposeFlags)ByteBufferHelper.ReadUInt16(buffer, ref position);
        // The remaining certificate data is ignored.
        position += length - 8;
      }

      public EncryptionAlgorithm Algorithm {
        get {
          return this.algorithm;
        }
        private set {
          this.algorithm = value;
        }
      }

      public GeneralPurposeFlags Flags {
        get {
          return this.flags;
        }
        private set {
          this.flags = value;
        }
      }

      public int BitLength {
        get {
          return this.bitLength;
        }
        private set {
          this.bitLength = value;
        }
      }

      public override void Serialize(byte[] buffer, ref int position) {
        // The 12 fixed bytes are the 4-byte header plus four 2-byte values; the rest is copied
        // from the old offset before offset is reassigned.
        if (this.owner.data.Length >= this.offset + this.size) {
          // Copy ignored data from the original field.
          System.Array.Copy(this.owner.data, this.offset + 4 + 2 + 2 + 4, buffer, position + 4 + 2 + 2 + 4, this.size - (4 + 2 + 2 + 4));
        }
        this.offset = position;
        ByteBufferHelper.WriteUInt16(0x0017, buffer, ref position);
        ByteBufferHelper.WriteUInt16((ushort)(this.size - 4), buffer, ref position);
        ByteBufferHelper.WriteUInt16(0x0002, buffer, ref position); // Format.
        // The algorithm is written as its EncryptionAlgorithm value cast to ushort.
        ByteBufferHelper.WriteUInt16((ushort)this.Algorithm, buffer, ref position);
        ByteBufferHelper.WriteUInt16((ushort)this.BitLength, buffer, ref position);
        ByteBufferHelper.WriteUInt16((ushort)this.Flags, buffer, ref position);
        // The remaining certificate data was copied above.
        position = this.offset + this.size;
        this.isDirty = false;
      }
    }
  }
}
