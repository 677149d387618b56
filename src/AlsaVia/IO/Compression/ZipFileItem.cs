using System;
using System.IO;
using System.Linq;
using System.Text;

namespace AlsaVia.IO.Compression
{
    #region ZipFileItem

    /// <summary>
    /// Implements the Central Directory File Header of an item in a Zip archive.
    /// </summary>
    internal class ZipFileItem : IZipFileHeader, IComparable<ZipFileItem>
    {
        #region Static Members

        /// <summary>
        /// Marks the start of each entry's record in the central directory. The reading constructor
        /// is entered after these four bytes have been read, so it backs up by four to find the
        /// header start.
        /// </summary>
        public const uint CentralDirectoryFileHeaderSignature = 0x02014b50;

        /// <summary>
        /// Size of the fixed part of the header: signature 4, two version bytes 2, version needed
        /// 2, flags 2, method 2, DOS date/time 4, CRC 4, two sizes 8, three length fields 6, disk
        /// 2, internal attributes 2, external attributes 4, offset 4. That is 46 bytes, followed by
        /// the name, extra field and comment.
        /// </summary>
        public const uint HeaderFixedLength = 46;

        /// <summary>
        /// A link whose target is stored as entry data is only resolved if its uncompressed size is
        /// at most 32768 bytes. Larger entries keep a null target.
        /// </summary>
        public const uint MaxLinkTargetLength = 0x00008000;

        #endregion

        #region Member Variables

        private ZipVersion fVersionMadeBy;
        private ZipHostSystem fApplicationCompatibility;
        private ZipVersion fMinimumVersionToExtract;
        private GeneralPurposeBitFlags fGeneralPurposeBitFlags;
        private CompressionMethod fCompressionMethod;
        private uint fMsDosModificationDateTime;
        private uint fCrc32;
        private long fCompressedSize;
        private long fUncompressedSize;
        private ushort fFilenameLength;
        private ushort fExtraFieldLength;
        private ushort fCommentLength;
        private uint fDiskNumber;
        private ushort fInternalFileAttributes;
        private uint fExternalFileAttributes;
        private long fRelativeOffset;
        private ZipExtraField fExtraFieldHandling;
        public ZipDirectoryTree.Node DirectoryNode;
        private ZipArchiveData fZipArchive;
        private long fFileHeaderOffset;
        private bool fHasBeenChanged;
        private bool fHasBeenDeleted;
        private bool fIsReal;
        private bool fIsRoot;
        private ArchiveItemType fItemType;
        private string fLinkTarget;
        private DateTime fLastModificationDateTime;
        private string fFilename;
        private byte[] fFilenameBytes;
        private string fRelativePath;
        private string fRelativePathOsPath;
        private string fRelativePathKey;
        private string fRelativePathRooted;
        private string fCommentString;
        private byte[] fCommentBytes;
        private long fHeaderEndOffset;
        private LocalFileHeader fLocalFileHeader;
        private EncryptionAlgorithm fEncryptionAlgorithm;

        #endregion

        #region Dynamic Class Properties

