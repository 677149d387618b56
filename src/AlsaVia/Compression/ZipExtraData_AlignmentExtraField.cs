/*
 * Handles the alignment record (tag 0x5852), whose body is a 4-byte signature optionally followed
 * by inner padding records. A parsed record reports through IsValid whether it matched that
 * layout. Changing EmptySpaceLength resizes both the record and the owner's dataLength.
 */
namespace AlsaVia.Compression {
  internal partial class ZipExtraData {

    public class AlignmentExtraField : ZipExtraData.ExtraFieldBase {
      private const uint Signature = 0x31786252;
      private const ushort PaddingTag = 0x0001;
      private ushort emptySpaceLength;
      private bool isValid;

      /// <summary>
      /// A bare record is 8 bytes, 4 header and 4 signature, with no padding record.
      /// </summary>
      public AlignmentExtraField(ZipExtraData owner)
        : base(owner, 0, 8, true) {
        this.IsValid = true;
      }

      public AlignmentExtraField(ZipExtraData owner, ref int position, ushort length)
        : base(owner, position - 4, (ushort)(length + 4), false) {
        byte[] buffer = owner.data;
        // A wrong signature or a non-padding inner tag returns with IsValid false, which makes
        // ZipExtraData re-read the record as unknown. After the signature, several padding records
        // may follow, and the last one's length is kept.
        while (length >= 4) {
          // The field starts with its signature.
          if (!this.IsValid) {
            if (Signature != ByteBufferHelper.ReadUInt32(buffer, ref position)) {
              return;
            }
            this.IsValid = true;
            length -= 4;
            // A signature-only body (length 4) ends here with no padding.
            if (length < 4) {
              break;
            }
          }

          // Read an inner tag.
          ushort tag;
          ushort len;
          tag = ByteBufferHelper.ReadUInt16(buffer, ref position);
          len = ByteBufferHelper.ReadUInt16(buffer, ref position);
          length -= 4;
          if (len > length) {
            throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Corrupted extra field in ZIP item header.", ArchiveProblemType.CorruptedArchive));
          }
          length -= len;

          switch (tag) {
          case PaddingTag:
            this.emptySpaceLength = len;
            position += len;
            break;
          default:
            this.IsValid = false;
            return;
          }
        }
        // A body that isn't used up exactly throws; for example, 6 bytes leave 2 after the
        // signature.
        if (length != 0) {
          throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Corrupted extra field in ZIP item header.", ArchiveProblemType.CorruptedArchive));
        }
      }

      public bool IsValid {
        get {
          return this.isValid;
        }
        private set {
          this.isValid = value;
        }
      }

      public ushort EmptySpaceLength
      {
        get {
          return this.emptySpaceLength;
        }
        set {
          if (this.emptySpaceLength == value) {
            return;
          }
          // Padding can only be changed in a central header.
          if (!this.owner.header.IsCentralHeader) {
            throw new ZipException("Cannot perform operation. Setting EmptySpaceLength is not valid for local headers.", ArchiveProblemType.InternalError);
          }
          this.owner.needsRebuild = true;
          this.isDirty = true;
          // The inner padding record's 4-byte header exists only while the padding is non-zero. So
          // 0 to 6 grows size by 10, and 8 to 3 shrinks it by 5, with the negative delta wrapping
          // through the ushort cast.
          int delta = value - this.emptySpaceLength;
          if (this.emptySpaceLength == 0) {
            delta += 4;
          } else if (value == 0) {
            delta -= 4;
          }
          this.size += (ushort)delta;
          this.owner.dataLength += (ushort)delta;
          this.emptySpaceLength = value;
        }
      }

      public static ZipExtraData.AlignmentExtraField Create(ZipExtraData owner) {
        // Create a dummy field.
        ZipExtraData.AlignmentExtraField field = new ZipExtraData.AlignmentExtraField(owner);
        // Pads so the 4-byte inner header plus padding make 16 beyond the base: emptySpaceLength 8
        // and size 8 + 4 + 8 = 20.
        field.emptySpaceLength = (ushort)(16 - field.size);
        field.size += (ushort)(4 + field.emptySpaceLength);

        return field;
      }

      public override void Serialize(byte[] buffer, ref int position) {
        this.offset = position;
        ByteBufferHelper.WriteUInt16(0x5852, buffer, ref position);
        ByteBufferHelper.WriteUInt16((ushort)(this.size - 4), buffer, ref position);
        ByteBufferHelper.WriteUInt32(AlignmentExtraField.Signature, buffer, ref position);
        // Mirrors the sizing in EmptySpaceLength: there is no inner record when the padding is 0.
        if (this.EmptySpaceLength > 0) {
          // Write our inner field.
          ByteBufferHelper.WriteUInt16(AlignmentExtraField.PaddingTag, buffer, ref position);
          ByteBufferHelper.WriteUInt16(this.EmptySpaceLength, buffer, ref position); // Length.
          // The padding bytes stay empty.
          position += this.EmptySpaceLength;
        }
        this.isDirty = false;
      }
    }
  }
}
