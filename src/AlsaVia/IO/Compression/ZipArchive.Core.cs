/*
 * Opens, edits and saves a ZIP archive held in a ZipStream. The end-of-central-directory record is
 * read first, from the end of the stream. Its offsets locate the central directory, whose file
 * headers are then loaded into the entry collection. Operations that add, delete or move entries
 * change the collection and then commit it, either at once or later, depending on the commit mode.
 * The end record, with its optional ZIP64 record and locator, is written after the central
 * directory, and both parse and write keep track of stream positions so that every structure lands
 * where the others expect it.
 */
using System;
using System.IO;

namespace AlsaVia.IO.Compression {

    /// <summary>
    /// Ties an archive to its entry collection and end-of-central-directory record, and loads
    /// existing central directory headers when an archive is opened rather than created.
    /// </summary>
    internal class ZipArchiveCore {
        private const uint CentralDirectoryHeaderSignature = 0x02014B50u;
        private const uint LocalHeaderSignature = 0x04034B50u;
        /// <summary>
        /// Fixed part of a central directory file header, in bytes; fewer remaining bytes before
        /// the directory end means no further header can fit.
        /// </summary>
        private const long CentralDirectoryHeaderSize = 46;

        public readonly ZipArchive Archive;
        public ZipEndOfCentralDirectory EndOfCentralDirectory;
        public ZipItemEntryCollection Entries;
        /// <summary>
        /// Becomes Modified when a delete or move changes where data sits in the stream; Prepare
        /// resets it to Default and asks the collection to re-prepare.
        /// </summary>
        private ZipLayoutState _layoutState;

        public ZipStream ArchiveStream {
            get { return Archive.ArchiveStream; }
        }

        public ZipLayoutState LayoutState {
            get { return _layoutState; }
        }

        /// <summary>
        /// The end record must be parsed before anything else, because it supplies the central
        /// directory start and end that the header loop uses.
        /// </summary>
        public ZipArchiveCore(ZipArchive archive, bool isNew) {
            Archive = archive;
            Entries = new ZipItemEntryCollection(this);

            EndOfCentralDirectory = new ZipEndOfCentralDirectory(this, isNew);

            if (EndOfCentralDirectory.HasExtraData) {
                Archive.MarkContainsExtraData();
            }

            // Each header is recognised by its signature, and the loop stops at the first mismatch
            // or when fewer than 46 bytes remain before the directory end; the ZipItemEntry
            // constructor reads on from just past the consumed signature.
            if (!isNew) {
                int count = 0;
                long centralDirectoryEnd = EndOfCentralDirectory.CentralDirectoryEnd;

                ArchiveStream.Seek(EndOfCentralDirectory.CentralDirectoryStart, SeekOrigin.Begin);

                while ((ArchiveStream.Position + CentralDirectoryHeaderSize < EndOfCentralDirectory.CentralDirectoryEnd) && (ArchiveStream.ReadUInt32() == CentralDirectoryHeaderSignature)) {
                    Entries.Add(new ZipItemEntry(this, centralDirectoryEnd));
                    count++;
                }
                // The number of headers actually parsed must equal the total recorded in the end
                // record, so a truncated or padded directory is rejected rather than opened
                // partially.
                if (count != EndOfCentralDirectory.TotalEntries) {
                    throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Number of files within the ZIP archive doesn't correspond to the value specified in the ZIP archive header.", ArchiveProblemType.CorruptedArchive));
                }
            }

            // Only writable, existing archives are checked for leading bytes: if the first entry's
            // local header (or, with no entries, the central directory) does not start at offset
            // 0, CheckLeadingData looks at what is at offset 0.
            if (!Archive.IsReadOnly && !isNew) {
                if (EndOfCentralDirectory.TotalEntries == 0) {
                    if (EndOfCentralDirectory.CentralDirectoryStart != 0L) {
                        CheckLeadingData();
                    }
                } else {
                    // The else branch is reached only when TotalEntries is nonzero and matched the
                    // parsed count, so Entries has at least one item here.
                    if (Entries[0].LocalHeaderOffset != 0L) {
                        CheckLeadingData();
                    }
                }
            }

            // EndLoad runs last in both the new and the existing case, after entries are read and
            // the leading-data check is done.
            Entries.EndLoad();
        }

        /// <summary>
        /// Marks the archive as containing extra data unless the stream begins with a local file
        /// header signature; an empty stream is left unmarked.
        /// </summary>
        private void CheckLeadingData() {
            if (ArchiveStream.Length == 0) {
                return;
            }

            ArchiveStream.Seek(0L, SeekOrigin.Begin);
            if (LocalHeaderSignature != ArchiveStream.ReadUInt32()) {
                Archive.MarkContainsExtraData();
            }
        }

        public ZipItemEntry OpenEntry(String name,
                           ZipNameOptions nameOptions) {
            return ZipItemEntry.Open(this, name, nameOptions);
        }

        public ZipItem CreateDirectory(String path,
                                ZipNameOptions nameOptions,
                                ZipCommitMode commitMode) {
            ZipItemEntry entry = ZipItemEntry.CreateDirectory(this, path, nameOptions);
            ZipItem item = Entries.Add(entry);
            Entries.Commit(commitMode);

            return item;
        }