        /// <summary>
        /// Created on first access and loaded from the stored header end offset. SetHeaderEndOffset
        /// must therefore run before the first read of an existing entry. New entries assign the
        /// property directly in Initialize, so Load is never called for them.
        /// </summary>
        internal LocalFileHeader LocalFileHeader {
            get {
                if (fLocalFileHeader == null)
                {
                    fLocalFileHeader = new LocalFileHeader(this);
                    fLocalFileHeader.Load(fHeaderEndOffset);
                }
                return fLocalFileHeader;
            }
            set {
                fLocalFileHeader = value;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the Zip Item's Central Directory File Header Extra Field Handling Information
        /// </summary>
        public ZipExtraField ExtraFields {
            get {
                return fExtraFieldHandling;
            }
        }

        /// <summary>
        /// Gets the Archive Instance that the Zip Item belongs to.
        /// </summary>
        public ZipArchiveData ArchiveData {
            get {
                return fZipArchive;
            }
        }

        /// <summary>
        /// Gets the encoding of the Zip Item's file name and comment: UTF-8 if the Unicode flag is set; otherwise the default encoding.
        /// </summary>
        public Encoding Encoding {
            get {
                if ((fGeneralPurposeBitFlags & GeneralPurposeBitFlags.UnicodeEncoding) == 0)
                    return ZipArchiveOptions.DefaultEncoding;
                else
                    return System.Text.UTF8Encoding.UTF8;
            }
        }

        /// <summary>
        /// Calculates the length of this Zip Item's Central Directory File Header
        /// </summary>
        public UInt32 HeaderLength {
            get {
                return HeaderFixedLength + fFilenameLength + fExtraFieldLength + fCommentLength;
            }
        }

        /// <summary>
        /// Gets this Zip Item's compressed size.
        /// </summary>
        public Int64 CompressedSize {
            get {
                return fCompressedSize;
            }
        }

        /// <summary>
        /// Gets this Zip Item's uncompressed size.
        /// </summary>
        public Int64 UncompressedSize {
            get {
                return fUncompressedSize;
            }
        }

        /// <summary>
        /// Gets this Zip Item's relative offset of its local file header.
        /// </summary>
        public Int64 RelativeOffset {
            get {
                return fRelativeOffset;
            }
        }

        /// <summary>
        /// The Zip64 field itself may be absent, and so may the extra field object.
        /// </summary>
        private Boolean HasZip64ExtraField {
            get {
                return fExtraFieldHandling != null && fExtraFieldHandling.Zip64 != null;
            }
        }

        /// <summary>
        /// When the Zip64 field carries the compressed size, the 32-bit slot holds 0xFFFFFFFF so
        /// readers look in the extra field. Otherwise the value is truncated to 32 bits, which only
        /// holds while UpdateSizes keeps values of 4 GiB and up in Zip64.
        /// </summary>
        private UInt32 CompressedSize32 {
            get {
                if (!HasZip64ExtraField || !fExtraFieldHandling.Zip64.CompressedSize.HasValue)
                {
                    return (UInt32)fCompressedSize;
                }
                else
                {
                    return UInt32.MaxValue;
                }
            }
        }

        /// <summary>
        /// Same rule as CompressedSize32: 0xFFFFFFFF when Zip64 carries the uncompressed size.
        /// </summary>
        private UInt32 UncompressedSize32 {
            get {
                if (!HasZip64ExtraField || !fExtraFieldHandling.Zip64.UncompressedSize.HasValue)
                {
                    return (UInt32)fUncompressedSize;
                }
                else
                {
                    return UInt32.MaxValue;
                }
            }
        }

        /// <summary>
        /// Same rule for the local header offset: 0xFFFFFFFF when Zip64 carries it.
        /// SetRelativeOffset keeps this in step with the offset.
        /// </summary>
        private UInt32 RelativeOffset32 {
            get {
                if (!HasZip64ExtraField || !fExtraFieldHandling.Zip64.RelativeOffset.HasValue)
                {
                    return (UInt32)fRelativeOffset;
                }
                else
                {
                    return UInt32.MaxValue;
                }
            }
        }

        /// <summary>
        /// Captures whether the Zip Item is (however) encrypted.
        /// </summary>
        public Boolean IsEncrypted {
            get {
                // An AES extra field counts as encryption even if the flag bit is clear.
                return ((fGeneralPurposeBitFlags & GeneralPurposeBitFlags.Encrypted) != 0) || (fExtraFieldHandling != null && fExtraFieldHandling.Aes != null);
            }
        }

        /// <summary>
        /// Gets if and how an item in a Zip archive is encrypted.
        /// </summary>
        public EncryptionAlgorithm EncryptionAlgorithm {
            get {
                return fEncryptionAlgorithm;
            }
        }

        /// <summary>
        /// Gets the version value of the Zip Item's encryption extra field.
        /// </summary>
        public UInt16 EncryptionVersion {
            get {
                // The check is only on IsEncrypted. An item with the traditional encryption flag
                // but no AES field passes the check, and the next line then reads a null Aes.
                if (!IsEncrypted)
                    throw new ZipException("Cannot perform operation. File is not encrypted.", ArchiveProblemType.InternalError);
                return fExtraFieldHandling.Aes.Version;
            }
        }

        /// <summary>
        /// Gets the Zip Item's General Purpose Bit Flags that are stored in its Central Directory File Header.
        /// </summary>
        public GeneralPurposeBitFlags GeneralPurposeBitFlags {
            get {
                return fGeneralPurposeBitFlags;
            }
        }

        /// <summary>
        /// Gets the compression method that is stored in the Zip Item's Central Directory File Header.
        /// </summary>
        public CompressionMethod CompressionMethod {
            get {
                return fCompressionMethod;
            }
        }

        /// <summary>
        /// Gets the compression method that is actually used for the Zip Item's stream of bytes.
        /// </summary>
        /// <remarks>
        /// If the item is encrypted and has an encryption extra field, the method is taken from that extra field;
        /// otherwise the value equals <see cref="CompressionMethod"/>.
        /// </remarks>
        public CompressionMethod ActualCompressionMethod {
            get {
                // With AES the header method is a placeholder, and the real method lives in the
                // extra field.
                if (!IsEncrypted || fExtraFieldHandling.Aes == null)
                    return fCompressionMethod;
                return fExtraFieldHandling.Aes.CompressionMethod;
            }
        }

        /// <summary>
        /// Gets the Zip Item's Microsoft DOS compatible Modification Date/Time value.
        /// </summary>
        public UInt32 MsDosModificationDateTime {
            get {
                return fMsDosModificationDateTime;
            }
        }

        /// <summary>
        /// Gets the Zip Item's External File Attributes value as it is or would be stored in the archive's <em>Central Directory</em>.
        /// </summary>
        public UInt32 ExternalFileAttributes {
            get {
                return fExternalFileAttributes;
            }
        }

        /// <summary>
        /// Gets the Zip Item's CRC-32 value.
        /// </summary>
        public UInt32 Crc32 {
            get {
                return fCrc32;
            }
        }

        /// <summary>
        /// Gets the length of the Zip Item's file name in bytes.
        /// </summary>
        public UInt16 FilenameLength {
            get {
                return fFilenameLength;
            }
        }

        /// <summary>
        /// Gets the version needed to extract the Zip Item as it is or would be stored in the archive's <em>Central Directory</em>.
        /// </summary>
        public ZipVersion VersionNeededToExtract {
            get {
                return fMinimumVersionToExtract;
            }
        }

        /// <summary>
        /// Only ever raises the value, so a Zip64 requirement added earlier is not lowered by a
        /// smaller requested version.
        /// </summary>
        private void RaiseVersionNeededToExtract(ZipVersion version)
        {
            if (version > fMinimumVersionToExtract)
                fMinimumVersionToExtract = version;
        }

        /// <summary>
        /// Gets if the Zip Item's Central Directory File Header exists in the archive.
        /// </summary>
        public Boolean IsReal {
            get {
                return fIsReal;
            }
        }

        /// <summary>
        /// Gets if the Zip Item is the root directory.
        /// </summary>
        public Boolean IsRoot {
            get {
                return fIsRoot;
            }
        }

        /// <summary>
        /// Gets if the Zip Item's Central Directory File Header have been modified.
        /// </summary>
        /// <remarks>
        /// <strong>Internal Use Only</strong>
        /// </remarks>
        public Boolean HasBeenChanged {
            get {
                return fHasBeenChanged;
            }
        }

        /// <summary>
        /// Gets the offset of the file header in the the archive.
        /// </summary>
        public Int64 FileHeaderOffset {
            get {
                return fFileHeaderOffset;
            }
        }

        /// <summary>
        /// Gets if the Zip Item is queued for removal from the archive.
        /// </summary>
        public Boolean HasBeenDeleted {
            get {
                return fHasBeenDeleted;
            }
        }

        /// <summary>
        /// Marks the Central Directory entry of the item for removal from the archive.
        /// </summary>
        public void Delete()
        {
            // A second Delete throws rather than being ignored. Clearing fIsReal makes later
            // setters skip disk updates and makes WriteHeader refuse.
            if (fHasBeenDeleted)
                throw new ZipException("Cannot perform operation. Item is already deleted.", ArchiveProblemType.InternalError);
            fHasBeenDeleted = true;
            fIsReal = false;
        }

        /// <summary>
        /// Gets the target of the Zip Item if it is a link and the target has been resolved; otherwise <c>null</c>.
        /// </summary>
        public String LinkTarget {
            get {
                return fLinkTarget;
            }
        }

        /// <summary>
        /// Resolves the <see cref="LinkTarget" /> of the Zip Item if the given item is a link.
        /// </summary>
        /// <param name="item">This item's Zip Item.</param>
        public void ResolveLinkTarget(ZipItem item)
        {
            // The wrapper must own this exact entry; reference identity is required, not an equal
            // entry.
            if (!ReferenceEquals(item.CentralDirectoryEntry, this))
                throw new ZipException("Cannot perform operation. Item is not valid.", ArchiveProblemType.InternalError);

            if (!item.IsLink)
                return;

            // A target stored in the Unix extra field takes precedence. Otherwise the target is
            // read from the entry data, but only up to MaxLinkTargetLength.
            if (fExtraFieldHandling.Unix != null && fExtraFieldHandling.Unix.LinkTarget != null)
                fLinkTarget = fExtraFieldHandling.Unix.LinkTarget;
            else
            {
                if (UncompressedSize > MaxLinkTargetLength)
                    return;
                fLinkTarget = fZipArchive.Archive.GetLinkTarget(item);
            }
        }

        /// <summary>
        /// Gets the Zip Item's <see cref="ArchiveItemType"/>.
        /// </summary>
        /// <remarks>
        /// The type is evaluated from the Unix mode if available, otherwise from the version needed to extract,
        /// the sizes and the trailing directory separator of the file name.
        /// </remarks>
        public ArchiveItemType ItemType {
            get {
                if (fItemType == ArchiveItemType.None)
                {
                    // A version needed above 63 (6.3) is not understood, so the type stays Unknown
                    // rather than guessing.
                    if ((UInt16)fMinimumVersionToExtract > 63)
                    {
                        fItemType = ArchiveItemType.Unknown;
                    }
                    else
                    {
                        // The Unix mode, when known, decides the type outright. The version and
                        // name heuristics below are used only without it.
                        Int32? unixMode = UnixMode;
                        if (unixMode.HasValue)
                        {
                            if (UnixFileType.IsRegularFile(unixMode))
                                fItemType = ArchiveItemType.File;
                            else if (UnixFileType.IsDirectory(unixMode))
                                fItemType = ArchiveItemType.Directory;
                            else if (UnixFileType.IsSymbolicLink(unixMode))
                                fItemType = ArchiveItemType.Link;
                            else
                                fItemType = ArchiveItemType.Unknown;
                        }
                        else
                        {
                            switch (fMinimumVersionToExtract)
                            {
                                case ZipVersion.Default:
                                case ZipVersion.Folder:
                                    // A directory needs zero sizes, zero CRC and stored method,
                                    // plus a trailing separator. Anything else at these versions
                                    // is treated as a file, including names ending in '/' that
                                    // hold data.
                                    if (fCompressedSize == 0 && fUncompressedSize == 0 && fCrc32 == 0 && fCompressionMethod == CompressionMethod.NoCompression)
                                    {
                                        // A backslash counts as a separator only when the archive
                                        // options allow it.
                                        if (fFilename.EndsWith("/", StringComparison.Ordinal) || fZipArchive.Archive.Options.AllowBackslashSeparator && fFilename.EndsWith("\\", StringComparison.Ordinal))
                                        {
                                            fItemType = ArchiveItemType.Directory;
                                            break;
                                        }
                                    }
                                    // Reached both when the directory test fails and as the normal
                                    // case for these versions. The break above skips it for
                                    // directories.
                                    fItemType = ArchiveItemType.File;
                                    break;
                                case ZipVersion.VolumeLabel:
                                case ZipVersion.PatchDataSet:
                                case ZipVersion.CentralDirectoryEncryption:
                                    fItemType = ArchiveItemType.Unknown;
                                    break;
                                default:
                                    fItemType = ArchiveItemType.File;
                                    break;
                            }
                        }
                    }
                }
                return fItemType;
            }
        }

        /// <summary>
        /// Gets the Zip Item's <see cref="FileAttributes">FileAttributes</see> if they are MS-DOS compatible; otherwise no attributes.
        /// </summary>
        public FileAttributes Attributes {
            get {
                // External attributes map to FileAttributes only for MS-DOS hosts. Other hosts
                // report no attributes, not a guess.
                if (fApplicationCompatibility == ZipHostSystem.MsDos)
                    return (FileAttributes)fExternalFileAttributes;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Gets the Zip Item's Unix-compatible mode.
        /// </summary>
        /// <returns>
        /// If the value successfully has been evaluated it is returned as <see cref="Nullable{Int32}"/> object, otherwise the result is <c>null</c>.
        /// </returns>
        public Int32? UnixMode {
            get {
                // A nonzero mode from the Unix extra field wins. Otherwise, for Unix hosts, the
                // mode is the high 16 bits of the external attributes, for example 0x81A40000
                // gives 0x81A4. A zero value means the mode is unknown.
                if (fExtraFieldHandling.Unix != null && fExtraFieldHandling.Unix.Mode != 0)
                    return (Int32)fExtraFieldHandling.Unix.Mode;
                else if (fApplicationCompatibility == ZipHostSystem.Unix && (fExternalFileAttributes >> 16) != 0)
                    return (Int32)((fExternalFileAttributes >> 16) & 0xffff);
                else
                    return null;
            }
        }

        /// <summary>
        /// Gets the Zip Item's Unix Time Stamp.
        /// </summary>
        /// <value>
        /// If the value successfully has been evaluated it is returned as <see cref="long">Int64</see> object, otherwise the result is <c>null</c>.
        /// </value>
        public Int64? UnixTimeStamp {
            get {
                if (fExtraFieldHandling.Unix != null)
                    return fExtraFieldHandling.Unix.TimeStamp;
                return null;
            }
        }

        /// <summary>
        /// Gets the Zip Item's User ID.
        /// </summary>
        /// <value>
        /// If the value is successfully retrieved, the value is returned as a <see cref="long">Int64</see> object,
        /// otherwise the result is <c>null</c>.
        /// </value>
        public virtual Int64? UserId {
            get {
                var unix = fExtraFieldHandling.Unix;
                if (unix != null)
                    return unix.UserId;
                else
                    return null;
            }
        }

        /// <summary>
        /// Gets the Zip Item's Group ID.
        /// </summary>
        /// <value>
        /// If the value is successfully retrieved, the value is returned as a <see cref="long">Int64</see> object,
        /// otherwise the result is <c>null</c>.
        /// </value>
        public virtual Int64? GroupId {
            get {
                var unix = fExtraFieldHandling.Unix;
                if (unix != null)
                    return unix.GroupId;
                else
                    return null;
            }
        }

        /// <summary>
        /// Gets or sets the Zip Item's Last Modification Time Stamp.
        /// </summary>
        public DateTime LastModificationTime {
            get {
                return fLastModificationDateTime;
            }
            set {
                // The order matters. The extended timestamp is always kept, but the DOS value, the
                // local header and the written header are only touched once the entry exists in
                // the archive. For virtual entries Initialize later derives the DOS value from
                // fLastModificationDateTime.
                if (fLastModificationDateTime == value)
                    return;
                fLastModificationDateTime = value;
                if (fExtraFieldHandling.ExtendedTimestamp == null)
                    fExtraFieldHandling.AddExtendedTimestamp();
                fExtraFieldHandling.ExtendedTimestamp.LastModificationTime = value;
                if (!IsReal)
                    return;
                fMsDosModificationDateTime = MsDosDateTime.FromDateTime(value);
                LocalFileHeader.SetLastModificationTime(value, MsDosModificationDateTime);
                OnExtraFieldChanged();
            }
        }

        /// <summary>
        /// Gets or sets the Zip Item's Last Access <strong>UTC</strong> Time Stamp.
        /// </summary>
        public DateTime? LastAccessTimeUtc {
            get {
                if (fExtraFieldHandling.ExtendedTimestamp != null)
                    return fExtraFieldHandling.ExtendedTimestamp.LastAccessTime;
                else
                    return null;
            }
            set {
                // The timestamp field is created even when the value is null, so the extra field
                // may grow on a no-op-looking assignment.
                if (fExtraFieldHandling.ExtendedTimestamp == null)
                    fExtraFieldHandling.AddExtendedTimestamp();
                if (fExtraFieldHandling.ExtendedTimestamp.LastAccessTime == value)
                    return;
                fExtraFieldHandling.ExtendedTimestamp.LastAccessTime = value;
                // Virtual entries only record the value; Initialize writes it later.
                if (!IsReal)
                    return;
                LocalFileHeader.SetLastAccessTime(value);
                OnExtraFieldChanged();
            }
        }

        /// <summary>
        /// Gets or sets the Zip Item's Creation <strong>UTC</strong> Time Stamp.
        /// </summary>
        public DateTime? CreationTimeUtc {
            get {
                if (fExtraFieldHandling.ExtendedTimestamp != null)
                    return fExtraFieldHandling.ExtendedTimestamp.CreationTime;
                else
                    return null;
            }
            set {
                // Same pattern as LastAccessTimeUtc: the field may be created before the equality
                // check.
                if (fExtraFieldHandling.ExtendedTimestamp == null)
                    fExtraFieldHandling.AddExtendedTimestamp();
                if (fExtraFieldHandling.ExtendedTimestamp.CreationTime == value)
                    return;
                fExtraFieldHandling.ExtendedTimestamp.CreationTime = value;
                if (!IsReal)
                    return;
                LocalFileHeader.SetCreationTime(value);
                OnExtraFieldChanged();
            }
        }

        /// <summary>
        /// Gets or sets the Zip Item's stored file name. Directory names get a trailing '/'.
        /// </summary>
        public String Filename {
            get {
                return fFilename;
            }
            set {
                // ItemType is evaluated before the name changes, so a directory keeps its trailing
                // '/'. Callers pass the name without it.
                if (ItemType == ArchiveItemType.Directory)
                    value += "/";
                // The limit is in encoded bytes, not characters, because the length field is 16
                // bits.
                var length = Encoding.GetByteCount(value);
                if (length > UInt16.MaxValue)
                    throw new ZipException("Absolute path within the ZIP archive is too long.", ArchiveProblemType.InvalidPath);
                fFilename = value;
                // Every cache derived from the name is reset here; adding a new cache means
                // clearing it here too.
                fFilenameBytes = null;
                fRelativePath = null;
                fRelativePathOsPath = null;
                fRelativePathKey = null;
                fRelativePathRooted = null;
                if (!IsReal)
                    return;
                // The local header is updated first. The old header length is captured before
                // fFilenameLength changes, because HeaderLength depends on it.
                LocalFileHeader.SetFilename(value, (UInt16)length);
                UInt32 oldHeaderLength = 0;
                var lengthChanged = (fFilenameLength != length);
                if (lengthChanged)
                {
                    oldHeaderLength = HeaderLength;
                    fFilenameLength = (UInt16)length;
                }
                OnHeaderChanged(lengthChanged, oldHeaderLength);
            }
        }

        /// <summary>
        /// Gets the encoded bytes of the Zip Item's file name.
        /// </summary>
        public Byte[] FilenameBytes {
            get {
                if (fFilenameBytes == null)
                    fFilenameBytes = Encoding.GetBytes(fFilename);
                return fFilenameBytes;
            }
        }

        /// <summary>
        /// Gets the normalized relative path of the Zip Item.
        /// </summary>
        public String RelativePath {
            get {
                if (fRelativePath == null)
                {
                    // An empty normalized path becomes "_" if the option is set, so the entry
                    // still gets a usable path.
                    fRelativePath = ZipPath.Normalize(ArchiveData.Archive.Options, fFilename, false);
                    if (fRelativePath.Length == 0 && fZipArchive.Archive.Options.ReplaceEmptyFilenames)
                        fRelativePath = "_";
                }
                return fRelativePath;
            }
        }

        /// <summary>
        /// Gets the relative path of the Zip Item using the operating system's directory separator, starting with a separator.
        /// </summary>
        public String RelativePathOsPath {
            get {
                if (fRelativePathOsPath == null)
                {
                    if (Path.DirectorySeparatorChar == '/')
                        fRelativePathOsPath = RelativePath;
                    else
                        fRelativePathOsPath = RelativePath.Replace('/', Path.DirectorySeparatorChar);
                    // The result is always rooted with one leading separator, for example "a/b"
                    // becomes "\a\b" on Windows.
                    if (fRelativePathOsPath.Length > 0 && fRelativePathOsPath[0] != Path.DirectorySeparatorChar)
                        fRelativePathOsPath = Path.DirectorySeparatorChar + fRelativePathOsPath;
                }
                return fRelativePathOsPath;
            }
        }

        /// <summary>
        /// Gets the key of the Zip Item's relative path that is used for comparisons.
        /// </summary>
        public String RelativePathKey {
            get {
                if (fRelativePathKey == null)
                    fRelativePathKey = ZipPath.GetKey(ArchiveData.Archive.Options, RelativePath);
                return fRelativePathKey;
            }
        }

        /// <summary>
        /// Gets the rooted form of the Zip Item's relative path.
        /// </summary>
        public String RelativePathRooted {
            get {
                if (fRelativePathRooted == null)
                    fRelativePathRooted = ZipPath.ToRooted(RelativePath);
                return fRelativePathRooted;
            }
        }

        /// <summary>
        /// Gets or sets the Zip Item's comment.
        /// </summary>
        public String Comment {
            get {
                return fCommentString;
            }
            set {
                // Null is stored as empty, so the getter never returns null and CommentBytes can
                // always encode it.
                if (value == null)
                    value = String.Empty;
                if (fCommentString == value)
                    return;
                var length = Encoding.GetByteCount(value);
                // Unlike Filename this throws ArgumentException, not ZipException.
                if (length > UInt16.MaxValue)
                    throw new ArgumentException("Comment is too long.", "value");
                fCommentString = value;
                fCommentBytes = null;
                // The comment lives only in the central directory, so unlike Filename no local
                // header update is needed.
                if (!IsReal)
                    return;
                UInt32 oldHeaderLength = 0;
                var lengthChanged = (fCommentLength != length);
                if (lengthChanged)
                {
                    oldHeaderLength = HeaderLength;
                    fCommentLength = (UInt16)length;
                }
                OnHeaderChanged(lengthChanged, oldHeaderLength);
            }
        }

        /// <summary>
        /// Gets the encoded bytes of the Zip Item's comment.
        /// </summary>
        public Byte[] CommentBytes {
            get {
                if (fCommentBytes == null)
                    fCommentBytes = Encoding.GetBytes(fCommentString);
                return fCommentBytes;
            }
        }

        /// <summary>
        /// With immediate write, a length change shifts every following header, so the whole
        /// central directory is rewritten. An unchanged length allows an in-place rewrite.
        /// Otherwise the change is only recorded, and fHasBeenChanged asks for a later write.
        /// </summary>
        private void OnHeaderChanged(Boolean lengthChanged, UInt32 oldHeaderLength)
        {
            if (fZipArchive.Archive.ImmediateWrite)
            {
                if (lengthChanged)
                {
                    fZipArchive.CentralDirectory.OnItemHeaderChanged(this, lengthChanged, oldHeaderLength);
                    fZipArchive.CentralDirectory.Write(WriteScope.CentralDirectory);
                }
                else
                    Rewrite();
                LocalFileHeader.Rewrite();
            }
            else
            {
                fZipArchive.CentralDirectory.OnItemHeaderChanged(this, lengthChanged, oldHeaderLength);
                fHasBeenChanged = true;
            }
        }

        /// <summary>
        /// Only the extra field length is compared. The old header length must be taken before
        /// fExtraFieldLength is updated.
        /// </summary>
        private void OnExtraFieldChanged()
        {
            UInt32 oldHeaderLength = 0;
            var lengthChanged = (fExtraFieldLength != fExtraFieldHandling.Length);
            if (lengthChanged)
            {
                oldHeaderLength = HeaderLength;
                fExtraFieldLength = fExtraFieldHandling.Length;
            }
            OnHeaderChanged(lengthChanged, oldHeaderLength);
        }

        /// <summary>
        /// Creates a directory item without normalizing the name and without initializing its header.
        /// </summary>
        /// <param name="archive">the ZIP archive to which this item belongs to</param>
        /// <param name="name">the Zip Item's name without trailing directory separator</param>
        /// <param name="timeStamps">a <see cref="ZipItemTimeStamps"/> instance that contains the time stamps of the new Zip Item.</param>
        /// <returns>A new <see cref="ZipFileItem"/> instance.</returns>
        public static ZipFileItem CreateVirtualDirectory(ZipArchiveData archive, String name, ZipItemTimeStamps timeStamps)
        {
            return new ZipFileItem(archive, name, true, timeStamps);
        }

        /// <summary>
        /// The root has an empty name and rooted paths of a single separator. Its path caches are
        /// preset so they are never derived through normalization.
        /// </summary>
        internal static ZipFileItem CreateRoot(ZipArchiveData archive)
        {
            var root = CreateVirtualDirectory(archive, String.Empty, new ZipItemTimeStamps());
            root.fRelativePath = root.fRelativePathKey = String.Empty;
            root.fRelativePathRooted = root.fRelativePathOsPath = new String(Path.DirectorySeparatorChar, 1);
            root.fIsRoot = true;
            return root;
        }

        /// <summary>
        /// Creates and initializes a new directory item with a normalized name.
        /// </summary>
        /// <param name="archive">the ZIP archive to which this item belongs to</param>
        /// <param name="name">the Zip Item's name</param>
        /// <param name="timeStamps">a <see cref="ZipItemTimeStamps"/> instance that contains the time stamps of the new Zip Item.</param>
        /// <returns>A new <see cref="ZipFileItem"/> instance.</returns>
        public static ZipFileItem CreateDirectory(ZipArchiveData archive, String name, ZipItemTimeStamps timeStamps)
        {
            // A trailing separator is appended by the constructor after normalization.
            name = ZipPath.Normalize(archive.Archive.Options, name, false);
            var item = new ZipFileItem(archive, name, true, timeStamps);
            item.InitializeDirectory();
            return item;
        }

        /// <summary>
        /// Creates and initializes a new item that is not a directory, with a normalized name.
        /// </summary>
        public static ZipFileItem CreateFile(ZipArchiveData archive, String name, Zip64Mode zip64Mode, CompressionMethod compressionMethod, ZipItemTimeStamps timeStamps, GeneralPurposeBitFlags flags, ZipVersion versionNeededToExtract, FileAttributes attributes)
        {
            name = ZipPath.Normalize(archive.Archive.Options, name, false);
            var item = new ZipFileItem(archive, name, false, timeStamps);
            item.Initialize(zip64Mode, compressionMethod, flags, versionNeededToExtract, attributes);
            return item;
        }

        /// <summary>
        /// Builds a virtual entry: fIsReal stays false and no header fields are set until
        /// Initialize. Directory names get '/' here, so callers must not pass one.
        /// </summary>
        private ZipFileItem(ZipArchiveData archive, String name, Boolean isDirectory, ZipItemTimeStamps timeStamps)
        {
            fZipArchive = archive;

            if (isDirectory)
            {
                fItemType = ArchiveItemType.Directory;
                fFilename = name + '/';
            }
            else
            {
                fItemType = ArchiveItemType.File;
                fFilename = name;
            }
            // Checked again in Initialize, since the encoding can change once the Unicode flag is
            // set there.
            var length = Encoding.GetByteCount(fFilename);
            if (length > UInt16.MaxValue)
                throw new PathTooLongException("Path is too long.");
            fLastModificationDateTime = timeStamps.LastWriteTime;
            fExtraFieldHandling = new ZipExtraField(this);
            fCommentString = String.Empty;
            // The extended timestamp field is added only if access or creation time is given.
            // Initialize adds it otherwise for the modification time.
            if (timeStamps.LastAccessTimeUtc.HasValue || timeStamps.CreationTimeUtc.HasValue)
            {
                fExtraFieldHandling.AddExtendedTimestamp();
                fExtraFieldHandling.ExtendedTimestamp.LastAccessTime = timeStamps.LastAccessTimeUtc;
                fExtraFieldHandling.ExtendedTimestamp.CreationTime = timeStamps.CreationTimeUtc;
            }
        }

        /// <summary>
        /// Reads the Central Directory File Header of an existing item from the archive, right after its signature.
        /// </summary>
        public ZipFileItem(ZipArchiveData archive, Int64 endOffset)
        {
            // The reader must stand just past the signature. endOffset bounds the variable-length
            // parts, so corrupt lengths fail with a clear error instead of reading into the next
            // record.
            PositionableBinaryReaderWriter reader = archive.Stream;

            fZipArchive = archive;
            fIsReal = true;

            // the header starts with the signature that has already been read
            fFileHeaderOffset = reader.Position - 4;

            // read header information
            fVersionMadeBy = (ZipVersion)reader.ReadByte();
            fApplicationCompatibility = (ZipHostSystem)reader.ReadByte();
            fMinimumVersionToExtract = (ZipVersion)reader.ReadUInt16();
            fGeneralPurposeBitFlags = (GeneralPurposeBitFlags)reader.ReadUInt16();
            fCompressionMethod = (CompressionMethod)reader.ReadUInt16();
            fMsDosModificationDateTime = reader.ReadUInt32();
            // An invalid DOS date aborts loading even if an extended timestamp would later replace
            // it.
            if (!MsDosDateTime.TryToDateTime(fMsDosModificationDateTime, out fLastModificationDateTime))
                throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Invalid DateTime.", ArchiveProblemType.CorruptedArchive));
            fCrc32 = reader.ReadUInt32();
            // The 32-bit values may be 0xFFFFFFFF placeholders. They are replaced from the Zip64
            // field below, so the Zip64 values must be read before any size check.
            fCompressedSize = reader.ReadUInt32();
            fUncompressedSize = reader.ReadUInt32();
            fFilenameLength = reader.ReadUInt16();
            fExtraFieldLength = reader.ReadUInt16();
            fCommentLength = reader.ReadUInt16();
            fDiskNumber = reader.ReadUInt16();
            fInternalFileAttributes = reader.ReadUInt16();
            fExternalFileAttributes = reader.ReadUInt32();
            fRelativeOffset = reader.ReadUInt32();

            // check if there is enough space left in filename field and read filename
            if (reader.Position + fFilenameLength > endOffset)
                throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("File name length refers beyond the valid position.", ArchiveProblemType.CorruptedArchive));
            // The encoding depends on the flags read above, so the flags must be read before the
            // name.
            fFilename = reader.ReadString(out fFilenameBytes, fFilenameLength, Encoding);

            // check if there is enough space left in extra field data field and read extra field data
            if (reader.Position + fExtraFieldLength > endOffset)
                throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Extra field length refers beyond the valid position.", ArchiveProblemType.CorruptedArchive));
            fExtraFieldHandling = new ZipExtraField(this, reader, fExtraFieldLength);

            // read Zip64 Extra Field immediately
            if (fExtraFieldHandling.Zip64 != null)
            {
                if (fExtraFieldHandling.Zip64.CompressedSize.HasValue)
                    fCompressedSize = fExtraFieldHandling.Zip64.CompressedSize.Value;
                if (fExtraFieldHandling.Zip64.UncompressedSize.HasValue)
                    fUncompressedSize = fExtraFieldHandling.Zip64.UncompressedSize.Value;
                if (fExtraFieldHandling.Zip64.RelativeOffset.HasValue)
                    fRelativeOffset = fExtraFieldHandling.Zip64.RelativeOffset.Value;
                if (fExtraFieldHandling.Zip64.DiskNumberStart.HasValue)
                    fDiskNumber = fExtraFieldHandling.Zip64.DiskNumberStart.Value;
            }

            // override Last File Modification DateTime if Extended Time Stamp is present
            if (fExtraFieldHandling.ExtendedTimestamp != null)
            {
                if (fExtraFieldHandling.ExtendedTimestamp.LastModificationTime.HasValue)
                    fLastModificationDateTime = fExtraFieldHandling.ExtendedTimestamp.LastModificationTime.Value;
            }

            // read encryption algorithm
            if (fExtraFieldHandling.Aes != null)
                fEncryptionAlgorithm = fExtraFieldHandling.Aes.EncryptionAlgorithm;
            else
            {
                if ((fGeneralPurposeBitFlags & GeneralPurposeBitFlags.Encrypted) == GeneralPurposeBitFlags.Encrypted)
                    fEncryptionAlgorithm = EncryptionAlgorithm.Zip20;
            }
            // This check runs after Zip64 and encryption are resolved: stored data must have equal
            // sizes, but encrypted stored data carries extra header bytes.
            if (fCompressionMethod == CompressionMethod.NoCompression && !IsEncrypted && fCompressedSize != fUncompressedSize)
                throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Compressed length and uncompressed length differ although data is stored uncompressed.", ArchiveProblemType.CorruptedArchive));

            // read Zip Item Comment if present
            if (reader.Position + fCommentLength > endOffset)
                throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Comment length refers beyond the valid position.", ArchiveProblemType.CorruptedArchive));
            // The disk check comes last so that a Zip64 disk number is taken into account.
            fCommentString = reader.ReadString(out fCommentBytes, fCommentLength, Encoding);

            // check if only one multi-part disk is used
            if (fDiskNumber > 0)
                throw new ZipException("Multidisk archives are not supported.", ArchiveProblemType.UnsupportedFeature);
        }

        /// <summary>
        /// Tests whether the Zip Item can be extracted.
        /// </summary>
        /// <param name="includeLinks">If <em>True</em> links are tested like files; otherwise links cannot be extracted.</param>
        /// <returns><em>True</em> for directories, and for files (and links, if specified) whose compression and encryption are supported; otherwise <em>False</em>.</returns>
        public Boolean CanExtract(Boolean includeLinks)
        {
            // Directories always extract. Unknown types never extract. Files, and links when
            // requested, fall through to the method and encryption checks.
            switch (ItemType)
            {
                case ArchiveItemType.File:
                    break;
                case ArchiveItemType.Link:
                    if (!includeLinks)
                        return false;
                    break;
                case ArchiveItemType.Directory:
                    return true;
                default:
                    return false;
            }
            // Strong encryption is rejected regardless of the algorithm reported.
            if (!ZipArchive.IsCompressionMethodSupported(ActualCompressionMethod) || (fGeneralPurposeBitFlags & GeneralPurposeBitFlags.StrongEncryption) == GeneralPurposeBitFlags.StrongEncryption)
                return false;
            return !IsEncrypted || ZipArchive.IsEncryptionAlgorithmSupported(EncryptionAlgorithm);
        }

        /// <summary>
        /// Initializes a directory entry. Must be called right after the call to the <see cref="ZipFileItem"/> constructor.
        /// </summary>
        public void InitializeDirectory()
        {
            if (this.ItemType != ArchiveItemType.Directory)
                throw new ZipException("Cannot perform operation. Item is not a directory.", ArchiveProblemType.InternalError);
            // A directory is always stored, version Folder, with the directory attribute and Zip64
            // only if needed.
            Initialize(Zip64Mode.AsNecessary, CompressionMethod.NoCompression, 0, ZipVersion.Folder, FileAttributes.Directory);
        }

        /// <summary>
        /// Initializes the header of a new entry and writes it. Must be called right after the call to the <see cref="ZipFileItem"/> constructor.
        /// </summary>
        public void Initialize(Zip64Mode zip64Mode, CompressionMethod compressionMethod, GeneralPurposeBitFlags flags, ZipVersion versionNeededToExtract, FileAttributes attributes)
        {
            if (HasBeenDeleted)
                throw new ZipException("Cannot perform operation. Item is deleted.", ArchiveProblemType.InternalError);
            if (IsRoot)
                throw new ZipException("Cannot perform operation. Item is root.", ArchiveProblemType.InternalError);
            if (IsReal)
                throw new ZipException("Cannot perform operation. Item is not virtual.", ArchiveProblemType.InternalError);

            // The modification time is always carried in an extended timestamp for new entries.
            if (fExtraFieldHandling.ExtendedTimestamp == null)
                fExtraFieldHandling.AddExtendedTimestamp();
            if (!fExtraFieldHandling.ExtendedTimestamp.LastModificationTime.HasValue)
                fExtraFieldHandling.ExtendedTimestamp.LastModificationTime = fLastModificationDateTime;

            Boolean deferred = false;
            Boolean addZip64 = false;
            switch (zip64Mode)
            {
                case Zip64Mode.Never:
                    // UInt32.MaxValue itself is a Zip64 marker, so offsets at or above it need
                    // Zip64.
                    if (fZipArchive.Offsets.EndOfData >= UInt32.MaxValue) // 4GiB
                        throw new ZipException("Unable to add file without the Zip64 extension (archive is too large).", ArchiveProblemType.OperationFailure);
                    break;
                case Zip64Mode.Always:
                    addZip64 = true;
                    break;
                case Zip64Mode.AsNecessary:
                    addZip64 = fZipArchive.Offsets.EndOfData >= UInt32.MaxValue; // 4GiB
                    break;
                case Zip64Mode.Dynamic:
                    // Dynamic defers the decision to the local header when the offset still fits,
                    // since sizes are not known yet.
                    if (fZipArchive.Offsets.EndOfData >= UInt32.MaxValue) // 4GiB
                        addZip64 = true;
                    else
                        deferred = true;
                    break;
                default:
                    throw new ZipException("Invalid Zip64Mode.", ArchiveProblemType.InternalError);
            }
            if (addZip64)
            {
                fExtraFieldHandling.AddZip64();
                // Sizes start at zero inside Zip64, so the 32-bit slots read 0xFFFFFFFF from the
                // start and the extra field length stays fixed once data is written.
                fExtraFieldHandling.Zip64.CompressedSize = 0;
                fExtraFieldHandling.Zip64.UncompressedSize = 0;
                RaiseVersionNeededToExtract(ZipVersion.Zip64);
                if (fZipArchive.Offsets.EndOfData >= UInt32.MaxValue) // 4GiB
                    fExtraFieldHandling.Zip64.RelativeOffset = fZipArchive.Offsets.EndOfData;
            }
            // All entries built here are marked as made on MS-DOS, so Attributes later decodes the
            // external attributes as FileAttributes.
            fVersionMadeBy = ZipVersion.Zip64;
            fApplicationCompatibility = ZipHostSystem.MsDos;
            RaiseVersionNeededToExtract(versionNeededToExtract);
            // UTF-8 is always forced, so the Encoding used from here on is UTF-8, and the name
            // length is measured again with it.
            fGeneralPurposeBitFlags = flags | GeneralPurposeBitFlags.UnicodeEncoding;
            fCompressionMethod = compressionMethod;
            fMsDosModificationDateTime = MsDosDateTime.FromDateTime(fLastModificationDateTime);
            var length = Encoding.GetByteCount(fFilename);
            if (length > UInt16.MaxValue)
                throw new PathTooLongException("Path is too long.");
            fFilenameLength = (UInt16)length;
            fExtraFieldLength = fExtraFieldHandling.Length;
            fCommentLength = (UInt16)Encoding.GetByteCount(fCommentString);
            fExternalFileAttributes = (UInt32)attributes;
            // The entry's data starts at the current end of data.
            fRelativeOffset = fZipArchive.Offsets.EndOfData;
            LocalFileHeader = new LocalFileHeader(this);
            LocalFileHeader.Initialize(deferred);
            // The entry becomes real only after the local header exists, because the setters that
            // follow expect it.
            fIsReal = true;
            fHasBeenChanged = true;
            if (this.ItemType == ArchiveItemType.Directory)
            {
                // A directory has no data, so its local header is final at once. It is registered
                // only if it is already linked to a tree node.
                LocalFileHeader.Rewrite();
                if (DirectoryNode != null)
                    fZipArchive.CentralDirectory.AddDirectory(this);
            }
        }

        /// <summary>
        /// Updates the CRC-32 and the sizes of the Zip Item and adds a Zip64 Extra Field if required.
        /// </summary>
        public void UpdateSizes(Zip64Mode zip64Mode, UInt32 crc32, Int64 compressedSize, Int64 uncompressedSize)
        {
            fCrc32 = crc32;
            fCompressedSize = compressedSize;
            fUncompressedSize = uncompressedSize;
            // An existing Zip64 field is always reused, even for small sizes, so the extra field
            // length does not change.
            if (fExtraFieldHandling.Zip64 != null)
            {
                // reuses existing Zip64 Extra Field
                fExtraFieldHandling.Zip64.CompressedSize = compressedSize;
                fExtraFieldHandling.Zip64.UncompressedSize = uncompressedSize;
            }
            else if (compressedSize >= UInt32.MaxValue || uncompressedSize >= UInt32.MaxValue)
            { // overflows, therefore Zip64 Extra Field required
                // 0xFFFFFFFF itself counts as overflow because it is the marker value.
                if (zip64Mode == Zip64Mode.Never)
                    throw new ZipException("Unable to add file without the Zip64 extension (file is too long).", ArchiveProblemType.OperationFailure);

                // adding a new Zip64 Extra Field
                fExtraFieldHandling.AddZip64();
                fExtraFieldHandling.Zip64.CompressedSize = compressedSize;
                fExtraFieldHandling.Zip64.UncompressedSize = uncompressedSize;

                fExtraFieldLength = fExtraFieldHandling.Length;
                RaiseVersionNeededToExtract(ZipVersion.Zip64);
            }
            LocalFileHeader.UpdateSizes();
        }

        /// <summary>
        /// Configures the entry for encryption.
        /// </summary>
        public void SetEncryption(EncryptionAlgorithm encryptionAlgorithm, Int32 strength, CompressionMethod actualCompressionMethod, CompressionMethod storedCompressionMethod)
        {
            // Traditional encryption also sets the data descriptor flag; Flush may clear it again
            // if the local header ends up without one.
            if (encryptionAlgorithm == EncryptionAlgorithm.Zip20)
                fGeneralPurposeBitFlags |= GeneralPurposeBitFlags.DataDescriptor;
            fGeneralPurposeBitFlags |= GeneralPurposeBitFlags.Encrypted;
            fCompressionMethod = storedCompressionMethod;
            fEncryptionAlgorithm = encryptionAlgorithm;
            fExtraFieldHandling.AddEncryption(encryptionAlgorithm, strength, actualCompressionMethod);
            // The stored length must follow every extra field change, or WriteHeader throws.
            fExtraFieldLength = fExtraFieldHandling.Length;
            LocalFileHeader.SetEncryption(fExtraFieldHandling);
        }

        /// <summary>
        /// Writes the Central Directory File Header of this item again at its known position in the archive.
        /// </summary>
        public void Rewrite()
        {
            fZipArchive.Stream.Seek(fFileHeaderOffset, SeekOrigin.Begin);
            WriteHeader();
        }

        /// <summary>
        /// Remembers the current writing position as Central Directory File Header start position of this item and writes the header.
        /// </summary>
        public void WriteAtCurrentPosition()
        {
            fFileHeaderOffset = fZipArchive.Stream.Position;
            WriteHeader();
        }

        private void WriteHeader()
        {
            // These checks keep the stored length fields equal to the bytes actually written; a
            // mismatch would corrupt every following record.
            if (!IsReal)
                throw new ZipException("Cannot perform operation. Item is virtual.", ArchiveProblemType.InternalError);
            if (fFilenameLength != FilenameBytes.Length)
                throw new ZipException("Cannot perform operation. Unexpected path length.", ArchiveProblemType.InternalError);
            if (fExtraFieldLength != fExtraFieldHandling.Length)
                throw new ZipException("Cannot perform operation. Unexpected extra field length.", ArchiveProblemType.InternalError);
            if (fCommentLength != CommentBytes.Length)
                throw new ZipException("Cannot perform operation. Unexpected comment length.", ArchiveProblemType.InternalError);

            var writer = fZipArchive.Stream;
            writer.WriteUInt32(CentralDirectoryFileHeaderSignature);
            writer.WriteByte((Byte)fVersionMadeBy);
            writer.WriteByte((Byte)fApplicationCompatibility);
            writer.WriteUInt16((UInt16)fMinimumVersionToExtract);
            writer.WriteUInt16((UInt16)fGeneralPurposeBitFlags);
            writer.WriteUInt16((UInt16)fCompressionMethod);
            writer.WriteUInt32(fMsDosModificationDateTime);
            writer.WriteUInt32(fCrc32);
            writer.WriteUInt32(CompressedSize32);
            writer.WriteUInt32(UncompressedSize32);
            writer.WriteUInt16(fFilenameLength);
            writer.WriteUInt16(fExtraFieldLength);
            writer.WriteUInt16(fCommentLength);
            // The disk number is truncated to 16 bits. The reading constructor only accepts zero.
            writer.WriteUInt16((UInt16)fDiskNumber);
            writer.WriteUInt16(fInternalFileAttributes);
            writer.WriteUInt32(fExternalFileAttributes);
            writer.WriteUInt32(RelativeOffset32);
            writer.Write(FilenameBytes, 0, fFilenameLength);
            if (fExtraFieldLength > 0)
                fExtraFieldHandling.Write(writer);
            if (fCommentLength > 0)
                writer.Write(CommentBytes, 0, fCommentLength);

            // Only the central directory copy is counted as clean; the local header tracks its own
            // state.
            fHasBeenChanged = false;
        }

        /// <summary>
        /// Sets the relative offset of the item's local file header and updates the Zip64 Extra Field accordingly.
        /// </summary>
        /// <param name="relativeOffset">The new relative offset of the local file header.</param>
        /// <returns><em>True</em> if a Zip64 relative offset has been added or removed; otherwise <em>False</em>.</returns>
        public Boolean SetRelativeOffset(Int64 relativeOffset)
        {
            // The local header takes an absolute position, while the central directory stores it
            // relative to the archive start.
            LocalFileHeader.AbsoluteOffset = fZipArchive.Offsets.StartOfArchive + relativeOffset;

            fRelativeOffset = relativeOffset;
            // When the offset fits, any Zip64 offset is dropped. The return value tells the caller
            // that the header length changed.
            if (relativeOffset < UInt32.MaxValue)
            {
                if (fExtraFieldHandling.Zip64 != null)
                {
                    var hadRelativeOffset = fExtraFieldHandling.Zip64.RelativeOffset.HasValue;
                    // The Zip64 field itself stays, and fExtraFieldLength follows its new length.
                    fExtraFieldHandling.Zip64.RelativeOffset = null;
                    fExtraFieldLength = fExtraFieldHandling.Length;
                    return hadRelativeOffset;
                }
                return false;
            }
            else
            {
                if (fExtraFieldHandling.Zip64 == null)
                {
                    fExtraFieldHandling.AddZip64();
                    RaiseVersionNeededToExtract(ZipVersion.Zip64);
                }
                var added = !fExtraFieldHandling.Zip64.RelativeOffset.HasValue;

                fExtraFieldHandling.Zip64.RelativeOffset = relativeOffset;

                fExtraFieldLength = fExtraFieldHandling.Length;

                return added;
            }
        }

        /// <summary>
        /// Flushes the item's local file header and adjusts the data descriptor flag of the Central Directory File Header.
        /// </summary>
        /// <returns><em>True</em> if the Zip Item has been modified.</returns>
        public Boolean Flush()
        {
            var localHeaderChanged = LocalFileHeader.Flush();
            // The flag is only ever cleared here, never set, to follow a local header that ended
            // up without a data descriptor. XOR is correct because the bit is known to be set.
            if ((LocalFileHeader.GeneralPurposeBitFlags & GeneralPurposeBitFlags.DataDescriptor) == 0
                && (fGeneralPurposeBitFlags & GeneralPurposeBitFlags.DataDescriptor) != 0)
            {
                fGeneralPurposeBitFlags ^= GeneralPurposeBitFlags.DataDescriptor;
                fHasBeenChanged = true;
            }
            return (fHasBeenChanged) ? true : localHeaderChanged;
        }

        /// <summary>
        /// Sets the end offset of the item's local file header.
        /// </summary>
        public void SetHeaderEndOffset(Int64 headerEndOffset)
        {
            fHeaderEndOffset = headerEndOffset;
        }

        /// <summary>
        /// Moves the archive's stream to the start of the item's data.
        /// </summary>
        public void SeekToData()
        {
            fZipArchive.Stream.Seek(LocalFileHeader.DataOffset, SeekOrigin.Begin);
        }

        #endregion

        #region IComparable<ZipFileItem> members

        /// <summary>
        /// Compares the relative offsets of two <see cref="ZipFileItem">ZipFileItems</see>.
        /// </summary>
        /// <param name="other">The <see cref="ZipFileItem"/> instance to compare with</param>
        /// <returns>The result of the comparison.</returns>
        public Int32 CompareTo(ZipFileItem other)
        {
            // Orders entries by their position in the archive; other must not be null.
            return RelativeOffset.CompareTo(other.RelativeOffset);
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// Returns the Zip Item's stored file name.
        /// </summary>
        public override String ToString()
        {
            return fFilename;
        }

        #endregion

        #region IZipFileHeader Implementation

        /// <summary>
        /// The interface gets the raw 32-bit slot values, including 0xFFFFFFFF markers, as they
        /// appear on disk.
        /// </summary>
        Boolean IZipFileHeader.IsCentralDirectoryHeader {
            get {
                return true;
            }
        }

        UInt32 IZipFileHeader.CompressedSize {
            get {
                return CompressedSize32;
            }
        }

        UInt32 IZipFileHeader.UncompressedSize {
            get {
                return UncompressedSize32;
            }
        }

        UInt32 IZipFileHeader.RelativeOffset {
            get {
                return RelativeOffset32;
            }
        }

        UInt16 IZipFileHeader.DiskNumberStart {
            get {
                return (UInt16)fDiskNumber;
            }
        }

        #endregion
    }

    #endregion
}
