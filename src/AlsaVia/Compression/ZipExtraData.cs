/*
 * Parses and rebuilds the extra-field block of a ZIP item header. The reading constructor walks
 * the raw bytes as tag/length records. It hands the six recognised tags to nested field classes,
 * which parse in place from the shared data array, and wraps every other record as an unknown
 * field. Edits keep dataLength equal to the sum of field sizes and set needsRebuild. WriteTo then
 * writes data unchanged, or regenerates it first by serialising dirty fields and raw-copying the
 * rest.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace AlsaVia.Compression {
  internal partial class ZipExtraData {

    // General ZIP Extra Field tags.
    // http://www.info-zip.org/doc/appnote-iz-latest.zip - APPENDIX - Extensible data fields
    private const ushort Zip64Tag = 0x0001;  // 64-bit sizes (used by ZIP64)
    private const ushort NtfsTag = 0x000A;  // NTFS date and time
    private const ushort AesTag = 0x9901;  // AES
    private const ushort AsiUnixTag = 0x756E;  // ASi Unix
    private const ushort AlignmentTag = 0x5852;  // Alignment
    private const ushort StrongEncryptionTag = 0x0017;  // Strong Encryption Header

    /// <summary>
    /// Supplies IsCentralHeader, NameEncoding and the 32-bit header values whose max-value markers
    /// steer Zip64 parsing; several field setters consult it before allowing an edit.
    /// </summary>
    private IZipHeaderFields header;
    private byte[] data;
    /// <summary>
    /// Must equal the sum of every field's size, because Rebuild allocates exactly this many bytes:
    /// too small and a field writes past the end, too large and the block ends in zero bytes.
    /// </summary>
    private ushort dataLength;
    private bool needsRebuild;

    private List<UnknownExtraField> unknownFields;
    /// <summary>
    /// Fixed slots are 0 AES, 1 NTFS, 2 Zip64, 3 ASi Unix, 4 alignment and 5 strong encryption, and
    /// Rebuild writes them in that order.
    /// </summary>
    private ExtraFieldBase[] knownFields;

    private ZipExtraData(IZipHeaderFields headerFields, ushort length) {
      this.header = headerFields;
      this.dataLength = length;
      this.data = new byte[length];
      this.unknownFields = new List<UnknownExtraField>();
      this.knownFields = new ExtraFieldBase[6];
    }

    public ZipExtraData(IZipHeaderFields headerFields)
      : this(headerFields, 0) {
    }

    public ZipExtraData(IZipHeaderFields headerFields, ArchiveStream stream, ushort length)
      : this(headerFields, length) {
      if (length == 0) {
        return;
      }
      stream.Read(data, 0, length);
      int position = 0;
      // The while statement will move our position with at least 4 (minimum possible length of the field).
      while (position < length) {
        // Each record needs at least its 4-byte tag/length header; for example, 3 leftover bytes
        // at the end of a 20-byte block throw here.
        if (position + 4 > length) {
          throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Corrupted extra field in ZIP item header.", ArchiveProblemType.CorruptedArchive));
        }

        ushort tag;
        ushort len;
        tag = ByteBufferHelper.ReadUInt16(data, ref position);
        len = ByteBufferHelper.ReadUInt16(data, ref position);
        // Once the declared body is known to fit, field constructors can read it directly; the
        // loop relies on each of them leaving position at the next record's header.
        if (position + len > length) {
          throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Corrupted extra field in ZIP item header.", ArchiveProblemType.CorruptedArchive));
        }

        // A second record with an already-seen known tag replaces the earlier one in its slot.
        switch (tag) {
        case StrongEncryptionTag:
          StrongEncryptionField = new StrongEncryptionExtraField(this, ref position, len);
          break;
        case NtfsTag:
          NtfsField = new NtfsTimesExtraField(this, ref position, len);
          break;
        case Zip64Tag:
          Zip64Field = new Zip64ExtraField(this, ref position, len);
          break;
        case AesTag:
          AesField = new AesExtraField(this, ref position, len);
          break;
        case AsiUnixTag:
          // Gets the byte count left after this record's header, which it uses to decide whether
          // it may read 4 bytes beyond len.
          UnixField = new AsiUnixExtraField(this, ref position, len, (int)(length - position));
          break;
        case AlignmentTag: {
            int oldPosition = position;
            AlignmentField = new AlignmentExtraField(this, ref position, len);
            // An alignment record that fails its signature or inner-tag check is kept verbatim as
            // an unknown record; position is rewound because the failed parse may have stopped
            // part-way through the body.
            if (!AlignmentField.IsValid) {
              AlignmentField = null;
              position = oldPosition;
              // The field will be added to the field list.
              unknownFields.Add(new UnknownExtraField(this, ref position, len));
            }
          }
          break;
        default: {
            unknownFields.Add(new UnknownExtraField(this, ref position, len));
          }
          break;
        }
      }
    }

    /// <summary>
    /// The getters return null for an empty slot; the setters do not touch dataLength or
    /// needsRebuild, which the Add, Set, Copy and Clone methods adjust themselves.
    /// </summary>
    public ZipExtraData.AesExtraField AesField {
      get {
        return knownFields[0] as ZipExtraData.AesExtraField;
      }
      set {
        knownFields[0] = value;
      }
    }

    public ZipExtraData.NtfsTimesExtraField NtfsField {
      get {
        return knownFields[1] as ZipExtraData.NtfsTimesExtraField;
      }
      set {
        knownFields[1] = value;
      }
    }

    public ZipExtraData.Zip64ExtraField Zip64Field {
      get {
        return knownFields[2] as ZipExtraData.Zip64ExtraField;
      }
      set {
        knownFields[2] = value;
      }
    }

    public ZipExtraData.AsiUnixExtraField UnixField {
      get {
        return knownFields[3] as ZipExtraData.AsiUnixExtraField;
      }
      set {
        knownFields[3] = value;
      }
    }

    public ZipExtraData.AlignmentExtraField AlignmentField {
      get {
        return knownFields[4] as ZipExtraData.AlignmentExtraField;
      }
      set {
        knownFields[4] = value;
      }
    }

    public ZipExtraData.StrongEncryptionExtraField StrongEncryptionField {
      get {
        return knownFields[5] as ZipExtraData.StrongEncryptionExtraField;
      }
      set {
        knownFields[5] = value;
      }
    }

    public ushort DataLength {
      get {
        return dataLength;
      }
    }

    /// <summary>
    /// Non-dirty fields are copied from their old offsets and dirty ones re-serialised into a fresh
    /// zero-filled buffer. Every field still reads from the old data during the loop, so data is
    /// swapped only at the end, by which time each field's offset points into the new buffer.
    /// </summary>
    private void Rebuild() {
      if (!this.needsRebuild) {
        return;
      }
      this.needsRebuild = false;

      byte[] buffer = new byte[this.dataLength];
      int position = 0;
      for (int i = 0; i < this.knownFields.Length; i++) {
        if (knownFields[i] != null) {
          if (knownFields[i].isDirty) {
            knownFields[i].Serialize(buffer, ref position);
          } else {
            knownFields[i].CopyRaw(buffer, ref position);
          }
        }
      }
      // Unknown records always follow the known ones, so a rebuild can reorder records relative to
      // the parsed input.
      for (int i = 0; i < unknownFields.Count; i++) {
        unknownFields[i].CopyRaw(buffer, ref position);
      }

      this.data = buffer;
    }

    /// <summary>
    /// With no pending change, the bytes are written exactly as they were read.
    /// </summary>
    public void WriteTo(ArchiveStream stream) {
      this.Rebuild();
      stream.Write(this.data, 0, this.data.Length);
    }

    /// <summary>
    /// Only Zip64 sizes, a new AES field built from the original's values and, on request, a new
    /// alignment field carry over; NTFS, ASi Unix, strong-encryption and unknown records are not
    /// copied. The clone starts at dataLength 0, so each added field's size is counted here.
    /// </summary>
    public ZipExtraData Clone(IZipHeaderFields headerFields, bool addAlignment) {
      ZipExtraData clone = new ZipExtraData(headerFields, 0);

      // Store unaffected fields from the original field list.

      if (this.Zip64Field != null) {
        clone.Zip64Field = this.Zip64Field.CloneFor(clone);
        // CloneFor returns null when neither size is set, and then no Zip64 record is written.
        if (clone.Zip64Field != null) {
          clone.dataLength += clone.Zip64Field.size;
          clone.needsRebuild = true;
        }
      }

      if (this.AesField != null) {
        // The clone gets its own AES field built from the original's values.
        ZipExtraData.AesExtraField aes = this.AesField;
        // A new field has the 11-byte size and an empty owner buffer, so none of the original's
        // trailing bytes survive.
        clone.AesField = new ZipExtraData.AesExtraField(clone, aes.Algorithm2, aes.VersionNumber, aes.Compression);
        clone.dataLength += clone.AesField.size;
        clone.needsRebuild = true;
      }

      // Create required fields.

      if (addAlignment) {
        clone.AlignmentField = ZipExtraData.AlignmentExtraField.Create(clone);
        clone.dataLength += clone.AlignmentField.size;
        clone.needsRebuild = true;
      }

      return clone;
    }

    /// <summary>
    /// The current AES field's size comes out of dataLength before the new one's is added.
    /// </summary>
    public void CopyAesField(ZipExtraData source) {
      if (this.AesField != null) {
        this.dataLength -= this.AesField.size;
      }
      if (source.AesField != null) {
        ZipExtraData.AesExtraField aes = source.AesField;
        this.AesField = new ZipExtraData.AesExtraField(this, aes.Algorithm2, aes.VersionNumber, aes.Compression);
        this.dataLength += this.AesField.size;
      }
      this.needsRebuild = true;
    }

    /// <summary>
    /// Each Add method installs a new dirty field, grows dataLength by its size and marks the block
    /// for rebuild; for example, AddNtfsField adds 36 bytes and AddZip64Field adds 4.
    /// </summary>
    public void AddNtfsField() {
      this.NtfsField = new ZipExtraData.NtfsTimesExtraField(this);
      this.dataLength += this.NtfsField.size;

      this.needsRebuild = true;
    }

    public void AddZip64Field() {
      this.Zip64Field = new ZipExtraData.Zip64ExtraField(this);
      this.dataLength += this.Zip64Field.size;

      this.needsRebuild = true;
    }

    public void AddAlignmentField() {
      this.AlignmentField = ZipExtraData.AlignmentExtraField.Create(this);
      this.dataLength += this.AlignmentField.size;

      this.needsRebuild = true;
    }

    /// <summary>
    /// Subtracts the field's current size, which already reflects any EmptySpaceLength change.
    /// </summary>
    public void RemoveAlignmentField() {
      this.dataLength -= this.AlignmentField.size;

      this.AlignmentField = null;

      this.needsRebuild = true;
    }

    /// <summary>
    /// Zip20 gets no AES record, and the block is left unchanged.
    /// </summary>
    public void SetAesField(EncryptionAlgorithm algorithm, int version, CompressionMethod compression) {
      if (algorithm == EncryptionAlgorithm.Zip20) {
        return;
      }
      this.AesField = new ZipExtraData.AesExtraField(this, algorithm, version, compression);
      this.dataLength += this.AesField.size;

      this.needsRebuild = true;
    }

    /// <summary>
    /// offset points at the record's 4-byte tag/length header inside owner.data, and size counts
    /// that header too (body length + 4); isDirty decides whether Rebuild calls Serialize or
    /// CopyRaw.
    /// </summary>
    public abstract class ExtraFieldBase {
      protected ZipExtraData owner;
      public int offset;
      public ushort size;
      public bool isDirty;

      public abstract void Serialize(byte[] buffer, ref int position);

      public ExtraFieldBase(ZipExtraData owner, int offset, ushort size, bool isDirty) {
        this.owner = owner;
        this.offset = offset;
        this.size = size;
        this.isDirty = isDirty;
      }

      /// <summary>
      /// After copying, offset is moved to the new position, so it stays valid once Rebuild swaps
      /// in the new buffer.
      /// </summary>
      public virtual void CopyRaw(byte[] buffer, ref int position) {
        Array.Copy(this.owner.data, this.offset, buffer, position, this.size);
        this.offset = position;
        position += this.size;
      }
    }

    /// <summary>
    /// The caller has already read the tag and length, hence offset position - 4 and size length +
    /// 4; the constructor only skips the body.
    /// </summary>
    public class UnknownExtraField : ZipExtraData.ExtraFieldBase {
      public UnknownExtraField(ZipExtraData owner, ref int position, ushort length)
        : base(owner, position - 4, (ushort)(length + 4), false) {
        position += length;
      }

      /// <summary>
      /// Unknown records are never dirty, so Rebuild only reaches CopyRaw for them.
      /// </summary>
      public override void Serialize(byte[] buffer, ref int position) {
        throw new ZipException("Cannot perform operation on FieldUnknown.", ArchiveProblemType.InternalError);
      }
    }
  }
}