        /// <summary>
        /// In immediate mode the collection is prepared for an Add first, so a pending layout
        /// change is resolved before the new entry is created.
        /// </summary>
        public ZipItemEntry CreateFileEntry(String name,
                                    ZipEntrySource source,
                                    ZipNameOptions nameOptions,
                                    CompressionMethod compressionMethod,
                                    ZipCompressionLevel compressionLevel,
                                    ZipVersion version,
                                    FileAttributes attributes) {

            if (Archive.IsImmediateMode) {
                Prepare(ArchiveOperation.Add, ZipCommitMode.Default);
            }
            return ZipItemEntry.CreateFile(this,
                                     name,
                                     source,
                                     compressionMethod,
                                     nameOptions,
                                     compressionLevel,
                                     version,
                                     attributes);
        }

        /// <summary>
        /// The header is reset and rebuilt from the entry before it joins the collection, so the
        /// commit writes current values.
        /// </summary>
        public void AddEntry(ZipItemEntry entry, ZipCommitMode commitMode) {
            entry.Header.Reset();
            entry.Header.Update();
            Entries.Add(entry);
            Entries.Commit(commitMode);
        }

        /// <summary>
        /// Checks run in order: an already deleted entry throws, a directory with children throws,
        /// and a transient entry returns without removing anything or committing.
        /// </summary>
        public void DeleteEntry(ZipItemEntry entry, ZipCommitMode commitMode) {
            if (entry.IsDeleted) {
                throw new ZipException("Cannot perform operation. Item is already deleted.", ArchiveProblemType.InternalError);
            }
            if ((entry.ItemType == ArchiveItemType.Directory) && (entry.Node as ZipItemTree.DirectoryNode).Count > 0) {
                throw new ZipException(string.Format(ZipArchive.FormatProvider, "Directory ('{0}') is not empty.", entry.FullName), ArchiveProblemType.CannotDeleteNotEmptyDirectory, entry.FullName);
            }

            if (entry.IsTransient) {
                return;
            }

            // The parent is captured before removal, since the entry's node no longer leads to it
            // afterwards.
            ZipItemTree.DirectoryNode parent = entry.Node.Parent;

            // Only an actual removal marks the layout as Modified; a failed Remove leaves the
            // state untouched.
            if (Entries.Remove(entry)) {
                _layoutState = ZipLayoutState.Modified;
            }

            // A parent directory left empty that has never been saved is made explicit, so it
            // remains in the archive after its last child goes; the root directory is never made
            // explicit.
            if ((parent.Count == 0) && !parent.Item.IsRootDirectory && !parent.Item.Entry.IsSaved) {
                parent.Item.Entry.CreateExplicit();
            }

            Entries.Commit(commitMode);
        }

        /// <summary>
        /// Renames an item, and for a directory all items under it, by replacing the old path
        /// prefix with newPath.
        /// </summary>
        public void Move(ZipItem item, String newPath) {
            if (item.IsDeleted) {
                throw new ZipException("Cannot perform move or rename operation. Item is already deleted.", ArchiveProblemType.InternalError);
            }
            if (item.IsRootDirectory) {
                throw new ZipException("Cannot perform move or rename operation. Item is a root directory.", ArchiveProblemType.InternalError);
            }

            // Finding the item itself under newPath is allowed, so renaming an item to its current
            // path does not throw.
            if ((Entries.Find(newPath) != null) && (Entries.Find(newPath) != item)) {
                throw new ZipException("Cannot move or rename an item because another item with the same new name already exists.", ArchiveProblemType.FileExists);
            }

            // All new paths are validated before anything changes, so a name that is too long
            // throws while the tree is still intact.
            ValidateNewPath(item.Entry,
                               item.Entry.Path,
                               newPath);

            ZipItemEntry entry = item.Entry;
            ZipItemTree.DirectoryNode parent = entry.Node.Parent;

            // The entry is taken out of the collection while its path changes and put back under
            // the new one.
            Entries.Detach(entry);
            // The layout becomes Modified only when a saved name changes byte length, because that
            // shifts the headers that follow.
            if (ApplyNewPath(entry,
                               entry.Path,
                               newPath)) {
                _layoutState = ZipLayoutState.Modified;
            }
            Entries.Attach(entry);

            // As in DeleteEntry, an unsaved parent left with no children is made explicit so the
            // directory is kept.
            if ((parent.Count == 0) && !parent.Item.Entry.IsSaved) {
                parent.Item.Entry.CreateExplicit();
            }

            // In deferred mode the move stays pending until Save commits it.
            if (Archive.IsImmediateMode) {
                Entries.Commit(ZipCommitMode.Immediate);
            }
        }

