/*
 * Holds the settings a ZIP archive uses for extraction and name handling. These are link and move
 * modes, which file dates and attributes to restore, password retries, what to do on unsupported
 * features, the Zip64 mode, and internal feature switches. Public enum setters pass each value to
 * Check.Argument.IsEnumValue before storing it. Instances come only from the private constructor,
 * reached through GetDefaultConstructorOptions, which unpacks a ZipArchiveOptionsFlags value into
 * the internal switches. The alternate-stream and backslash switches also rebuild the character
 * sets used for name checks, and their setters must run in a fixed order.
 */
using AlsaVia.FileSystem;
namespace AlsaVia.IO.Compression
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Text;
    using AlsaVia.IO.Compression.Internal;

    public class ZipArchiveOptions
    {
        /// <summary>
        /// Backing fields for the checked enum properties; their starting values come from the
        /// constructor, not from field initializers.
        /// </summary>
        private FileModeMode multiFileMoveMode_;
        private LinkFollowMode multiFileLinkMode_;
        private FileItemDateTimeType restoreDateTime_;
        private ArchiveUnsupportedFeatureExtractMode unsupportedFeatureExtractMode_;
        private Zip64Mode zip64Mode_;
        /// <summary>
        /// Backing fields for AlternateStreamAllowed and AlternateBackSlashAllowed, whose setters
        /// also rebuild the name character sets.
        /// </summary>
        private bool alternateStreamAllowed_;
        private bool alternateBackSlashAllowed_;

        /// <summary>
        /// Obsolete alias that casts between ArchiveLinkMode and LinkFollowMode by numeric value;
        /// writes still go through MultiFileLinkMode's setter check.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Obsolete("The ActionOnLinks property is obsolete. Please use the MultiFileLinkMode property instead.", false)]
        public ArchiveLinkMode ActionOnLinks
        {
            get
            {
                return (ArchiveLinkMode)this.MultiFileLinkMode;
            }

            set
            {
                this.MultiFileLinkMode = (LinkFollowMode)value;
            }
        }

        public LinkFollowMode MultiFileLinkMode
        {
            get
            {
                return this.multiFileLinkMode_;
            }

            set
            {
                Check.Argument.IsEnumValue(value, "value");
                this.multiFileLinkMode_ = value;
            }
        }

        public FileModeMode MultiFileMoveMode
        {
            get
            {
                return this.multiFileMoveMode_;
            }

            set
            {
                Check.Argument.IsEnumValue(value, "value");
                this.multiFileMoveMode_ = value;
            }
        }

        /// <summary>
        /// Obsolete bool view of RestoreDateTime: true maps to All and false to None. Reading
        /// returns true only when RestoreDateTime is exactly All, so any other setting reads as
        /// false.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Obsolete("Deprecated. Use RestoreDateTime instead.", false)]
        public bool RestoreFileDates
        {
            get
            {
                return this.RestoreDateTime == FileItemDateTimeType.All;
            }

            set
            {
                this.RestoreDateTime = value ? FileItemDateTimeType.All : FileItemDateTimeType.None;
            }
        }

        public FileItemDateTimeType RestoreDateTime
        {
            get
            {
                return this.restoreDateTime_;
            }

            set
            {
                Check.Argument.IsEnumValue(value, "value");
                this.restoreDateTime_ = value;
            }
        }

        public bool RestoreFileAttributes
        {
            get;
            set;
        }

        /// <summary>
        /// Not range-checked; GetDefaultConstructorOptions sets it to 5.
        /// </summary>
        public int MaxPasswordRetryCount
        {
            get;
            set;
        }

        public bool DeleteUnfinishedFileOnExtractError
        {
            get;
            set;
        }

        public ArchiveUnsupportedFeatureExtractMode UnsupportedFeatureExtractMode
        {
            get
            {
                return this.unsupportedFeatureExtractMode_;
            }

            set
            {
                Check.Argument.IsEnumValue(value, "value");
                this.unsupportedFeatureExtractMode_ = value;
            }
        }

        public Zip64Mode Zip64Mode
        {
            get
            {
                return this.zip64Mode_;
            }

            set
            {
                Check.Argument.IsEnumValue(value, "value");
                this.zip64Mode_ = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to raise events from the ZipArchive/Operation thread instead of the caller thread
        /// (where possible). The default is <see langword="false"/>.
        /// </summary>
        public bool RaiseEventsFromCurrentThread
        {
            get;
            set;
        }

        internal bool ChangingArchiveComment
        {
            get;
            set;
        }

        /// <summary>
        /// Set once from ZipArchiveOptionsFlags in the constructor; the default flags leave it
        /// false.
        /// </summary>
        internal bool Deflate64Allowed
        {
            get;
            private set;
        }

        internal bool LzmaAllowed
        {
            get;
            private set;
        }

        /// <summary>
        /// When true, name checks use the two character sets from NTFSAlternateStreamName. When
        /// false, the non-leading set is empty and the invalid characters are just the directory
        /// separators in dirChars.
        /// </summary>
        internal bool AlternateStreamAllowed
        {
            get
            {
                return this.alternateStreamAllowed_;
            }

            private set
            {
                this.alternateStreamAllowed_ = value;
                if (value)
                {
                    this.directoryNameCharAsNonLeadingNameChar = NTFSAlternateStreamName.DirectoryNameCharInvalidAsFirstCharOfAlternateStreamName;
                    this.invalidNameChars = NTFSAlternateStreamName.InvalidNameChars;
                }
                else
                {
                    this.directoryNameCharAsNonLeadingNameChar = new char[0];
                    this.invalidNameChars = this.dirChars;
                }
            }
        }

        internal bool AlternateBackSlashAllowed
        {
            get
            {
                return this.alternateBackSlashAllowed_;
            }

            // Builds dirChars with the platform separator first. With backslash allowed, a
            // platform whose DirectorySeparatorChar is '\\' gets { '\\', '/' } and others get {
            // '/', '\\' }; without it, only '/' is used. directoryNameCharAsFirstChar is
            // dirChars[0] as a string, so it is "\\" only in the first case and "/" otherwise.
            private set
            {
                this.alternateBackSlashAllowed_ = value;
                if (value)
                {
                    if (Path.DirectorySeparatorChar == '\\')
                    {
                        this.dirChars = new char[] { '\\', '/' };
                    }
                    else
                    {
                        this.dirChars = new char[] { '/', '\\' };
                    }
                }
                else
                {
                    this.dirChars = new char[] { '/' };
                }

                // Keeps invalidNameChars in step with the new dirChars unless the alternate-stream
                // set is in use.
                if (!this.AlternateStreamAllowed)
                {
                    this.invalidNameChars = this.dirChars;
                }

                this.directoryNameCharAsFirstChar = dirChars[0].ToString();
            }
        }

        /// <summary>
        /// This property and the three that follow have private setters and are rebuilt only by the
        /// two switch setters above.
        /// </summary>
        internal string directoryNameCharAsFirstChar
        {
            get;
            private set;
        }

        internal char[] dirChars
        {
            get;
            private set;
        }

        internal char[] directoryNameCharAsNonLeadingNameChar
        {
            get;
            private set;
        }

        internal char[] invalidNameChars
        {
            get;
            private set;
        }

        /// <summary>
        /// Assigns through the property setters, so enum values are checked here too.
        /// AlternateStreamAllowed must be set before AlternateBackSlashAllowed. With alternate
        /// streams off, the former copies a dirChars that is still null, and the latter then fills
        /// dirChars and replaces invalidNameChars with it.
        /// </summary>
        private ZipArchiveOptions(LinkFollowMode multiFileLinkMode, FileModeMode multiFileMoveMode,
            FileItemDateTimeType restoreDateTime, bool restoreFileAttributes, bool changingArchiveComment,
            bool deleteUnfinishedFileOnError, ZipArchiveOptionsFlags optionsFlags,
            int maxPasswordRetryCount, ArchiveUnsupportedFeatureExtractMode unsupportedFeatureExtractMode,
            Zip64Mode zip64Mode)
        {
            this.MultiFileLinkMode = multiFileLinkMode;
            this.MultiFileMoveMode = multiFileMoveMode;
            this.RestoreDateTime = restoreDateTime;
            this.RestoreFileAttributes = restoreFileAttributes;
            this.DeleteUnfinishedFileOnExtractError = deleteUnfinishedFileOnError;
            this.Zip64Mode = zip64Mode;
            this.ChangingArchiveComment = changingArchiveComment;

            this.Deflate64Allowed = (optionsFlags & ZipArchiveOptionsFlags.Deflate64Allowed) != 0;
            this.LzmaAllowed = (optionsFlags & ZipArchiveOptionsFlags.LzmaAllowed) != 0;
            this.AlternateStreamAllowed = (optionsFlags & ZipArchiveOptionsFlags.AlternateStreamAllowed) != 0;
            this.AlternateBackSlashAllowed = (optionsFlags & ZipArchiveOptionsFlags.AlternateBackSlashAllowed) != 0;
            this.MaxPasswordRetryCount = maxPasswordRetryCount;
            this.UnsupportedFeatureExtractMode = unsupportedFeatureExtractMode;
        }

        /// <summary>
        /// Default flags turn on LZMA and alternate streams but not Deflate64. Backslash separators
        /// are added only where '\\' is the platform's primary or alternate directory separator.
        /// </summary>
        internal static ZipArchiveOptionsFlags GetDefaultOptionFlags()
        {
            ZipArchiveOptionsFlags flags = ZipArchiveOptionsFlags.LzmaAllowed | ZipArchiveOptionsFlags.AlternateStreamAllowed;

            if (Path.DirectorySeparatorChar == '\\' || Path.AltDirectorySeparatorChar == '\\')
            {
                flags |= ZipArchiveOptionsFlags.AlternateBackSlashAllowed;
            }

            return flags;
        }

        internal static ZipArchiveOptions GetDefaultOptions()
        {
            return GetDefaultConstructorOptions(GetDefaultOptionFlags());
        }

        /// <summary>
        /// Defaults passed in order are: follow links, FileModeMode.None, restore all dates, no
        /// attribute restore, archive comment not being changed, and delete unfinished files on
        /// error. After the supplied flags come 5 password retries, throwing on unsupported
        /// features, and Zip64Mode.Auto.
        /// </summary>
        internal static ZipArchiveOptions GetDefaultConstructorOptions(ZipArchiveOptionsFlags optionsFlags)
        {
            const FileItemDateTimeType DefaultRestoreDateTime = FileItemDateTimeType.All;

            return new ZipArchiveOptions(LinkFollowMode.FollowLinks, FileModeMode.None, DefaultRestoreDateTime, false, false, true, optionsFlags, 5,
                ArchiveUnsupportedFeatureExtractMode.ThrowException, Zip64Mode.Auto);
        }

        /// <summary>
        /// Code page 437 encoding, created once when the type is first initialized and shared
        /// through this static field.
        /// </summary>
        internal static readonly Encoding ASCII = Encoding.GetEncoding(437);
    }
}
