namespace AlsaVia.IO.Compression
{
    using System.IO;
    using System.ComponentModel;
    using System.Security.Permissions;
    using System;

    /// <summary>
    /// Provides information for the ProgressChanged event.
    /// </summary>
    [PermissionSet(SecurityAction.InheritanceDemand, Unrestricted = true)]
    [PermissionSet(SecurityAction.LinkDemand, Unrestricted = true)]
    [PermissionSet(SecurityAction.Demand, Unrestricted = true)]
    [Serializable]
    public class ZipProgressChangedEventArgs : ProgressChangedEventArgs
    {
        private ArchiveOperation _operation;
        private ArchiveOperationStep _operationStep;
        private string _currentArchiveItemPath, _currentExternalItemPath;
        private long _currentFileLength, _currentFileBytesProcessed;
        /// <summary>
        /// This is null rather than DateTime.MinValue when no write time is known; the constructor
        /// maps MinValue to null.
        /// </summary>
        private DateTime? _currentFileLastWriteTime;
        /// <summary>
        /// Totals may be -1 when unknown. The percentage helpers treat any value of zero or less as
        /// having no total.
        /// </summary>
        private int _filesTotal, _filesProcessed, _filesProcessedSuccessfully;
        private long _bytesTotal, _bytesProcessed;




        /// <summary>
        /// Gets a value that indicates the operation related to the event.
        /// </summary>
        public ArchiveOperation Operation
        {
            get { return _operation; }
        }


        /// <summary>
        /// Gets a value that indicates the currently executed step of an archive operation.
        /// </summary>
        public ArchiveOperationStep OperationStep
        {
            get { return _operationStep; }
        }


        /// <summary>
        /// Gets the current path of the archive item operated on.
        /// </summary>
        public string ArchiveItemPath
        {
            get { return _currentArchiveItemPath; }
        }


        /// <summary>
        /// Gets the current path of the external file system item operated on.
        /// </summary>
        public string ExternalItemPath
        {
            get { return _currentExternalItemPath; }
        }


        /// <summary>
        /// Gets the byte length of the archive item specified by <see cref="ArchiveItemPath"/> or, in case of <see cref="AlsaVia.IO.Compression.ArchiveOperation.Extract"/> and <see cref="AlsaVia.IO.Compression.ArchiveOperation.Add"/>, of the external file system item specified by <see cref="ExternalItemPath"/>, or zero if the current path is a directory.
        /// </summary>
        public long CurrentFileLength
        {
            get { return _currentFileLength; }
        }


        /// <summary>
        /// Gets the time when the archive item specified by <see cref="ArchiveItemPath"/> or, in case of <see cref="AlsaVia.IO.Compression.ArchiveOperation.Extract"/> and <see cref="AlsaVia.IO.Compression.ArchiveOperation.Add"/>, of the external file system item specified by <see cref="ExternalItemPath"/> was last modified (UTC), or null if no file is being processed.
        /// </summary>
        public DateTime? CurrentFileLastWriteTime
        {
            get { return _currentFileLastWriteTime; }
        }


        /// <summary>
        /// Gets the total number of files to process (including directories), or -1 if the number is unknown.
        /// </summary>
        public int FilesTotal
        {
            get { return _filesTotal; }
        }


        /// <summary>
        /// Gets the total number of files (including directories) processed so far.
        /// </summary>
        public int FilesProcessed
        {
            get { return _filesProcessed; }
        }


        /// <summary>
        /// Gets the total number of files processed so far without errors.
        /// </summary>
        public int FilesProcessedSuccessfully
        {
            get { return _filesProcessedSuccessfully; }
        }


        /// <summary>
        /// Gets the total number of bytes to process, or -1 if the number is unknown.
        /// </summary>
        public long BytesTotal
        {
            get { return _bytesTotal; }
        }


        /// <summary>
        /// Gets the percentage indicating the progress of the current read/write operation. Not available in the case of directories.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), Obsolete("The CurrentFileProcessedPercentage property is deprecated. Please use the CurrentFileProgressPercentage property instead.", false)]
        public int CurrentFileProcessedPercentage
        {
            // Kept for source compatibility. It returns the same value as
            // CurrentFileProgressPercentage.
            get { return CurrentFileProgressPercentage; }
        }