        /// <summary>
        /// Builds each affected full path by replacing oldPrefix with newPrefix, e.g. oldPrefix
        /// "docs", path "docs/a/b.txt", newPrefix "archive" gives "archive/a/b.txt", and recurses
        /// into directory children with the same prefixes.
        /// </summary>
        private void ValidateNewPath(ZipItemEntry entry, string oldPrefix, string newPrefix) {
            string newFullPath = newPrefix;
            if (entry.Path.Length > oldPrefix.Length) {
                newFullPath += entry.Path.Substring(oldPrefix.Length);
            }

            // The name length field in a ZIP header is 16 bits, so the encoded name may be at most
            // 65535 bytes in the entry's own name encoding.
            if (entry.NameEncoding.GetByteCount(newFullPath) > ushort.MaxValue) {
                throw new PathTooLongException(string.Format(ZipArchive.FormatProvider, "New path is too long ('{0}').", newFullPath));
            }

            ZipItemTree.DirectoryNode directory = entry.Node as ZipItemTree.DirectoryNode;
            if (directory != null) {
                for (int index = 0; index < directory.Count; index++) {
                    ValidateNewPath(directory[index].Item.Entry,
                                       oldPrefix, newPrefix);
                }
            }
        }

        /// <summary>
        /// Assigns each entry its new path using the same prefix replacement as ValidateNewPath,
        /// and reports whether any saved entry's stored name length changed anywhere in the
        /// subtree.
        /// </summary>
        private bool ApplyNewPath(ZipItemEntry entry, string oldPrefix, string newPrefix) {
            bool lengthChanged = false;
            // The old length is taken from the saved header before NewPath is assigned; for
            // unsaved entries it is 0 and is never compared.
            ushort oldNameLength = entry.IsSaved ? entry.Header.NameLength : (ushort)0;

            if (entry.Path.Length == oldPrefix.Length) {
                entry.NewPath = newPrefix;
            } else {
                entry.NewPath = newPrefix + entry.Path.Substring(oldPrefix.Length);
            }

            // Only saved entries count, since unsaved ones have no bytes in the stream to shift.
            if (entry.IsSaved && (oldNameLength != entry.NameLength)) {
                lengthChanged = true;
            }

            ZipItemTree.DirectoryNode directory = entry.Node as ZipItemTree.DirectoryNode;
            if (directory != null) {
                for (int index = 0; index < directory.Count; index++) {
                    // Every child is visited even after a change is found, so all paths in the
                    // subtree are updated.
                    if (ApplyNewPath(directory[index].Item.Entry,
                                       oldPrefix, newPrefix)) {
                        lengthChanged = true;
                    }
                }
            }

            return lengthChanged;
        }

        /// <summary>
        /// The collection is re-prepared only after a delete or move set the layout to Modified;
        /// the commit runs in every case.
        /// </summary>
        public void Prepare(ArchiveOperation operation, ZipCommitMode commitMode) {
            if (_layoutState != ZipLayoutState.Default) {
                _layoutState = ZipLayoutState.Default;
                Entries.Prepare(operation);
            }
            Entries.Commit(commitMode);
        }

        /// <summary>
        /// Writes pending changes in deferred mode; in immediate mode every change has already been
        /// written, so calling Save is an error.
        /// </summary>
        public void Save() {
            if (Archive.IsImmediateMode) {
                throw new ZipException("Cannot perform operation. ZIP archive should already be saved.", ArchiveProblemType.InternalError);
            }

            // A full commit rewrites the end record as well, so the comment-only path is needed
            // only when the entries are unchanged.
            if (Entries.IsModified) {
                Entries.Commit(ZipCommitMode.Immediate);
            } else if (EndOfCentralDirectory.IsCommentModified) {
                EndOfCentralDirectory.WriteComment(true);
            }
        }

        /// <summary>
        /// Drops the references to the collection and end record; the core is not usable for
        /// reading or writing afterwards.
        /// </summary>
        public void Clear() {
            Entries = null;
            EndOfCentralDirectory = null;
        }
    }

    /// <summary>
    /// Reads and writes the ZIP64 end-of-central-directory record, which carries the 64-bit counts,
    /// size and offset that do not fit the classic end record.
    /// </summary>
    internal class Zip64EndOfCentralDirectory
    {
        private const uint Signature = 0x06064B50u;

        /// <summary>
        /// 4-byte signature, 8-byte size field and 44 bytes of fixed fields, 56 in total.
        /// </summary>
        public const long FixedSize = 4 + 8 + 44;

        private readonly ZipEndOfCentralDirectory _endOfCentralDirectory;
        /// <summary>
        /// Total bytes the record takes in the stream, including signature, size field and any
        /// extensible data.
        /// </summary>
        public readonly long Size;
        /// <summary>
        /// Value of the record's size field; 44 covers the fields after the size field: two version
        /// bytes, host byte... as read, versions and host take 4 bytes, the two disk numbers 8, and
        /// four 64-bit values 32.
        /// </summary>
        private long _recordSize;
        private ZipVersion _versionMadeBy;
        private ZipHostSystem _hostSystem;
        private ZipVersion _versionNeeded;
        private uint _diskNumber;
        private uint _centralDirectoryDisk;
        public long DiskEntries;
        public long TotalEntries;
        public long CentralDirectorySize;
        public long CentralDirectoryOffset;
        private byte[] _extensibleData;

