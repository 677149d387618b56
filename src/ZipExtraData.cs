/*
 * Reads, edits and rewrites the extra-data block of a ZIP entry header. The block is a run of
 * records, each led by a 2-byte id and a 2-byte size. The stream constructor reads the raw block
 * into buffer. It parses known ids into five fixed slots and all other ids into a list of unknown
 * records, and each record remembers its Offset and Size within buffer. Edits mark a record
 * IsModified, set the owner's isDirty and keep length equal to the sum of record sizes. WriteTo
 * calls Rebuild, which serializes modified records and copies the others raw into a new buffer,
 * then writes that buffer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AlsaVia.IO.Compression;

internal class ZipExtraData
{
    private const ushort Zip64FieldId = 0x0001;
    
    private const ushort NtfsFieldId = 0x000A;
    private const ushort AesFieldId = 0x9901;
    private const ushort UnixFieldId = 0x756E;
    private const ushort PaddingFieldId = 0x5852;
    
    /// <summary>
    /// Entry header that owns the block. Its ___ddPKM flag and its value fields decide how the
    /// Zip64, alignment and NTFS records parse and which edits they allow. Its ___ddH4E encoding
    /// sizes and encodes the Unix link text.
    /// </summary>
    private ___ddZJM header = null;
    
    /// <summary>
    /// Raw bytes of the block as last read or rebuilt. Every unmodified record's CopyRaw reads from
    /// here at its own Offset, so those Offsets must point into this array.
    /// </summary>
    private byte[] buffer = null;
    /// <summary>
    /// Byte count that the next Rebuild allocates. Every method that adds, removes or resizes a
    /// record adjusts it, because Rebuild writes all records into an array of exactly this size.
    /// </summary>
    private ushort length = 0;
    
    /// <summary>
    /// Set by any edit. While it is false Rebuild does nothing, so WriteTo writes the buffer
    /// exactly as it was read.
    /// </summary>
    private bool isDirty = false;
    
    /// <summary>
    /// Holds records with ids this class does not parse, plus alignment records that fail
    /// validation. Rebuild writes them after all known records, in the order they were read.
    /// </summary>
    private List<UnknownExtraField> unknownFields = null;
    
    /// <summary>
    /// Five slots in the fixed order Rebuild writes them: 0 AES, 1 NTFS, 2 Zip64, 3 Unix, 4
    /// alignment. The typed properties below read and write these slots.
    /// </summary>
    private ExtraFieldBase[] fields = null;
    
    /// <summary>
    /// The getter returns null when the slot is empty. The setter does not touch length or isDirty,
    /// so code that adds or drops a record must adjust those itself, as the Add methods do.
    /// </summary>
    public AesExtraField AesField
    {
        get { return fields[0] as AesExtraField; }
        set { fields[0] = value; }
    }
    
    public NtfsTimesExtraField NtfsField
    {
        get { return fields[1] as NtfsTimesExtraField; }
        set { fields[1] = value; }
    }
    
    public Zip64ExtraField Zip64Field
    {
        get { return fields[2] as Zip64ExtraField; }
        set { fields[2] = value; }
    }
    
    public AsiUnixExtraField UnixField
    {
        get { return fields[3] as AsiUnixExtraField; }
        set { fields[3] = value; }
    }
    
    public AlignmentExtraField AlignmentField
    {
        get { return fields[4] as AlignmentExtraField; }
        set { fields[4] = value; }
    }
    
    /// <summary>
    /// Size of the block as WriteTo will write it, including edits that are not yet rebuilt.
    /// </summary>
    public ushort DataLength
    {
        get { return length; }
    }
    
    /// <summary>
    /// Allocates buffer at the declared size so the parsing constructor can fill it. The
    /// empty-block constructor passes zero, which gives a zero-length buffer and zero length.
    /// </summary>
    private ZipExtraData(___ddZJM header, ushort size)
    {
        this.header = header;
        this.length = size;
        this.buffer = new byte[size];
        
        this.unknownFields = new List<UnknownExtraField>();
        
        this.fields = new ExtraFieldBase[5];
    }

    public ZipExtraData(___ddZJM header) : this(header, 0) { }

    public ZipExtraData(___ddZJM header, ___ddSZK stream, ushort size) : this(header, size)
    {
        // An empty block leaves every slot null and adds no unknown records.
        if (size == 0) return;
        
        // The whole block is read before parsing, so records can keep their positions in buffer
        // for raw copying later.
        stream.Read(buffer, 0, size);
        
        Int32 offset = 0;
        // Each pass consumes one record: a 4-byte header of id and size, after which the field
        // constructor moves offset past that record's data. Example: a 24-byte block holding a
        // Zip64 record with 16 data bytes (20 in all) and one empty 4-byte record ends after two
        // passes at offset 24.
        while (offset < size)
        {
            // Fewer than 4 bytes left cannot hold a record header, so stray trailing bytes mark
            // the block as corrupted.
            if (offset + 4 > size) throw new ZipException("Invalid or corrupted ZIP archive.",
                                                        new ZipException("Corrupted extra field in ZIP item header.",
                                                                         ArchiveProblemType.CorruptedArchive));
            
            ushort fieldId = ___ddVXK.___ddTSE(buffer, ref offset);
            ushort fieldSize = ___ddVXK.___ddTSE(buffer, ref offset);
            
            // The data must fit inside the block. This check lets field constructors read
            // fieldSize bytes without checking against the block end themselves.
            if (offset + fieldSize > size) throw new ZipException("Invalid or corrupted ZIP archive.",
                                                               new ZipException("Corrupted extra field in ZIP item header.",
                                                                                ArchiveProblemType.CorruptedArchive));
            
            // Constructors receive offset already past the header and set their own Offset to
            // offset - 4 and Size to fieldSize + 4, so each record covers its header too. A
            // repeated known id overwrites its slot with the later record.
            switch (fieldId)
            {
                case 0x0001: Zip64Field = new Zip64ExtraField(this, ref offset, fieldSize); break;
                case 0x000A: NtfsField = new NtfsTimesExtraField(this, ref offset, fieldSize); break;
                case 0x9901: AesField = new AesExtraField(this, ref offset, fieldSize); break;
                // The Unix record also receives the byte count left after its own header. Its
                // constructor uses that count to decide whether it may claim bytes beyond the
                // declared size.
                case 0x756E: UnixField = new AsiUnixExtraField(this, ref offset, fieldSize, size - offset); break;
                case 0x5852:
                    // Saves the data start, so a record that fails the signature or tag checks can
                    // be reparsed from the same point as an unknown record.
                    Int32 start = offset;
                    AlignmentField = new AlignmentExtraField(this, ref offset, fieldSize);
                    // Inside this loop, continue and break both move on to the next record. A
                    // valid alignment record stays in its slot.
                    if (AlignmentField.IsValid) continue;
                    AlignmentField = null;
                    offset = start;
                    unknownFields.Add(new UnknownExtraField(this, ref offset, fieldSize));
                    break;
                default:    unknownFields.Add(new UnknownExtraField(this, ref offset, fieldSize)); break;
            }
        }
    }
    
    /// <summary>
    /// Modified records are written by Serialize and the others are copied from the old buffer.
    /// Both paths set each record's Offset to its new place in result. The old buffer must stay in
    /// place until both loops end, because CopyRaw reads from it.
    /// </summary>
    private void Rebuild()
    {
        // Clearing the flag first means a second call with no new edits returns at once.
        if (isDirty) isDirty = false;
        else return;
        
        
        // The array is sized from length, so length must equal the sum of the Sizes of all slotted
        // and unknown records for the layout to fit.
        byte[] result = new byte[length];
        
        Int32 offset = 0;
        for (Int32 i = 0; i < fields.Length; ++i)
            if (fields[i] != null)
            {
                if (fields[i].IsModified) fields[i].Serialize(result, ref offset);
                else fields[i].CopyRaw(result, ref offset);
            }

        for (Int32 i = 0; i < unknownFields.Count; ++i) unknownFields[i].CopyRaw(result, ref offset);
        
        
        // Swapping in the new array keeps the Offsets just set by Serialize and CopyRaw valid for
        // later raw copies.
        buffer = result;
    }
    
    public void WriteTo(___ddSZK stream)
    {
        // Rebuilds first so pending edits reach the stream. With no edits, the bytes written match
        // those read.
        Rebuild();
        
        stream.Write(buffer, 0, buffer.Length);
    }
    
    
    /// <summary>
    /// This builds a fresh block for another header. Only the sizes part of the large-size record
    /// carries over, and it is dropped when no size is set. The encryption record is copied.
    /// </summary>
    public ZipExtraData Clone(___ddZJM header, Boolean addPadding)
    {
        // Starts from an empty block with length zero. Each added record adds its Size and sets
        // isDirty, so the new block is serialized on its first WriteTo rather than copied from its
        // empty buffer.
        ZipExtraData result = new ZipExtraData(header, 0);
        
        if (Zip64Field != null)
        {
            // CloneFor returns null when neither size is set, so the check below leaves length
            // unchanged in that case.
            result.Zip64Field = Zip64Field.CloneFor(result);
            if (result.Zip64Field != null)
            {
                result.length += result.Zip64Field.Size;
                result.isDirty = true;
            }
        }
        
        if (AesField != null)
        {
            AesExtraField aes = AesField;
            // The new record carries the algorithm, version and compression method. It is built as
            // modified, so it is serialized rather than copied from this block's buffer.
            result.AesField = new AesExtraField(result, aes.Algorithm, aes.VersionNumber, aes.Compression);
            result.length += result.AesField.Size;
            result.isDirty = true;
        }
        
        if (addPadding)
        {
            // Create yields a 20-byte record, so length grows by 20.
            result.AlignmentField = AlignmentExtraField.Create(result);
            result.length += result.AlignmentField.Size;
            result.isDirty = true;
        }
        
        return result;
    }
    
    public void CopyAesField(ZipExtraData source)
    {
        // length first loses the current AES record's size, then gains the copy's size when the
        // source has one.
        if (AesField != null) length -= AesField.Size;
        
        if (source.AesField != null)
        {
            AesExtraField aes = source.AesField;
            AesField = new AesExtraField(this, aes.Algorithm, aes.VersionNumber, aes.Compression);
            length += AesField.Size;
        }
        
        isDirty = true;
    }
    
    public void AddNtfsField()
    {
        // A new NTFS record is 36 bytes and has all three times present but unset, so they are
        // written as zeros until they are given values.
        NtfsField = new NtfsTimesExtraField(this);
        length += NtfsField.Size;
        isDirty = true;
    }
    
    public void AddZip64Field()
    {
        // A new Zip64 record starts as a bare 4-byte header. The size setters then grow it by 8
        // per value set and adjust length through UpdateSize.
        Zip64Field = new Zip64ExtraField(this);
        length += Zip64Field.Size;
        isDirty = true;
    }
    
    public void AddAlignmentField()
    {
        // Create yields a 20-byte record, so length grows by 20.
        AlignmentField = AlignmentExtraField.Create(this);
        length += AlignmentField.Size;
        isDirty = true;
    }
    
    public void RemoveAlignmentField()
    {
        // An alignment record must be present, since its Size is read before the slot is cleared.
        length -= AlignmentField.Size;
        AlignmentField = null;
        isDirty = true;
    }
    
    public void SetAesField(EncryptionAlgorithm algorithm, Int32 version, CompressionMethod method)
    {
        // Zip20 leaves the block unchanged: no AES record is added.
        if (algorithm == EncryptionAlgorithm.Zip20) return;
        
        AesField = new AesExtraField(this, algorithm, version, method);
        length += AesField.Size;
        
        isDirty = true;
    }


    /// <summary>
    /// Common part of every record. Offset is where the record's 4-byte header starts in the
    /// owner's buffer, and Size counts the header plus the data, so CopyRaw can move the whole
    /// record. IsModified chooses between Serialize and CopyRaw during Rebuild, and each Serialize
    /// shown clears it.
    /// </summary>
    public abstract class ExtraFieldBase
    {
        protected ZipExtraData Owner = null;
        public Int32 Offset = 0;
        public ushort Size = 0;
        public Boolean IsModified = false;
        
        public ExtraFieldBase(ZipExtraData owner, Int32 offset, ushort size, Boolean isModified)
        {
            this.Owner = owner;
            this.Offset = offset;
            this.Size = size;
            this.IsModified = isModified;
        }
        
        public abstract void Serialize(byte[] data, ref Int32 offset);
        
        public virtual void CopyRaw(byte[] data, ref Int32 offset)
        {
            // Copies Size bytes from the owner's current buffer, then records the new position.
            // The next Rebuild reads from the rebuilt buffer, so the record must be found there.
            Array.Copy(Owner.buffer, this.Offset, data, offset, this.Size);
            this.Offset = offset;
            offset += this.Size;
        }
    }

    /// <summary>
    /// Kept only as raw bytes. It is built with IsModified false so Rebuild copies it, and its
    /// Serialize throws.
    /// </summary>
    public class UnknownExtraField : ExtraFieldBase
    {
        /// <summary>
        /// Offset is moved back 4 to include the header already read. offset then skips the data,
        /// so the caller's loop lands on the next record.
        /// </summary>
        public UnknownExtraField(ZipExtraData owner, ref Int32 offset, ushort size) : base(owner, offset - 4, (ushort)(size + 4), false)
        {
            offset += size;
        }

        public override void Serialize(byte[] data, ref Int32 offset)
        {
            throw new ZipException("Cannot perform operation on FieldUnknown.", ArchiveProblemType.InternalError);
        }
    }

    public class Zip64ExtraField : ExtraFieldBase
    {
        /// <summary>
        /// A null value means it is absent from the record. Each present value adds 8 bytes (4 for
        /// the disk number) to the 4-byte header.
        /// </summary>
        Int64? uncompressedSize = null;
        Int64? compressedSize = null;
        Int64? headerOffset = null;
        UInt32? diskNumber = null;
        
        public Int64? UncompressedSize
        {
            get { return uncompressedSize; }
            // Setting any value, null included, marks the record and the block for rebuilding and
            // resizes both through UpdateSize.
            set { this.IsModified = this.Owner.isDirty = true; uncompressedSize = value; UpdateSize(); }
        }
        
        public Int64? CompressedSize
        {
            get { return compressedSize; }
            set { this.IsModified = this.Owner.isDirty = true; compressedSize = value; UpdateSize(); }
        }
        
        public Int64? LocalHeaderOffset
        {
            get { return headerOffset; }
            set { this.IsModified = this.Owner.isDirty = true; headerOffset = value; UpdateSize(); }
        }
        
        public UInt32? DiskStart
        {
            get { return diskNumber; }
        }
        
        /// <summary>
        /// Recomputes the record size from the present values and shifts the owner's length by the
        /// difference. Example: a 12-byte record holding only the uncompressed size gains the
        /// compressed size, becomes 20 bytes, and length grows by 8.
        /// </summary>
        private void UpdateSize()
        {
            ushort result = 4;
            
            if (uncompressedSize != null) result += 8;
            if (compressedSize != null) result += 8;
            if (headerOffset != null) result += 8;
            if (diskNumber != null) result += 4;
            
            // Adjusting by the old Size before overwriting it keeps length equal to the sum of all
            // record sizes.
            this.Owner.length = (ushort)(this.Owner.length - this.Size + result);
            this.Size = result;
        }
        
        /// <summary>
        /// Lets CloneFor start with a Size that already counts its values. The record is built as
        /// modified, so it is serialized.
        /// </summary>
        private Zip64ExtraField(ZipExtraData owner, ushort size) : base(owner, 0, size, true) { }
        
        public Zip64ExtraField(ZipExtraData owner) : this(owner, 4) { }


        /// <summary>
        /// Which values the data holds depends on the header. With ___ddPKM set, lengths 28, 24 and
        /// 4 have fixed layouts, and any other length is read value by value for each header field
        /// at its maximum. Without it, only lengths 16 and 8 are accepted. Any data left unread
        /// ends in the corruption error.
        /// </summary>
        public Zip64ExtraField(ZipExtraData owner, ref Int32 offset, ushort size) : base(owner, offset - 4, (ushort)(size + 4), false)
        {
            ___ddZJM entryHeader = owner.header;
            // Zero data bytes leave every value null, and the record keeps its 4-byte Size.
            if (size == 0) return;
            
            byte[] data = owner.buffer;
            
            if (entryHeader.___ddPKM)
            {
                if (size == 28)
                {
                    uncompressedSize = ___ddVXK.___ddB5B(data, ref offset);
                    compressedSize = ___ddVXK.___ddB5B(data, ref offset);
                    headerOffset = ___ddVXK.___ddB5B(data, ref offset);
                    diskNumber = ___ddVXK.___ddCRE(data, ref offset);
                    return;
                }
                else if (size == 24)
                {
                    uncompressedSize = ___ddVXK.___ddB5B(data, ref offset);
                    compressedSize = ___ddVXK.___ddB5B(data, ref offset);
                    headerOffset = ___ddVXK.___ddB5B(data, ref offset);
                    return;
                }
                else if (size == 4)
                {
                    diskNumber = ___ddVXK.___ddCRE(data, ref offset);
                    return;
                }
                else
                {
                    // A header field at its maximum means the real value sits here, in the order
                    // uncompressed, compressed, offset, disk. size counts down so that leftovers
                    // are caught at the end. Example: size 16 with ___ddSBM and ___ddQEM at
                    // maximum reads the uncompressed size and the offset, ending with size 0.
                    if (entryHeader.___ddSBM == UInt32.MaxValue)
                    {
                        if (size < 8) throw new ZipException("Invalid or corrupted ZIP archive.",
                                                                new ZipException("Corrupted extra field in ZIP item header.",
                                                                                ArchiveProblemType.CorruptedArchive));
                        
                        uncompressedSize = ___ddVXK.___ddB5B(data, ref offset);
                        size -= 8;
                    }
                    
                    if (entryHeader.___ddTBM == UInt32.MaxValue)
                    {
                        if (size < 8) throw new ZipException("Invalid or corrupted ZIP archive.",
                                                                new ZipException("Corrupted extra field in ZIP item header.",
                                                                                ArchiveProblemType.CorruptedArchive));
                        
                        compressedSize = ___ddVXK.___ddB5B(data, ref offset);
                        size -= 8;
                    }
                    
                    if (entryHeader.___ddQEM == UInt32.MaxValue)
                    {
                        if (size < 8) throw new ZipException("Invalid or corrupted ZIP archive.",
                                                                new ZipException("Corrupted extra field in ZIP item header.",
                                                                                ArchiveProblemType.CorruptedArchive));
                        
                        headerOffset = ___ddVXK.___ddB5B(data, ref offset);
                        size -= 8;
                    }
                    
                    if (entryHeader.___ddSKM == UInt16.MaxValue)
                    {
                        if (size < 4) throw new ZipException("Invalid or corrupted ZIP archive.",
                                                                new ZipException("Corrupted extra field in ZIP item header.",
                                                                                ArchiveProblemType.CorruptedArchive));
                        
                        diskNumber = ___ddVXK.___ddCRE(data, ref offset);
                        size -= 4;
                    }
                }
            }
            else
            {
                // Without ___ddPKM, 16 bytes hold both sizes in order.
                if (size == 16)
                {
                    uncompressedSize = ___ddVXK.___ddB5B(data, ref offset);
                    compressedSize = ___ddVXK.___ddB5B(data, ref offset);
                    return;
                }
                else if (size == 8)
                {
                    // A lone 8-byte value goes to whichever size's header field is at its maximum,
                    // and both at maximum throws. When neither is at maximum, the value is
                    // accepted only if it equals one of the two header fields, and nothing is
                    // stored.
                    Int64 value = ___ddVXK.___ddB5B(data, ref offset);
                    
                    if (entryHeader.___ddSBM == UInt32.MaxValue && entryHeader.___ddTBM != UInt32.MaxValue) uncompressedSize = value;
                    else if (entryHeader.___ddSBM != UInt32.MaxValue && entryHeader.___ddTBM == UInt32.MaxValue) compressedSize = value;
                    else if (entryHeader.___ddSBM == UInt32.MaxValue && entryHeader.___ddTBM == UInt32.MaxValue) throw new ZipException("Invalid or corrupted ZIP archive.",
                                                                                                                                  new ZipException("Corrupted extra field in ZIP item header.",
                                                                                                                                                   ArchiveProblemType.CorruptedArchive));
                    else if (entryHeader.___ddSBM != value && entryHeader.___ddTBM != value) throw new ZipException("Invalid or corrupted ZIP archive.",
                                                                                                                    new ZipException("Corrupted extra field in ZIP item header.",
                                                                                                                                    ArchiveProblemType.CorruptedArchive));
                    return;
                }
            }
            
            // Reached on the ___ddPKM path when bytes are left after the field-by-field reads, or
            // without ___ddPKM for any other length, such as 12.
            if (size != 0) throw new ZipException("Invalid or corrupted ZIP archive.",
                                                     new ZipException("Corrupted extra field in ZIP item header.",
                                                                      ArchiveProblemType.CorruptedArchive));
        }
        
        public ZipExtraData.Zip64ExtraField CloneFor(ZipExtraData owner)
        {
            // Copies only the two sizes into a new record for owner, sized 4 plus 8 per present
            // size: both present gives 20, one gives 12.
            ushort result = 4;
            
            if (uncompressedSize != null) result += 8;
            if (compressedSize != null) result += 8;
            
            if (result == 4) return null;
            
            return new ZipExtraData.Zip64ExtraField(owner, result) { uncompressedSize = this.uncompressedSize, compressedSize = this.compressedSize };
        }
        
        public override void Serialize(byte[] data, ref Int32 offset)
        {
            // Offset moves to the new position before writing, so later raw copies read from the
            // right place. Values follow the same order the ___ddPKM layouts read them, each
            // written only when present.
            this.Offset = offset;
            
            ___ddVXK.___ddERE(0x0001, data, ref offset);
            ___ddVXK.___ddERE((ushort)(this.Size - 4), data, ref offset);
            
            if (uncompressedSize != null) ___ddVXK.___ddA5B((Int64)uncompressedSize, data, ref offset);
            if (compressedSize != null) ___ddVXK.___ddA5B((Int64)compressedSize, data, ref offset);
            
            if (headerOffset != null) ___ddVXK.___ddA5B((Int64)headerOffset, data, ref offset);
            if (diskNumber != null) ___ddVXK.___ddPBB((UInt32)diskNumber, data, ref offset);
            
            this.IsModified = false;
        }
    }

    /// <summary>
    /// Record holding a 4-byte signature followed by tagged sub-records. Only tag 1, a run of empty
    /// bytes of EmptySpaceLength, is understood. A wrong signature or any other tag makes it
    /// invalid, and the block then keeps it as unknown.
    /// </summary>
    public class AlignmentExtraField : ExtraFieldBase
    {
        private const UInt32 Signature = 0x31786252;
        
        private const ushort EmptySpaceTag = 0x0001;
        
        private ushort emptySpaceLength = 0;
        
        public Boolean IsValid { get; private set; }
        
        public ushort EmptySpaceLength
        {
            get
            {
                return emptySpaceLength;
            }
            
            set
            {
                // Setting the same value does nothing. Changes are refused when ___ddPKM is false,
                // which the message calls a local header.
                if (emptySpaceLength == value) return;
                if (!Owner.header.___ddPKM) throw new ZipException("Cannot perform operation. Setting EmptySpaceLength is not valid for local headers.",
                                                                        ArchiveProblemType.InternalError);
                
                IsModified = Owner.isDirty = true;
                
                // The delta also covers the sub-record's 4-byte header appearing or vanishing.
                // Example: 8 to 0 gives -12, shrinking a 20-byte record to 8; 0 to 10 gives +14.
                Int32 delta = value - this.emptySpaceLength;
                if (emptySpaceLength == 0) delta += 4;
                else if (value == 0) delta -= 4;
                
                Size = (ushort)(Size + delta);
                Owner.length = (ushort)(Owner.length + delta);

                emptySpaceLength = value;
            }
        }
        
        /// <summary>
        /// Bare record: the 4-byte header plus the signature, valid, with no empty-space
        /// sub-record.
        /// </summary>
        public AlignmentExtraField(ZipExtraData owner) : base(owner, 0, 4 + 4, true) { IsValid = true; }
        
        /// <summary>
        /// Parses the signature, then the sub-records. It returns early with IsValid false on a
        /// signature mismatch or an unknown tag, and the caller then rewinds and keeps the bytes as
        /// unknown. A data length of 0 ends with IsValid false, and 1 to 3 throws.
        /// </summary>
        public AlignmentExtraField(ZipExtraData owner, ref Int32 offset, ushort size) : base(owner, offset - 4, (ushort)(size + 4), false)
        {
            byte[] data = owner.buffer;
            
            while (size >= 4)
            {
                if (!IsValid)
                {
                    // Reading the signature advances offset, so the early return leaves offset
                    // mid-record, which is why the caller resets it.
                    if (Signature != ___ddVXK.___ddCRE(data, ref offset)) return;
                    IsValid = true;
                    
                    size -= 4;
                    if (size < 4) break;
                }
                
                ushort fieldId = ___ddVXK.___ddTSE(data, ref offset);
                ushort fieldSize = ___ddVXK.___ddTSE(data, ref offset);
                size -= 4;
                
                // A sub-record longer than what is left throws rather than being treated as
                // unknown.
                if (fieldSize > size) throw new ZipException("Invalid or corrupted ZIP archive.",
                                                               new ZipException("Corrupted extra field in ZIP item header.",
                                                                                ArchiveProblemType.CorruptedArchive));
                size -= fieldSize;
                
                switch (fieldId)
                {
                    case 0x0001:
                        // The empty-space bytes are skipped, not checked, and only their count is
                        // kept. A second tag-1 sub-record overwrites the count.
                        emptySpaceLength = fieldSize;
                        offset += fieldSize; break;

                    default:
                        IsValid = false;
                        return;
                }
            }
            
            // After a signature-only or well-formed body, size is 0. One to three trailing bytes
            // throw.
            if (size != 0) throw new ZipException("Invalid or corrupted ZIP archive.",
                                                     new ZipException("Corrupted extra field in ZIP item header.",
                                                                      ArchiveProblemType.CorruptedArchive));
        }
        
        public static ZipExtraData.AlignmentExtraField Create(ZipExtraData owner)
        {
            ZipExtraData.AlignmentExtraField result = new ZipExtraData.AlignmentExtraField(owner);
            // emptySpaceLength is 16 minus the bare Size of 8, giving 8, and Size becomes 8 + 4 +
            // 8 = 20, matching the bytes Serialize lays out.
            result.emptySpaceLength = (ushort)(16 - result.Size);
            result.Size += (ushort)(4 + result.emptySpaceLength);
            return result;
        }
        
        public override void Serialize(byte[] data, ref Int32 offset)
        {
            this.Offset = offset;
            
            ___ddVXK.___ddERE(0x5852, data, ref offset);
            ___ddVXK.___ddERE((ushort)(this.Size - 4), data, ref offset);
            ___ddVXK.___ddPBB(Signature, data, ref offset);
            
            // The empty-space bytes are skipped with offset, so they hold whatever the target
            // array has there. Rebuild's fresh array makes them zero.
            if (this.EmptySpaceLength > 0)
            {
                ___ddVXK.___ddERE(0x0001, data, ref offset);
                ___ddVXK.___ddERE(this.EmptySpaceLength, data, ref offset);
                offset += this.EmptySpaceLength;
            }
            
            this.IsModified = false;
        }
    }

    /// <summary>
    /// Record with 4 reserved bytes, then tagged sub-records. Tag 1 holds up to three 8-byte times
    /// in write, access, creation order, and other tags are kept raw.
    /// </summary>
    public class NtfsTimesExtraField : ExtraFieldBase
    {
        private const ushort TimesTag = 0x0001;
        
        private DateTime? modified = null;
        private DateTime? accessed = null;
        private DateTime? created = null;
        
        /// <summary>
        /// Data length of the tag-1 sub-record: 0, 8, 16 or 24 select how many times exist, and -1
        /// means the record had no tag-1 sub-record.
        /// </summary>
        private Int32 timesLength;

        private List<ZipExtraData.UnknownExtraField> innerFields = null;
        
        public Boolean HasLastWriteTime
        {
            get { return timesLength >= 8; }
        }
        
        public Boolean HasLastAccessTime
        {
            get { return timesLength >= 16; }
        }
        
        public Boolean HasCreationTime
        {
            get { return timesLength >= 24; }
        }

        public DateTime? LastWriteTime
        {
            get { return modified; }
            set
            {
                // When ___ddPKM is false, a time can only be changed if it is present. When it is
                // set, EnsureAllTimes grows the record to hold all three, so any time can be
                // stored.
                if (!Owner.header.___ddPKM && !HasLastWriteTime) throw new ZipException("Cannot perform operation. Last modification date is not present.",
                                                                                     ArchiveProblemType.InternalError);
                IsModified = Owner.isDirty = true;
                modified = value;
                if (Owner.header.___ddPKM) EnsureAllTimes();
            }
        }

        public DateTime? LastAccessTime
        {
            get { return accessed; }
            set
            {
                if (!Owner.header.___ddPKM && !HasLastAccessTime) throw new ZipException("Cannot perform operation. Last access date is not present.",
                                                                                    ArchiveProblemType.InternalError);
                IsModified = Owner.isDirty = true;
                accessed = value;
                if (Owner.header.___ddPKM) EnsureAllTimes();
            }
        }

        public DateTime? CreationTime
        {
            get { return created; }
            set
            {
                if (!Owner.header.___ddPKM && !HasCreationTime) throw new ZipException("Cannot perform operation. Creation date is not present.",
                                                                                     ArchiveProblemType.InternalError);
                IsModified = Owner.isDirty = true;
                created = value;
                if (Owner.header.___ddPKM) EnsureAllTimes();
            }
        }
        
        /// <summary>
        /// Grows the times sub-record to 24 bytes and adjusts Size and length together. Example: -1
        /// adds 28 (a 4-byte sub-header plus 24), and 8 adds 16.
        /// </summary>
        private void EnsureAllTimes()
        {
            if (timesLength != 24)
            {
                Int32 delta = timesLength < 0 ? 28 : 24 - timesLength;
                Size = (ushort)(Size + delta);
                Owner.length = (ushort)(Owner.length + delta);
                timesLength = 24;
            }
        }
        
        
        /// <summary>
        /// 36 bytes: 4 header, 4 reserved, 4 sub-header and 24 for the three times.
        /// </summary>
        public NtfsTimesExtraField(ZipExtraData owner) : base(owner, 0, 4 + 32, true)
        {
            timesLength = 24;
        }
        
        /// <summary>
        /// Skips the 4 reserved bytes, then walks the sub-records up to end. Unknown sub-records
        /// become UnknownExtraField entries whose Offset points into the owner's buffer.
        /// </summary>
        public NtfsTimesExtraField(ZipExtraData owner, ref Int32 offset, ushort size) : base(owner, offset - 4, (ushort)(size + 4), false)
        {
            byte[] data = owner.buffer;
            
            Int32 end = offset + size;
            if (size < 4) throw new ZipException("Invalid or corrupted ZIP archive.",
                                                    new ZipException("Corrupted extra field in ZIP item header.",
                                                                     ArchiveProblemType.CorruptedArchive));
            
            offset += 4;
            timesLength = -1;
            
            while (offset < end)
            {
                if (offset + 4 > end) throw new ZipException("Invalid or corrupted ZIP archive.",
                                                                  new ZipException("Corrupted extra field in ZIP item header.",
                                                                                   ArchiveProblemType.CorruptedArchive));
                
                ushort fieldId = ___ddVXK.___ddTSE(data, ref offset);
                ushort fieldSize = ___ddVXK.___ddTSE(data, ref offset);
                
                if (offset + fieldSize > end) throw new ZipException("Invalid or corrupted ZIP archive.",
                                                                          new ZipException("Corrupted extra field in ZIP item header.",
                                                                                           ArchiveProblemType.CorruptedArchive));
                
                switch (fieldId)
                {
                    case 0x0001:
                        timesLength = fieldSize;
                        // Lengths above 24 or not a multiple of 8 throw. A length of 0 is accepted
                        // and reads no time.
                        if (fieldSize > 24 || (fieldSize & 0x7) != 0) throw new ZipException("Invalid or corrupted ZIP archive.",
                                                                                           new ZipException("Corrupted extra field in ZIP item header.",
                                                                                                            ArchiveProblemType.CorruptedArchive));
                        
                        if (HasLastWriteTime) modified = ReadTime(data, ref offset);
                        if (HasLastAccessTime) accessed = ReadTime(data, ref offset);
                        if (HasCreationTime) created = ReadTime(data, ref offset);
                    break;

                    default:
                        if (innerFields == null) innerFields = new List<UnknownExtraField>();
                        // Passing Owner means CopyRaw in Serialize reads these bytes from the
                        // owner's buffer.
                        innerFields.Add(new UnknownExtraField(Owner, ref offset, fieldSize));
                    break;
                }
            }
        }
        
        private static DateTime? ReadTime(byte[] data, ref Int32 offset)
        {
            Int64 fileTime = ___ddVXK.___ddB5B(data, ref offset);
            // A zero file time means an unset time and becomes null, and WriteTime writes null
            // back as zero. FromFileTime gives local time, and ToFileTime converts it back.
            if (fileTime == 0L) return null;
            return DateTime.FromFileTime(fileTime);
        }
        
        public override void Serialize(byte[] data, ref Int32 offset)
        {
            this.Offset = offset;
            
            ___ddVXK.___ddERE(0x000A, data, ref offset);
            ___ddVXK.___ddERE((ushort)(Size - 4), data, ref offset);
            
            // The reserved bytes are written as zero. The tag-1 sub-record follows only when
            // timesLength is positive. Unknown sub-records come last, and CopyRaw moves their
            // Offsets into data, which Rebuild then makes the buffer.
            ___ddVXK.___ddPBB(0, data, ref offset);
            
            if (timesLength > 0)
            {
                ___ddVXK.___ddERE(0x0001, data, ref offset);
                ___ddVXK.___ddERE((ushort)timesLength, data, ref offset);
                
                if (HasLastWriteTime) WriteTime(modified, data, ref offset);
                if (HasLastAccessTime) WriteTime(accessed, data, ref offset);
                if (HasCreationTime) WriteTime(created, data, ref offset);
            }
            
            if (innerFields != null) for (Int32 i = 0; i < innerFields.Count; ++i) innerFields[i].CopyRaw(data, ref offset);
            
            this.IsModified = false;
        }
        
        private static void WriteTime(DateTime? time, byte[] data, ref Int32 offset)
        {
            if (time != null) ___ddVXK.___ddA5B(((DateTime)time).ToFileTime(), data, ref offset);
            else ___ddVXK.___ddA5B(0L, data, ref offset);
        }
    }


    /// <summary>
    /// The data is a 2-byte version, a 2-byte vendor id, 1 strength byte and a 2-byte compression
    /// method: 7 bytes after the header.
    /// </summary>
    public class AesExtraField : ExtraFieldBase
    {
        private const ushort VendorId = 0x4541;
        
        private ushort vendorVersion;
        private EncryptionAlgorithm algorithm;
        private CompressionMethod method;
        
        public ushort VersionNumber
        {
            get { return vendorVersion; }
        }
        
        public EncryptionAlgorithm Algorithm
        {
            get { return algorithm; }
        }
        
        public CompressionMethod Compression
        {
            get { return method; }
        }
        
        private AesExtraField(ZipExtraData owner, ushort size) : base(owner, 0, size, true) { }
        
        /// <summary>
        /// Size 0x0B is 4 header bytes plus the 7 data bytes. The record is built as modified.
        /// </summary>
        public AesExtraField(ZipExtraData owner, EncryptionAlgorithm algorithm, Int32 version, CompressionMethod method) : this(owner, 0x0B)
        {
            this.algorithm = algorithm;
            vendorVersion = (ushort)version;
            this.method = method;
        }
        
        public AesExtraField(ZipExtraData owner, ref Int32 offset, ushort size) : base(owner, offset - 4, (ushort)(size + 4), false)
        {
            // Fewer than 7 data bytes cannot hold the fields. Extra bytes are skipped at the end.
            if (size < 7) throw new ZipException("Invalid or corrupted ZIP archive.",
                                                    new ZipException("Corrupted extra field in ZIP item header.",
                                                                     ArchiveProblemType.CorruptedArchive));
            
            byte[] data = owner.buffer;
            
            vendorVersion = ___ddVXK.___ddTSE(data, ref offset);
            
            ushort vendor = ___ddVXK.___ddTSE(data, ref offset);
            byte strength = data[offset++];
            // With any other vendor id, algorithm keeps its default value. Strengths 1 to 3 map to
            // the three key sizes, and other strengths map to Unknown.
            if (vendor == VendorId) switch (strength)
            {
                case 0x01: algorithm = EncryptionAlgorithm.Aes128; break;
                case 0x02: algorithm = EncryptionAlgorithm.Aes192; break;
                case 0x03: algorithm = EncryptionAlgorithm.Aes256; break;
                default: algorithm = EncryptionAlgorithm.Unknown; break;
            }
            
            method = (CompressionMethod)___ddVXK.___ddTSE(data, ref offset);
            offset += (size - 7);
        }

        public override void Serialize(byte[] data, ref Int32 offset)
        {
            this.Offset = offset;
            
            ___ddVXK.___ddERE(0x9901, data, ref offset);
            ___ddVXK.___ddERE((ushort)(this.Size - 4), data, ref offset);
            
            ___ddVXK.___ddERE(vendorVersion, data, ref offset);
            // Zip20 writes neither the vendor id nor the strength byte. Unknown or any other value
            // throws, so a parsed record with an unrecognised strength can be copied raw but not
            // rewritten.
            switch (algorithm)
            {
                case EncryptionAlgorithm.Aes128:
                    ___ddVXK.___ddERE(VendorId, data, ref offset);
                    data[offset++] = 0x01;
                break;

                case EncryptionAlgorithm.Aes192:
                    ___ddVXK.___ddERE(VendorId, data, ref offset);
                    data[offset++] = 0x02;
                break;

                case EncryptionAlgorithm.Aes256:
                    ___ddVXK.___ddERE(VendorId, data, ref offset);
                    data[offset++] = 0x03;
                break;

                case EncryptionAlgorithm.Zip20:
                break;

                default: throw new ZipException("Cannot perform operation. Invalid encryption algorithm.", ArchiveProblemType.InternalError);
            }
            ___ddVXK.___ddERE((ushort)method, data, ref offset);
            
            this.IsModified = false;
        }
    }
    
    
    /// <summary>
    /// Record data: a stored check value, permissions, a size-or-device value, user and group ids,
    /// then link text in the header's encoding. The check value covers everything after itself.
    /// </summary>
    public class AsiUnixExtraField : ExtraFieldBase
    {
        private UInt32 crc = 0;
        
        public Int64? FileSize
        {
            // Returns SizeDev only when ___ddXXK.___ddXYK accepts Permissions, otherwise null.
            // SymlinkTarget works the same way with ___ddWYK.
            get { return (___ddXXK.___ddXYK(Permissions)) ? (Int64?)SizeDev : null; }
        }
        public String SymlinkTarget
        {
            get { return (___ddXXK.___ddWYK(Permissions)) ? Symlink : null; }
        }
        
        public UInt16 Permissions { get; private set; }
        
        public UInt32 SizeDev { get; private set; }
        public UInt16 Uid { get; private set; }
        public UInt16 Gid { get; private set; }
        
        public String Symlink { get; private set; }
        
        
        private AsiUnixExtraField(ZipExtraData owner, ushort size) : base(owner, 0, size, true) { }
        
        /// <summary>
        /// The record size is the 4-byte record header, 14 fixed bytes and the link text as the
        /// header encoding writes it.
        /// </summary>
        public AsiUnixExtraField(ZipExtraData owner, Int32 mode, Int32 userId, Int32 groupId, Int32 sizeOrDevice, String linkPath) : this(owner, (ushort)(18 + owner.header.___ddH4E.GetByteCount(linkPath)))
        {
            // Checks the link's character count plus the 14 fixed bytes against the ushort data
            // limit.
            if (linkPath.Length + 14 > 65535) throw new ZipException("Cannot perform operation. Symlink path is too long.",
                                                                     ArchiveProblemType.OperationFailure);
            
            Permissions = (UInt16)mode;
            Uid = (UInt16)userId;
            Gid = (UInt16)groupId;
            SizeDev = (UInt32)sizeOrDevice;
            Symlink = linkPath;
        }

        public AsiUnixExtraField(ZipExtraData owner, ref Int32 offset, ushort size, Int32 remaining) :
        base(owner, offset - 4, (ushort)(size + 4), false)
        {
            // remaining is the byte count left in the block after this record's header.
            Int32 start = offset;
            byte[] data = owner.buffer;
            
            crc = ___ddVXK.___ddCRE(data, ref offset);
            
            Permissions = ___ddVXK.___ddTSE(data, ref offset);
            
            SizeDev = ___ddVXK.___ddCRE(data, ref offset);
            
            Uid = ___ddVXK.___ddTSE(data, ref offset);
            Gid = ___ddVXK.___ddTSE(data, ref offset);
            
            
            // True when the record plus its header fills exactly what remains, or when size + 8
            // fits within remaining. Example: size 16 with remaining 20 gives true; size 14 with
            // remaining 20 gives false.
            Boolean atEnd = (size + 4 == remaining || !(size + 4 > remaining - 4));
            
            Boolean isShort = (size < 14);
            // A record shorter than the 14 fixed bytes is accepted only when atEnd. It then claims
            // 4 more bytes, growing both the local size and Size.
            if (isShort)
            {
                if (!atEnd) throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Corrupted extra field in ZIP item header.", ArchiveProblemType.CorruptedArchive));
                
                size += 4;
                this.Size += 4;
            }
            
            // The first check feeds ___ddRK the bytes after the stored value, within the declared
            // size, and compares the complement of ___ddDM with crc. On a mismatch, when the
            // record was neither short nor at the end, the next 4 bytes are fed as well. A match
            // then adds those 4 bytes to the record, and a second mismatch throws.
            ___ddRK crcCalculator = new ___ddRK();
            crcCalculator.___ddTK(data, start + 4, size - 4);
            if (crc != (UInt32)~crcCalculator.___ddDM)
            {
                if (!isShort && atEnd) crcCalculator.___ddTK(data, start + size, 4);
                
                if (crc != (UInt32)~crcCalculator.___ddDM) throw new ZipException("Invalid or corrupted ZIP archive. CRC-32 check of the ASi Unix Extra Field failed.",
                                                                          new ZipException("Corrupted extra field in ZIP item header.",
                                                                                           ArchiveProblemType.CorruptedArchive));
                
                size += 4;
                this.Size += 4;
            }
            
            // Bytes past the 14 fixed ones are the link, decoded with the header's encoding. A
            // record with no more bytes gets an empty link.
            if (size > 14) Symlink = ___ddVXK.___ddDUE(data, ref offset, size - 14, owner.header.___ddH4E);
            else Symlink = String.Empty;
        }
        
        public override void Serialize(byte[] data, ref Int32 offset)
        {
            // Skips 4 bytes for the check value and writes the fixed fields and the link. It then
            // feeds those bytes to ___ddRK and writes the complement of ___ddDM into the skipped
            // slot through dataStart - 4.
            this.Offset = offset;
            
            ___ddVXK.___ddERE(0x756E, data, ref offset);
            ___ddVXK.___ddERE((ushort)(this.Size - 4), data, ref offset);
            
            offset += 4;
            Int32 dataStart = offset;
            
            ___ddVXK.___ddERE(Permissions, data, ref offset);
            ___ddVXK.___ddPBB(SizeDev, data, ref offset);
            ___ddVXK.___ddERE(Uid, data, ref offset);
            ___ddVXK.___ddERE(Gid, data, ref offset);
            
            if (Symlink.Length > 0)
            {
                byte[] linkBytes = Owner.header.___ddH4E.GetBytes(Symlink);
                Array.Copy(linkBytes, 0, data, offset, linkBytes.Length);
                offset += linkBytes.Length;
            }
            
            ___ddRK crcCalculator = new ___ddRK();
            crcCalculator.___ddTK(data, dataStart, offset - dataStart);
            crc = (UInt32)~crcCalculator.___ddDM;
            
            dataStart -= 4;
            ___ddVXK.___ddPBB(crc, data, ref dataStart);
            
            this.IsModified = false;
        }
    }
}