        /// <summary>
        /// Gets the percentage indicating the progress of the current read/write operation. Not available in the case of directories.
        /// </summary>
        public int CurrentFileProgressPercentage
        {
            // Uses the per-file byte counters. With a file length of 0, as for directories, the
            // result comes from the step rules, not from a division.
            get { return GetProgressPercentage(_operation, _operationStep, _currentFileBytesProcessed, _currentFileLength); }
        }


        /// <summary>
        /// Gets the percentage indicating the progress of the archive operation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), Obsolete("The ProcessedPercentage property is deprecated. Please use the ProgressPercentage property instead.", false)]
        public int ProcessedPercentage
        {
            get { return ProgressPercentage; }
        }


        /// <summary>
        /// Gets the percentage indicating the progress of the archive operation.
        /// </summary>
        public new int ProgressPercentage
        {
            get
            {
                // Delete is always measured in files. Other operations use bytes when a byte total
                // is known, and otherwise fall back to file counts.
                if (_operation != ArchiveOperation.Delete && _bytesTotal > 0)
                    return GetProgressPercentage(_operation, _operationStep, _bytesProcessed, _bytesTotal);

                return GetProgressPercentage(_operation, _operationStep, _filesProcessed, _filesTotal);
            }
        }


        private static int GetProgressPercentage(ArchiveOperation operation, ArchiveOperationStep step, long processedItems, long totalItems)
        {
            // Once listing has finished or failed, GetItems always reports 100, whatever the
            // counters say.
            if (operation == ArchiveOperation.GetItems)
                switch (step)
                {
                    case ArchiveOperationStep.HierarchyRetrieved:
                    case ArchiveOperationStep.HierarchyRetrievalFailed:
                        return 100;
                }

            // With no usable total, the retrieval steps report 0. Any other step reports 100 when
            // the total is exactly zero, because there is nothing to process, and 0 when the total
            // is unknown (negative).
            if (totalItems <= 0)
                switch (step)
                {
                    case ArchiveOperationStep.HierarchyRetrieving:
                    case ArchiveOperationStep.HierarchyRetrieved:
                    case ArchiveOperationStep.HierarchyRetrievalFailed:
                    case ArchiveOperationStep.DirectoryRetrievalStarted:
                    case ArchiveOperationStep.DirectoryRetrieved:
                    case ArchiveOperationStep.DirectoryRetrievalSkipped:
                    case ArchiveOperationStep.DirectoryRetrievalFailed:
                        return 0;
                    default:
                        return totalItems < 0 ? 0 : 100;
                }

            // Multiplying before dividing keeps precision; for example, 150 of 400 bytes gives
            // 15000 / 400 = 37. The result is clamped because the processed count can run past the
            // total or be negative.
            int percent = (int)(100 * processedItems / totalItems);
            percent = Math.Min(100, percent);
            percent = Math.Max(0,   percent);

            return percent;
        }

        internal bool CoalesceCurrentFileBytesProcessed(long bytesProcessed, bool retrieveProgressPercentages)
        {
            // The percentages are read before the counters are updated, so the return value tells
            // whether a rounded percentage has changed. When retrieval is off, the cost of
            // computing them is skipped and the method always returns false.
            int prevCurrentFilePercent = retrieveProgressPercentages ? this.CurrentFileProgressPercentage : 0;
            int prevAllFilesPercent    = retrieveProgressPercentages ? this.ProgressPercentage : 0;

            // The per-file and overall byte counters advance together. This keeps both percentages
            // in step for the same data block.
            _currentFileBytesProcessed += bytesProcessed;
            _bytesProcessed    += bytesProcessed;

            // Lets the caller coalesce many small block updates into one event, raised only when a
            // whole percentage point changes.
            return retrieveProgressPercentages && (prevCurrentFilePercent != this.CurrentFileProgressPercentage || prevAllFilesPercent != this.ProgressPercentage);
        }