        /// <summary>
        /// Builds a new record from the classic end record's current values, with no extensible
        /// data.
        /// </summary>
        public Zip64EndOfCentralDirectory(ZipEndOfCentralDirectory endOfCentralDirectory)
        {
            _endOfCentralDirectory = endOfCentralDirectory;
            Size = FixedSize;
            _recordSize = 44;
            _versionMadeBy = ZipVersion.Zip64;
            _versionNeeded = ZipVersion.Zip64;
            DiskEntries = endOfCentralDirectory.DiskEntries;
            TotalEntries = endOfCentralDirectory.TotalEntries;
            CentralDirectorySize = endOfCentralDirectory.CentralDirectorySize;
            CentralDirectoryOffset = endOfCentralDirectory.CentralDirectoryOffset;
            _extensibleData = new byte[0];
        }

        /// <summary>
        /// Parses the record at offset, which is taken from the locator, and checks that it ends at
        /// or before the locator at locatorPosition.
        /// </summary>
        public Zip64EndOfCentralDirectory(ZipEndOfCentralDirectory endOfCentralDirectory, long offset, long locatorPosition)
        {
            _endOfCentralDirectory = endOfCentralDirectory;

            _endOfCentralDirectory.ArchiveStream.Seek(offset, SeekOrigin.Begin);

            long recordStart = offset;
            // The latest start at which a 56-byte record still fits before the locator.
            long lastPossibleStart = locatorPosition - FixedSize;

            if (offset > lastPossibleStart) {
                throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Offset in ZIP64 end-of-central-directory record refers to illegal position.", ArchiveProblemType.CorruptedArchive));
            }

            // If the signature is not at the stated offset, the record is searched for backward
            // from the last possible start down toward the offset; the following reads rely on the
            // search leaving the stream just past the signature.
            if (Signature != _endOfCentralDirectory.ArchiveStream.ReadUInt32())
            {
                recordStart = _endOfCentralDirectory.ArchiveStream.FindSignatureBackward(Signature, lastPossibleStart,
                    lastPossibleStart - offset);

                if (recordStart < 0) {
                    throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("ZIP archive doesn't contain ZIP64 end-of-central-directory record.", ArchiveProblemType.CorruptedArchive)); 
                }
            }

            _recordSize = _endOfCentralDirectory.ArchiveStream.ReadInt64();
            if (_recordSize < 44) {
                throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Size in ZIP64 end-of-central-directory record is invalid.", ArchiveProblemType.CorruptedArchive));
            }

            _versionMadeBy = (ZipVersion)_endOfCentralDirectory.ArchiveStream.ReadByte();
            _hostSystem = (ZipHostSystem)_endOfCentralDirectory.ArchiveStream.ReadByte();
            _versionNeeded = (ZipVersion)_endOfCentralDirectory.ArchiveStream.ReadUInt16();
            _diskNumber = _endOfCentralDirectory.ArchiveStream.ReadUInt32();
            _centralDirectoryDisk = _endOfCentralDirectory.ArchiveStream.ReadUInt32();
            DiskEntries = _endOfCentralDirectory.ArchiveStream.ReadInt64();
            TotalEntries = _endOfCentralDirectory.ArchiveStream.ReadInt64();
            CentralDirectorySize = _endOfCentralDirectory.ArchiveStream.ReadInt64();
            CentralDirectoryOffset = _endOfCentralDirectory.ArchiveStream.ReadInt64();

            // The record is accepted when it ends at the locator, either directly after
            // recordStart plus the size field or 12 bytes later; both cases keep no extensible
            // data.
            long recordEnd = recordStart + _recordSize;
            if (recordEnd > locatorPosition) {
                throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Size in ZIP64 end-of-central-directory record refers beyond the valid position range.", ArchiveProblemType.CorruptedArchive));
            }

            if ((recordEnd == locatorPosition) || ((recordEnd + 12) == locatorPosition))
            {
                _extensibleData = new byte[0];
                Size = Zip64EndOfCentralDirectory.FixedSize;
                return;
            }

            // Example: recordStart 1000, size field 44, locator at 1100: recordEnd 1044, then 1056
            // since 1056 < 1100, Size 56, no extensible data; with the locator at 1144 recordEnd
            // becomes 1056, Size 56, so extensible data would be 0 bytes.
            if ((recordEnd + 12) < locatorPosition)
            {
                recordEnd += 12;
            }

            // Extensible data is whatever lies between the fixed fields and recordEnd, and is
            // limited to 8388608 bytes.
            Size = recordEnd - recordStart;
            if ((Size - FixedSize) > 8388608) {
                throw new ZipException("ZIP64 end-of-central-directory record is too long.", ArchiveProblemType.UnsupportedFeature);
            }
            // The size field is restored to exclude the 12 bytes of signature and size field, so a
            // later Write stores it that way.
            _recordSize = Size - 12;

            // The stream is already at recordStart plus 56 after the fixed fields, so the
            // extensible bytes are read from there.
            _extensibleData = new byte[Size - FixedSize];
            _endOfCentralDirectory.ArchiveStream.Read(_extensibleData, 0, _extensibleData.Length);
        }

        /// <summary>
        /// The record must be written exactly where the locator will point, and the locator follows
        /// directly after it.
        /// </summary>
        public void Write(Zip64EndOfCentralDirectoryLocator locator)
        {
            if (_endOfCentralDirectory.ArchiveStream.Position != locator.RecordOffset) {
                throw new ZipException("Cannot perform operation. Position within the stream is invalid.", ArchiveProblemType.InternalError);
            }

            _endOfCentralDirectory.ArchiveStream.WriteUInt32(Signature);
            _endOfCentralDirectory.ArchiveStream.WriteInt64(_recordSize);
            _endOfCentralDirectory.ArchiveStream.WriteByte((byte)_versionMadeBy);
            _endOfCentralDirectory.ArchiveStream.WriteByte((byte)_hostSystem);
            _endOfCentralDirectory.ArchiveStream.WriteUInt16((byte)_versionNeeded);
            _endOfCentralDirectory.ArchiveStream.WriteUInt32(_diskNumber);
            _endOfCentralDirectory.ArchiveStream.WriteUInt32(_centralDirectoryDisk);
            _endOfCentralDirectory.ArchiveStream.WriteInt64(DiskEntries);
            _endOfCentralDirectory.ArchiveStream.WriteInt64(TotalEntries);
            _endOfCentralDirectory.ArchiveStream.WriteInt64(CentralDirectorySize);
            _endOfCentralDirectory.ArchiveStream.WriteInt64(CentralDirectoryOffset);

            if (_extensibleData.Length > 0)
            {
                _endOfCentralDirectory.ArchiveStream.Write(_extensibleData, 0, _extensibleData.Length);
            }

            // The entry limit is checked after the record is written and before the locator is
            // written.
            if (TotalEntries > Int32.MaxValue) {
                throw new ZipException("Too many entries in the ZIP archive.", ArchiveProblemType.UnsupportedFeature);
            }
            locator.Write();
        }
    }

    /// <summary>
    /// Reads and writes the 20-byte ZIP64 locator that sits directly before the classic end record
    /// and gives the ZIP64 record's offset.
    /// </summary>
    internal class Zip64EndOfCentralDirectoryLocator
    {
        private const uint Signature = 0x07064B50u;

        public const long Size = 20;

        private uint _diskNumber;
        /// <summary>
        /// Absolute stream offset of the ZIP64 record; when writing, the owner sets it to the
        /// central directory end.
        /// </summary>
        public long RecordOffset;
        private uint _totalDisks = 1;

        private readonly ZipEndOfCentralDirectory _endOfCentralDirectory;

        public Zip64EndOfCentralDirectoryLocator(ZipEndOfCentralDirectory endOfCentralDirectory)
        {
            _endOfCentralDirectory = endOfCentralDirectory;
        }

        /// <summary>
        /// Parses a locator at position, which is 20 bytes before the classic end record, and
        /// rejects any archive spread over more than one disk.
        /// </summary>
        public Zip64EndOfCentralDirectoryLocator(ZipEndOfCentralDirectory endOfCentralDirectory, long position)
        {
            _endOfCentralDirectory = endOfCentralDirectory;

            _endOfCentralDirectory.ArchiveStream.Seek(position, SeekOrigin.Begin);

            if (Zip64EndOfCentralDirectoryLocator.Signature != _endOfCentralDirectory.ArchiveStream.ReadUInt32()) {
                throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Cannot find ZIP64 end-of-central-directory record.", ArchiveProblemType.CorruptedArchive));
            }

            _diskNumber = _endOfCentralDirectory.ArchiveStream.ReadUInt32();
            RecordOffset = _endOfCentralDirectory.ArchiveStream.ReadInt64();
            _totalDisks = _endOfCentralDirectory.ArchiveStream.ReadUInt32();

            // A single-disk archive has disk number 0 and a total disk count of 1.
            if ((_diskNumber > 0U) || (_totalDisks != 1)) {
                throw new ZipException("Multidisk archives are not supported.", ArchiveProblemType.UnsupportedFeature);
            }
        }

        /// <summary>
        /// A negative position means the end record starts within the first 20 bytes, so no locator
        /// can precede it; otherwise the stream is moved to position and left after the signature
        /// read.
        /// </summary>
        public static bool Exists(ZipEndOfCentralDirectory endOfCentralDirectory, long position)
        {
            if (position < 0) {
                return false;
            }
            endOfCentralDirectory.ArchiveStream.Seek(position, SeekOrigin.Begin);
            return (Zip64EndOfCentralDirectoryLocator.Signature == endOfCentralDirectory.ArchiveStream.ReadUInt32());
        }

        /// <summary>
        /// Writes the 4-byte signature, 4-byte disk number, 8-byte record offset and 4-byte disk
        /// count, 20 bytes in total.
        /// </summary>
        public void Write()
        {
            _endOfCentralDirectory.ArchiveStream.WriteUInt32(Zip64EndOfCentralDirectoryLocator.Signature);
            _endOfCentralDirectory.ArchiveStream.WriteUInt32(_diskNumber);
            _endOfCentralDirectory.ArchiveStream.WriteInt64(RecordOffset);
            _endOfCentralDirectory.ArchiveStream.WriteUInt32(_totalDisks);
        }
    }

    /// <summary>
    /// Locates, parses and writes the classic end-of-central-directory record, and decides whether
    /// the ZIP64 record and locator must accompany it.
    /// </summary>
    internal class ZipEndOfCentralDirectory {
        private const uint Signature = 0x06054B50u;
        /// <summary>
        /// 4-byte signature, four 16-bit disk and count fields, two 32-bit size and offset fields
        /// and the 16-bit comment length: 22 bytes.
        /// </summary>
        private const uint FixedSize = 4 + (2 * 4) + (4 * 2) + 2;
        private const uint MaxCommentLength = ushort.MaxValue;

        private readonly ZipArchiveCore _core;

        private ushort _diskNumber;
        private ushort _centralDirectoryDisk;
        private long _diskEntries;
        private long _totalEntries;
        private long _centralDirectorySize;
        private long _centralDirectoryOffset;
        private ushort _commentLength;
        private string _comment;
        private byte[] _commentBytes;
        private Zip64EndOfCentralDirectory _zip64Record;
        private Zip64EndOfCentralDirectoryLocator _zip64Locator;
        /// <summary>
        /// Stream position of the record's signature, set when it is read or written; WriteComment
        /// seeks relative to it.
        /// </summary>
        private long _position = 0;

        private bool _commentModified = false;
        /// <summary>
        /// Set when bytes follow the record's comment or precede the archive's first byte.
        /// </summary>
        private bool _hasExtraData = false;

        /// <summary>
        /// Stream position where the archive's own offsets begin; nonzero when other data precedes
        /// the archive.
        /// </summary>
        public readonly long ArchiveStart;

        internal bool HasExtraData
        {
            get { return _hasExtraData; }
        }

        internal ZipStream ArchiveStream {
            get { return _core.ArchiveStream; }
        }

        /// <summary>
        /// A value at or above the 16- or 32-bit maximum cannot be stored in the classic record; a
        /// stored value of 0xFFFF or 0xFFFFFFFF also counts, which signals that the real value sits
        /// in the ZIP64 record.
        /// </summary>
        private bool RequiresZip64 {
            get {
                return ((_centralDirectorySize >= UInt32.MaxValue) || (_centralDirectoryOffset >= UInt32.MaxValue) || ((_totalEntries >= ushort.MaxValue)));
            }
        }

        /// <summary>
        /// The cached record is refreshed from the current counts, size and offset on every access,
        /// so it always writes the latest values.
        /// </summary>
        private Zip64EndOfCentralDirectory Zip64Record {
            get {
                if (_zip64Record == null) {
                    _zip64Record = new Zip64EndOfCentralDirectory(this);
                }
                _zip64Record.DiskEntries = _diskEntries;
                _zip64Record.TotalEntries = _totalEntries;
                _zip64Record.CentralDirectorySize = _centralDirectorySize;
                _zip64Record.CentralDirectoryOffset = _centralDirectoryOffset;

                return _zip64Record;
            }
        }

        /// <summary>
        /// The ZIP64 record is placed directly after the central directory, so the locator's offset
        /// is refreshed to CentralDirectoryEnd on each access.
        /// </summary>
        private Zip64EndOfCentralDirectoryLocator Zip64Locator {
            get {
                if (_zip64Locator == null) {
                    _zip64Locator = new Zip64EndOfCentralDirectoryLocator(this);
                }
                _zip64Locator.RecordOffset = CentralDirectoryEnd;

                return _zip64Locator;
            }
        }

        public long DiskEntries {
            get {
                return _diskEntries;
            }
        }

        /// <summary>
        /// Saturates at 0xFFFF when the total entry count is 65535 or more, e.g. 70000 entries
        /// store 0xFFFF and the real count goes in the ZIP64 record.
        /// </summary>
        public ushort DiskEntries16
        {
            get
            {
                if (_totalEntries < ushort.MaxValue)
                {
                    return (ushort)_diskEntries;
                }
                else
                {
                    return ushort.MaxValue;
                }
            }
        }

        public long TotalEntries
        {
            get
            {
                return _totalEntries;
            }
        }

        public ushort TotalEntries16
        {
            get
            {
                if (_totalEntries < ushort.MaxValue)
                {
                    return (ushort)_totalEntries;
                }
                else
                {
                    return ushort.MaxValue;
                }
            }
        }

        /// <summary>
        /// Disk and total counts are raised together, matching the single-disk rule enforced when
        /// reading.
        /// </summary>
        public void AddEntries(long count) {
            _diskEntries += count;
            _totalEntries += count;
        }

        public long CentralDirectorySize {
            get {
                return _centralDirectorySize;
            }
            set {
                _centralDirectorySize = value;
            }
        }

        /// <summary>
        /// Saturates at 0xFFFFFFFF when the size cannot fit 32 bits; the real size is then written
        /// to the ZIP64 record.
        /// </summary>
        public uint CentralDirectorySize32
        {
            get
            {
                if (_centralDirectorySize < UInt32.MaxValue)
                {
                    return (uint)_centralDirectorySize;
                }
                else
                {
                    return UInt32.MaxValue;
                }
            }
        }

        public long CentralDirectoryOffset {
            get {
                return _centralDirectoryOffset;
            }
            set {
                _centralDirectoryOffset = value;
            }
        }

        public uint CentralDirectoryOffset32
        {
            get
            {
                if (_centralDirectoryOffset < UInt32.MaxValue)
                {
                    return (uint)_centralDirectoryOffset;
                }
                else
                {
                    return UInt32.MaxValue;
                }
            }
        }

        /// <summary>
        /// Offsets in the record are relative to ArchiveStart, e.g. ArchiveStart 512, offset 1000
        /// and size 300 give a directory from 1512 to 1812.
        /// </summary>
        public long CentralDirectoryStart
        {
            get { return ArchiveStart + CentralDirectoryOffset; }
        }

        public long CentralDirectoryEnd
        {
            get {
                return CentralDirectoryStart + CentralDirectorySize;
            }
        }

        /// <summary>
        /// With ZIP64 the classic record follows the central directory, the ZIP64 record and the
        /// 20-byte locator; for a new ZIP64 record that is CentralDirectoryEnd plus 76.
        /// </summary>
        private long RecordPosition {
            get {
                if (RequiresZip64)
                {
                    return CentralDirectoryEnd + Zip64Record.Size + Zip64EndOfCentralDirectoryLocator.Size; }
                else
                {
                    return CentralDirectoryEnd;
                }
            }
        }

        /// <summary>
        /// E.g. RecordPosition 1812 and a 10-byte comment give an archive end at 1812 + 22 + 10 =
        /// 1844.
        /// </summary>
        public long ArchiveEnd {
            get {
                return RecordPosition + ZipEndOfCentralDirectory.FixedSize + _commentLength;
            }
        }

        public bool IsCommentModified {
            get {
                return _commentModified;
            }
        }

        public string Comment {
            get {
                return _comment;
            }
            // Null is stored as an empty string, and assigning the current value does nothing.
            set {
                if (value == null) {
                    value = string.Empty;
                }
                if (_comment == value) {
                    return;
                }

                // The length limit applies to the encoded bytes, not characters, because the
                // length field holds a byte count.
                int byteCount = ZipArchiveOptions.DefaultEncoding.GetByteCount(value);
                if (byteCount > MaxCommentLength) {
                    throw new ArgumentException("Comment is too long.", "value");
                }

                _comment = value;
                // The cached bytes are cleared so CommentBytes re-encodes the new text on next
                // use.
                _commentBytes = null;
                _commentLength = (ushort)byteCount;

                // Immediate mode rewrites the comment in place at once; otherwise the change waits
                // for Save.
                if (_core.Archive.IsImmediateMode) {
                    WriteComment(true);
                    return;
                }
                _commentModified = true;
            }
        }

        private byte[] CommentBytes {
            get {
                if (_commentBytes == null) {
                    _commentBytes = ZipArchiveOptions.DefaultEncoding.GetBytes(_comment);
                }
                return _commentBytes;
            }
        }

        /// <summary>
        /// A new archive starts empty; an existing one is parsed from the end of the stream
        /// backward.
        /// </summary>
        public ZipEndOfCentralDirectory(ZipArchiveCore core, bool isNew)
        {
            _core = core;

            if (isNew)
            {
                _comment = string.Empty;

                // With zero entries and zero size and offset, RecordPosition is 0, so writing at
                // offset 0 passes Write's position check and leaves a 22-byte empty archive.
                if (_core.Archive.IsImmediateMode && !_core.Archive.IsReadOnly) {
                    ArchiveStream.Seek(0L, SeekOrigin.Begin);
                    Write(true);
                }
                return;
            }

            if (ArchiveStream.Length < ZipEndOfCentralDirectory.FixedSize) {
                throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("ZIP archive is too short.", ArchiveProblemType.CorruptedArchive));
            }

            // The search covers up to 65535 - 22 bytes before the last possible record start,
            // leaving room for a maximum-length comment after the record; a negative result means
            // no record was found, and the reads that follow rely on the stream being just past
            // the signature.
            long recordStart = ArchiveStream.FindSignatureBackward(ZipEndOfCentralDirectory.Signature, ArchiveStream.Length - ZipEndOfCentralDirectory.FixedSize,
                ushort.MaxValue - ZipEndOfCentralDirectory.FixedSize);

            if (recordStart >= 0)
            {
                _position = recordStart;

                _diskNumber = ArchiveStream.ReadUInt16();
                _centralDirectoryDisk = ArchiveStream.ReadUInt16();
                _diskEntries = ArchiveStream.ReadUInt16();
                _totalEntries = ArchiveStream.ReadUInt16();

                // With one disk, the entries on this disk must equal the total.
                if (DiskEntries != TotalEntries) {
                    throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("This disk entries count and total entries count differ in the end-of-central-directory record.", ArchiveProblemType.CorruptedArchive));
                }

                _centralDirectorySize = ArchiveStream.ReadUInt32();
                _centralDirectoryOffset = ArchiveStream.ReadUInt32();
                _commentLength = ArchiveStream.ReadUInt16();

                if (ArchiveStream.BytesRemaining < _commentLength) {
                    throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("ZIP comment length refers beyond the stream.", ArchiveProblemType.CorruptedArchive));
                }

                _comment = ArchiveStream.ReadString(out _commentBytes, _commentLength, ZipArchiveOptions.DefaultEncoding);

                // Bytes after the comment are not part of the archive and mark it as containing
                // extra data.
                if (ArchiveStream.Position != ArchiveStream.Length)
                {
                    _hasExtraData = true;
                }

                // A locator, if present, sits directly before the end record; it is required when
                // any field is saturated and used when its signature is present even if none is.
                long locatorPosition = recordStart - Zip64EndOfCentralDirectoryLocator.Size;
                if (RequiresZip64 || Zip64EndOfCentralDirectoryLocator.Exists(this, locatorPosition))
                {
                    // If ZIP64 is required but no locator is found here, this constructor throws
                    // for the missing signature.
                    _zip64Locator = new Zip64EndOfCentralDirectoryLocator(this, locatorPosition);
                    _zip64Record = new Zip64EndOfCentralDirectory(this, _zip64Locator.RecordOffset, locatorPosition);
                    _diskEntries = _zip64Record.DiskEntries;
                    _totalEntries = _zip64Record.TotalEntries;
                    _centralDirectorySize = _zip64Record.CentralDirectorySize;
                    _centralDirectoryOffset = _zip64Record.CentralDirectoryOffset;
                }

                // The directory ends where the following structure starts, so ArchiveStart is that
                // position minus size and offset; e.g. end record at 1812, size 300, offset 1000
                // give 512 bytes of leading data.
                if (_zip64Record == null)
                {
                    ArchiveStart = recordStart - CentralDirectorySize - CentralDirectoryOffset;
                }
                else
                {
                    ArchiveStart = _zip64Locator.RecordOffset - CentralDirectorySize - CentralDirectoryOffset;
                }

                // A negative start means the stored size and offset point before the stream's
                // beginning.
                if (ArchiveStart < 0) {
                    throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("ZIP archive start position refers beyond the stream.", ArchiveProblemType.CorruptedArchive));
                }
                if (ArchiveStart > 0) {
                    _hasExtraData = true;
                }

				if ((_diskNumber > 0) || (_centralDirectoryDisk > 0)) {
                    throw new ZipException("Multidisk archives are not supported.", ArchiveProblemType.UnsupportedFeature);
                }
            }
            else
            {
                throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("ZIP archive doesn't contain central directory structure.", ArchiveProblemType.CorruptedArchive));
            }
        }

        /// <summary>
        /// Writes the ZIP64 record and locator when needed, then the classic record with saturated
        /// 16- and 32-bit fields, at the position the stream must already be at.
        /// </summary>
        public void Write(bool truncate)
        {
            if (RequiresZip64) {
                // The Never option forbids the ZIP64 structures that values this large require, so
                // saving fails instead.
                if (_core.Archive.Options.Zip64Mode == Zip64Mode.Never) {
                    throw new ZipException("Unable to save file without the Zip64 extension (archive is too large).", ArchiveProblemType.OperationFailure);
                }

                Zip64Record.Write(Zip64Locator);
            }

            // The central directory, and the ZIP64 structures if any, must end exactly where this
            // record belongs; any other position means the layout computed so far is wrong.
            if (ArchiveStream.Position != RecordPosition) {
                throw new ZipException("Cannot perform operation. Position within the stream is invalid.", ArchiveProblemType.InternalError);
            }

            _position = RecordPosition;
            ArchiveStream.WriteUInt32(ZipEndOfCentralDirectory.Signature);
            ArchiveStream.WriteUInt16(_diskNumber);
            ArchiveStream.WriteUInt16(_centralDirectoryDisk);
            ArchiveStream.WriteUInt16(DiskEntries16);
            ArchiveStream.WriteUInt16(TotalEntries16);
            ArchiveStream.WriteUInt32(CentralDirectorySize32);
            ArchiveStream.WriteUInt32(CentralDirectoryOffset32);
            ArchiveStream.WriteUInt16(_commentLength);

            if (_commentLength > 0)
            {
                ArchiveStream.Write(CommentBytes, 0, _commentLength);
            }

            // Truncation drops any stale bytes left past the new end, e.g. after the archive
            // shrinks.
            if (truncate)
            {
                ArchiveStream.SetLength(ArchiveStream.Position);
                ArchiveStream.Flush();
            }

            _commentModified = false;
        }

        /// <summary>
        /// Rewrites only the comment length and comment, seeking to the length field 20 bytes after
        /// the record's signature; the rest of the record is left as written.
        /// </summary>
        public void WriteComment(bool truncate)
        {
            ArchiveStream.Seek(_position + ZipEndOfCentralDirectory.FixedSize - 2, SeekOrigin.Begin);
            ArchiveStream.WriteUInt16(_commentLength);

            if (_commentLength > 0)
            {
                ArchiveStream.Write(CommentBytes, 0, _commentLength);
            }

            if (truncate)
            {
                ArchiveStream.SetLength(ArchiveStream.Position);
                ArchiveStream.Flush();
            }

            _commentModified = false;
        }
    }

} // namespace AlsaVia.IO.Compression