        /// <summary>
        /// The base percentage is fixed at 0 because ProgressPercentage is hidden with a computed
        /// value. The base UserState is always null.
        /// </summary>
        internal ZipProgressChangedEventArgs(ArchiveOperation operation, ArchiveOperationStep operationStep, string currentArchiveItemPath, string currentExternalItemPath, long currentFileLength, DateTime? currentFileLastWriteTime, long currentFileBytesProcessed, int filesTotal, int filesProcessed, int filesProcessedSuccessfully, long bytesTotal, long bytesProcessed)
            : base(0, null)
        {
            _operation                = operation;
            _operationStep            = operationStep;
            _currentArchiveItemPath   = currentArchiveItemPath;
            _currentExternalItemPath  = currentExternalItemPath;
            _currentFileLength        = currentFileLength;
            _currentFileLastWriteTime = currentFileLastWriteTime;
            _currentFileBytesProcessed = currentFileBytesProcessed;
            _filesTotal               = filesTotal;
            _filesProcessed           = filesProcessed;
            _filesProcessedSuccessfully = filesProcessedSuccessfully;
            _bytesTotal               = bytesTotal;
            _bytesProcessed           = bytesProcessed;

            // DateTime.MinValue is treated as no time, so consumers see null instead of year 1.
            if (_currentFileLastWriteTime == DateTime.MinValue)
                _currentFileLastWriteTime = null;

            if (currentArchiveItemPath != null)
            {
                // Archive item paths are normalized so that each starts at the root with a
                // separator. An empty string or "." becomes the root itself.
                if (currentArchiveItemPath.Length == 0 || currentArchiveItemPath == ".")
                {
                    _currentArchiveItemPath = Path.DirectorySeparatorChar.ToString();
                }
                else if (currentArchiveItemPath[0] == '.' && (currentArchiveItemPath[1] == '/' || currentArchiveItemPath[1] == '\\'))
                {
                    _currentArchiveItemPath = currentArchiveItemPath.Remove(0, 1);
                }
                else if (currentArchiveItemPath[0] != '/' && currentArchiveItemPath[0] != '\\')
                {
                    _currentArchiveItemPath = string.Concat(Path.DirectorySeparatorChar, currentArchiveItemPath);
                }
            }
        }


        /// <summary>
        /// A shallow copy is used so that a snapshot can be handed to an event while the original
        /// keeps accumulating counters. The strings and values it holds are immutable.
        /// </summary>
        internal ZipProgressChangedEventArgs Clone()
        {
            return (ZipProgressChangedEventArgs)this.MemberwiseClone();
        }


        internal static ZipProgressChangedEventArgs Create(ArchiveOperation operation, string archiveItemPath, string externalItemPath, long fileLength, DateTime? lastWriteTime)
        {
            // Describes a single file at its first data block, with no bytes processed yet.
            return ZipProgressChangedEventArgs.Create(operation, ArchiveOperationStep.FileDataBlockProcessed, archiveItemPath, externalItemPath, fileLength, lastWriteTime, 0);
        }


        internal static ZipProgressChangedEventArgs Create(ArchiveOperation operation, ArchiveOperationStep operationStep, string archiveItemPath, string externalItemPath, long fileLength, DateTime? lastWriteTime, long fileBytesProcessed)
        {
            // A failed file still counts as processed but not as successful. Any other step counts
            // as neither.
            bool itemCompleted = operationStep == ArchiveOperationStep.FileProcessed || operationStep == ArchiveOperationStep.FileProcessingFailed;
            bool itemSucceeded = operationStep == ArchiveOperationStep.FileProcessed;

            int filesProcessedSuccessfully  = itemSucceeded   ? 1 : 0;
            int filesProcessed              = itemCompleted   ? 1 : 0;

            // Single-file progress: the totals are one file and fileLength bytes, so the overall
            // percentage equals the per-file percentage.
            return new ZipProgressChangedEventArgs(operation, operationStep, archiveItemPath, externalItemPath, fileLength, lastWriteTime, fileBytesProcessed, 1, filesProcessed, filesProcessedSuccessfully, fileLength, fileBytesProcessed);
        }
    }
}
