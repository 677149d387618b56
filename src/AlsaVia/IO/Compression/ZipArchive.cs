using AlsaVia.FileSystem;
using System;
using System.ComponentModel;
using System.IO;

using AlsaVia.IO.Compression.Streams;
using AlsaVia.Threading;

namespace AlsaVia.IO.Compression
{
    /// <summary>
    /// Represents a ZIP archive.
    /// </summary>
    /// <seealso cref="ZipItem"/>
    /// <seealso cref="ZipItemCollection"/>
    /// <seealso cref="ZipArchiveOptions"/>
    /// <seealso cref="ZipProblemDetectedEventArgs"/>
    /// <seealso cref="ZipProgressChangedEventArgs"/>
    /// <seealso cref="ZipShrinkProgressEventArgs"/>
    /// <seealso cref="ZipPasswordRequiredEventArgs"/>
    /// <seealso cref="ZipAddCompletedEventArgs"/>
    /// <seealso cref="ZipExtractCompletedEventArgs"/>
    /// <seealso cref="ZipMoveCompletedEventArgs"/>
    /// <seealso cref="ZipDeleteCompletedEventArgs"/>
    /// <seealso cref="ZipSaveCompletedEventArgs"/>
    /// <seealso cref="ZipGetItemsCompletedEventArgs"/>
    public class ZipArchive : IDisposable
    {
        internal const string ObjectName = "ZipArchive";

        private const uint MaxStandardSize = 4294508544u;

        // Fields
        private string _filePath;
        private ArchiveSaveMode _saveMode;
        private ArchiveSaveMode _lastSaveMode;
        private ZipArchiveOptions _options;
        private ArchiveAccessMode _accessMode;
        private bool _isReadOnly;
        private int _compressionLevel;
        private CompressionMethod _compressionMethod;
        private EncryptionAlgorithm _encryptionAlgorithm;
        private string _password;
        private ZipFileRecord _encryptedZipContent; // source item while copying into an encrypted archive
        private object _lockObject;
        private bool _isDeleted;
        private bool _isIdle;
        private bool _isActionCancelable;
        private volatile bool _cancelPending;
        private AsyncOperationRunner _asyncWorker; // worker used while performing an async operation
        private AsyncResult _asyncResult;
        private PortableDataStream _baseStream;
        private ZipDirectory _dir;
        private byte[] _streamBuffer;
        private ArchiveOperationResult _opResult;
        private long _opCurrentBytes;
        private string _currentPassword;

        /// <summary>
        /// Encryption mode is active only while EncryptCore copies an item into a new archive. It
        /// changes how adding handles the data, CRC, attributes and Zip64.
        /// </summary>
        private bool IsEncrypting { get { return _encryptedZipContent != null; } }
        internal PortableDataStream BaseStream { get { return _baseStream; } }
        internal long CurrentBytes { get { return _opCurrentBytes; } }

        internal void CheckStreamState()
        {
            // Archives with non-zip data may be read but not written. An explicit ReadWrite
            // request fails, while Auto silently becomes read-only.
            if (_accessMode == ArchiveAccessMode.ReadWrite)
                throw new ZipException("ZIP file cannot be opened for writing because it contains some non-zip data.", ArchiveProblemType.CannotOpenArchiveForWriting);

            _isReadOnly = true;
        }

        /// <summary>
        /// Unspanned means the effective save mode is Immediate. Batch operations change
        /// _lastSaveMode temporarily, so this can differ from SaveMode.
        /// </summary>
        internal bool Unspanned { get { return _lastSaveMode == ArchiveSaveMode.Immediate; } }

        internal static System.Globalization.CultureInfo InvariantCulture
        {
            get { return System.Globalization.CultureInfo.InvariantCulture; }
        }

        #region Contructors

        /// <summary>Initializes a new instance of the ZipArchive class for the specified path to a ZIP file.</summary>
        /// <param name="zipFilePath">Path to a file that contains or will contain a ZIP archive.</param>
        public ZipArchive(string zipFilePath)
            : this(zipFilePath, ArchiveOpenMode.OpenOrCreate, ArchiveAccessMode.Auto)
        {
        }

        /// <summary>Initializes a new instance of the ZipArchive class for the specified path to a ZIP file and an open mode.</summary>
        /// <param name="zipFilePath">Path to a file that contains or will contain a ZIP archive.</param>
        /// <param name="openMode">One of the ArchiveOpenMode values that determines if the ZIP archive will be opened or created.</param>
        public ZipArchive(string zipFilePath, ArchiveOpenMode openMode)
            : this(zipFilePath, openMode, ArchiveAccessMode.Auto)
        {
        }

        /// <summary>Initializes a new instance of the ZipArchive class for the specified path to a ZIP file, an open mode and an access mode.</summary>
        /// <param name="zipFilePath">Path to a file that contains or will contain a ZIP archive.</param>
        /// <param name="openMode">One of the ArchiveOpenMode values that determines if the ZIP archive will be opened or created.</param>
        /// <param name="accessMode">One of the ArchiveAccessMode values that determines if the ZIP archive will be opened for reading or writing.</param>
        /// <exception cref="ArgumentNullException">Path (<paramref name="zipFilePath"/>) cannot be null.</exception>
        /// <exception cref="ArgumentException">Path (<paramref name="zipFilePath"/>) cannot be an empty string.</exception>
        /// <exception cref="ArgumentException">Unable to create ZIP archive within read-only file.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The <paramref name="openMode"/> or <paramref name="accessMode"/> is not one of the ArchiveOpenMode or ArchiveAccessMode values.</exception>
        /// <exception cref="NotSupportedException">See exception list.</exception>
        /// <exception cref="UnauthorizedAccessException">See exception list.</exception>
        /// <exception cref="FileNotFoundException">See exception list.</exception>
        /// <exception cref="IOException">See exception list.</exception>
        /// <exception cref="ZipException"><see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <remarks>
        /// <para>
        /// The <paramref name="openMode"/> argument specifies how to open or create the file that will contain the ZIP archive (see <see cref="ArchiveOpenMode"/> enumeration).
        /// </para>
        /// <para>
        /// <para>
        /// The <paramref name="accessMode"/> argument specifies how to open the file for reading or writing (see <see cref="ArchiveAccessMode"/> enumeration).
        /// If the ZIP archive is opened in Auto access mode and an existing file is open that is read-only, the access mode is changed to Read automatically.
        /// </para>
        /// <para>
        /// If the ZIP archive file is opened in Read access mode, modifications cannot be performed within the ZIP archive.
        /// When the file is opening in both Read and Write access modes, other processes have read-only access to the ZIP archive.
        /// </para>
        /// </para>
        /// </remarks>
        public ZipArchive(string zipFilePath, ArchiveOpenMode openMode, ArchiveAccessMode accessMode)
            : this(zipFilePath, openMode, accessMode, ZipArchiveOptions.GetDefaultOptionFlags())
        {
        }

        // used internally
        private ZipArchive(string zipFilePath, ArchiveOpenMode openMode, ArchiveAccessMode accessMode, ZipArchiveOptionsFlags options)
        {
            Licensing.Verify();
            if (zipFilePath == null)
                throw new ArgumentNullException("zipFilePath", "Path cannot be null.");

            if (zipFilePath.Trim().Length == 0)
                throw new ArgumentException("Path cannot be empty.", "zipFilePath");

            Check.ValidateEnum(openMode, "openMode");
            Check.ValidateEnum(accessMode, "accessMode");

            // Create, CreateNew and Truncate all write a new archive, so they cannot be combined
            // with Read access.
            if (accessMode == ArchiveAccessMode.Read && (openMode == ArchiveOpenMode.Create || openMode == ArchiveOpenMode.CreateNew || openMode == ArchiveOpenMode.Truncate))
                throw new ArgumentException("Unable to create ZIP archive within read-only file (specify ReadWrite access permission instead).");

            zipFilePath = PathHelper.GetFullPath(zipFilePath);
            _accessMode = accessMode;
            _filePath = zipFilePath;
            FileAccess fileAccess;
            switch (accessMode)
            {
                case ArchiveAccessMode.Auto:
                case ArchiveAccessMode.ReadWrite:
                    fileAccess = FileAccess.ReadWrite;
                    break;

                case ArchiveAccessMode.Read:
                    fileAccess = FileAccess.Read;
                    break;

                default:
                    throw new ZipException("Invalid ArchiveAccessMode value.", ArchiveProblemType.InternalError);
            }

            FileStream fs;
            bool isEmpty;
            switch (openMode)
            {
                case ArchiveOpenMode.OpenOrCreate:
                    fs = OpenFileStream(zipFilePath, FileMode.OpenOrCreate, fileAccess);
                    // Only OpenOrCreate and Open can meet an existing archive. The other modes
                    // always start empty.
                    isEmpty = fs.Length == 0;
                    break;
                case ArchiveOpenMode.Open:
                    fs = OpenFileStream(zipFilePath, FileMode.Open, fileAccess);
                    isEmpty = fs.Length == 0;
                    break;
                case ArchiveOpenMode.Create:
                    fs = OpenFileStream(zipFilePath, FileMode.Create, fileAccess);
                    isEmpty = true;
                    break;
                case ArchiveOpenMode.CreateNew:
                    fs = OpenFileStream(zipFilePath, FileMode.CreateNew, fileAccess);
                    isEmpty = true;
                    break;
                case ArchiveOpenMode.Truncate:
                    fs = OpenFileStream(zipFilePath, FileMode.Truncate, fileAccess);
                    isEmpty = true;
                    break;
                default:
                    throw new ZipException("Invalid ArchiveOpenMode value.", ArchiveProblemType.InternalError);
            }

            // On failure, PrepareNewInstance closes the stream it was given.
            PrepareNewInstance(fs, isEmpty, ArchiveStreamCloseMode.Close, options); // may throw
        }

        private FileStream OpenFileStream(string path, FileMode fileMode, FileAccess access)
        {
            // Explicit access modes, and modes that create or truncate, open exactly as requested.
            // Only Auto mode for existing files falls back to read-only access.
            if (_accessMode != ArchiveAccessMode.Auto || fileMode == FileMode.Create || fileMode == FileMode.CreateNew || fileMode == FileMode.Truncate)
            {
                return System.IO.File.Open(path, fileMode, access, FileShare.Read);
            }

            if (access == FileAccess.ReadWrite)
            {
                var fi = new FileInfo(path);
                // An existing read-only file is opened for reading up front, rather than failing
                // the write attempt.
                if (fi.Exists && (fi.Attributes & FileAttributes.ReadOnly) != 0)
                    access = FileAccess.Read;
            }
            if (access == FileAccess.Read)
            {
                return System.IO.File.Open(path, fileMode, access, FileShare.Read);
            }

            try
            {
                // FileShare.Read lets others read but not write while the archive is open.
                return System.IO.File.Open(path, fileMode, access, FileShare.Read); // exclusive open for writing
            }
            catch (UnauthorizedAccessException)
            {
                // Auto mode falls back to read-only when write access is denied.
                // PrepareNewInstance then marks the archive read-only because CanWrite is false.
                return System.IO.File.Open(path, fileMode, FileAccess.Read, FileShare.Read); // exclusive open for writing failed, try read-only
            }
        }

        /// <summary>Initializes a new instance of the ZipArchive class for the specified stream.</summary>
        /// <param name="zipStream">Stream that contains a ZIP archive (see <see cref="IsReadOnly"/> property for restrictions).</param>
        public ZipArchive(Stream zipStream)
            : this(zipStream, ArchiveStreamCloseMode.Close)
        {
        }

        /// <summary>Initializes a new instance of the ZipArchive class for the specified stream.</summary>
        /// <param name="zipStream">Stream that contains a ZIP archive (see <see cref="IsReadOnly"/> property for restrictions).</param>
        /// <param name="leaveOpen">True to leave the stream open after the ZipArchive object is disposed; otherwise, false.</param>
        [Obsolete("The ZipArchive(Stream, bool) constructor is deprecated. Please use ZipArchive(Stream, ArchiveStreamCloseMode) instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ZipArchive(Stream zipStream, bool leaveOpen)
            : this(zipStream, leaveOpen ? ArchiveStreamCloseMode.LeaveOpen : ArchiveStreamCloseMode.Close, ZipArchiveOptions.GetDefaultOptionFlags())
        {
        }

        /// <summary>Initializes a new instance of the ZipArchive class for the specified stream.</summary>
        /// <param name="zipStream">Stream that contains a ZIP archive (see <see cref="IsReadOnly"/> property for restrictions).</param>
        /// <param name="closeMode">Specifies whether to leave the stream open after the ZipArchive object is disposed.</param>
        /// <exception cref="ArgumentNullException">Stream (<paramref name="zipStream"/>) cannot be null.</exception>
        /// <exception cref="ArgumentException">Stream (<paramref name="zipStream"/>) must be seekable and readable.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="closeMode"/> is not one of the ArchiveStreamCloseMode values.</exception>
        /// <exception cref="ZipException"><see cref="ZipException"/> class for more information about errors that can occur.</exception>
        public ZipArchive(Stream zipStream, ArchiveStreamCloseMode closeMode)
            : this(zipStream, closeMode, ZipArchiveOptions.GetDefaultOptionFlags())
        {
        }

        // used internally
        private ZipArchive(Stream zipStream, ArchiveStreamCloseMode closeMode, ZipArchiveOptionsFlags options)
        {
            Licensing.Verify();
            if (zipStream == null)
                throw new ArgumentNullException("zipStream", "Stream cannot be null.");

            if (!zipStream.CanSeek)
                throw new ArgumentException("Only seekable streams are supported.", "zipStream");
            if (!zipStream.CanRead)
                throw new ArgumentException("Only readable streams are supported.", "zipStream");

            Check.ValidateEnum(closeMode, "streamCloseMode");

            _filePath = PathHelper.GetStreamPath(zipStream);
            // A zero-length stream is treated as a new, empty archive.
            PrepareNewInstance(zipStream, zipStream.Length == 0, closeMode, options); // may throw
        }

        private void PrepareNewInstance(Stream stream, bool isEmpty, ArchiveStreamCloseMode closeMode, ZipArchiveOptionsFlags options)
        {
            _encryptionAlgorithm = EncryptionAlgorithm.Aes256;
            _compressionLevel = 6;
            _compressionMethod = CompressionMethod.Deflate;
            _lockObject = new object();

            _baseStream = new PortableDataStream(stream, closeMode == ArchiveStreamCloseMode.LeaveOpen);
            // Read-only status follows the stream's own capability, including any read-only
            // fallback from OpenFileStream.
            _isReadOnly = !stream.CanWrite;
            _options = ZipArchiveOptions.GetDefaultConstructorOptions(options);
            // If parsing the directory fails, the stream is closed here because no object exists
            // yet to dispose it.
            try
            {
                _dir = new ZipDirectory(this, isEmpty);
            }
            catch
            {
                _baseStream.Close();
                throw;
            }
        }

        #endregion

        #region Events

        // Methods
        internal void ReportEvent<T>(AlsaVia.Threading.EventCallback<T> handler, T e) where T : EventArgs
        {
            // Events run synchronously on the calling thread unless an async worker exists and the
            // options allow events to go through the worker.
            if (_asyncWorker == null || _options.RaiseEventsFromCurrentThread)
                handler(e);
            else
                _asyncWorker.PostEventAndWait(handler, e);
        }

        /// <summary>
        /// The same routing as ReportEvent, but the worker's progress path is used.
        /// </summary>
        internal void ReportProgressEvent<T>(AlsaVia.Threading.EventCallback<T> handler, T e) where T : EventArgs
        {
            if (_asyncWorker == null || _options.RaiseEventsFromCurrentThread)
                handler(e);
            else
                _asyncWorker.PostEvent(handler, e);
        }

        internal bool HasProblemDetectedHandler { get { return ProblemDetected != null; } }
        internal bool HasProgressChangedHandler { get { return ProgressChanged != null; } }
        internal bool HasShrinkProgressHandler { get { return ShrinkProgress != null; } }
        internal bool HasPasswordRequiredHandler { get { return PasswordRequired != null; } }

        #region ProblemDetected

        /// <summary>
        /// Occurs when an error occurs that can potentially prevent data to be lost.
        /// </summary>
        public event EventHandler<ZipProblemDetectedEventArgs> ProblemDetected;

        internal void OnProblemDetected(ZipProblemDetectedEventArgs e)
        {
            var handler = ProblemDetected;
            if (handler != null)
                handler(this, e);
        }

        #endregion

        #region ProgressChanged

        /// <summary>
        /// Occurs when a unit of work has been completed within an ongoing ZIP archive operation.
        /// </summary>
        public event EventHandler<ZipProgressChangedEventArgs> ProgressChanged;

        internal void OnProgressChanged(ZipProgressChangedEventArgs e)
        {
            var handler = ProgressChanged;
            if (handler != null)
                handler(this, e);
        }

        #endregion

        #region ShrinkProgress

        /// <summary>
        /// Occurs when a unit of work has been completed within an ongoing shrink operation.
        /// </summary>
        public event EventHandler<ZipShrinkProgressEventArgs> ShrinkProgress;

        internal void OnShrinkProgress(ZipShrinkProgressEventArgs e)
        {
            var handler = ShrinkProgress;
            if (handler != null)
                handler(this, e);
        }

        #endregion

        #region PasswordRequired

        /// <summary>
        /// Occurs when a ZIP archive operation requires a password and the <see cref="Password"/> property is empty.
        /// </summary>
        public event EventHandler<ZipPasswordRequiredEventArgs> PasswordRequired;

        private void OnPasswordRequired(ZipPasswordRequiredEventArgs e)
        {
            var handler = PasswordRequired;
            if (handler != null)
                handler(this, e);
        }

        #endregion

        #region AddCompleted, ExtractCompleted, MoveCompleted, DeleteCompleted, SaveCompleted, GetItemsCompleted

        /// <summary>Occurs when an asynchronous add operation completes.</summary>
        public event EventHandler<ZipAddCompletedEventArgs> AddCompleted;

        /// <summary>Occurs when an asynchronous extract operation completes.</summary>
        public event EventHandler<ZipExtractCompletedEventArgs> ExtractCompleted;

        /// <summary>Occurs when an asynchronous move operation completes.</summary>
        public event EventHandler<ZipMoveCompletedEventArgs> MoveCompleted;

        /// <summary>Occurs when an asynchronous delete operation completes.</summary>
        public event EventHandler<ZipDeleteCompletedEventArgs> DeleteCompleted;

        /// <summary>Occurs when an asynchronous save operation completes.</summary>
        public event EventHandler<ZipSaveCompletedEventArgs> SaveCompleted;

        /// <summary>Occurs when an asynchronous listing operation completes.</summary>
        public event EventHandler<ZipGetItemsCompletedEventArgs> GetItemsCompleted;

        private void OnAddCompleted(ZipAddCompletedEventArgs e)
        {
            var handler = AddCompleted;
            if (handler != null)
                handler(this, e);
        }

        private void OnExtractCompleted(ZipExtractCompletedEventArgs e)
        {
            var handler = ExtractCompleted;
            if (handler != null)
                handler(this, e);
        }

        private void OnMoveCompleted(ZipMoveCompletedEventArgs e)
        {
            var handler = MoveCompleted;
            if (handler != null)
                handler(this, e);
        }

        private void OnDeleteCompleted(ZipDeleteCompletedEventArgs e)
        {
            var handler = DeleteCompleted;
            if (handler != null)
                handler(this, e);
        }

        private void OnSaveCompleted(ZipSaveCompletedEventArgs e)
        {
            var handler = SaveCompleted;
            if (handler != null)
                handler(this, e);
        }

        private void OnGetItemsCompleted(ZipGetItemsCompletedEventArgs e)
        {
            var handler = GetItemsCompleted;
            if (handler != null)
                handler(this, e);
        }
        #endregion
        #endregion

        #region Asynchronous operations helpers

        private static bool HasCompletedHandler(ZipArchive obj, AsyncOperationMethod method)
        {
            if (obj == null)
                return false;

            switch (method)
            {
                case AsyncOperationMethod.AddFileSync:
                case AsyncOperationMethod.AddFileStrSync:
                case AsyncOperationMethod.AddFileSet:
                    return obj.AddCompleted != null;

                case AsyncOperationMethod.ExtractFileSync:
                case AsyncOperationMethod.ExtractFileStrSync:
                case AsyncOperationMethod.ExtractFileSet:
                    return obj.ExtractCompleted != null;

                case AsyncOperationMethod.Move:
                    return obj.MoveCompleted != null;

                case AsyncOperationMethod.DeleteSync:
                case AsyncOperationMethod.DeleteSet:
                    return obj.DeleteCompleted != null;

                case AsyncOperationMethod.Save:
                    return obj.SaveCompleted != null;

                case AsyncOperationMethod.GetItemsSet:
                    return obj.GetItemsCompleted != null;
            }

            throw new ZipException("Invalid method.", ArchiveProblemType.InternalError);
        }

        private static IAsyncResult BeginAsyncOperation(bool hasCompletedEvent, ZipArchive obj, AsyncOperationMethod method, AsyncCallback userCallback, object state, params object[] args)
        {
            if (obj != null)
                return obj.BeginAsyncOperation(hasCompletedEvent, method, userCallback, state, args);

            // Static calls with no archive instance run without a worker, so events cannot be
            // routed.
            var result = new AsyncResult(hasCompletedEvent, AsyncOperationHelper, null, method, null, userCallback, state, args);
            result.Start();
            return result;
        }

        private IAsyncResult BeginAsyncOperation(bool hasCompletedEvent, AsyncOperationMethod method, AsyncCallback userCallback, object state, params object[] args)
        {
            // The lock makes sure only one async operation can claim the worker. A second Begin
            // call fails immediately.
            lock (_lockObject)
            {
                if (_asyncWorker != null)
                    throw new ZipException("Another operation is pending.", ArchiveProblemType.AnotherOperationPending);
                _asyncWorker = new AsyncOperationRunner();
            }

            _asyncResult = new AsyncResult(hasCompletedEvent, AsyncOperationHelper, this, method, null, userCallback, state, args);
            _asyncResult.Start();
            return _asyncResult;
        }

        private static object EndAsyncOperation(IAsyncResult result, ZipArchive obj, string opName, out Exception ex, params Enum[] methods)
        {
            var r = AsyncResult.End(result, obj, opName, methods);
            ex = r.Error;

            var val = r.Result;
            var ze = ex as ZipException;
            var cancel = ze != null && ze.ProblemType == ArchiveProblemType.OperationCanceled;
            var tmpOpRes = val as ArchiveOperationResult;
            var tmpDiritems = val as ZipItemCollection;

            //try to fire completed event
            if (obj != null)
            {
                var method = (AsyncOperationMethod)obj._asyncResult.OperationId;
                bool raiseEvents;
                AsyncOperationRunner worker;
                // Worker and result are cleared under the lock before completion events are
                // raised, so a handler may start the next async operation.
                lock (obj._lockObject)
                {
                    worker = obj._asyncWorker;
                    obj._asyncWorker = null;
                    obj._asyncResult = null;
                }
                raiseEvents = obj.Options.RaiseEventsFromCurrentThread;
                switch (method)
                {
                    case AsyncOperationMethod.AddFileSync:
                    case AsyncOperationMethod.AddFileStrSync:
                    case AsyncOperationMethod.AddFileSet:
                        worker.RaiseCompleted(raiseEvents, obj.OnAddCompleted, new ZipAddCompletedEventArgs(tmpOpRes, ex, cancel));
                        break;

                    case AsyncOperationMethod.ExtractFileSync:
                    case AsyncOperationMethod.ExtractFileStrSync:
                    case AsyncOperationMethod.ExtractFileSet:
                        worker.RaiseCompleted(raiseEvents, obj.OnExtractCompleted, new ZipExtractCompletedEventArgs(tmpOpRes, ex, cancel));
                        break;

                    case AsyncOperationMethod.Move:
                        worker.RaiseCompleted(raiseEvents, obj.OnMoveCompleted, new ZipMoveCompletedEventArgs(ex, cancel));
                        break;

                    case AsyncOperationMethod.DeleteSync:
                    case AsyncOperationMethod.DeleteSet:
                        worker.RaiseCompleted(raiseEvents, obj.OnDeleteCompleted, new ZipDeleteCompletedEventArgs(tmpOpRes, ex, cancel));
                        break;

                    case AsyncOperationMethod.Save:
                        worker.RaiseCompleted(raiseEvents, obj.OnSaveCompleted, new ZipSaveCompletedEventArgs(ex, cancel));
                        break;

                    case AsyncOperationMethod.GetItemsSet:
                        worker.RaiseCompleted(raiseEvents, obj.OnGetItemsCompleted, new ZipGetItemsCompletedEventArgs(tmpDiritems, ex, cancel));
                        break;

                    default:
                        throw new ZipException("Invalid method.", ArchiveProblemType.InternalError);
                }

                worker.Dispose();
            }

            // Cancellation is reported to the caller as OperationCanceledException, but the
            // completed event still gets the original ZipException.
            if (cancel)
                ex = new OperationCanceledException(ex.Message, ex);

            return val;
        }
        #endregion

        #region Methods

        internal void CheckIsBusy()
        {
            CheckIsBusy(false);
        }

        internal void CheckIsBusy(bool isActionCancelable)
        {
            CheckIsBusy("Another operation is pending.", isActionCancelable);
        }

        internal void CheckIsBusy(string message)
        {
            CheckIsBusy(message, false);
        }

        internal void CheckIsBusy(string message, bool isActionCancelable)
        {
            lock (_lockObject)
            {
                if (_isDeleted)
                    throw new ObjectDisposedException(ObjectName, "ZipArchive object was disposed.");

                // _isIdle is set while an operation holds the archive, despite its name. A second
                // caller fails here. The extra text is added when the pending operation is a
                // cancelable one, which points to an unclosed ZipItem.Open stream.
                if (_isIdle)
                    throw new ZipException(_isActionCancelable ? message + " A stream returned by the ZipItem.Open() method was not already closed." : message, ArchiveProblemType.AnotherOperationPending);

                _isIdle = true;
                _isActionCancelable = isActionCancelable;
                // The password is captured at operation start so that changing Password
                // mid-operation does not affect the running operation. PasswordRequired answers
                // overwrite this copy.
                _currentPassword = _password;
            }
        }

        internal void SetIdle()
        {
            lock (_lockObject)
            {
                // Every SetIdle must pair with exactly one CheckIsBusy. An unpaired call throws.
                if (_isIdle)
                    _isIdle = false;
                else
                    throw new ZipException("No operation is pending.", ArchiveProblemType.InternalError);

                // Cancellation applies only to the operation that just finished.
                _cancelPending = false;
                _currentPassword = null;
                // If Dispose ran while an operation was in progress, resource cleanup was
                // postponed until now.
                if (_isDeleted)
                    DisposeResources();
            }
        }

        private void DisposeResources()
        {
            if (_dir == null)
                return;
            _dir.Dispose();
            _baseStream = null;
            _dir = null;
        }

        internal bool CancelPending { get { return _cancelPending; } }

        internal void CheckIfCanceled()
        {
            // This is called before every buffer read in CopyData, so cancellation takes effect
            // between 48 KB blocks.
            if (_cancelPending)
                throw CreateCanceledException();
        }

        internal static ZipException CreateCanceledException()
        {
            return new ZipException("Operation was canceled.", ArchiveProblemType.OperationCanceled);
        }

        internal string OnPasswordRequired(Exception ex, string archivePath, string filePath, bool fromClosingArchive)
        {
            if (HasPasswordRequiredHandler)
            {
                // A null exception means this is the first request for this item. A non-null
                // exception means the previous password failed.
                var ea = new ZipPasswordRequiredEventArgs(ex == null ? ArchivePasswordReason.PasswordRequired : ArchivePasswordReason.IncorrectPasswordOrCorruptedData, archivePath, filePath, fromClosingArchive);
                ReportEvent(OnPasswordRequired, ea);

                switch (ea.Action)
                {
                    case ArchivePasswordActions.SkipFile:
                        return null;
                    case ArchivePasswordActions.Cancel:
                        throw CreateCanceledException();
                    case ArchivePasswordActions.UsePassword:
                        // The password from the event is preferred, then the Password property. If
                        // both are null, the original error or a password-required error is
                        // thrown.
                        var pwd = ea.Password;
                        if (pwd != null)
                            return _currentPassword = pwd;
                        pwd = _password;
                        if (pwd != null)
                            return _currentPassword = pwd;
                        break;
                    default:
                        throw new ZipException("Invalid ArchivePasswordAction", ArchiveProblemType.InternalError);
                }
            }

            // With no handler, or with no usable password, the triggering error is rethrown. On a
            // first request (no error yet), a password-required ZipException is raised.
            if (ex != null)
                throw ex;

            throw new ZipException("Password required.", ArchiveProblemType.IncorrectPasswordOrCorruptedData, archivePath, filePath);
        }

        private void OnProgressChanged(ArchiveOperation operation, ArchiveOperationStep ev, string archivePath, string filePath, long fileLength, DateTime? fileLastWriteTime, long currentFileProcessedBytes)
        {
            if (HasProgressChangedHandler)
                ReportProgressEvent(OnProgressChanged, ZipProgressChangedEventArgs.Create(operation, ev, archivePath, filePath, fileLength, fileLastWriteTime, currentFileProcessedBytes));
        }

        internal void UpdateProgress(ZipProgressChangedEventArgs e, long fileProcessedBytes)
        {
            if (e.CoalesceCurrentFileBytesProcessed(fileProcessedBytes, HasProgressChangedHandler))
                ReportProgressEvent(OnProgressChanged, e.Clone());
        }

        private void SetFileAttributes(string filePath, ZipItem item)
        {
            // Attributes are applied last, because a read-only attribute would block setting the
            // file times.
            PathHelper.SetFileTimes(filePath, item, Options.RestoreDateTime);
            if (Options.RestoreFileAttributes)
            {
                var fi = new FileInfo(filePath);
                fi.Attributes = item.InternalItem.FileAttributes;
            }
        }

        private ZipException NewException(string message, Exception innerException)
        {
            return new ZipException(message, innerException);
        }

        // The cipher streams take the password as bytes (UTF-8, as WinZip AES and Info-ZIP use).
        private static byte[] PasswordBytes(string password)
        {
            return System.Text.Encoding.UTF8.GetBytes(password);
        }

        internal static bool IsAesAlgorithm(EncryptionAlgorithm encryptionAlgorithm)
        {
            switch (encryptionAlgorithm)
            {
                case EncryptionAlgorithm.Aes128:
                case EncryptionAlgorithm.Aes192:
                case EncryptionAlgorithm.Aes256:
                    return true;
            }
            return false;
        }

        internal static bool IsSupportedEncryption(EncryptionAlgorithm encryptionAlgorithm)
        {
            switch (encryptionAlgorithm)
            {
                case EncryptionAlgorithm.Aes128:
                case EncryptionAlgorithm.Aes192:
                case EncryptionAlgorithm.Aes256:
                case EncryptionAlgorithm.Zip20:
                    return true;
            }
            return false;
        }

        internal static bool IsSupportedCompression(CompressionMethod method)
        {
            switch (method)
            {
                case CompressionMethod.NoCompression:
                case CompressionMethod.Deflate:
                case CompressionMethod.EnhancedDeflate:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Null or empty maps to the root name. Otherwise the path is canonicalized, a trailing
        /// separator is kept when the input had one, and the root separator is prepended. For
        /// example, "dir\x\" becomes "/dir/x/" when '/' is the first separator.
        /// </summary>
        internal string GetCorrectPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return Options.directoryNameCharAsFirstChar;

            var tmp = ArchivePath.Canonicalize(Options, path, Options.dirChars[0], true);
            // Canonicalize drops a trailing separator. It is put back so callers can still
            // recognise a directory target.
            if (tmp.Length > 0 && path.Length > 0 && Array.IndexOf(Options.dirChars, path[path.Length - 1]) >= 0)
                tmp += Options.dirChars[0];

            return Options.dirChars[0] + tmp; // add root directory, override system dependent chars
        }

        #region File sets

        private FileSetEnumerator CreateFileSetEnumerator(TransferFileList set)
        {
            return new FileSetEnumerator((FileSetSource)new TransferFileSetEnumerator(set));
        }

        private FileSetEnumerator CreateFileSetEnumerator(Legacy.FileSet set, ArchiveOperation operation)
        {
            var res = new FileSetEnumerator();
            foreach (string path in set)
                res.Add((FileSetSource)CreateTransferEnumerator(path, EnumHelper.ToSearchMode(set.TraversalMode), operation, true));
            return res;
        }

        private FileSetEnumerator CreateFileSetEnumerator(string path, SearchMode mode, ArchiveOperation operation, bool fromOldApi)
        {
            return new FileSetEnumerator((FileSetSource)CreateTransferEnumerator(path, mode, operation, fromOldApi));
        }

        private TransferFileSetEnumerator CreateTransferEnumerator(string path, SearchMode mode, ArchiveOperation operation, bool fromOldApi)
        {
            return new TransferFileSetEnumerator(Options, path, mode, operation, fromOldApi);
        }

        private void CopyData(Stream source, Stream destination, ZipProgressChangedEventArgs e)
        {
            // The 48 KB buffer is allocated once per archive and reused by every copy. That works
            // only because a single operation runs at a time.
            if (_streamBuffer == null)
                _streamBuffer = new byte[49152]; // allocated only if needed

            // _opCurrentBytes counts bytes written to the destination. After extraction it is the
            // uncompressed length; after adding it is the count read from the source.
            _opCurrentBytes = 0L;
            for (; ; )
            {
                CheckIfCanceled();
                int read = source.Read(_streamBuffer, 0, _streamBuffer.Length);
                if (read <= 0)
                    return;

                destination.Write(_streamBuffer, 0, read);
                _opCurrentBytes += read;
                UpdateProgress(e, read);
            }
        }

        #endregion

        #region Argument validation

        private static void ValidateArchivePath(string paramName, string path, SearchMode mode, char[] separators)
        {
            ValidateArchivePath(paramName, path, mode, separators, false);
        }

        private static void ValidateArchivePath(string paramName, string path, SearchMode mode, char[] separators, bool allowNull)
        {
            if (path == null)
            {
                if (!allowNull)
                    throw new ArgumentNullException(paramName, "Path cannot be null.");
            }
            else
            {
                if (path.Trim().Length == 0)
                    throw new ArgumentException("Path cannot be empty.", paramName);

                if (WildcardHelper.HasIllegalWildcards(path, separators))
                    throw new ArgumentException("Illegal use of wildcards in path.", paramName);

                // In match modes, a path that mixes separators and wildcards ambiguously is
                // rejected.
                if (mode == SearchMode.RecurseBackward || mode == SearchMode.Backward)
                {
                    if (WildcardHelper.IsAmbiguous(path, separators))
                        throw new ArgumentException("Ambiguous usage of path and mode.", paramName);
                }
            }

            // The mode is checked even when a null path is allowed.
            Check.ValidateEnum(mode, "mode");
        }

        private static void ValidateZipFilePath(string zipFilePath, string paramName, string path, SearchMode mode, char[] separators)
        {
            if (zipFilePath == null)
                throw new ArgumentNullException("zipFilePath", "Path cannot be null.");

            if (zipFilePath.Trim().Length == 0)
                throw new ArgumentException("Path cannot be empty.", "zipFilePath");

            ValidateArchivePath(paramName, path, mode, separators);
        }

        private void ValidateDelete(string archivePathOrMask, SearchMode mode, ArchiveSaveAction action)
        {
            ValidateArchivePath("archivePathOrMask", archivePathOrMask, mode, Options.dirChars);
            ValidateDelete(action);
        }

        private void ValidateDelete(Legacy.FileSet pathCollection, ArchiveSaveAction action)
        {
            if (pathCollection == null)
                throw new ArgumentNullException("pathCollection", "Set cannot be null.");

            if (pathCollection.Items.Count == 0)
                throw new ArgumentException("Collection cannot be empty.", "pathCollection");

            ValidateDelete(action);
        }

        private void ValidateDelete(TransferFileList set, ArchiveSaveAction action)
        {
            if (set == null)
                throw new ArgumentNullException("set", "Set cannot be null.");

            ValidateDelete(action);
        }

        private void ValidateDelete(ArchiveSaveAction action)
        {
            if (_isDeleted)
                throw new ObjectDisposedException(ObjectName, "ZipArchive object was disposed.");

            Check.ValidateEnum(action, "action");

            if (_isReadOnly)
                throw new InvalidOperationException("Cannot delete items because the ZIP archive is not open for writing.");
        }

        private void ValidateAdd(string sourcePathOrMask, string archiveDirectoryPath, SearchMode mode, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles)
        {
            ValidateArchivePath("sourcePathOrMask", sourcePathOrMask, mode, ArchivePath.LocalSeparators);
            ValidateAdd(archiveDirectoryPath, transferMethod, defaultActionOnExistingFiles);
        }

        private void ValidateAdd(Legacy.FileSet pathCollection, string archiveDirectoryPath, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles)
        {
            if (pathCollection == null)
                throw new ArgumentNullException("pathCollection", "Set cannot be null.");

            if (pathCollection.Items.Count == 0)
                throw new ArgumentException("Collection cannot be empty.", "pathCollection");

            ValidateAdd(archiveDirectoryPath, transferMethod, defaultActionOnExistingFiles);
        }

        private void ValidateAdd(TransferFileList set, string archiveDirectoryPath, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles)
        {
            if (set == null)
                throw new ArgumentNullException("set", "Set cannot be null.");

            ValidateAdd(archiveDirectoryPath, transferMethod, defaultActionOnExistingFiles);
        }

        private void ValidateAdd(string archiveDirectoryPath, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles)
        {
            if (_isDeleted)
                throw new ObjectDisposedException(ObjectName, "ZipArchive object was disposed.");

            if (archiveDirectoryPath != null)
            {
                if (archiveDirectoryPath.Trim().Length == 0)
                    throw new ArgumentException(string.Format(InvariantCulture, "Path cannot be empty (use '{0}' for the root directory).", Options.directoryNameCharAsFirstChar), "archiveDirectoryPath");

                if (archiveDirectoryPath.IndexOfAny(PathHelper.InvalidPathChars) >= 0)
                    throw new ArgumentException("Illegal characters in path.", "archiveDirectoryPath");
            }

            Check.ValidateEnum(transferMethod, "transferMethod");
            // The true flag most likely widens the accepted values. The exact effect is left to
            // TransferEnumHelper.
            Check.ValidateEnum(defaultActionOnExistingFiles, "defaultActionOnExistingFiles", true);

            if (_isReadOnly)
                throw new InvalidOperationException("Cannot add files because the ZIP archive is not open for writing.");
        }

        private void ValidateExtract(string archivePathOrMask, string targetDirectoryPath, SearchMode mode, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles)
        {
            ValidateArchivePath("archivePathOrMask", archivePathOrMask, mode, Options.dirChars);
            ValidateExtract(targetDirectoryPath, transferMethod, defaultActionOnExistingFiles);
        }

        private void ValidateExtract(Legacy.FileSet pathCollection, string targetDirectoryPath, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles)
        {
            if (pathCollection == null)
                throw new ArgumentNullException("pathCollection", "Set cannot be null.");

            if (pathCollection.Items.Count == 0)
                throw new ArgumentException("Collection cannot be empty.", "pathCollection");

            ValidateExtract(targetDirectoryPath, transferMethod, defaultActionOnExistingFiles);
        }

        private void ValidateExtract(TransferFileList set, string targetDirectoryPath, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles)
        {
            if (set == null)
                throw new ArgumentNullException("set", "Set cannot be null.");

            ValidateExtract(targetDirectoryPath, transferMethod, defaultActionOnExistingFiles);
        }

        private void ValidateExtract(string targetDirectoryPath, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles)
        {
            if (_isDeleted)
                throw new ObjectDisposedException(ObjectName, "ZipArchive object was disposed.");

            if (targetDirectoryPath == null)
                throw new ArgumentNullException("targetDirectoryPath", "Path cannot be null.");

            if (targetDirectoryPath.Trim().Length == 0)
                throw new ArgumentException("Path cannot be empty.", "targetDirectoryPath");

            Check.ValidateEnum(transferMethod, "transferMethod");
            Check.ValidateEnum(defaultActionOnExistingFiles, "defaultActionOnExistingFiles", true);
        }

        private void ValidateGetItems(string archivePathOrMask, SearchMode mode, ArchiveItemTypes types)
        {
            ValidateArchivePath("archivePathOrMask", archivePathOrMask, mode, Options.dirChars, true);
            ValidateGetItems(types);
        }

        private void ValidateGetItems(Legacy.FileSet pathCollection, ArchiveItemTypes types)
        {
            if (pathCollection == null)
                throw new ArgumentNullException("pathCollection", "Set cannot be null.");

            if (pathCollection.Items.Count == 0)
                throw new ArgumentException("Collection cannot be empty.", "pathCollection");

            ValidateGetItems(types);
        }

        private void ValidateGetItems(TransferFileList set, ArchiveItemTypes types)
        {
            if (set == null)
                throw new ArgumentNullException("set", "Set cannot be null.");

            ValidateGetItems(types);
        }

        private void ValidateGetItems(ArchiveItemTypes types)
        {
            Check.ValidateEnum(types, "types");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the managed AES implementation is always used.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool ForceManagedAes
        {
            get { return CryptoSettings.ForceManagedAes; }
            set { CryptoSettings.ForceManagedAes = value; }
        }

        /// <summary>Gets the options of the ZIP archive.</summary>
        public ZipArchiveOptions Options
        {
            get { return _options; }
        }

        /// <summary>Gets a value indicating whether the object was disposed.</summary>
        public bool IsDisposed
        {
            get { return _isDeleted; }
        }

        /// <summary>Gets a value indicating whether the ZIP archive is read-only.</summary>
        public bool IsReadOnly
        {
            get { return _isReadOnly; }
        }

        /// <summary>Gets a value indicating whether an asynchronous operation is running.</summary>
        public bool IsBusy
        {
            get { return _asyncWorker != null; }
        }

        /// <summary>Gets the path of the ZIP archive file.</summary>
        public string FilePath
        {
            get { return _filePath; }
        }

        /// <summary>Gets or sets the save mode.</summary>
        public ArchiveSaveMode SaveMode
        {
            get { return _saveMode; }
            set
            {
                if (_saveMode == value)
                    return;

                Check.ValidateEnum(value, "value");
                CheckIsBusy(string.Format(InvariantCulture, "Cannot set the {0} property because another operation is pending.", "SaveMode"));
                try
                {
                    // Switching to Immediate is refused while delayed changes are uncommitted,
                    // because Immediate mode never commits them later.
                    if (_saveMode != ArchiveSaveMode.Immediate && value == ArchiveSaveMode.Immediate && _dir.Entries.IsModified && !_dir.Entries.IsCommitted)
                        throw new InvalidOperationException("There are some unsaved changes within the ZIP archive. Please call the Save method first.");

                    // Both fields are set together. _lastSaveMode is only changed temporarily
                    // inside batch operations.
                    _saveMode = _lastSaveMode = value;
                }
                finally
                {
                    SetIdle();
                }
            }
        }

        /// <summary>Gets or sets the compression level (0-9).</summary>
        public int CompressionLevel
        {
            get { return _compressionLevel; }
            set
            {
                // Only levels 0 to 9 are accepted. Level 0 later forces stored data.
                if (value < 0 || value > 9)
                    throw Check.Argument.ArgumentOutOfRange("value", value, "Invalid compression level. Possible values are 0-9.");

                _compressionLevel = value;
            }
        }

        /// <summary>Gets or sets the compression method.</summary>
        public CompressionMethod CompressionMethod
        {
            get { return _compressionMethod; }
            set
            {
                Check.ValidateEnum(value, "value");
                switch (value)
                {
                    case CompressionMethod.NoCompression:
                    case CompressionMethod.Deflate:
                    case CompressionMethod.EnhancedDeflate:
                        _compressionMethod = value;
                        return;
                    default:
                        throw new ZipException("Compression method is not supported.", ArchiveProblemType.UnsupportedFeature);
                }
            }
        }

        /// <summary>Gets or sets the encryption algorithm.</summary>
        public EncryptionAlgorithm EncryptionAlgorithm
        {
            get { return _encryptionAlgorithm; }
            set
            {
                ValidateEncryptionAlgorithm(value, "value", true);
                _encryptionAlgorithm = value;
            }
        }

        /// <summary>
        /// The FIPS check comes before the supported-list check, so in FIPS mode Zip20 is rejected
        /// even though it is listed as supported.
        /// </summary>
        private static void ValidateEncryptionAlgorithm(EncryptionAlgorithm algorithm, string paramName, bool allowNone)
        {
            Check.ValidateEnum(algorithm, paramName);

            if (CryptoSettings.FipsMode && algorithm == EncryptionAlgorithm.Zip20)
                throw new System.Security.Cryptography.CryptographicException("Traditional PKWARE encryption is not available in FIPS mode.");

            switch (algorithm)
            {
                case EncryptionAlgorithm.None:
                case EncryptionAlgorithm.Aes128:
                case EncryptionAlgorithm.Aes192:
                case EncryptionAlgorithm.Aes256:
                case EncryptionAlgorithm.Zip20:
                    break;
                default:
                    throw new ZipException("Encryption algorithm is not supported.", ArchiveProblemType.UnsupportedFeature);
            }

            // None is valid for the property but not for the static Encrypt method.
            if (!allowNone && algorithm == EncryptionAlgorithm.None)
                throw new ArgumentException("Encryption algorithm cannot be None.", paramName);
        }

        /// <summary>Gets or sets the password.</summary>
        public string Password
        {
            get { return _password; }
            // Setting Password also replaces the copy captured for the running operation.
            set { _password = _currentPassword = value; }
        }

        /// <summary>Gets or sets the ZIP archive comment.</summary>
        public string Comment
        {
            get
            {
                lock (_lockObject)
                {
                    // Returns null after disposal instead of touching the released directory.
                    return _isDeleted ? null : _dir.EndRecord.Comment;
                }
            }
            set
            {
                if (_isReadOnly)
                    throw new InvalidOperationException(string.Format(InvariantCulture, "Cannot set the {0} property because the ZIP archive is not open for writing.", "Comment"));

                CheckIsBusy(string.Format(InvariantCulture, "Cannot set the {0} property because another operation is pending.", "Comment"));
                try
                {
                    _dir.EndRecord.Comment = value;
                }
                finally
                {
                    SetIdle();
                }
            }
        }

        /// <summary>Gets the item at the specified path within the ZIP archive.</summary>
        /// <param name="archivePath">Path to an item within the ZIP archive.</param>
        public ZipItem this[string archivePath]
        {
            get { return GetItem(archivePath); }
        }

        #endregion

        #region Basic operations

        /// <summary>Requests cancellation of the current operation.</summary>
        public void Cancel()
        {
            // A cancel request is recorded only while an operation is running. Otherwise it is
            // ignored and does not affect the next operation.
            lock (_lockObject)
            {
                if (_isIdle)
                    _cancelPending = true;
            }
        }

        /// <summary>Gets the item at the specified path within the ZIP archive.</summary>
        /// <param name="archivePath">Path to an item within the ZIP archive.</param>
        public ZipItem GetItem(string archivePath)
        {
            return GetItemCore(archivePath, true);
        }

        internal ZipItem GetItemCore(string archivePath, bool lockArchive)
        {
            if (archivePath == null)
                throw new ArgumentNullException("archivePath", "Path cannot be null.");

            if (archivePath.Trim().Length == 0)
                throw new ArgumentException("Path cannot be empty.", "archivePath");

            // lockArchive is false only when the caller already holds the archive, so the busy
            // check and release are skipped.
            if (lockArchive)
                CheckIsBusy();
            try
            {
                return _dir.Entries.Find(archivePath);
            }
            finally
            {
                if (lockArchive)
                    SetIdle();
            }
        }

        /// <summary>Saves the ZIP archive.</summary>
        public void Save()
        {
            SaveInternal(ArchiveOperation.Save, ArchiveSaveAction.Auto, true);
        }

        /// <summary>Saves the ZIP archive using the specified action.</summary>
        /// <param name="action">One of the ArchiveSaveAction values.</param>
        [ApiEntry(Tracked = true)]
        public void Save(ArchiveSaveAction action)
        {
            SaveInternal(ArchiveOperation.Save, action, true);
        }

        private void ValidateSave(ArchiveSaveAction action)
        {
            if (_isDeleted)
                throw new ObjectDisposedException(ObjectName, "ZipArchive object was disposed.");

            Check.ValidateEnum(action, "action");

            if (_isReadOnly)
                throw new InvalidOperationException("Cannot save the ZIP archive because it is not open for writing.");
        }

        [ApiEntry(Tracked = true)]
        private bool SaveInternal(ArchiveOperation operation, ArchiveSaveAction action, bool lockArchive)
        {
            ValidateSave(action);
            return SaveCore(operation, action, lockArchive);
        }

        private bool SaveCore(ArchiveOperation operation, ArchiveSaveAction action, bool lockArchive)
        {
            if (lockArchive)
                CheckIsBusy();
            try
            {
                // Auto becomes Shrink when the directory layout reports that a shrink is needed.
                if (action == ArchiveSaveAction.Auto && _dir.Layout == ArchiveLayout.NeedsShrink)
                    action = ArchiveSaveAction.Shrink;

                // In Immediate mode, changes are already on disk, so only Shrink does any work.
                // Any other action returns false, which callers use to trigger recovery.
                if (Unspanned)
                {
                    if (action == ArchiveSaveAction.Shrink)
                        _dir.Shrink(operation, CommitMode.Immediate);
                    else
                        return false;
                }
                else if (action == ArchiveSaveAction.Shrink)
                {
                    _dir.Shrink(operation, CommitMode.Normal);
                }
                else
                {
                    _dir.Commit();
                }
                return true;
            }
            finally
            {
                if (lockArchive)
                    SetIdle();
            }
        }

        /// <summary>Determines whether the specified file exists within the ZIP archive.</summary>
        /// <param name="archiveFilePath">Path to a file within the ZIP archive.</param>
        public bool FileExists(string archiveFilePath)
        {
            if (archiveFilePath == null)
                throw new ArgumentNullException("archiveFilePath", "Path cannot be null.");

            if (archiveFilePath.Trim().Length == 0)
                throw new ArgumentException("Path cannot be empty.", "archiveFilePath");

            CheckIsBusy();
            try
            {
                var item = _dir.Entries.Find(archiveFilePath);
                return item != null && item.IsFile;
            }
            finally
            {
                SetIdle();
            }
        }

        /// <summary>Determines whether the specified directory exists within the ZIP archive.</summary>
        /// <param name="archiveDirectoryPath">Path to a directory within the ZIP archive.</param>
        public bool DirectoryExists(string archiveDirectoryPath)
        {
            if (archiveDirectoryPath == null)
                throw new ArgumentNullException("archiveDirectoryPath", "Path cannot be null.");

            if (archiveDirectoryPath.Trim().Length == 0)
                throw new ArgumentException("Path cannot be empty.", "archiveDirectoryPath");

            CheckIsBusy();
            try
            {
                var item = _dir.Entries.Find(archiveDirectoryPath);
                return item != null && item.IsDirectory;
            }
            finally
            {
                SetIdle();
            }
        }

        /// <summary>Creates a directory within the ZIP archive.</summary>
        /// <param name="archiveDirectoryPath">Path to a directory within the ZIP archive to create.</param>
        public ZipItem CreateDirectory(string archiveDirectoryPath)
        {
            if (archiveDirectoryPath == null)
                throw new ArgumentNullException("archiveDirectoryPath", "Path cannot be null.");

            if (archiveDirectoryPath.Trim().Length == 0)
                throw new ArgumentException("Path cannot be empty.", "archiveDirectoryPath");

            if (archiveDirectoryPath.IndexOfAny(PathHelper.InvalidPathChars) >= 0)
                throw new ArgumentException("Illegal characters in path.", "archiveDirectoryPath");

            if (_isReadOnly)
                throw new InvalidOperationException("Cannot create directory because the ZIP archive is not open for writing.");

            CheckIsBusy();
            try
            {
                if (Unspanned)
                    return CreateDirectoryCore(archiveDirectoryPath, null, CommitMode.Immediate);

                var item = CreateDirectoryCore(archiveDirectoryPath, null, CommitMode.Deferred);
                // In delayed mode the directory is added with deferred commit, and the stream is
                // truncated to the archive end immediately.
                _baseStream.SetLength(_dir.EndRecord.ArchiveEnd);
                return item;
            }
            finally
            {
                SetIdle();
            }
        }

        internal ZipItem CreateDirectoryCore(string archiveDirectoryPath, string localMetadataPath, CommitMode commitMode)
        {
            var item = _dir.Entries.Find(archiveDirectoryPath);
            if (item != null)
            {
                if (item.IsRootDirectory)
                    throw new ZipException("Cannot create directory because specified path refers to the root directory.", ArchiveProblemType.InvalidPath);

                if (item.IsDirectory)
                    throw new ZipException(string.Format(InvariantCulture, "Directory with the same name already exists within the ZIP archive ('{0}').", item.Path), ArchiveProblemType.InvalidPath);

                throw new ZipException(string.Format(InvariantCulture, "File with the same name already exists within the ZIP archive ('{0}').", item.Path), ArchiveProblemType.InvalidPath);
            }

            return _dir.AddDirectory(archiveDirectoryPath, new ItemMetadata(localMetadataPath, false), commitMode);
        }

        #endregion

        #region Delete

        /// <summary>Deletes a file within the ZIP archive.</summary>
        /// <param name="archiveFilePath">Path to a file within the ZIP archive.</param>
        public ArchiveOperationResult DeleteFile(string archiveFilePath)
        {
            return DeleteFile(archiveFilePath, ArchiveSaveAction.Auto);
        }

        /// <summary>Deletes a file within the ZIP archive.</summary>
        /// <param name="archiveFilePath">Path to a file within the ZIP archive.</param>
        /// <param name="action">One of the ArchiveSaveAction values that specifies whether to perform save operation immediately after this operation is completed.</param>
        [ApiEntry(Tracked = true)]
        public ArchiveOperationResult DeleteFile(string archiveFilePath, ArchiveSaveAction action)
        {
            ValidateDelete(archiveFilePath, SearchMode.Single, action);
            return DeleteFileCore(archiveFilePath, action);
        }

        private ArchiveOperationResult DeleteFileCore(string archiveFilePath, ArchiveSaveAction action)
        {
            CheckIsBusy();
            try
            {
                archiveFilePath = GetCorrectPath(archiveFilePath);
                var item = _dir.Entries.Find(archiveFilePath);
                if (item == null)
                    throw new ZipException(string.Format(InvariantCulture, "Could not find a part of the archive path ('{0}').", archiveFilePath), ArchiveProblemType.ItemNotFound, archiveFilePath, null);

                if (item.IsDirectory)
                    throw new InvalidOperationException(string.Format(InvariantCulture, "Cannot delete file because it is a directory ('{0}').", archiveFilePath));

                if (!item.IsFile)
                    throw new InvalidOperationException(string.Format(InvariantCulture, "Cannot delete file because it is not a file ('{0}').", archiveFilePath));

                // The result counters are reset for each operation. _opResult is shared, so only
                // one operation at a time can fill it.
                _opResult = new ArchiveOperationResult();
                OnProgressChanged(ArchiveOperation.Delete, ArchiveOperationStep.FileChecking, archiveFilePath, null, -1L, default(DateTime?), 0);
                DeleteFileEntry(item, archiveFilePath, action);
                return _opResult;
            }
            finally
            {
                SetIdle();
            }
        }

        /// <summary>Deletes a file or directory item(s) within the ZIP archive.</summary>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, or wildcard string with a mask.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This method overload is obsolete. Please use the Delete(string, AlsaVia.FileSystem.SearchMode) instead.")]
        public ArchiveOperationResult Delete(string archivePathOrMask)
        {
            return Delete(archivePathOrMask, SearchMode.Single, ArchiveSaveAction.Auto);
        }

        /// <summary>Deletes a file or directory item(s) within the ZIP archive.</summary>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, or wildcard string with a mask.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the items within the specified ZIP archive.</param>
        [Obsolete("This method overload is obsolete. Please use the Delete(string, AlsaVia.FileSystem.SearchMode) instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ArchiveOperationResult Delete(string archivePathOrMask, ArchiveTraversalMode mode)
        {
            return Delete(archivePathOrMask, mode, ArchiveSaveAction.Auto);
        }

        /// <summary>Deletes a file or directory item(s) within the ZIP archive.</summary>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, or wildcard string with a mask.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the items within the specified ZIP archive.</param>
        public ArchiveOperationResult Delete(string archivePathOrMask, SearchMode mode)
        {
            return Delete(archivePathOrMask, mode, ArchiveSaveAction.Auto);
        }

        /// <summary>Deletes a file or directory item(s) within the ZIP archive.</summary>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, or wildcard string with a mask.</param>
        /// <param name="action">One of the ArchiveSaveAction values that specifies whether to perform save operation immediately after this operation is completed.</param>
        [Obsolete("This method overload is obsolete. Please use the Delete(string, AlsaVia.FileSystem.SearchMode, AlsaVia.IO.Compression.ArchiveSaveAction) instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ArchiveOperationResult Delete(string archivePathOrMask, ArchiveSaveAction action)
        {
            return Delete(archivePathOrMask, SearchMode.Single, action);
        }

        /// <summary>Deletes a file or directory item(s) within the ZIP archive.</summary>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, or wildcard string with a mask.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the items within the specified ZIP archive.</param>
        /// <param name="action">One of the ArchiveSaveAction values that specifies whether to perform save operation immediately after this operation is completed.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This method overload is obsolete. Please use the Delete(string, AlsaVia.FileSystem.SearchMode, AlsaVia.IO.Compression.ArchiveSaveAction) instead.")]
        [ApiEntry(Tracked = true)]
        public ArchiveOperationResult Delete(string archivePathOrMask, ArchiveTraversalMode mode, ArchiveSaveAction action)
        {
            return DeleteInternal(archivePathOrMask, EnumHelper.ToSearchMode(mode), action, true);
        }

        /// <summary>Deletes a file or directory item(s) within the ZIP archive.</summary>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, or wildcard string with a mask.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the items within the specified ZIP archive.</param>
        /// <param name="action">One of the ArchiveSaveAction values that specifies whether to perform save operation immediately after this operation is completed.</param>
        [ApiEntry(Tracked = true)]
        public ArchiveOperationResult Delete(string archivePathOrMask, SearchMode mode, ArchiveSaveAction action)
        {
            return DeleteInternal(archivePathOrMask, mode, action, false);
        }

        [ApiEntry(Tracked = true)]
        private ArchiveOperationResult DeleteInternal(string archivePathOrMask, SearchMode mode, ArchiveSaveAction action, bool fromOldApi)
        {
            ValidateDelete(archivePathOrMask, mode, action);
            var set = CreateFileSetEnumerator(archivePathOrMask, mode, ArchiveOperation.Delete, fromOldApi);
            return DeleteSet(set, action);
        }

        /// <summary>Deletes a collection of file or directory items within the ZIP archive.</summary>
        /// <param name="pathCollection">The collection of file or directory paths to be processed.</param>
        [Obsolete("This method overload is obsolete. Please use the Delete(AlsaVia.FileSystem.TransferFileList) instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ArchiveOperationResult Delete(Legacy.FileSet pathCollection)
        {
            return Delete(pathCollection, ArchiveSaveAction.Auto);
        }

        /// <summary>Deletes a collection of file or directory items within the ZIP archive.</summary>
        /// <param name="pathCollection">The collection of file or directory paths to be processed.</param>
        /// <param name="action">One of the ArchiveSaveAction values that specifies whether to perform save operation immediately after this operation is completed.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This method overload is obsolete. Please use the Delete(AlsaVia.FileSystem.TransferFileList, AlsaVia.IO.Compression.ArchiveSaveAction) instead.")]
        [ApiEntry(Tracked = true)]
        public ArchiveOperationResult Delete(Legacy.FileSet pathCollection, ArchiveSaveAction action)
        {
            ValidateDelete(pathCollection, action);
            var set = CreateFileSetEnumerator(pathCollection, ArchiveOperation.Delete);
            return DeleteSet(set, action);
        }

        /// <summary>Deletes a collection of file or directory items within the ZIP archive.</summary>
        /// <param name="set">The collection of files or wildcard strings to delete.</param>
        public ArchiveOperationResult Delete(TransferFileList set)
        {
            return Delete(set, ArchiveSaveAction.Auto);
        }

        /// <summary>Deletes a collection of file or directory items within the ZIP archive.</summary>
        /// <param name="set">The collection of files or wildcard strings to delete.</param>
        /// <param name="action">One of the ArchiveSaveAction values that specifies whether to perform save operation immediately after this operation is completed.</param>
        [ApiEntry(Tracked = true)]
        public ArchiveOperationResult Delete(TransferFileList set, ArchiveSaveAction action)
        {
            ValidateDelete(set, action);
            return DeleteSet(CreateFileSetEnumerator(set), action);
        }

        private ArchiveOperationResult DeleteSet(FileSetEnumerator set, ArchiveSaveAction action)
        {
            CheckIsBusy();
            try
            {
                return DeleteItems(null, set, action);
            }
            finally
            {
                SetIdle();
            }
        }

        internal ArchiveOperationResult DeleteItems(ZipItem item, FileSetEnumerator set, ArchiveSaveAction action)
        {
            try
            {
                try
                {
                    // Same temporary Delayed mode as in AddSet, so each deletion is not committed
                    // separately.
                    _lastSaveMode = ArchiveSaveMode.Delayed;
                    _opResult = new ArchiveOperationResult();
                    var core = new ZipTransferEngine(this);
                    core.DeleteItems(item, set);
                }
                catch (ZipException e)
                {
                    _dir.Entries.Rollback();
                    if (SaveMode == ArchiveSaveMode.Immediate)
                    {
                        while (e.InnerException != null)
                        {
                            if (e.InnerException is ZipException)
                                e = (ZipException)e.InnerException;
                            else
                                throw;
                        }
                        _dir.Entries.Recover(CommitMode.Immediate);
                    }
                    throw;
                }
            }
            finally
            {
                _lastSaveMode = SaveMode;
            }

            // Immediate mode, or an explicit Shrink request, saves after the deletions. If an
            // unspanned save reports false (no shrink performed), the directory is recovered in
            // immediate mode instead.
            if (Unspanned || action == ArchiveSaveAction.Shrink)
            {
                var saved = SaveInternal(ArchiveOperation.Delete, action, false);
                if (Unspanned && !saved)
                    _dir.Entries.Recover(CommitMode.Immediate);
            }
            return _opResult;
        }

        internal ArchiveOperationResult DeleteItem(ZipItem item, SearchMode mode, ArchiveSaveAction action)
        {
            // The item's own path is reused as the search pattern, so deleting a directory follows
            // the given mode.
            return DeleteItems(item, CreateFileSetEnumerator(item.Path, mode, ArchiveOperation.Delete, false), action);
        }

        internal void DeleteEntry(ZipItem item, bool updateResult)
        {
            // Immediate mode commits each deletion at once. Delayed mode keeps it pending until
            // Save.
            _dir.Delete(item.InternalItem, Unspanned ? CommitMode.Immediate : CommitMode.Normal);
            // Only files count toward the result. Deleted directories are not counted, and neither
            // are files when updateResult is false.
            if (item.IsFile && updateResult)
            {
                _opResult.FilesAffected++;
                // Lengths are read before deletion is complete but from the item object, so they
                // remain valid after the record is removed.
                _opResult.FilesCompressedLength += item.CompressedLength;
                _opResult.FilesUncompressedLength += item.Length;
            }
        }

        private void DeleteFileEntry(ZipItem item, string archivePath, ArchiveSaveAction action)
        {
            OnProgressChanged(ArchiveOperation.Delete, ArchiveOperationStep.FileProcessing, archivePath, null, item.Length, item.LastWriteTime, 0);
            var step = ArchiveOperationStep.FileProcessingFailed;
            try
            {
                try
                {
                    DeleteEntry(item, true);
                    step = ArchiveOperationStep.FileDeleted;
                }
                catch (ZipException e)
                {
                    _dir.Entries.Rollback();
                    if (Unspanned)
                    {
                        while (e.InnerException != null)
                        {
                            if (e.InnerException is ZipException)
                                e = (ZipException)e.InnerException;
                            else
                                throw;
                        }
                        _dir.Entries.Recover(CommitMode.Immediate);
                    }
                    throw;
                }
            }
            finally
            {
                OnProgressChanged(ArchiveOperation.Delete, step, archivePath, null, item.Length, item.LastWriteTime, _opCurrentBytes);
            }

            if (Unspanned || action == ArchiveSaveAction.Shrink)
            {
                var saved = SaveInternal(ArchiveOperation.Delete, action, false);
                if (Unspanned && !saved)
                    _dir.Entries.Recover(CommitMode.Immediate);
            }
        }

        #endregion

        #region Move

        /// <summary>Renames or moves a file or directory within the ZIP archive.</summary>
        /// <param name="fromPath">The path to the file or directory to be moved.</param>
        /// <param name="toPath">The new path for the file or directory.</param>
        [ApiEntry(Tracked = true)]
        public void Move(string fromPath, string toPath)
        {
            ValidateMove(fromPath, toPath);
            MoveCore(fromPath, toPath);
        }

        private void MoveCore(string fromPath, string toPath)
        {
            CheckIsBusy();
            try
            {
                var item = _dir.Entries.Find(fromPath);
                if (item == null)
                    throw new ZipException(string.Format(InvariantCulture, "Could not find a part of the archive path ('{0}').", fromPath), ArchiveProblemType.ItemNotFound);

                if (item.IsRootDirectory)
                    throw new ArgumentException("Cannot move or rename root directory.", "fromPath");

                // A target ending in either separator is a directory, so the source's last path
                // segment is appended, e.g. moving "a/b.txt" to "c/" gives "c/b.txt".
                if (toPath[toPath.Length - 1] == '/' || toPath[toPath.Length - 1] == '\\')
                    toPath += Path.GetFileName(fromPath);

                toPath = ArchivePath.Normalize(_options, toPath, false);
                _dir.Move(item, toPath);
            }
            finally
            {
                SetIdle();
            }
        }

        private void ValidateMove(string fromPath, string toPath)
        {
            if (_isDeleted)
                throw new ObjectDisposedException(ObjectName, "ZipArchive object was disposed.");

            if (fromPath == null)
                throw new ArgumentNullException("fromPath", "Path cannot be null.");

            if (fromPath.Trim().Length == 0)
                throw new ArgumentException("Path cannot be empty.", "fromPath");

            if (toPath == null)
                throw new ArgumentNullException("toPath", "Path cannot be null.");

            if (toPath.Trim().Length == 0)
                throw new ArgumentException("Path cannot be empty.", "toPath");

            if (toPath.IndexOfAny(PathHelper.InvalidPathChars) >= 0)
                throw new ArgumentException("Illegal characters in path.", "toPath");

            if (_isReadOnly)
                throw new InvalidOperationException("Cannot move or rename items because the ZIP archive is not open for writing.");
        }

        #endregion

        #region Add

        /// <summary>Adds a file into the root directory of the ZIP archive.</summary>
        /// <param name="sourceFilePath">The path to the file to be added.</param>
        public ArchiveOperationResult AddFile(string sourceFilePath)
        {
            return AddFile(sourceFilePath, Options.directoryNameCharAsFirstChar);
        }

        /// <summary>Adds a file into the ZIP archive.</summary>
        /// <param name="sourceFilePath">The path to the file to be added.</param>
        /// <param name="archivePath">The path of the file that is being added within the ZIP archive.</param>
        [ApiEntry(Tracked = true)]
        public ArchiveOperationResult AddFile(string sourceFilePath, string archivePath)
        {
            ValidateAddFile(sourceFilePath, archivePath);
            return AddCore(sourceFilePath, archivePath);
        }

        private ArchiveOperationResult AddCore(string sourceFilePath, string archivePath)
        {
            CheckIsBusy();
            try
            {
                sourceFilePath = PathHelper.GetFullPath(sourceFilePath);
                archivePath = GetCorrectPath(archivePath);
                // A target path ending in the archive separator is treated as a directory, and the
                // source file name is appended to it.
                if (archivePath[archivePath.Length - 1] == Options.dirChars[0])
                    archivePath += Path.GetFileName(sourceFilePath);

                _opResult = new ArchiveOperationResult();
                OnProgressChanged(ArchiveOperation.Add, ArchiveOperationStep.FileChecking, archivePath, sourceFilePath, -1L, default(DateTime?), 0);

                FileStream source;
                try
                {
                    source = System.IO.File.Open(sourceFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                }
                catch (UnauthorizedAccessException e)
                {
                    // Opening a directory as a file raises UnauthorizedAccessException. That case
                    // is reported as an invalid path instead.
                    if (Directory.Exists(sourceFilePath))
                        throw new ZipException(string.Format(InvariantCulture, "Specified path refers to a directory ('{0}'). Use the ZipArchive.Add method instead.", sourceFilePath), e, ArchiveProblemType.InvalidPath, archivePath, sourceFilePath);
                    throw;
                }

                try
                {
                    AddInternal(source, source.Length, sourceFilePath, archivePath, new ItemMetadata(sourceFilePath, true));
                }
                finally
                {
                    source.Close();
                }
                return _opResult;
            }
            finally
            {
                SetIdle();
            }
        }

        private void ValidateAddFile(string sourceFilePath, string archivePath)
        {
            if (_isDeleted)
                throw new ObjectDisposedException(ObjectName, "ZipArchive object was disposed.");

            if (sourceFilePath == null)
                throw new ArgumentNullException("sourceFilePath", "Path cannot be null.");

            if (sourceFilePath.Trim().Length == 0)
                throw new ArgumentException("Path cannot be empty.", "sourceFilePath");

            if (archivePath != null)
            {
                if (archivePath.Trim().Length == 0)
                    throw new ArgumentException(string.Format(InvariantCulture, "Path cannot be empty (use '{0}' for the root directory).", Options.directoryNameCharAsFirstChar), "archivePath");

                if (archivePath.IndexOfAny(PathHelper.InvalidPathChars) >= 0)
                    throw new ArgumentException("Illegal characters in path.", "archivePath");
            }

            if (_isReadOnly)
                throw new InvalidOperationException("Cannot add files because the ZIP archive is not open for writing.");

            // The comparison is case-insensitive on the full path, which prevents adding the
            // archive into itself.
            if (_filePath != null && _filePath.Equals(PathHelper.GetFullPath(sourceFilePath), StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException("Cannot add the file that represents the ZIP archive itself.");
        }

        /// <summary>Adds data from a stream as a file into the ZIP archive.</summary>
        /// <param name="inputStream">The input stream to be added.</param>
        /// <param name="archiveFilePath">The path of the file that is being added within the ZIP archive.</param>
        [ApiEntry(Tracked = true)]
        public ArchiveOperationResult AddFile(Stream inputStream, string archiveFilePath)
        {
            ValidateAddFile(inputStream, archiveFilePath);
            return AddCore(inputStream, archiveFilePath);
        }

        private ArchiveOperationResult AddCore(Stream inputStream, string archiveFilePath)
        {
            CheckIsBusy();
            try
            {
                archiveFilePath = GetCorrectPath(archiveFilePath);
                _opResult = new ArchiveOperationResult();
                OnProgressChanged(ArchiveOperation.Add, ArchiveOperationStep.FileChecking, archiveFilePath, null, -1L, default(DateTime?), 0);

                long length = -1L;
                // For seekable streams, only the data from the current position onward is counted.
                // Non-seekable streams report -1 (unknown length).
                if (inputStream.CanSeek)
                    length = inputStream.Length - inputStream.Position;

                var attr = new ItemMetadata();
                if (IsEncrypting)
                {
                    // File times are taken from the source entry being copied, because a stream
                    // has none of its own.
                    attr.LastWriteTime = _encryptedZipContent.LastWriteTime;
                    attr.CreationTime = _encryptedZipContent.CreationTime;
                    attr.LastAccessTime = _encryptedZipContent.LastAccessTime;
                }

                AddInternal(inputStream, length, null, archiveFilePath, attr);
                return _opResult;
            }
            finally
            {
                SetIdle();
            }
        }

        private void ValidateAddFile(Stream inputStream, string archiveFilePath)
        {
            if (_isDeleted)
                throw new ObjectDisposedException(ObjectName, "ZipArchive object was disposed.");

            if (inputStream == null)
                throw new ArgumentNullException("inputStream", "Stream cannot be null.");

            if (!inputStream.CanRead)
                throw new InvalidOperationException("Input stream is not opened for reading.");

            if (archiveFilePath == null)
                throw new ArgumentNullException("archiveFilePath", "Path cannot be null.");

            if (archiveFilePath.Trim().Length == 0)
                throw new ArgumentException("Path cannot be empty.", "archiveFilePath");

            if (archiveFilePath.IndexOfAny(PathHelper.InvalidPathChars) >= 0)
                throw new ArgumentException("Illegal characters in path.", "archiveFilePath");

            // A trailing separator would name a directory, so it is rejected for a file entry.
            if (archiveFilePath[archiveFilePath.Length - 1] == '/' || archiveFilePath[archiveFilePath.Length - 1] == '\\')
                throw new ArgumentException(string.Format(InvariantCulture, "Invalid path to a file ('{0}').", archiveFilePath), "archiveFilePath");

            if (_isReadOnly)
                throw new InvalidOperationException("Cannot add files because the ZIP archive is not open for writing.");

            var streamPath = PathHelper.GetStreamPath(inputStream);
            // The same self-add guard as above, for streams that expose a file path.
            if (streamPath != null && _filePath != null && _filePath.Equals(streamPath, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException("Cannot add the file that represents the ZIP archive itself.");
        }

        /// <summary>Adds a file or files into the root directory of the ZIP archive.</summary>
        /// <param name="sourcePathOrMask">Path to a file, path to a directory, or wildcard string with a mask.</param>
        public ArchiveOperationResult Add(string sourcePathOrMask)
        {
            return Add(sourcePathOrMask, null, SearchMode.Recurse, FileCopyType.Copy, OverwriteMode.ThrowException);
        }

        /// <summary>Adds a collection of files into the root directory of the ZIP archive.</summary>
        /// <param name="pathCollection">The collection of file or directory paths to be processed.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This method overload is obsolete. Please use the Add(AlsaVia.FileSystem.TransferFileList) instead.")]
        public ArchiveOperationResult Add(Legacy.FileSet pathCollection)
        {
            return Add(pathCollection, null, ArchiveActionOnExistingFile.ThrowException);
        }

        /// <summary>Adds a collection of files into the root directory of the ZIP archive.</summary>
        /// <param name="set">The collection of files or wildcard strings to be added.</param>
        public ArchiveOperationResult Add(TransferFileList set)
        {
            return Add(set, null, FileCopyType.Copy, OverwriteMode.ThrowException);
        }

        /// <summary>Adds a file or files into the ZIP archive.</summary>
        /// <param name="sourcePathOrMask">Path to a file, path to a directory, or wildcard string with a mask.</param>
        /// <param name="archiveDirectoryPath">Path to a directory within the ZIP archive specifying where the new file or files should be stored.</param>
        public ArchiveOperationResult Add(string sourcePathOrMask, string archiveDirectoryPath)
        {
            return Add(sourcePathOrMask, archiveDirectoryPath, SearchMode.Recurse, FileCopyType.Copy, OverwriteMode.ThrowException);
        }

        /// <summary>Adds a collection of files into the ZIP archive.</summary>
        /// <param name="pathCollection">The collection of file or directory paths to be processed.</param>
        /// <param name="archiveDirectoryPath">Path to a directory within the ZIP archive specifying where the new file or files should be stored.</param>
        [Obsolete("This method overload is obsolete. Please use the Add(AlsaVia.FileSystem.TransferFileList, string) instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ArchiveOperationResult Add(Legacy.FileSet pathCollection, string archiveDirectoryPath)
        {
            return Add(pathCollection, archiveDirectoryPath, ArchiveActionOnExistingFile.ThrowException);
        }

        /// <summary>Adds a collection of files into the ZIP archive.</summary>
        /// <param name="set">The collection of files or wildcard strings to be added.</param>
        /// <param name="archiveDirectoryPath">Path to a directory within the ZIP archive specifying where the new file or files should be stored.</param>
        public ArchiveOperationResult Add(TransferFileList set, string archiveDirectoryPath)
        {
            return Add(set, archiveDirectoryPath, FileCopyType.Copy, OverwriteMode.ThrowException);
        }

        /// <summary>Adds a file or files into the ZIP archive.</summary>
        /// <param name="sourcePathOrMask">Path to a file, path to a directory, or wildcard string with a mask.</param>
        /// <param name="archiveDirectoryPath">Path to a directory within the ZIP archive specifying where the new file or files should be stored.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the source items.</param>
        public ArchiveOperationResult Add(string sourcePathOrMask, string archiveDirectoryPath, SearchMode mode)
        {
            return Add(sourcePathOrMask, archiveDirectoryPath, mode, FileCopyType.Copy, OverwriteMode.ThrowException);
        }

        /// <summary>Adds a collection of files into the ZIP archive.</summary>
        /// <param name="pathCollection">The collection of file or directory paths to be processed.</param>
        /// <param name="archiveDirectoryPath">Path to a directory within the ZIP archive specifying where the new file or files should be stored.</param>
        /// <param name="defaultActionOnExistingFiles">The action to be performed when a file being added already exists within the destination.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ApiEntry(Tracked = true)]
        [Obsolete("This method overload is obsolete. Please use the Add(AlsaVia.FileSystem.TransferFileList, string, AlsaVia.FileSystem.FileCopyType, AlsaVia.FileSystem.OverwriteMode) instead.")]
        public ArchiveOperationResult Add(Legacy.FileSet pathCollection, string archiveDirectoryPath, ArchiveActionOnExistingFile defaultActionOnExistingFiles)
        {
            ValidateAdd(pathCollection, archiveDirectoryPath, FileCopyType.Copy, EnumHelper.ToOverwriteMode(defaultActionOnExistingFiles));
            var set = CreateFileSetEnumerator(pathCollection, ArchiveOperation.Add);
            return AddSet(set, archiveDirectoryPath, FileCopyType.Copy, EnumHelper.ToOverwriteMode(defaultActionOnExistingFiles));
        }

        /// <summary>Adds a file or files into the ZIP archive.</summary>
        /// <param name="sourcePathOrMask">Path to a file, path to a directory, or wildcard string with a mask.</param>
        /// <param name="archiveDirectoryPath">Path to a directory within the ZIP archive specifying where the new file or files should be stored.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the source items.</param>
        /// <param name="defaultActionOnExistingFiles">The action to be performed when a file being added already exists within the destination.</param>
        [ApiEntry(Tracked = true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This method overload is obsolete. Please use the Add(string, string, AlsaVia.FileSystem.SearchMode, AlsaVia.FileSystem.FileCopyType, AlsaVia.FileSystem.OverwriteMode) instead.")]
        public ArchiveOperationResult Add(string sourcePathOrMask, string archiveDirectoryPath, ArchiveTraversalMode mode, ArchiveActionOnExistingFile defaultActionOnExistingFiles)
        {
            return Add(sourcePathOrMask, archiveDirectoryPath, EnumHelper.ToSearchMode(mode), FileCopyType.Copy, EnumHelper.ToOverwriteMode(defaultActionOnExistingFiles), true);
        }

        /// <summary>Adds a file or files into the ZIP archive.</summary>
        /// <param name="sourcePathOrMask">Path to a file, path to a directory, or wildcard string with a mask.</param>
        /// <param name="archiveDirectoryPath">Path to a directory within the ZIP archive specifying where the new file or files should be stored.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the source items.</param>
        /// <param name="transferMethod">One of FileCopyType values that determine how files are added into the ZIP archive.</param>
        /// <param name="defaultActionOnExistingFiles">The action to be performed when a file being added already exists within the destination.</param>
        [ApiEntry(Tracked = true)]
        public ArchiveOperationResult Add(string sourcePathOrMask, string archiveDirectoryPath, SearchMode mode, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles)
        {
            return Add(sourcePathOrMask, archiveDirectoryPath, mode, transferMethod, defaultActionOnExistingFiles, false);
        }

        [ApiEntry(Tracked = true)]
        private ArchiveOperationResult Add(string sourcePathOrMask, string archiveDirectoryPath, SearchMode mode, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles, bool fromOldApi)
        {
            ValidateAdd(sourcePathOrMask, archiveDirectoryPath, mode, transferMethod, defaultActionOnExistingFiles);
            var set = CreateFileSetEnumerator(sourcePathOrMask, mode, ArchiveOperation.Add, fromOldApi);
            return AddSet(set, archiveDirectoryPath, transferMethod, defaultActionOnExistingFiles);
        }

        /// <summary>Adds a collection of files into the ZIP archive.</summary>
        /// <param name="set">The collection of files or wildcard strings to be added.</param>
        /// <param name="archiveDirectoryPath">Path to a directory within the ZIP archive specifying where the new file or files should be stored.</param>
        /// <param name="transferMethod">One of FileCopyType values that determine how files are added into the ZIP archive.</param>
        /// <param name="defaultActionOnExistingFiles">The action to be performed when a file being added already exists within the destination.</param>
        [ApiEntry(Tracked = true)]
        public ArchiveOperationResult Add(TransferFileList set, string archiveDirectoryPath, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles)
        {
            ValidateAdd(set, archiveDirectoryPath, transferMethod, defaultActionOnExistingFiles);
            return AddSet(CreateFileSetEnumerator(set), archiveDirectoryPath, transferMethod, defaultActionOnExistingFiles);
        }

        private ArchiveOperationResult AddSet(FileSetEnumerator set, string archiveDirectoryPath, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles)
        {
            CheckIsBusy();
            try
            {
                try
                {
                    try
                    {
                        if (archiveDirectoryPath == null)
                            archiveDirectoryPath = Options.directoryNameCharAsFirstChar;

                        // In immediate mode, the archive is shrunk before and after the transfer.
                        // During the transfer _lastSaveMode is Delayed, so individual entries are
                        // not committed one by one.
                        if (Unspanned)
                            SaveInternal(ArchiveOperation.Add, ArchiveSaveAction.Shrink, false);

                        // Unspanned reads _lastSaveMode. Setting Delayed here makes the helpers
                        // called by the transfer use deferred commit paths until the finally block
                        // restores SaveMode.
                        _lastSaveMode = ArchiveSaveMode.Delayed;
                        _opResult = new ArchiveOperationResult();
                        var core = new ZipTransferEngine(this);
                        core.ProcessOperation(ArchiveOperation.Add, set, archiveDirectoryPath, transferMethod, defaultActionOnExistingFiles);
                    }
                    catch (ZipException e)
                    {
                        // Entries changed by the failed operation are reverted before anything is
                        // rethrown.
                        _dir.Entries.Rollback();
                        // In Immediate mode the on-disk directory is rewritten only when the
                        // innermost cause is a ZipException. Any other inner exception is rethrown
                        // without recovery.
                        if (SaveMode == ArchiveSaveMode.Immediate)
                        {
                            while (e.InnerException != null)
                            {
                                if (e.InnerException is ZipException)
                                    e = (ZipException)e.InnerException;
                                else
                                    throw;
                            }
                            _dir.Entries.Recover(CommitMode.Immediate);
                        }
                        throw;
                    }
                }
                finally
                {
                    // Restores the real save mode even when the transfer throws. Without this,
                    // Unspanned would stay false for later calls.
                    _lastSaveMode = SaveMode;
                }

                if (Unspanned)
                {
                    SaveInternal(ArchiveOperation.Add, ArchiveSaveAction.Shrink, false);
                }
                else
                {
                    _baseStream.SetLength(_dir.EndRecord.ArchiveEnd);
                    // The stream is flushed so that delayed additions reach the underlying stream
                    // even before Save.
                    _baseStream.Flush();
                }
                return _opResult;
            }
            finally
            {
                SetIdle();
            }
        }

        private void AddInternal(Stream source, long sourceLength, string localMetadataPath, string archivePath, ItemMetadata attr)
        {
            // While encrypting, no lookup for an existing item is done. The destination archive is
            // new and receives each source entry exactly once.
            ZipItem item = IsEncrypting ? null : _dir.Entries.Find(archivePath);

            if (item != null)
            {
                if (item.IsRootDirectory)
                    throw new ZipException("Cannot add file because specified path refers to the root directory.", ArchiveProblemType.FileExists, archivePath, localMetadataPath);

                if (item.IsDirectory)
                    throw new ZipException(string.Format(InvariantCulture, "Directory with the same name already exists within the ZIP archive ('{0}').", item.Path), ArchiveProblemType.FileExists, archivePath, localMetadataPath);

                throw new ZipException(string.Format(InvariantCulture, "File with the same name already exists within the ZIP archive ('{0}').", item.Path), ArchiveProblemType.FileExists, archivePath, localMetadataPath);
            }
            OnProgressChanged(ArchiveOperation.Add, ArchiveOperationStep.FileProcessing, archivePath, localMetadataPath, sourceLength, attr.LastWriteTime, 0);
            var step = ArchiveOperationStep.FileProcessingFailed;
            ZipException ex = null;
            try
            {
                // For an unspanned archive (immediate save), each file is committed immediately.
                // Otherwise the commit is normal and the stream length is adjusted afterwards.
                DoWorkAdd(source, sourceLength, localMetadataPath, archivePath, attr, Unspanned ? CommitMode.Immediate : CommitMode.Normal, ZipProgressChangedEventArgs.Create(ArchiveOperation.Add, archivePath, localMetadataPath, sourceLength, attr.LastWriteTime));
                step = ArchiveOperationStep.FileProcessed;
            }
            catch (ZipException e)
            {
                ex = e;
                _dir.Entries.Rollback();
                if (Unspanned)
                {
                    // This walks the chain of inner ZipExceptions. Recovery runs only when the
                    // innermost exception is a ZipException. A non-Zip inner exception leaves the
                    // entries rolled back without recovery.
                    for (; ; )
                    {
                        if (e.InnerException == null)
                        {
                            _dir.Entries.Recover(CommitMode.Immediate);
                            break;
                        }
                        if (e.InnerException is ZipException)
                        {
                            e = (ZipException)e.InnerException;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            finally
            {
                OnProgressChanged(ArchiveOperation.Add, step, archivePath, localMetadataPath, sourceLength, attr.LastWriteTime, _opCurrentBytes);
            }
            // The exception is wrapped in a new ZipException only after the final progress event
            // has been reported, so handlers always see the failed step first.
            if (ex != null)
                throw new ZipException(ex.Message, ex);

            // In delayed mode, the stream is truncated to the archive end so that data left behind
            // by a replaced or rolled-back entry is cut off.
            if (!Unspanned)
            {
                _baseStream.SetLength(_dir.EndRecord.ArchiveEnd);
                _baseStream.Flush();
            }
        }

        internal long AddFileEntry(string sourceFilePath, string archivePath, ZipProgressChangedEventArgs e)
        {
            using (var source = System.IO.File.Open(sourceFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                DoWorkAdd(source, source.Length, sourceFilePath, archivePath, new ItemMetadata(sourceFilePath, true), CommitMode.Deferred, e);
            }

            // Returns the number of bytes read from the source file.
            return _opCurrentBytes;
        }

        internal ZipOutStream GetZipOutStream(ZipFileRecord item, bool raw, CompressionMethod compressionMethod, EncryptionAlgorithm encryptionAlgorithm, int compressionLevel, long knownStreamLength, out long dataStartOffset)
        {
            var password = _currentPassword;
            var isBufferedData = true;
            Stream destination;

            if (encryptionAlgorithm != EncryptionAlgorithm.None && password != null)
            {
                switch (encryptionAlgorithm)
                {
                    case EncryptionAlgorithm.Zip20:
                        // This passes the archive-wide _encryptionAlgorithm, not the
                        // encryptionAlgorithm parameter. The switch has already established that
                        // the parameter is Zip20.
                        item.SetEncryptionInfo(_encryptionAlgorithm, 1, compressionMethod, compressionMethod);
                        item.PrepareDataAccess();
                        dataStartOffset = _baseStream.Position;
                        // The check value is the DOS last-write time shifted left by 16 bits. The
                        // read side uses the same value when flag bit 0x0008 is set.
                        destination = new ZipCryptoEncryptStream(_baseStream, OpenMode.Write, PasswordBytes(password), item.DosLastWriteTime << 16, true);
                        break;
                    case EncryptionAlgorithm.Aes128:
                    case EncryptionAlgorithm.Aes192:
                    case EncryptionAlgorithm.Aes256:
                        // AES data counts as buffered unless the length is known and is at most 20
                        // bytes. An unknown length (-1) or 21+ bytes gives vendor version 1; a
                        // known length of 0 to 20 bytes gives vendor version 2. The same flag
                        // later decides whether ZipOutStream buffers.
                        isBufferedData = knownStreamLength < 0 || knownStreamLength > 20;
                        // The record stores the real compression method inside the encryption
                        // info, while the outer method is written as 99, not the deflate code.
                        item.SetEncryptionInfo(encryptionAlgorithm, isBufferedData ? 1 : 2, compressionMethod, (CompressionMethod)99);
                        item.PrepareDataAccess();
                        dataStartOffset = _baseStream.Position;
                        destination = new AesEncryptStream(_baseStream, OpenMode.Write, encryptionAlgorithm, PasswordBytes(password), true);
                        break;
                    default:
                        throw new ZipException("Cannot perform operation. Unsupported encryption algorithm.", ArchiveProblemType.InternalError);
                }
            }
            else
            {
                item.PrepareDataAccess();
                dataStartOffset = _baseStream.Position;
                destination = new NoCloseStream(_baseStream, true);
            }

            switch (compressionMethod)
            {
                case CompressionMethod.Deflate:
                case CompressionMethod.EnhancedDeflate:
                    // Skipped while encrypting because the source is the raw, already compressed
                    // data of another archive's entry. Compressing it again would corrupt the
                    // copy.
                    if (!IsEncrypting)
                        destination = new CompressionStream(destination, OpenMode.Write, CompressionFormat.Deflate, compressionMethod, compressionLevel);
                    break;

                case CompressionMethod.NoCompression:
                    break;

                default:
                    throw new ZipException("Invalid compression method.", ArchiveProblemType.InternalError);
            }

            // While encrypting, the CRC is not taken from this stream (the base item's CRC-32 is
            // reused), so CRC calculation is switched off. The last argument keeps the buffering
            // decision made for AES.
            return new ZipOutStream(this, destination, raw, !IsEncrypting && isBufferedData, isBufferedData);
        }

        private void DoWorkAdd(Stream source, long sourceLength, string localMetadataPath, string archivePath, ItemMetadata attr,
            CommitMode commitMode, ZipProgressChangedEventArgs e)
        {
            var compressionLevel = _compressionLevel;
            var compressionMethod = _compressionMethod;
            var encryptionAlgorithm = _encryptionAlgorithm;
            var zip64Mode = (Zip64Usage)Options.Zip64Mode;

            // While encrypting, the compression method is taken from the source entry, since its
            // data is copied as is. The Auto Zip64 mode is deferred because the final size is
            // unknown until the data is written.
            if (IsEncrypting)
            {
                compressionMethod = _encryptedZipContent.CompressionMethod;

                switch ((Zip64Mode)zip64Mode)
                {
                    case Zip64Mode.Always:
                        break;
                    case Zip64Mode.Auto:
                        zip64Mode = Zip64Usage.Deferred;
                        break;
                    case Zip64Mode.Never:
                        // uint.MaxValue - 32 = 4294967263. Source lengths at or above this are
                        // rejected when Zip64 is disallowed.
                        if (sourceLength >= uint.MaxValue - 32)
                            throw new ZipException("Unable to add file without the Zip64 extension (file is too long).", ArchiveProblemType.OperationFailure);
                        break;
                    default:
                        throw new ZipException("Invalid Zip64Mode.", ArchiveProblemType.InternalError);
                }
            }
            else
            {
                // Level 0 always means stored data, whatever CompressionMethod is set.
                if (compressionLevel == 0)
                    compressionMethod = CompressionMethod.NoCompression;

                switch ((Zip64Mode)zip64Mode)
                {
                    case Zip64Mode.Auto:
                        // A stream source (no local path) may report -1 or a partial length, so
                        // the Zip64 decision is deferred until the real size is known.
                        if (localMetadataPath == null)
                        {
                            zip64Mode = Zip64Usage.Deferred;
                        }
                        else
                        {
                            switch (compressionMethod)
                            {
                                case CompressionMethod.NoCompression:
                                    // Stored data is as long as the source, so the limit is
                                    // uint.MaxValue - 32 = 4294967263.
                                    if (sourceLength >= uint.MaxValue - 32)
                                        zip64Mode = Zip64Usage.Required;

                                    break;
                                case CompressionMethod.Deflate:
                                case CompressionMethod.EnhancedDeflate:
                                    // Deflate uses the lower MaxStandardSize limit: 4294508544 -
                                    // 32 = 4294508512.
                                    if (sourceLength >= MaxStandardSize - 32)
                                        zip64Mode = Zip64Usage.Required;

                                    break;
                                default:
                                    throw new ZipException("Invalid compression method.", ArchiveProblemType.InternalError);
                            }
                        }
                        break;

                    case Zip64Mode.Never:
                        switch (compressionMethod)
                        {
                            case CompressionMethod.NoCompression:
                                if (sourceLength >= uint.MaxValue - 32)
                                    throw new ZipException("Unable to add file without the Zip64 extension (file is too long).", ArchiveProblemType.OperationFailure);
                                break;
                            case CompressionMethod.Deflate:
                            case CompressionMethod.EnhancedDeflate:
                                // The same thresholds as the Auto branch apply here, but exceeding
                                // them throws instead of switching to Zip64.
                                if (sourceLength >= MaxStandardSize - 32)
                                    throw new ZipException("Unable to add file without the Zip64 extension (file is too long).", ArchiveProblemType.OperationFailure);
                                break;
                            default:
                                throw new ZipException("Invalid compression method.", ArchiveProblemType.InternalError);
                        }
                        break;

                    case Zip64Mode.Always:
                        break;
                    default:
                        throw new ZipException("Invalid Zip64Mode.", ArchiveProblemType.InternalError);
                }
            }

            // Flags and the version needed are copied from the source entry when encrypting.
            // Otherwise they are derived from the compression method and level.
            ZipGeneralPurposeFlags localMetadataFlags = 0;
            ZipVersion versionNeeded;
            FileAttributes fileAttributes;
            if (IsEncrypting)
            {
                localMetadataFlags = _encryptedZipContent.Flags;
                versionNeeded = _encryptedZipContent.VersionNeeded;
                fileAttributes = (FileAttributes)(int)_encryptedZipContent.ExternalAttributes;
            }
            else
            {
                fileAttributes = localMetadataPath == null ? FileAttributes.Normal : new FileInfo(localMetadataPath).Attributes;
                switch (compressionMethod)
                {
                    case CompressionMethod.NoCompression:
                        versionNeeded = ZipVersion.Default;
                        break;
                    case CompressionMethod.Deflate:
                        localMetadataFlags = GetCompressionMetadataFlags(compressionLevel);
                        versionNeeded = ZipVersion.Deflate;
                        break;
                    case CompressionMethod.EnhancedDeflate:
                        localMetadataFlags = GetCompressionMetadataFlags(compressionLevel);
                        versionNeeded = ZipVersion.EnhancedDeflate;
                        break;
                    default:
                        throw new ZipException("Invalid compression method.", ArchiveProblemType.InternalError);
                }
            }

            ZipFileRecord item = _dir.AddFile(archivePath, zip64Mode, attr, compressionMethod, localMetadataFlags, versionNeeded, fileAttributes);
            long dataStartOffset;
            var destination = GetZipOutStream(item, false, compressionMethod, encryptionAlgorithm, compressionLevel, sourceLength, out dataStartOffset);
            uint crc32;
            try
            {
                CopyData(source, destination, e);

                if (IsEncrypting)
                {
                    // The CRC is copied from the source entry because the bytes written are
                    // compressed data, so a CRC over them would not match the uncompressed
                    // content. An entry that wrote no data gets 0.
                    crc32 = destination.HasData ? _encryptedZipContent.Crc32 : 0u; // use CRC-32 from the base item
                    // The uncompressed length must come from the source entry. _opCurrentBytes
                    // counts only the compressed bytes copied.
                    sourceLength = _encryptedZipContent.Length;
                }
                else
                {
                    crc32 = destination.Crc32;
                    sourceLength = _opCurrentBytes;
                }
            }
            finally
            {
                if (destination != null)
                    destination.Dispose();
            }

            // The compressed length is measured as how far the base stream advanced from
            // dataStartOffset. It therefore includes any encryption header and trailer written by
            // the crypto stream.
            item.SetCrcAndLengths(zip64Mode, crc32, _baseStream.Position - dataStartOffset, sourceLength);

            _dir.CommitFile(item, commitMode);

            _opResult.FilesAffected++;
            _opResult.FilesCompressedLength += item.CompressedLength;
            _opResult.FilesUncompressedLength += item.Length;
        }

        /// <summary>
        /// Maps a compression level to the two deflate option bits. For example, 0–1 sets both
        /// bits, 2–3 sets option 2, 4–7 (the default 6) sets none, and 8–9 sets option 1.
        /// </summary>
        private static ZipGeneralPurposeFlags GetCompressionMetadataFlags(int level)
        {
            ZipGeneralPurposeFlags flags = 0;
            if (level <= 1)
                flags |= ZipGeneralPurposeFlags.CompressionOption1 | ZipGeneralPurposeFlags.CompressionOption2;
            else if (level <= 3)
                flags |= ZipGeneralPurposeFlags.CompressionOption2;
            else if (level <= 7)
                flags = 0;
            else
                flags |= ZipGeneralPurposeFlags.CompressionOption1;
            return flags;
        }

        #endregion

        #region Extract

        /// <summary>Extracts a file from the ZIP archive.</summary>
        /// <param name="archiveFilePath">Path to a file within the ZIP archive.</param>
        /// <param name="targetPath">The path to a file or directory on the local computer's file system.</param>
        [ApiEntry(Tracked = true)]
        public ArchiveOperationResult ExtractFile(string archiveFilePath, string targetPath)
        {
            ValidateExtractFile(archiveFilePath, targetPath);
            return ExtractCore(archiveFilePath, targetPath);
        }

        private ArchiveOperationResult ExtractCore(string archiveFilePath, string targetPath)
        {
            CheckIsBusy();
            try
            {
                targetPath = PathHelper.GetFullPath(targetPath);
                archiveFilePath = GetCorrectPath(archiveFilePath);
                var item = _dir.Entries.Find(archiveFilePath);
                if (item == null)
                    throw new ZipException(string.Format(InvariantCulture, "Could not find a part of the archive path ('{0}').", archiveFilePath), ArchiveProblemType.ItemNotFound, archiveFilePath, targetPath);

                if (item.IsDirectory)
                    throw new InvalidOperationException(string.Format(InvariantCulture, "Cannot extract directory to a file ('{0}'). Use the ZipArchive.Extract method instead.", archiveFilePath));

                if (!item.IsFile)
                    throw new InvalidOperationException(string.Format(InvariantCulture, "Cannot extract item other than file to a file ('{0}').", archiveFilePath));

                // A target path ending in the separator means a directory, so the entry name is
                // appended.
                if (targetPath[targetPath.Length - 1] == Path.DirectorySeparatorChar)
                    targetPath += item.Name;

                return ExtractInternal(item, targetPath);
            }
            finally
            {
                SetIdle();
            }
        }

        private void ValidateExtractFile(string archiveFilePath, string targetPath)
        {
            if (_isDeleted)
                throw new ObjectDisposedException(ObjectName, "ZipArchive object was disposed.");

            if (archiveFilePath == null)
                throw new ArgumentNullException("archiveFilePath", "Path cannot be null.");

            if (archiveFilePath.Trim().Length == 0)
                throw new ArgumentException("Path cannot be empty.", "archiveFilePath");

            if (targetPath == null)
                throw new ArgumentNullException("targetPath", "Path cannot be null.");

            if (targetPath.Trim().Length == 0)
                throw new ArgumentException("Path cannot be empty.", "targetPath");
        }

        /// <summary>Extracts a file from the ZIP archive into a stream.</summary>
        /// <param name="archiveFilePath">Path to a file within the ZIP archive.</param>
        /// <param name="outputStream">The output stream to write data to.</param>
        [ApiEntry(Tracked = true)]
        public ArchiveOperationResult ExtractFile(string archiveFilePath, Stream outputStream)
        {
            ValidateExtractFile(archiveFilePath, outputStream);
            return ExtractCore(archiveFilePath, outputStream);
        }

        private ArchiveOperationResult ExtractCore(string archiveFilePath, Stream outputStream)
        {
            CheckIsBusy();
            try
            {
                archiveFilePath = GetCorrectPath(archiveFilePath);
                var item = _dir.Entries.Find(archiveFilePath);
                if (item == null)
                    throw new ZipException(string.Format(InvariantCulture, "Could not find a part of the archive path ('{0}').", archiveFilePath), ArchiveProblemType.ItemNotFound, archiveFilePath, null);

                if (item.IsDirectory)
                    throw new InvalidOperationException(string.Format(InvariantCulture, "Cannot extract directory to a file ('{0}'). Use the ZipArchive.Extract method instead.", archiveFilePath));

                if (!item.IsFile)
                    throw new InvalidOperationException(string.Format(InvariantCulture, "Cannot extract item other than file to a file ('{0}').", archiveFilePath));

                return ExtractInternal(item, outputStream);
            }
            finally
            {
                SetIdle();
            }
        }

        private void ValidateExtractFile(string archiveFilePath, Stream outputStream)
        {
            if (_isDeleted)
                throw new ObjectDisposedException(ObjectName, "ZipArchive object was disposed.");

            if (archiveFilePath == null)
                throw new ArgumentNullException("archiveFilePath", "Path cannot be null.");

            if (archiveFilePath.Trim().Length == 0)
                throw new ArgumentException("Path cannot be empty.", "archiveFilePath");

            if (outputStream == null)
                throw new ArgumentNullException("outputStream", "Stream cannot be null.");

            if (!outputStream.CanWrite)
                throw new InvalidOperationException("Output stream is not opened for writing.");
        }

        /// <summary>Extracts the entire contents of the ZIP archive to a specified directory.</summary>
        /// <param name="targetDirectoryPath">The path of the directory that will contain the extracted items.</param>
        public ArchiveOperationResult ExtractAll(string targetDirectoryPath)
        {
            return Extract(Options.directoryNameCharAsFirstChar, targetDirectoryPath, SearchMode.Recurse, FileCopyType.Copy, OverwriteMode.ThrowException);
        }

        /// <summary>Extracts the entire contents of the ZIP archive to a specified directory.</summary>
        /// <param name="targetDirectoryPath">The path of the directory that will contain the extracted items.</param>
        /// <param name="defaultActionOnExistingFiles">The action to be performed when a file being extracted already exists within the destination.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This method overload is obsolete. Please use the ExtractAll(string, AlsaVia.FileSystem.FileCopyType, AlsaVia.FileSystem.OverwriteMode) instead.")]
        public ArchiveOperationResult ExtractAll(string targetDirectoryPath, ArchiveActionOnExistingFile defaultActionOnExistingFiles)
        {
            return Extract(Options.directoryNameCharAsFirstChar, targetDirectoryPath, SearchMode.Recurse, FileCopyType.Copy, EnumHelper.ToOverwriteMode(defaultActionOnExistingFiles), true);
        }

        /// <summary>Extracts the entire contents of the ZIP archive to a specified directory.</summary>
        /// <param name="targetDirectoryPath">The path of the directory that will contain the extracted items.</param>
        /// <param name="transferMethod">One of FileCopyType values that determine how files are extracted from the ZIP archive.</param>
        /// <param name="defaultActionOnExistingFiles">The action to be performed when a file being extracted already exists within the destination.</param>
        public ArchiveOperationResult ExtractAll(string targetDirectoryPath, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles)
        {
            return Extract(Options.directoryNameCharAsFirstChar, targetDirectoryPath, SearchMode.Recurse, transferMethod, defaultActionOnExistingFiles);
        }

        /// <summary>Extracts a file or directory item(s) from the ZIP archive.</summary>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, or wildcard string with a mask.</param>
        /// <param name="targetDirectoryPath">The path of the directory that will contain the extracted items.</param>
        public ArchiveOperationResult Extract(string archivePathOrMask, string targetDirectoryPath)
        {
            return Extract(archivePathOrMask, targetDirectoryPath, SearchMode.Recurse, FileCopyType.Copy, OverwriteMode.ThrowException);
        }

        /// <summary>Extracts a collection of items from the ZIP archive.</summary>
        /// <param name="pathCollection">The collection of file or directory paths to be processed.</param>
        /// <param name="targetDirectoryPath">The path of the directory that will contain the extracted items.</param>
        [Obsolete("This method overload is obsolete. Please use the Extract(AlsaVia.FileSystem.TransferFileList, string) instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ArchiveOperationResult Extract(Legacy.FileSet pathCollection, string targetDirectoryPath)
        {
            return Extract(pathCollection, targetDirectoryPath, ArchiveActionOnExistingFile.ThrowException);
        }

        /// <summary>Extracts a collection of items from the ZIP archive.</summary>
        /// <param name="set">The collection of files or wildcard strings to be extracted.</param>
        /// <param name="targetDirectoryPath">The path of the directory that will contain the extracted items.</param>
        public ArchiveOperationResult Extract(TransferFileList set, string targetDirectoryPath)
        {
            return Extract(set, targetDirectoryPath, FileCopyType.Copy, OverwriteMode.ThrowException);
        }

        /// <summary>Extracts a file or directory item(s) from the ZIP archive.</summary>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, or wildcard string with a mask.</param>
        /// <param name="targetDirectoryPath">The path of the directory that will contain the extracted items.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the items within the specified ZIP archive.</param>
        public ArchiveOperationResult Extract(string archivePathOrMask, string targetDirectoryPath, SearchMode mode)
        {
            return Extract(archivePathOrMask, targetDirectoryPath, mode, FileCopyType.Copy, OverwriteMode.ThrowException);
        }

        /// <summary>Extracts a collection of items from the ZIP archive.</summary>
        /// <param name="pathCollection">The collection of file or directory paths to be processed.</param>
        /// <param name="targetDirectoryPath">The path of the directory that will contain the extracted items.</param>
        /// <param name="defaultActionOnExistingFiles">The action to be performed when a file being extracted already exists within the destination.</param>
        [ApiEntry(Tracked = true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This method overload is obsolete. Please use the Extract(AlsaVia.FileSystem.TransferFileList, string, AlsaVia.FileSystem.FileCopyType, AlsaVia.FileSystem.OverwriteMode) instead.")]
        public ArchiveOperationResult Extract(Legacy.FileSet pathCollection, string targetDirectoryPath, ArchiveActionOnExistingFile defaultActionOnExistingFiles)
        {
            ValidateExtract(pathCollection, targetDirectoryPath, FileCopyType.Copy, EnumHelper.ToOverwriteMode(defaultActionOnExistingFiles));
            var set = CreateFileSetEnumerator(pathCollection, ArchiveOperation.Extract);
            return ExtractSet(set, targetDirectoryPath, FileCopyType.Copy, EnumHelper.ToOverwriteMode(defaultActionOnExistingFiles));
        }

        /// <summary>Extracts a file or directory item(s) from the ZIP archive.</summary>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, or wildcard string with a mask.</param>
        /// <param name="targetDirectoryPath">The path of the directory that will contain the extracted items.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the items within the specified ZIP archive.</param>
        /// <param name="defaultActionOnExistingFiles">The action to be performed when a file being extracted already exists within the destination.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This method overload is obsolete. Please use the Extract(string, string, AlsaVia.FileSystem.SearchMode, AlsaVia.FileSystem.FileCopyType, AlsaVia.FileSystem.OverwriteMode) instead.")]
        [ApiEntry(Tracked = true)]
        public ArchiveOperationResult Extract(string archivePathOrMask, string targetDirectoryPath, ArchiveTraversalMode mode, ArchiveActionOnExistingFile defaultActionOnExistingFiles)
        {
            return Extract(archivePathOrMask, targetDirectoryPath, EnumHelper.ToSearchMode(mode), FileCopyType.Copy, EnumHelper.ToOverwriteMode(defaultActionOnExistingFiles), true);
        }

        /// <summary>Extracts a file or directory item(s) from the ZIP archive.</summary>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, or wildcard string with a mask.</param>
        /// <param name="targetDirectoryPath">The path of the directory that will contain the extracted items.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the items within the specified ZIP archive.</param>
        /// <param name="transferMethod">One of FileCopyType values that determine how files are extracted from the ZIP archive.</param>
        /// <param name="defaultActionOnExistingFiles">The action to be performed when a file being extracted already exists within the destination.</param>
        [ApiEntry(Tracked = true)]
        public ArchiveOperationResult Extract(string archivePathOrMask, string targetDirectoryPath, SearchMode mode, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles)
        {
            return Extract(archivePathOrMask, targetDirectoryPath, mode, transferMethod, defaultActionOnExistingFiles, false);
        }

        [ApiEntry(Tracked = true)]
        private ArchiveOperationResult Extract(string archivePathOrMask, string targetDirectoryPath, SearchMode mode, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles, bool fromOldApi)
        {
            ValidateExtract(archivePathOrMask, targetDirectoryPath, mode, transferMethod, defaultActionOnExistingFiles);
            var set = CreateFileSetEnumerator(archivePathOrMask, mode, ArchiveOperation.Extract, fromOldApi);
            return ExtractSet(set, targetDirectoryPath, transferMethod, defaultActionOnExistingFiles);
        }

        /// <summary>Extracts a collection of items from the ZIP archive.</summary>
        /// <param name="set">The collection of files or wildcard strings to be extracted.</param>
        /// <param name="targetDirectoryPath">The path of the directory that will contain the extracted items.</param>
        /// <param name="transferMethod">One of FileCopyType values that determine how files are extracted from the ZIP archive.</param>
        /// <param name="defaultActionOnExistingFiles">The action to be performed when a file being extracted already exists within the destination.</param>
        [ApiEntry(Tracked = true)]
        public ArchiveOperationResult Extract(TransferFileList set, string targetDirectoryPath, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles)
        {
            ValidateExtract(set, targetDirectoryPath, transferMethod, defaultActionOnExistingFiles);
            return ExtractSet(CreateFileSetEnumerator(set), targetDirectoryPath, transferMethod, defaultActionOnExistingFiles);
        }

        private ArchiveOperationResult ExtractSet(FileSetEnumerator set, string targetDirectoryPath, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles)
        {
            CheckIsBusy();
            try
            {
                _opResult = new ArchiveOperationResult();
                var core = new ZipTransferEngine(this);
                core.ProcessOperation(ArchiveOperation.Extract, set, targetDirectoryPath, transferMethod, defaultActionOnExistingFiles);
                return _opResult;
            }
            finally
            {
                SetIdle();
            }
        }

        internal ArchiveOperationResult ExtractInternal(ZipItem archiveItem, string localMetadataPath)
        {
            // The counters reset here because ExtractInternal is also called directly, outside
            // ExtractSet.
            _opResult = new ArchiveOperationResult();
            OnProgressChanged(ArchiveOperation.Extract, ArchiveOperationStep.FileChecking, archiveItem.Path, localMetadataPath, -1L, default(DateTime?), 0);

            var password = FileEncryptionCheck(archiveItem, localMetadataPath);
            // Encrypted items whose password request was skipped are left out of the result and
            // produce no file.
            if (archiveItem.IsEncrypted && password == null)
                return _opResult; // skip file

            FileStream dest;
            try
            {
                // CreateNew is used so that an existing file is never overwritten by a single-file
                // extract. The catch blocks turn that failure into a clearer ZipException.
                dest = System.IO.File.Open(localMetadataPath, FileMode.CreateNew, FileAccess.Write, FileShare.Read); // create file for writing
            }
            catch (UnauthorizedAccessException e)
            {
                var ex = CreateFileExistsException(e, archiveItem.Path, localMetadataPath); // check directory/file exists
                if (ex != null)
                    throw ex;
                throw;
            }
            catch (IOException e)
            {
                var ex = CreateFileExistsException(e, archiveItem.Path, localMetadataPath); // check directory/file exists
                if (ex != null)
                    throw ex;
                throw;
            }

            try
            {
                try
                {
                    DoWorkExtract(archiveItem, dest, localMetadataPath, password);
                }
                finally
                {
                    dest.Close();
                }
            }
            catch (ZipException ze)
            {
                // Files written with a wrong password are always deleted. Other failures delete
                // the partial file only if the option asks for it.
                if (ze.ProblemType == ArchiveProblemType.IncorrectPasswordOrCorruptedData || _options.DeleteUnfinishedFileOnExtractError)
                    TryDeleteInvalidFile(localMetadataPath);
                throw;
            }
            catch (Exception)
            {
                if (_options.DeleteUnfinishedFileOnExtractError)
                    TryDeleteInvalidFile(localMetadataPath);
                throw;
            }

            // Times and attributes are set only after a successful write and close. Otherwise the
            // later write would overwrite the times.
            SetFileAttributes(localMetadataPath, archiveItem);
            return _opResult;
        }

        /// <summary>
        /// Returns null when neither a directory nor a file exists at the path, so the caller
        /// rethrows the original I/O error.
        /// </summary>
        private static ZipException CreateFileExistsException(Exception ex, string archivePath, string localMetadataPath)
        {
            if (Directory.Exists(localMetadataPath))
                return new ZipException(string.Format(InvariantCulture, "Target path refers to a directory but file path was expected ('{0}').", localMetadataPath), ex, ArchiveProblemType.InvalidPath, archivePath, localMetadataPath);

            if (System.IO.File.Exists(localMetadataPath))
                return new ZipException(string.Format(InvariantCulture, "Target file already exists ('{0}').", localMetadataPath), ex, ArchiveProblemType.FileExists, archivePath, localMetadataPath);

            return null;
        }

        internal ArchiveOperationResult ExtractInternal(ZipItem archiveItem, Stream dest)
        {
            _opResult = new ArchiveOperationResult();
            OnProgressChanged(ArchiveOperation.Extract, ArchiveOperationStep.FileChecking, archiveItem.Path, null, -1L, default(DateTime?), 0);

            var password = FileEncryptionCheck(archiveItem, null);
            if (archiveItem.IsEncrypted && password == null)
                return _opResult; // skip file

            DoWorkExtract(archiveItem, dest, null, password);
            return _opResult;
        }

        private void DoWorkExtract(ZipItem archiveItem, Stream dest, string localMetadataPath, string password)
        {
            OnProgressChanged(ArchiveOperation.Extract, ArchiveOperationStep.FileProcessing, archiveItem.Path, localMetadataPath, archiveItem.Length, archiveItem.LastWriteTime, 0);

            var step = ArchiveOperationStep.FileProcessingFailed;
            ZipException error = null;
            try
            {
                ExtractData(archiveItem, dest, localMetadataPath, password, ZipProgressChangedEventArgs.Create(ArchiveOperation.Extract, archiveItem.Path, localMetadataPath, archiveItem.Length, archiveItem.LastWriteTime));
                step = ArchiveOperationStep.FileProcessed;
            }
            catch (ZipException e2)
            {
                error = e2;
            }
            finally
            {
                OnProgressChanged(ArchiveOperation.Extract, step, archiveItem.Path, localMetadataPath, archiveItem.Length, archiveItem.LastWriteTime, _opCurrentBytes);
            }
            if (error != null)
                throw new ZipException(error.Message, error);
        }

        internal ArchiveOperationResult ExtractItem(ZipItem zipitem, string destinationDirectory, SearchMode mode, OverwriteMode defaultActionOnExistingFiles)
        {
            _opResult = new ArchiveOperationResult();

            var core = new ZipTransferEngine(this);
            core.ExtractItem(zipitem, destinationDirectory, mode, defaultActionOnExistingFiles);
            return _opResult;
        }

        internal long ExtractToFile(ZipItem zipitem, string localMetadataPath, ZipProgressChangedEventArgs e)
        {
            var password = FileEncryptionCheck(zipitem, localMetadataPath);
            if (zipitem.IsEncrypted && password == null)
                return 0L;

            try
            {
                // Unlike ExtractInternal, this path uses FileMode.Create and overwrites an
                // existing file. Collision handling is left to the caller.
                using (var target = System.IO.File.Open(localMetadataPath, FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    ExtractData(zipitem, target, localMetadataPath, password, e);
                }
            }
            catch (ZipException ex)
            {
                if (ex.ProblemType == ArchiveProblemType.IncorrectPasswordOrCorruptedData || _options.DeleteUnfinishedFileOnExtractError)
                    TryDeleteInvalidFile(localMetadataPath); // extract failed -> delete the incomplete file
                throw;
            }
            catch (Exception)
            {
                if (_options.DeleteUnfinishedFileOnExtractError)
                    TryDeleteInvalidFile(localMetadataPath);
                throw;
            }

            SetFileAttributes(localMetadataPath, zipitem);
            // Returns the uncompressed byte count, or 0 when the file was skipped.
            return _opCurrentBytes;
        }

        private string FileEncryptionCheck(ZipItem zipitem, string localMetadataPath)
        {
            var pwd = _currentPassword;
            // The password is requested only for encrypted items with no password set. A null
            // result means skip.
            if (zipitem.IsEncrypted && pwd == null)
                pwd = OnPasswordRequired(null, zipitem.Path, localMetadataPath, false);

            return pwd;
        }

        /// <summary>
        /// Cleanup failures are ignored so that the original extraction error is the one
        /// propagated.
        /// </summary>
        private void TryDeleteInvalidFile(string localMetadataPath)
        {
            // extract failed -> delete the incomplete file
            try { System.IO.File.Delete(localMetadataPath); }
            catch (UnauthorizedAccessException) { } // ignore errors -> rethrow original error
            catch (IOException) { }
        }

        internal string GetDestinationLinkTarget(ZipItem zipitem)
        {
            if (!zipitem.IsLink)
                throw new ZipException("Cannot perform operation. Item is not a link.", ArchiveProblemType.InternalError);

            // Returns null for encrypted links, or when the record cannot be extracted, so no
            // password prompt happens here.
            if (zipitem.IsEncrypted || !zipitem.InternalItem.CanExtract(true))
                return null;

            CheckIsBusy("Cannot retrieve link target because another operation is pending.");

            try
            {
                long baseStreamOffset;
                using (var src = DoWorkExtractCore(zipitem, null, null, false, true, out baseStreamOffset))
                {
                    // The capacity comes from the item length. Math.Max guards against a negative
                    // value from the int cast of lengths above int.MaxValue.
                    using (var dest = new MemoryStream(Math.Max(0, (int)zipitem.Length)))
                    {
                        StreamHelper.CopyAll(src, dest);
                        // GetBuffer can be longer than the written data, so only dest.Length bytes
                        // are decoded.
                        return zipitem.InternalItem.TextEncoding.GetString(dest.GetBuffer(), 0, (int)dest.Length);
                    }
                }
            }
            catch (ZipException) { } // ignore read errors
            catch (IOException) { }
            finally
            {
                SetIdle();
            }

            return null;
        }

        internal ZipInStream DoWorkExtractCore(ZipItem zipitem, string localMetadataPath, string password, bool verify, out long baseStreamOffset)
        {
            return DoWorkExtractCore(zipitem, localMetadataPath, password, verify, false, out baseStreamOffset);
        }

        private ZipInStream DoWorkExtractCore(ZipItem zipitem, string localMetadataPath, string password, bool verify, bool saveLinkToDestination, out long baseStreamOffset)
        {
            if (!zipitem.InternalItem.CanExtract(saveLinkToDestination))
                throw new ZipException("File cannot be extracted because unsupported feature was used while compressing the file.", ArchiveProblemType.UnsupportedFeature, zipitem.Path, localMetadataPath);

            Stream destination;
            var allowReadingBeyondCompressedDataStream = true;

            // The record prepares the read position. The offset after it marks where the
            // compressed data starts, and ExtractData checks consumption against it.
            zipitem.InternalItem.PrepareDataAccess();
            baseStreamOffset = _baseStream.Position;

            if (zipitem.IsEncrypted)
            {
                try
                {
                    switch (zipitem.EncryptionAlgorithm)
                    {
                        case EncryptionAlgorithm.Zip20:
                            {
                                // When flag bit 0x0008 is set, the CRC is not known at header
                                // time, so the check value comes from the DOS write time shifted
                                // into the high 16 bits. Otherwise the stored CRC-32 is used. The
                                // write side always passes the shifted time.
                                uint fileInfoCrc32 = (((ushort)zipitem.InternalItem.Flags & 0x0008) != 0) ? zipitem.InternalItem.DosLastWriteTime << 16 : zipitem.InternalItem.Crc32;
                                destination = new ZipCryptoDecryptStream(_baseStream, OpenMode.Read, PasswordBytes(password), zipitem.CompressedLength, fileInfoCrc32, true);
                                break;
                            }

                        case EncryptionAlgorithm.Aes128:
                        case EncryptionAlgorithm.Aes192:
                        case EncryptionAlgorithm.Aes256:
                            // Only vendor version 1 entries may read past the compressed data.
                            // This mirrors the write side, where short AES payloads are stored as
                            // version 2.
                            allowReadingBeyondCompressedDataStream = zipitem.InternalItem.ExtraFields.Aes.VendorVersion == 1;
                            destination = new AesDecryptStream(_baseStream, OpenMode.Read, zipitem.EncryptionAlgorithm, PasswordBytes(password),
                                zipitem.CompressedLength, true);
                            break;

                        default:
                            throw new ZipException("Cannot perform operation. Unsupported encryption algorithm.", ArchiveProblemType.InternalError);
                    }
                }
                catch (System.Security.Cryptography.CryptographicException e)
                {
                    throw CreateReadException("Specified password is incorrect or encrypted data is corrupted.", e, zipitem, localMetadataPath);
                }
            }
            else
            {
                // The read is bounded to the compressed length so the decompressor cannot run into
                // the next entry's header.
                destination = new BoundedReadStream(_baseStream, zipitem.CompressedLength, true);
            }

            switch (zipitem.CompressionMethod)
            {
                case CompressionMethod.Deflate:
                case CompressionMethod.EnhancedDeflate:
                    destination = new DecompressionStream(destination, OpenMode.Read, CompressionFormat.Deflate, zipitem.CompressionMethod);
                    break;
                case CompressionMethod.NoCompression:
                    break;
                default:
                    throw new ZipException("Cannot perform operation. Unsupported compression method.", ArchiveProblemType.InternalError);
            }

            return new ZipInStream(this, destination, verify, allowReadingBeyondCompressedDataStream, zipitem, localMetadataPath);
        }

        private Stream GetDestinationRawStream(ZipFileRecord fileInfo)
        {
            // Returns only the raw compressed bytes, with no decryption or decompression.
            fileInfo.PrepareDataAccess();
            return new BoundedReadStream(_baseStream, fileInfo.CompressedLength, true);
        }

        internal static ZipException CreateReadException(string errorMessage, Exception ex, ZipItem zipitem, string localMetadataPath)
        {
            // For encrypted items the given message is replaced, because a wrong password and
            // corrupted data cannot be told apart.
            if (zipitem.IsEncrypted)
                return new ZipException("Specified password is incorrect or encrypted data is corrupted.", ex, ArchiveProblemType.IncorrectPasswordOrCorruptedData, zipitem.Path, localMetadataPath);

            // Unencrypted failures are reported as a corrupted archive, with the specific reason
            // in an inner ZipException.
            return new ZipException("Invalid or corrupted ZIP archive.", new ZipException(errorMessage, ex, ArchiveProblemType.CorruptedArchive, zipitem.Path, localMetadataPath));
        }

        private void ExtractData(ZipItem zipitem, Stream destination, string localMetadataPath, string password, ZipProgressChangedEventArgs e)
        {
            // Retries are allowed only for encrypted items. Each failure of a checked kind asks
            // PasswordRequired for a new password, up to MaxPasswordRetryCount times.
            var retry = zipitem.IsEncrypted ? Options.MaxPasswordRetryCount : 0;
            for (; ; )
            {
                try
                {
                    long baseStreamOffset;
                    using (var src = DoWorkExtractCore(zipitem, localMetadataPath, password, false, out baseStreamOffset))
                    {
                        CopyData(src, destination, e);
                    }

                    // Both checks must pass: all compressed bytes consumed, and the produced byte
                    // count equal to the recorded length. Otherwise the data is reported as
                    // corrupted, or as a wrong password if the item is encrypted.
                    if (_baseStream.Position - baseStreamOffset != zipitem.CompressedLength)
                        throw CreateReadException("Compressed data doesn't end properly or compressed length is invalid.", null, zipitem, localMetadataPath);

                    if (_opCurrentBytes != zipitem.Length)
                        throw CreateReadException("Compressed data doesn't end properly or compressed length is invalid.", null, zipitem, localMetadataPath);
                }
                catch (ZipException e2)
                {
                    if (retry > 0)
                    {
                        if (e2.ProblemType == ArchiveProblemType.CorruptedArchive || e2.ProblemType == ArchiveProblemType.CrcCheckFailed || e2.ProblemType == ArchiveProblemType.IncorrectPasswordOrCorruptedData)
                        {
                            password = OnPasswordRequired(e2, zipitem.Path, localMetadataPath, false);
                            // A null password means the handler chose to skip the file. The result
                            // counters are not updated in that case.
                            if (password == null)
                                return; // skip
                            retry--;
                            continue;
                        }
                    }
                    throw;
                }
                break;
            }

            _opResult.FilesAffected++;
            _opResult.FilesCompressedLength += zipitem.InternalItem.CompressedLength;
            _opResult.FilesUncompressedLength += zipitem.InternalItem.Length;
        }

        /// <summary>
        /// The whole source is checked first, so no partial output is created when any item is
        /// already encrypted.
        /// </summary>
        private void EncryptCore(string encryptedZipFile)
        {
            for (int i = 0; i < _dir.Entries.Count; i++)
            {
                if (_dir.Entries[i].IsEncrypted)
                    throw new InvalidOperationException("One or more items already encrypted.");
            }

            // CreateNew makes the call fail if the target file already exists.
            using (var dest = new ZipArchive(encryptedZipFile, ArchiveOpenMode.CreateNew, ArchiveAccessMode.ReadWrite))
            {
                dest.Password = Password;
                dest.EncryptionAlgorithm = EncryptionAlgorithm;
                dest.Options.Zip64Mode = Options.Zip64Mode;
                // Delayed mode keeps each added entry uncommitted until the single Save at the
                // end.
                dest.SaveMode = ArchiveSaveMode.Delayed;

                for (int i = 0; i < _dir.Entries.Count; i++)
                {
                    var item = _dir.Entries[i];
                    if (item.IsFile)
                    {
                        // Setting this switches the destination's add path into raw-copy mode for
                        // this one item.
                        dest._encryptedZipContent = item;
                        // The raw compressed bytes of the entry are passed, not decompressed data.
                        // Attributes and CRC come from _encryptedZipContent.
                        dest.AddFile(GetDestinationRawStream(item), item.Path);
                    }
                }
                dest.Save();
            }
        }

        #endregion

        #region Get
        /// <summary>
        /// Lists all items within the ZIP archive.
        /// </summary>
        /// <returns>Returns the collection of items.</returns>
        /// <exception cref="ObjectDisposedException">Cannot access disposed object.</exception>
        /// <exception cref="InvalidOperationException">Another operation is already being performed.</exception>
        /// <exception cref="ZipException"><see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <seealso cref="ZipArchiveOptions.GetItemsMode"/>
        /// <seealso cref="ZipArchiveOptions.MaxNumberOfItemsPerDirectory"/>
        [ApiEntry(Tracked = true)]
        public ZipItemCollection GetItems()
        {
            return GetItems((string)null, SearchMode.Recurse, ArchiveItemTypes.All);
        }

        /// <summary>
        /// Lists all items within the ZIP archive.
        /// </summary>
        /// <returns>Returns the collection a ZIP archive items.</returns>
        /// <exception cref="ArgumentOutOfRangeException">The <paramref name="mode"/> is not one of the TraversalMode values.</exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// Path (<paramref name="archivePathOrMask"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archivePathOrMask"/>) contains an illegal use of wildcard character (asterisk and/or question mark).
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Ambiguous usage of path and mode.
        /// </para>
        /// </exception>
        /// <exception cref="ObjectDisposedException">Cannot access object that was disposed.</exception>
        /// <exception cref="InvalidOperationException">Another operation is already being performed.</exception>
        /// <exception cref="ZipException"><see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <remarks>
        /// The <paramref name="mode"/> argument specifies how to enumerate the items within the specified ZIP archive (see <see cref="SearchMode"/> enumeration).
        /// </remarks>
        /// <seealso cref="ZipArchiveOptions.GetItemsMode"/>
        /// <seealso cref="ZipArchiveOptions.MaxNumberOfItemsPerDirectory"/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This method overload is obsolete. Please use the GetItems(string, AlsaVia.FileSystem.SearchMode) instead.")]
        public ZipItemCollection GetItems(string archivePathOrMask, ArchiveTraversalMode mode)
        {
            return GetItems(archivePathOrMask, mode, ArchiveItemTypes.All);
        }

        /// <summary>
        /// Lists all items within the ZIP archive.
        /// </summary>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, path to a directory that contains wildcard characters, or null to specify the root directory.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the items within the specified ZIP archive.</param>
        /// <param name="types">One of the ArchiveItemTypes value that determines how to filter items within the specified ZIP archive.</param>
        /// <returns>Returns the collection of items.</returns>
        /// <exception cref="ArgumentOutOfRangeException">The <paramref name="mode"/> is not one of the TraversalMode values.</exception>
        /// <exception cref="ObjectDisposedException">Cannot access disposed object.</exception>
        /// <exception cref="InvalidOperationException">Another operation is already being performed.</exception>
        /// <exception cref="ZipException">See <see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <seealso cref="ZipArchiveOptions.GetItemsMode"/>
        /// <seealso cref="ZipArchiveOptions.MaxNumberOfItemsPerDirectory"/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ApiEntry(Tracked = true)]
        [Obsolete("This method overload is obsolete. Please use the GetItems(string, AlsaVia.FileSystem.SearchMode, AlsaVia.IO.Compression.ArchiveItemTypes) instead.")]
        public ZipItemCollection GetItems(string archivePathOrMask, ArchiveTraversalMode mode, ArchiveItemTypes types)
        {
            ValidateGetItems(archivePathOrMask, EnumHelper.ToSearchMode(mode), types);
            if (archivePathOrMask == null)
                archivePathOrMask = _options.directoryNameCharAsFirstChar;

            return GetItemsCore(CreateFileSetEnumerator(archivePathOrMask, EnumHelper.ToSearchMode(mode), ArchiveOperation.GetItems, true), types);
        }

        /// <summary>
        /// Lists all items within the ZIP archive.
        /// </summary>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, path to a directory that contains wildcard characters, or null to specify the root directory.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the items within the specified ZIP archive.</param>
        /// <returns>Returns the collection of items.</returns>
        /// <exception cref="ArgumentOutOfRangeException">The <paramref name="mode"/> is not one of the TraversalMode values.</exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// Path (<paramref name="archivePathOrMask"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archivePathOrMask"/>) contains an illegal use of wildcard character (asterisk and/or question mark).
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Ambiguous usage of path and mode.
        /// </para>
        /// </exception>
        /// <exception cref="ObjectDisposedException">Cannot access disposed object.</exception>
        /// <exception cref="InvalidOperationException">Another operation is already being performed.</exception>
        /// <exception cref="ZipException">See <see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <seealso cref="ZipArchiveOptions.GetItemsMode"/>
        /// <seealso cref="ZipArchiveOptions.MaxNumberOfItemsPerDirectory"/>
        public ZipItemCollection GetItems(string archivePathOrMask, SearchMode mode)
        {
            return GetItems(archivePathOrMask, mode, ArchiveItemTypes.All);
        }

        /// <summary>
        /// Lists all items within the ZIP archive.
        /// </summary>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, path to a directory that contains wildcard characters, or null to specify the root directory.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the items within the specified ZIP archive.</param>
        /// <param name="types">One of the ArchiveItemTypes value that determines how to filter items within the specified ZIP archive.</param>
        /// <returns>Returns the collection of items.</returns>
        /// <exception cref="ArgumentOutOfRangeException">The <paramref name="mode"/> is not one of the TraversalMode values.</exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// Path (<paramref name="archivePathOrMask"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archivePathOrMask"/>) contains an illegal use of wildcard character (asterisk and/or question mark).
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Ambiguous usage of path and mode.
        /// </para>
        /// </exception>
        /// <exception cref="ObjectDisposedException">Cannot access disposed object.</exception>
        /// <exception cref="InvalidOperationException">Another operation is already being performed.</exception>
        /// <exception cref="ZipException">See <see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <remarks>
        /// When an item is found, filtering phase is performed; the item is passed to output collection only if the type of item
        /// matches the specified value (single type or logical ORed types).
        /// </remarks>
        /// <seealso cref="ZipArchiveOptions.GetItemsMode"/>
        /// <seealso cref="ZipArchiveOptions.MaxNumberOfItemsPerDirectory"/>
        [ApiEntry(Tracked = true)]
        public ZipItemCollection GetItems(string archivePathOrMask, SearchMode mode, ArchiveItemTypes types)
        {
            ValidateGetItems(archivePathOrMask, mode, types);
            if (archivePathOrMask == null)
                archivePathOrMask = _options.directoryNameCharAsFirstChar;

            return GetItemsCore(CreateFileSetEnumerator(archivePathOrMask, mode, ArchiveOperation.GetItems, false), types);
        }

        /// <summary>
        /// Lists all items within the ZIP archive.
        /// </summary>
        /// <param name="set">The collection of files or wildcard strings to list.</param>
        /// <returns>Returns the collection of items.</returns>
        /// <exception cref="ArgumentNullException">Set (<paramref name="set"/>) cannot be null.</exception>
        /// <exception cref="ObjectDisposedException">Cannot access object that was disposed.</exception>
        /// <exception cref="InvalidOperationException">Another operation is already being performed.</exception>
        /// <exception cref="ZipException"><see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <seealso cref="ZipArchiveOptions.GetItemsMode"/>
        /// <seealso cref="ZipArchiveOptions.MaxNumberOfItemsPerDirectory"/>
        public ZipItemCollection GetItems(TransferFileList set)
        {
            return GetItems(set, ArchiveItemTypes.All);
        }

        /// <summary>
        /// Lists all items within the ZIP archive.
        /// </summary>
        /// <param name="set">The collection of files or wildcard strings to list.</param>
        /// <param name="types">One of the ArchiveItemTypes value that determines how to filter items within the specified ZIP archive.</param>
        /// <returns>Returns the collection of items.</returns>
        /// <exception cref="ArgumentNullException">Set (<paramref name="set"/>) cannot be null.</exception>
        /// <exception cref="ObjectDisposedException">Cannot access object that was disposed.</exception>
        /// <exception cref="InvalidOperationException">Another operation is already being performed.</exception>
        /// <exception cref="ZipException">See <see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <seealso cref="ZipArchiveOptions.GetItemsMode"/>
        /// <seealso cref="ZipArchiveOptions.MaxNumberOfItemsPerDirectory"/>
        [ApiEntry(Tracked = true)]
        public ZipItemCollection GetItems(TransferFileList set, ArchiveItemTypes types)
        {
            ValidateGetItems(set, types);

            return GetItemsCore(CreateFileSetEnumerator(set), types);
        }

        private ZipItemCollection GetItemsCore(FileSetEnumerator headers, ArchiveItemTypes types)
        {
            CheckIsBusy();
            try
            {
                var core = new ZipTransferEngine(this);
                return core.GetItems(headers, types);
            }
            finally
            {
                SetIdle();
            }
        }

        /// <summary>
        /// The path is normalized before the entries are queried, so callers may pass unprefixed
        /// paths.
        /// </summary>
        internal ZipItemCollection GetItemsInDirectory(string archivePath)
        {
            var path = GetCorrectPath(archivePath);
            return _dir.Entries.GetItems(path);
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Flushes the ZIP archive unwritten data and releases any resources associated with the ZIP archive.
        /// </summary>
        /// <param name="action">One of the ArchiveSaveAction values that specifies whether to shrink the ZIP archive before it is closed.</param>
        /// <seealso cref="Dispose(bool)"/>
        public void Close(ArchiveSaveAction action)
        {
            Check.ValidateEnum(action, "action");

            try
            {
                switch (action)
                {
                    case ArchiveSaveAction.Auto:
                        var core = _dir;
                        // Auto shrinks only writable archives that are modified or that the
                        // directory reports as needing a shrink.
                        if (!_isReadOnly && core != null && (core.Layout == ArchiveLayout.NeedsShrink || core.Entries.IsModified))
                            ShrinkCore();
                        break;

                    case ArchiveSaveAction.Shrink:
                        ShrinkCore();
                        break;

                    case ArchiveSaveAction.None:
                        // Changes not saved are dropped: the file ends again at the end record last written.
                        if (!_isDeleted && _dir != null && !_dir.Entries.IsCommitted)
                            _baseStream.SetLength(_dir.CommittedEnd);
                        break;

                    default:
                        throw new ZipException("Invalid ArchiveSaveAction.", ArchiveProblemType.InternalError);
                }
            }
            finally
            {
                // Disposal runs even when the shrink throws, so the stream is always released.
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        private void ShrinkCore()
        {
            if (_isReadOnly)
                throw new InvalidOperationException("Cannot save the ZIP archive because it is not open for writing.");

            // After disposal, shrinking before close does nothing.
            if (_isDeleted)
                return;

            CheckIsBusy("Cannot perform Shrink before closing the archive, because another operation is pending.");
            try
            {
                if (_dir != null)
                    _dir.Shrink(ArchiveOperation.Close, CommitMode.Normal);
            }
            finally
            {
                SetIdle();
            }
        }

        /// <summary>
        /// Releases the unmanaged resources used by the ZipArchive, and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        /// <seealso cref="Close(ArchiveSaveAction)"/>
        protected virtual void Dispose(bool disposing)
        {
            lock (_lockObject)
            {
                if (_isDeleted)
                    return;

                _isDeleted = true;
                if (disposing)
                {
                    // The base stream is closed even while an operation is running. Cleanup of the
                    // directory is what waits.
                    _baseStream.Close();

                    // While an operation is running, the directory is not disposed here. SetIdle
                    // completes the disposal when that operation ends.
                    if (!_isIdle)
                        DisposeResources();
                }
            }
        }

        void IDisposable.Dispose()
        {
            // IDisposable closes without saving. Pending delayed changes are dropped unless
            // Close(Auto) or Save was called.
            Close(ArchiveSaveAction.None);
        }

        #endregion

        #region Static

        /// <summary>
        /// Encrypts a ZIP archive.
        /// </summary>
        /// <param name="zipFileToEncrypt">The ZIP archive to encrypt.</param>
        /// <param name="encryptedZipFile">The resulting ZIP archive.</param>
        /// <param name="password">The password to be used for encryption.</param>
        /// <param name="algorithm">The encryption algorithm to use.</param>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// Path (<paramref name="zipFileToEncrypt"/>, <paramref name="encryptedZipFile"/>) cannot be null.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Password (<paramref name="password"/>) cannot be null.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// Password (<paramref name="password"/>) cannot be empty.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="zipFileToEncrypt"/>, <paramref name="encryptedZipFile"/>) cannot be an empty string.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">The <paramref name="algorithm"/> is not one of the EncryptionAlgorithm values.</exception>
        /// <exception cref="System.Security.Cryptography.CryptographicException"><see cref="System.Security.Cryptography.CryptographicException"/> class for more information about errors that can occur.</exception>
        /// <exception cref="NotSupportedException">See exception list.</exception>
        /// <exception cref="UnauthorizedAccessException">See exception list.</exception>
        /// <exception cref="FileNotFoundException">See exception list.</exception>
        /// <exception cref="IOException">See exception list.</exception>
        /// <exception cref="ZipException"><see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <remarks>
        /// <para>
        /// The <paramref name="zipFileToEncrypt"/> and <paramref name="encryptedZipFile"/> arguments specify paths to desired ZIP archives.
        /// File at <paramref name="encryptedZipFile"/> location must not exist.
        /// </para>
        /// <para>
        /// The <paramref name="algorithm"/> argument must not be set to <see cref="EncryptionAlgorithm.Unknown"/> or <see cref="EncryptionAlgorithm.None"/>.
        /// </para>
        /// </remarks>
        /// <seealso cref="Add(string,string)"/>
        /// <seealso cref="EncryptionAlgorithm"/>
        public static void Encrypt(string zipFileToEncrypt, string encryptedZipFile, string password, EncryptionAlgorithm algorithm)
        {
            if (zipFileToEncrypt == null)
                throw new ArgumentNullException("zipFileToEncrypt", "Path cannot be null.");

            if (zipFileToEncrypt.Trim().Length == 0)
                throw new ArgumentException("Path cannot be empty.", "zipFileToEncrypt");

            if (encryptedZipFile == null)
                throw new ArgumentNullException("encryptedZipFile", "Path cannot be null.");

            if (encryptedZipFile.Trim().Length == 0)
                throw new ArgumentException("Path cannot be empty.", "encryptedZipFile");

            if (password == null)
                throw new ArgumentNullException("password", "Password cannot be null.");

            if (password.Length == 0)
                throw new ArgumentException("Password cannot be empty.", "password");

            ValidateEncryptionAlgorithm(algorithm, "algorithm", false);

            using (var zip = new ZipArchive(zipFileToEncrypt, ArchiveOpenMode.Open, ArchiveAccessMode.Read))
            {
                zip.Password = password;
                zip.EncryptionAlgorithm = algorithm;
                // Set to Immediate on a read-only source archive. The source is only read from
                // here.
                zip.SaveMode = ArchiveSaveMode.Immediate;

                zip.EncryptCore(encryptedZipFile);
            }
        }

        /// <summary>
        /// Creates a directory within a ZIP archive.
        /// </summary>
        /// <param name="zipFilePath">The path of the ZIP archive where the directory will be created.</param>
        /// <param name="archiveDirectoryPath">The path to a directory within the ZIP archive to create.</param>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>) cannot be null.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archiveDirectoryPath"/>) cannot be null.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archiveDirectoryPath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archiveDirectoryPath"/>) contains illegal characters.
        /// </para>
        /// </exception>
        /// <exception cref="NotSupportedException">See exception list.</exception>
        /// <exception cref="UnauthorizedAccessException">See exception list.</exception>
        /// <exception cref="FileNotFoundException">See exception list.</exception>
        /// <exception cref="IOException">See exception list.</exception>
        /// <exception cref="ZipException"><see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <seealso cref="CreateDirectory(string)"/>
        public static void CreateDirectory(string zipFilePath, string archiveDirectoryPath)
        {
            if (zipFilePath == null)
                throw new ArgumentNullException("zipFilePath", "Path cannot be null.");

            if (zipFilePath.Trim().Length == 0)
                throw new ArgumentException("Path cannot be empty.", "zipFilePath");

            if (archiveDirectoryPath == null)
                throw new ArgumentNullException("archiveDirectoryPath", "Path cannot be null.");

            if (archiveDirectoryPath.Trim().Length == 0)
                throw new ArgumentException("Path cannot be empty.", "archiveDirectoryPath");

            if (archiveDirectoryPath.IndexOfAny(PathHelper.InvalidPathChars) >= 0)
                throw new ArgumentException("Illegal characters in path.", "archiveDirectoryPath");

            using (var zip = new ZipArchive(zipFilePath, ArchiveOpenMode.Open, ArchiveAccessMode.ReadWrite))
            {
                zip.CreateDirectory(archiveDirectoryPath);
            }
        }

        /// <summary>
        /// Deletes a file or directory within a ZIP archive.
        /// </summary>
        /// <param name="zipFilePath">The path of the ZIP archive where the file or directory will be deleted.</param>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, or wildcard string with a mask.</param>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>, <paramref name="archivePathOrMask"/>) cannot be null.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archivePathOrMask"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archivePathOrMask"/>) contains an illegal use of wildcard character (asterisk and/or question mark), or contains illegal characters.
        /// </para>
        /// </exception>
        /// <exception cref="NotSupportedException">See exception list.</exception>
        /// <exception cref="UnauthorizedAccessException">See exception list.</exception>
        /// <exception cref="FileNotFoundException">See exception list.</exception>
        /// <exception cref="IOException">See exception list.</exception>
        /// <exception cref="ZipException"><see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <remarks>
        /// This method deletes a file or a directory within the specified ZIP archive. The path must refer to the item within the ZIP archive, not to the
        /// operating system. If the path refers to a directory, the directory will be removed along with all its files and subdirectories.
        /// </remarks>
        /// <seealso cref="ArchiveOperationResult"/>
        public static ArchiveOperationResult Delete(string zipFilePath, string archivePathOrMask)
        {
            return Delete(zipFilePath, archivePathOrMask, SearchMode.Single, ArchiveSaveAction.Auto);
        }

        /// <summary>
        /// Deletes a file or directory within a ZIP archive.
        /// </summary>
        /// <param name="zipFilePath">The path of the ZIP archive where the file or directory will be deleted.</param>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, path to a directory that contains wildcard characters (recursively searched), or wildcard string with a mask.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the items within the specified ZIP archive.</param> 
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>, <paramref name="archivePathOrMask"/>) cannot be null.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">The <paramref name="mode"/> is not one of the TraversalMode values.</exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archivePathOrMask"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archivePathOrMask"/>) contains an illegal use of wildcard character (asterisk and/or question mark), or contains illegal characters.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Ambiguous usage of path and mode.
        /// </para>
        /// </exception>
        /// <exception cref="NotSupportedException">See exception list.</exception>
        /// <exception cref="UnauthorizedAccessException">See exception list.</exception>
        /// <exception cref="FileNotFoundException">See exception list.</exception>
        /// <exception cref="IOException">See exception list.</exception>
        /// <exception cref="ZipException"><see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <remarks>
        /// This method deletes a file or directory item(s) within the specified ZIP archive. First, each wildcard string within <paramref name="archivePathOrMask"/> is
        /// parsed; each wildcard string specifies a part of the directory path within the ZIP archive (so the wildcard string consist of directory names, optionally
        /// with a wildcard character). Once the directory to be searched is found within the ZIP archive, the search phase begins. Finally, when the file or
        /// directory item is found within that directory, the deletion phase is performed. The item will be removed along with all its files and subdirectories.
        /// </remarks>
        /// <seealso cref="ArchiveOperationResult"/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This method overload is obsolete. Please use the Delete(string, string, AlsaVia.FileSystem.SearchMode) instead.")]
        public static ArchiveOperationResult Delete(string zipFilePath, string archivePathOrMask, ArchiveTraversalMode mode)
        {
            return Delete(zipFilePath, archivePathOrMask, mode, ArchiveSaveAction.Auto);
        }

        /// <summary>
        /// Deletes a file or directory within a ZIP archive.
        /// </summary>
        /// <param name="zipFilePath">The path of the ZIP archive where the file or directory will be deleted.</param>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, path to a directory that contains wildcard characters (recursively searched), or wildcard string with a mask.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the items within the specified ZIP archive.</param> 
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>, <paramref name="archivePathOrMask"/>) cannot be null.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">The <paramref name="mode"/> is not one of the TraversalMode values.</exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archivePathOrMask"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archivePathOrMask"/>) contains an illegal use of wildcard character (asterisk and/or question mark), or contains illegal characters.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Ambiguous usage of path and mode.
        /// </para>
        /// </exception>
        /// <exception cref="NotSupportedException">See exception list.</exception>
        /// <exception cref="UnauthorizedAccessException">See exception list.</exception>
        /// <exception cref="FileNotFoundException">See exception list.</exception>
        /// <exception cref="IOException">See exception list.</exception>
        /// <exception cref="ZipException"><see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <remarks>
        /// This method deletes a file or directory item(s) within the specified ZIP archive. First, each wildcard string within <paramref name="archivePathOrMask"/> is
        /// parsed; each wildcard string specifies a part of the directory path within the ZIP archive (so the wildcard string consist of directory names, optionally
        /// with a wildcard character). Once the directory to be searched is found within the ZIP archive, the search phase begins. Finally, when the file or
        /// directory item is found within that directory, the deletion phase is performed. The item will be removed along with all its files and subdirectories.
        /// <para>
        /// The <paramref name="mode"/> argument specifies how to search the item(s) within the specified ZIP archive.
        /// </para>
        /// </remarks>
        /// <seealso cref="ArchiveOperationResult"/>
        public static ArchiveOperationResult Delete(string zipFilePath, string archivePathOrMask, SearchMode mode)
        {
            return Delete(zipFilePath, archivePathOrMask, mode, ArchiveSaveAction.Auto);
        }

        /// <summary>
        /// Deletes a file or directory within a ZIP archive.
        /// </summary>
        /// <param name="zipFilePath">The path of the ZIP archive where the file or directory will be deleted.</param>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, or wildcard string with a mask.</param>
        /// <param name="action">One of the ArchiveSaveAction values that specifies whether to perform save operation immediately after this operation is completed.</param>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>, <paramref name="archivePathOrMask"/>) cannot be null.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">The <paramref name="action"/> is not one of the ArchiveSaveAction values.</exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archivePathOrMask"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archivePathOrMask"/>) contains an illegal use of wildcard character (asterisk and/or question mark), or contains illegal characters.
        /// </para>
        /// </exception>
        /// <exception cref="NotSupportedException">See exception list.</exception>
        /// <exception cref="UnauthorizedAccessException">See exception list.</exception>
        /// <exception cref="FileNotFoundException">See exception list.</exception>
        /// <exception cref="IOException">See exception list.</exception>
        /// <exception cref="ZipException"><see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <remarks>
        /// This method deletes a file or directory within the specified ZIP archive. The path must refer to the item within the ZIP archive, not to the operating
        /// system. If the path refers to a directory, the directory will be removed along with all its files and subdirectories.
        /// </remarks>
        /// <seealso cref="ArchiveOperationResult"/>
        public static ArchiveOperationResult Delete(string zipFilePath, string archivePathOrMask, ArchiveSaveAction action)
        {
            return Delete(zipFilePath, archivePathOrMask, SearchMode.Single, action);
        }

        /// <summary>
        /// Deletes a file or directory within a ZIP archive.
        /// </summary>
        /// <param name="zipFilePath">The path of the ZIP archive where the file or directory will be deleted.</param>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, path to a directory that contains wildcard characters (recursively searched), or wildcard string with a mask.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the items within the specified ZIP archive.</param> 
        /// <param name="action">One of the ArchiveSaveAction values that specifies whether to perform save operation immediately after this operation is completed.</param>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>, <paramref name="archivePathOrMask"/>) cannot be null.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para>
        /// The <paramref name="mode"/> is not one of the TraversalMode values.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// The <paramref name="action"/> is not one of the ArchiveSaveAction values.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archivePathOrMask"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archivePathOrMask"/>) contains an illegal use of wildcard character (asterisk and/or question mark), or contains illegal characters.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Ambiguous usage of path and mode.
        /// </para>
        /// </exception>
        /// <exception cref="NotSupportedException">See exception list.</exception>
        /// <exception cref="UnauthorizedAccessException">See exception list.</exception>
        /// <exception cref="FileNotFoundException">See exception list.</exception>
        /// <exception cref="IOException">See exception list.</exception>
        /// <exception cref="ZipException"><see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <remarks>
        /// The <paramref name="mode"/> argument specifies how to search the item(s) within the specified ZIP archive.
        /// </remarks>
        /// <seealso cref="ArchiveOperationResult"/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This method overload is obsolete. Please use the Delete(string, string, AlsaVia.FileSystem.SearchMode, AlsaVia.IO.Compression.ArchiveSaveAction) instead.")]
        public static ArchiveOperationResult Delete(string zipFilePath, string archivePathOrMask, ArchiveTraversalMode mode, ArchiveSaveAction action)
        {
            return DeleteInternal(zipFilePath, archivePathOrMask, EnumHelper.ToSearchMode(mode), action, true);
        }

        /// <summary>
        /// Deletes a file or directory within a ZIP archive.
        /// </summary>
        /// <param name="zipFilePath">The path of the ZIP archive where the file or directory will be deleted.</param>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, path to a directory that contains wildcard characters (recursively searched), or wildcard string with a mask.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the items within the specified ZIP archive.</param> 
        /// <param name="action">One of the ArchiveSaveAction values that specifies whether to perform save operation immediately after this operation is completed.</param>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>, <paramref name="archivePathOrMask"/>) cannot be null.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para>
        /// The <paramref name="mode"/> is not one of the TraversalMode values.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// The <paramref name="action"/> is not one of the ArchiveSaveAction values.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archivePathOrMask"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archivePathOrMask"/>) contains an illegal use of wildcard character (asterisk and/or question mark), or contains illegal characters.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Ambiguous usage of path and mode.
        /// </para>
        /// </exception>
        /// <exception cref="NotSupportedException">See exception list.</exception>
        /// <exception cref="UnauthorizedAccessException">See exception list.</exception>
        /// <exception cref="FileNotFoundException">See exception list.</exception>
        /// <exception cref="IOException">See exception list.</exception>
        /// <exception cref="ZipException"><see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <remarks>
        /// The <paramref name="mode"/> argument specifies how to search the item(s) within the specified ZIP archive.
        /// </remarks>
        /// <seealso cref="ArchiveOperationResult"/>
        public static ArchiveOperationResult Delete(string zipFilePath, string archivePathOrMask, SearchMode mode, ArchiveSaveAction action)
        {
            return DeleteInternal(zipFilePath, archivePathOrMask, mode, action, false);
        }

        private static ArchiveOperationResult DeleteInternal(string zipFilePath, string archivePathOrMask, SearchMode mode, ArchiveSaveAction action, bool fromOldApi)
        {
            // Validation runs against the default options, because no instance exists yet.
            ValidateZipFilePath(zipFilePath, "archivePathOrMask", archivePathOrMask, mode, ZipArchiveOptions.GetDefaultOptions().dirChars); // throws
            Check.ValidateEnum(action, "action");

            using (var zip = new ZipArchive(zipFilePath, ArchiveOpenMode.Open, ArchiveAccessMode.ReadWrite))
            {
                return zip.DeleteInternal(archivePathOrMask, mode, action, fromOldApi);
            }
        }

        /// <summary>
        /// Renames or moves a file or directory within a ZIP archive.
        /// </summary>
        /// <param name="zipFilePath">The path of the ZIP archive where the file or directory will be moved.</param>
        /// <param name="fromPath">The path to the file or directory to be moved.</param>
        /// <param name="toPath">The new path for the file or directory.</param>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>, <paramref name="fromPath"/>, <paramref name="toPath"/>) cannot be null.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="fromPath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="toPath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="toPath"/>) contains illegal characters.
        /// </para>
        /// </exception>
        /// <exception cref="NotSupportedException">See exception list.</exception>
        /// <exception cref="UnauthorizedAccessException">See exception list.</exception>
        /// <exception cref="FileNotFoundException">See exception list.</exception>
        /// <exception cref="IOException">See exception list.</exception>
        /// <exception cref="ZipException"><see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <remarks>
        /// This method renames or moves a file or directory within the specified ZIP archive. The paths must refer to the items within the ZIP archive, not
        /// to the operating system. If the path to rename/move refers to a directory, the directory will be renamed/moved along with all its files and subdirectories.
        /// </remarks>
        public static void Move(string zipFilePath, string fromPath, string toPath)
        {
            if (zipFilePath == null)
                throw new ArgumentNullException("zipFilePath", "Path cannot be null.");

            if (zipFilePath.Trim().Length == 0)
                throw new ArgumentException("Path cannot be empty.", "zipFilePath");

            if (fromPath == null)
                throw new ArgumentNullException("fromPath", "Path cannot be null.");

            if (fromPath.Trim().Length == 0)
                throw new ArgumentException("Path cannot be empty.", "fromPath");

            if (toPath == null)
                throw new ArgumentNullException("toPath", "Path cannot be null.");

            if (toPath.Trim().Length == 0)
                throw new ArgumentException("Path cannot be empty.", "toPath");

            if (toPath.IndexOfAny(PathHelper.InvalidPathChars) >= 0)
                throw new ArgumentException("Illegal characters in path.", "toPath");

            using (var zip = new ZipArchive(zipFilePath, ArchiveOpenMode.Open, ArchiveAccessMode.ReadWrite))
            {
                zip.Move(fromPath, toPath);
            }
        }

        /// <summary>
        /// Adds a file or files from a specified directory or directories to a ZIP archive.
        /// </summary>
        /// <param name="zipFilePath">The path of the ZIP archive where the file or files will be added.</param>
        /// <param name="sourcePathOrMask">Path to a file, path to a directory (in which case all files within the directory will be added), or wildcard string with a mask.</param>
        /// <param name="archiveDirectoryPath">Path to a directory within the ZIP archive specifying where the new file or files should be stored.</param>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>, <paramref name="sourcePathOrMask"/>) cannot be null.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="sourcePathOrMask"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archiveDirectoryPath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="sourcePathOrMask"/>) contains illegal use of wildcard character (asterisk and/or question mark), or contains illegal characters.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archiveDirectoryPath"/>) contains illegal characters.
        /// </para>
        /// </exception>
        /// <exception cref="NotSupportedException">See exception list.</exception>
        /// <exception cref="UnauthorizedAccessException">See exception list.</exception>
        /// <exception cref="FileNotFoundException">See exception list.</exception>
        /// <exception cref="IOException">See exception list.</exception>
        /// <exception cref="ZipException"><see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <remarks>
        /// This method adds a file or files to the specified ZIP archive. The <paramref name="sourcePathOrMask"/> argument can specify a path to a file, a path
        /// to a directory (in which case all files within the directory will be added), or a wildcard string specifying desired files and/or directories under
        /// a specified directory. The ZIP archive can be created implicitly if it doesn't exist.
        /// </remarks>
        /// <seealso cref="ArchiveOperationResult"/>
        public static ArchiveOperationResult Add(string zipFilePath, string sourcePathOrMask, string archiveDirectoryPath)
        {
            return Add(zipFilePath, sourcePathOrMask, archiveDirectoryPath, SearchMode.Recurse,
                FileCopyType.Copy, OverwriteMode.ThrowException);
        }

        /// <summary>
        /// Adds a file or files from a specified directory or directories to a ZIP archive.
        /// </summary>
        /// <param name="zipFilePath">The path of the ZIP archive where the file or files will be added.</param>
        /// <param name="sourcePathOrMask">Path to a file, path to a directory (in which case all files within the directory will be added), or wildcard string with a mask.</param>
        /// <param name="archiveDirectoryPath">Path to a directory within the ZIP archive specifying where the new file or files should be stored.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the source items.</param>
        /// <param name="defaultActionOnExistingFiles">The action to be performed when a file being added already exists within the destination.</param>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>, <paramref name="sourcePathOrMask"/>) cannot be null.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para>
        /// The <paramref name="mode"/> is not one of the TraversalMode values.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// The <paramref name="defaultActionOnExistingFiles"/> is not one of the TransferOption values.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="sourcePathOrMask"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archiveDirectoryPath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="sourcePathOrMask"/>) contains illegal use of wildcard character (asterisk and/or question mark), or contains illegal characters.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archiveDirectoryPath"/>) contains illegal characters.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Ambiguous usage of path and mode.
        /// </para>
        /// </exception>
        /// <exception cref="NotSupportedException">See exception list.</exception>
        /// <exception cref="UnauthorizedAccessException">See exception list.</exception>
        /// <exception cref="FileNotFoundException">See exception list.</exception>
        /// <exception cref="IOException">See exception list.</exception>
        /// <exception cref="ZipException"><see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <remarks>
        /// This method adds a file or files to the specified ZIP archive. The ZIP archive can be created implicitly if it doesn't exist.
        /// <para>
        /// The <paramref name="mode"/> argument specifies how to search for the items specified within <paramref name="sourcePathOrMask"/>. The
        /// <paramref name="defaultActionOnExistingFiles"/> argument specifies the action to be performed when a file being added already exists within the
        /// destination.
        /// </para>
        /// </remarks>
        /// <seealso cref="ArchiveOperationResult"/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This method overload is obsolete. Please use the Add(string, string, string, AlsaVia.FileSystem.SearchMode, AlsaVia.FileSystem.FileCopyType, AlsaVia.FileSystem.OverwriteMode) instead.")]
        public static ArchiveOperationResult Add(string zipFilePath, string sourcePathOrMask, string archiveDirectoryPath, ArchiveTraversalMode mode, ArchiveActionOnExistingFile defaultActionOnExistingFiles)
        {
            return AddToFile(zipFilePath, sourcePathOrMask, archiveDirectoryPath, EnumHelper.ToSearchMode(mode), FileCopyType.Copy, EnumHelper.ToOverwriteMode(defaultActionOnExistingFiles), true);
        }

        /// <summary>
        /// Adds a file or files from a specified directory or directories to a ZIP archive.
        /// </summary>
        /// <param name="zipFilePath">The path of the ZIP archive where the file or files will be added.</param>
        /// <param name="sourcePathOrMask">Path to a file, path to a directory (in which case all files within the directory will be added), or wildcard string with a mask.</param>
        /// <param name="archiveDirectoryPath">Path to a directory within the ZIP archive specifying where the new file or files should be stored.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the source items.</param>
        /// <param name="transferMethod">One of FileCopyType values that determine how files are added into the ZIP archive.</param>
        /// <param name="defaultActionOnExistingFiles">One of ActionOnExistingFile values that determines the action to be performed when a file being added already exists within the destination.</param>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>, <paramref name="sourcePathOrMask"/>) cannot be null.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para>
        /// The <paramref name="mode"/> is not one of the TraversalMode values.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// The <paramref name="transferMethod"/> is not one of the FileCopyType values.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// The <paramref name="defaultActionOnExistingFiles"/> is not one of the OverwriteMode values.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="sourcePathOrMask"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archiveDirectoryPath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="sourcePathOrMask"/>) contains illegal use of wildcard character (asterisk and/or question mark), or contains illegal characters.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archiveDirectoryPath"/>) contains illegal characters.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Ambiguous usage of path and mode.
        /// </para>
        /// </exception>
        /// <exception cref="NotSupportedException">See exception list.</exception>
        /// <exception cref="UnauthorizedAccessException">See exception list.</exception>
        /// <exception cref="FileNotFoundException">See exception list.</exception>
        /// <exception cref="IOException">See exception list.</exception>
        /// <exception cref="ZipException"><see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <remarks>
        /// This method adds a file or files to the specified ZIP archive. The ZIP archive can be created implicitly if it doesn't exist.
        /// <para>
        /// The <paramref name="mode"/> argument specifies how to search for the items specified within <paramref name="sourcePathOrMask"/>. The
        /// <paramref name="defaultActionOnExistingFiles"/> argument specifies the action to be performed when a file being added already exists within the
        /// destination.
        /// </para>
        /// </remarks>
        /// <seealso cref="ArchiveOperationResult"/>
        public static ArchiveOperationResult Add(string zipFilePath, string sourcePathOrMask, string archiveDirectoryPath, SearchMode mode, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles)
        {
            return AddToFile(zipFilePath, sourcePathOrMask, archiveDirectoryPath, mode, transferMethod, defaultActionOnExistingFiles, false);
        }

        private static ArchiveOperationResult AddToFile(string zipFilePath, string sourcePathOrMask, string archiveDirectoryPath, SearchMode mode, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles, bool fromOldApi)
        {
            ValidateZipFilePath(zipFilePath, "sourcePathOrMask", sourcePathOrMask, mode, ArchivePath.LocalSeparators); // throws
            if (archiveDirectoryPath != null)
            {
                if (archiveDirectoryPath.Trim().Length == 0)
                    throw new ArgumentException("Path cannot be empty.", "archiveDirectoryPath");

                if (archiveDirectoryPath.IndexOfAny(PathHelper.InvalidPathChars) >= 0)
                    throw new ArgumentException("Illegal characters in path.", "archiveDirectoryPath");
            }
            Check.ValidateEnum(defaultActionOnExistingFiles, "defaultActionOnExistingFiles", true);

            // OpenOrCreate lets the static Add create the archive when it is missing.
            using (var zip = new ZipArchive(zipFilePath, ArchiveOpenMode.OpenOrCreate, ArchiveAccessMode.ReadWrite))
            {
                return zip.Add(sourcePathOrMask, archiveDirectoryPath, mode, transferMethod, defaultActionOnExistingFiles, fromOldApi);
            }
        }

        /// <summary>
        /// Extracts the entire contents of a ZIP archive to a specified directory on the file system.
        /// </summary>
        /// <param name="zipFilePath">The path of the ZIP archive to extract.</param>
        /// <param name="targetDirectoryPath">The path of the directory that will contain the items once they are extracted from the archive.</param>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>, <paramref name="targetDirectoryPath"/>) cannot be null.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="targetDirectoryPath"/>) cannot be an empty string.
        /// </para>
        /// </exception>
        /// <exception cref="NotSupportedException">See exception list.</exception>
        /// <exception cref="UnauthorizedAccessException">See exception list.</exception>
        /// <exception cref="FileNotFoundException">See exception list.</exception>
        /// <exception cref="IOException">See exception list.</exception>
        /// <exception cref="ZipException"><see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <remarks>
        /// This method extracts all files and directories stored within the specified ZIP archive into a target directory in the local computer's file
        /// system. The structure of the ZIP archive will be created in the destination directory.
        /// </remarks>
        /// <seealso cref="ArchiveOperationResult"/>
        public static ArchiveOperationResult ExtractAll(string zipFilePath, string targetDirectoryPath)
        {
            return ExtractAll(zipFilePath, targetDirectoryPath, FileCopyType.Copy, OverwriteMode.ThrowException);
        }

        /// <summary>
        /// Extracts the entire contents of a ZIP archive to a specified directory on the file system.
        /// </summary>
        /// <param name="zipFilePath">The path of the ZIP archive to extract.</param>
        /// <param name="targetDirectoryPath">The path of the directory that will contain the items once they are extracted from the archive.</param>
        /// <param name="defaultActionOnExistingFiles">One of ActionOnExistingFile values that determines the action to be performed when a file being extracted already exists within the destination.</param>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>, <paramref name="targetDirectoryPath"/>) cannot be null.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para>
        /// The <paramref name="defaultActionOnExistingFiles"/> is not one of the OverwriteMode values.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="targetDirectoryPath"/>) cannot be an empty string.
        /// </para>
        /// </exception>
        /// <exception cref="NotSupportedException">See exception list.</exception>
        /// <exception cref="UnauthorizedAccessException">See exception list.</exception>
        /// <exception cref="FileNotFoundException">See exception list.</exception>
        /// <exception cref="IOException">See exception list.</exception>
        /// <exception cref="ZipException"><see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <remarks>
        /// This method extracts all files and directories stored within the specified ZIP archive into a target directory in the local computer's file
        /// system. The structure of the ZIP archive will be created in the destination directory. The <paramref name="defaultActionOnExistingFiles"/>
        /// argument specifies the action to be performed when a file being extracted already exists within the destination.
        /// </remarks>
        /// <seealso cref="ArchiveOperationResult"/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This method overload is obsolete. Please use the Add(string, string, AlsaVia.FileSystem.FileCopyType, AlsaVia.FileSystem.OverwriteMode) instead.")]
        public static ArchiveOperationResult ExtractAll(string zipFilePath, string targetDirectoryPath, ArchiveActionOnExistingFile defaultActionOnExistingFiles)
        {
            return ExtractFromFile(zipFilePath, ZipArchiveOptions.GetDefaultOptions().directoryNameCharAsFirstChar, targetDirectoryPath, SearchMode.Recurse, FileCopyType.Copy, EnumHelper.ToOverwriteMode(defaultActionOnExistingFiles), true);
        }

        /// <summary>
        /// Extracts the entire contents of a ZIP archive to a specified directory on the file system.
        /// </summary>
        /// <param name="zipFilePath">The path of the ZIP archive to extract.</param>
        /// <param name="targetDirectoryPath">The path of the directory that will contain the items once they are extracted from the archive.</param>
        /// <param name="transferMethod">One of FileCopyType values that determine how files are extracted from the ZIP archive.</param>
        /// <param name="defaultActionOnExistingFiles">One of ActionOnExistingFile values that determines the action to be performed when a file being extracted already exists within the destination.</param>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>, <paramref name="targetDirectoryPath"/>) cannot be null.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para>
        /// The <paramref name="transferMethod"/> is not one of the FileCopyType values.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// The <paramref name="defaultActionOnExistingFiles"/> is not one of the OverwriteMode values.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="targetDirectoryPath"/>) cannot be an empty string.
        /// </para>
        /// </exception>
        /// <exception cref="NotSupportedException">See exception list.</exception>
        /// <exception cref="UnauthorizedAccessException">See exception list.</exception>
        /// <exception cref="FileNotFoundException">See exception list.</exception>
        /// <exception cref="IOException">See exception list.</exception>
        /// <exception cref="ZipException"><see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <remarks>
        /// This method extracts all files and directories stored within the specified ZIP archive into a target directory in the local computer's file
        /// system. The structure of the ZIP archive will be created in the destination directory. The <paramref name="defaultActionOnExistingFiles"/>
        /// argument specifies the action to be performed when a file being extracted already exists within the destination.
        /// </remarks>
        /// <seealso cref="ArchiveOperationResult"/>
        public static ArchiveOperationResult ExtractAll(string zipFilePath, string targetDirectoryPath, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles)
        {
            return ExtractFromFile(zipFilePath, ZipArchiveOptions.GetDefaultOptions().directoryNameCharAsFirstChar, targetDirectoryPath, SearchMode.Recurse, transferMethod, defaultActionOnExistingFiles, false);
        }

        /// <summary>
        /// Extracts a file or files from a ZIP archive to a specified directory on the file system.
        /// </summary>
        /// <param name="zipFilePath">The path of the ZIP archive to extract.</param>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, or wildcard string with a mask.</param>
        /// <param name="targetDirectoryPath">The path of the directory that will contain the items once they are extracted from the archive.</param>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>, <paramref name="archivePathOrMask"/>, <paramref name="targetDirectoryPath"/>) cannot be null.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archivePathOrMask"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="targetDirectoryPath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archivePathOrMask"/>) contains an illegal use of wildcard character (asterisk and/or question mark).
        /// </para>
        /// </exception>
        /// <exception cref="NotSupportedException">See exception list.</exception>
        /// <exception cref="UnauthorizedAccessException">See exception list.</exception>
        /// <exception cref="FileNotFoundException">See exception list.</exception>
        /// <exception cref="IOException">See exception list.</exception>
        /// <exception cref="ZipException"><see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <remarks>
        /// This method extracts a file or directory item(s) stored within the specified ZIP archive into a target directory in the local computer's file system.
        /// The structure of the ZIP archive will be created in the destination directory.
        /// </remarks>
        /// <seealso cref="ArchiveOperationResult"/>
        public static ArchiveOperationResult Extract(string zipFilePath, string archivePathOrMask, string targetDirectoryPath)
        {
            return Extract(zipFilePath, archivePathOrMask, targetDirectoryPath, SearchMode.Recurse, FileCopyType.Copy, OverwriteMode.ThrowException);
        }

        /// <summary>
        /// Extracts a file or files from a ZIP archive to a specified directory on the file system.
        /// </summary>
        /// <param name="zipFilePath">The path of the ZIP archive to extract.</param>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, path to a directory that contains wildcard characters (recursively searched), or wildcard string with a mask.</param>
        /// <param name="targetDirectoryPath">The path of the directory that will contain the items once they are extracted from the archive.</param>
        /// <param name="defaultActionOnExistingFiles">One of ActionOnExistingFile values that determines the action to be performed when a file being extracted already exists within the destination.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the items within the specified ZIP archive.</param>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>, <paramref name="archivePathOrMask"/>, <paramref name="targetDirectoryPath"/>) cannot be null.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para>
        /// The <paramref name="mode"/> is not one of the TraversalMode values.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// The <paramref name="defaultActionOnExistingFiles"/> is not one of the OverwriteMode values.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archivePathOrMask"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="targetDirectoryPath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archivePathOrMask"/>) contains an illegal use of wildcard character (asterisk and/or question mark).
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Ambiguous usage of path and mode.
        /// </para>
        /// </exception>
        /// <exception cref="NotSupportedException">See exception list.</exception>
        /// <exception cref="UnauthorizedAccessException">See exception list.</exception>
        /// <exception cref="FileNotFoundException">See exception list.</exception>
        /// <exception cref="IOException">See exception list.</exception>
        /// <exception cref="ZipException"><see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <remarks>
        /// This method extracts a file or directory item(s) stored within the specified ZIP archive into a target directory in the local computer's file system.
        /// The structure of the ZIP archive will be created in the destination directory.
        /// <para>
        /// First, each wildcard string within the file set is parsed; each wildcard string specifies a part of the directory path within the ZIP archive (so the
        /// wildcard string consist of directory names, optionally with a wildcard character). Once the directory to be searched is found within the ZIP archive,
        /// the search phase begins. Finally, when the file or directory item is found within that directory, the extraction phase is performed.
        /// </para>
        /// </remarks>
        /// <seealso cref="ArchiveOperationResult"/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This method overload is obsolete. Please use the Extract(string, string, string, AlsaVia.FileSystem.SearchMode, AlsaVia.FileSystem.FileCopyType, AlsaVia.FileSystem.OverwriteMode) instead.")]
        public static ArchiveOperationResult Extract(string zipFilePath, string archivePathOrMask, string targetDirectoryPath, ArchiveTraversalMode mode, ArchiveActionOnExistingFile defaultActionOnExistingFiles)
        {
            return ExtractFromFile(zipFilePath, archivePathOrMask, targetDirectoryPath, EnumHelper.ToSearchMode(mode), FileCopyType.Copy, EnumHelper.ToOverwriteMode(defaultActionOnExistingFiles), true);
        }

        /// <summary>
        /// Extracts a file or files from a ZIP archive to a specified directory on the file system.
        /// </summary>
        /// <param name="zipFilePath">The path of the ZIP archive to extract.</param>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, path to a directory that contains wildcard characters (recursively searched), or wildcard string with a mask.</param>
        /// <param name="targetDirectoryPath">The path of the directory that will contain the items once they are extracted from the archive.</param>
        /// <param name="transferMethod">One of FileCopyType values that determine how files are extracted from the ZIP archive.</param>
        /// <param name="defaultActionOnExistingFiles">One of ActionOnExistingFile values that determines the action to be performed when a file being extracted already exists within the destination.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the items within the specified ZIP archive.</param>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>, <paramref name="archivePathOrMask"/>, <paramref name="targetDirectoryPath"/>) cannot be null.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para>
        /// The <paramref name="mode"/> is not one of the TraversalMode values.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// The <paramref name="transferMethod"/> is not one of the FileCopyType values.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// The <paramref name="defaultActionOnExistingFiles"/> is not one of the OverwriteMode values.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// Path (<paramref name="zipFilePath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archivePathOrMask"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="targetDirectoryPath"/>) cannot be an empty string.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Path (<paramref name="archivePathOrMask"/>) contains an illegal use of wildcard character (asterisk and/or question mark).
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// Ambiguous usage of path and mode.
        /// </para>
        /// </exception>
        /// <exception cref="NotSupportedException">See exception list.</exception>
        /// <exception cref="UnauthorizedAccessException">See exception list.</exception>
        /// <exception cref="FileNotFoundException">See exception list.</exception>
        /// <exception cref="IOException">See exception list.</exception>
        /// <exception cref="ZipException"><see cref="ZipException"/> class for more information about errors that can occur.</exception>
        /// <remarks>
        /// This method extracts a file or directory item(s) stored within the specified ZIP archive into a target directory in the local computer's file system.
        /// The structure of the ZIP archive will be created in the destination directory.
        /// <para>
        /// The <paramref name="mode"/> argument specifies how to search the item(s) within the specified ZIP archive.
        /// The <paramref name="defaultActionOnExistingFiles"/> argument specifies the action to be performed when a file being extracted already exists within the
        /// destination.
        /// </para>
        /// <para>
        /// First, each wildcard string within the file set is parsed; each wildcard string specifies a part of the directory path within the ZIP archive (so the
        /// wildcard string consist of directory names, optionally with a wildcard character). Once the directory to be searched is found within the ZIP archive,
        /// the search phase begins. Finally, when the file or directory item is found within that directory, the extraction phase is performed.
        /// </para>
        /// </remarks>
        /// <seealso cref="ArchiveOperationResult"/>
        public static ArchiveOperationResult Extract(string zipFilePath, string archivePathOrMask, string targetDirectoryPath, SearchMode mode, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles)
        {
            return ExtractFromFile(zipFilePath, archivePathOrMask, targetDirectoryPath, mode, transferMethod, defaultActionOnExistingFiles, false);
        }

        private static ArchiveOperationResult ExtractFromFile(string zipFilePath, string archivePathOrMask, string targetDirectoryPath, SearchMode mode, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles, bool fromOldApi)
        {
            ValidateZipFilePath(zipFilePath, "archivePathOrMask", archivePathOrMask, mode, ZipArchiveOptions.GetDefaultOptions().dirChars); // throws
            if (targetDirectoryPath == null)
                throw new ArgumentNullException("targetDirectoryPath", "Path cannot be null.");

            if (targetDirectoryPath.Trim().Length == 0)
                throw new ArgumentException("Path cannot be empty.", "targetDirectoryPath");
            Check.ValidateEnum(defaultActionOnExistingFiles, "defaultActionOnExistingFiles", true);

            // Static extract opens read-only so read-only archive files work.
            using (var zip = new ZipArchive(zipFilePath, ArchiveOpenMode.Open, ArchiveAccessMode.Read))
            {
                return zip.Extract(archivePathOrMask, targetDirectoryPath, mode, transferMethod, defaultActionOnExistingFiles, fromOldApi);
            }
        }

        /// <summary>
        /// Invokes a method based on the given enumeration.
        /// </summary>
        /// <param name="zip">The archive object the method is invoked on.</param>
        /// <param name="method">The method to be invoked.</param>
        /// <param name="args">The zero-based positional list of parameters.</param>
        /// <returns>Returns the result of the method invocation, which can be null.</returns>
        private static object AsyncOperationHelper(object zip, Enum method, object[] args)
        {
            var arc = (ZipArchive)zip;
            var operation = (AsyncOperationMethod)method;

            switch (operation)
            {
                case AsyncOperationMethod.Save:
                    return arc.SaveCore((ArchiveOperation)args[0], (ArchiveSaveAction)args[1], (bool)args[2]);
                case AsyncOperationMethod.DeleteSync:
                    return arc.DeleteFileCore((string)args[0], (ArchiveSaveAction)args[1]);
                case AsyncOperationMethod.DeleteSet:
                    return arc.DeleteSet((FileSetEnumerator)args[0], (ArchiveSaveAction)args[1]);
                case AsyncOperationMethod.Move:
                    arc.MoveCore((string)args[0], (string)args[1]);
                    return null;
                case AsyncOperationMethod.AddFileSync:
                    return arc.AddCore((string)args[0], (string)args[1]);
                case AsyncOperationMethod.AddFileStrSync:
                    return arc.AddCore((Stream)args[0], (string)args[1]);
                case AsyncOperationMethod.AddFileSet:
                    return arc.AddSet((FileSetEnumerator)args[0], (string)args[1], (FileCopyType)args[2], (OverwriteMode)args[3]);
                case AsyncOperationMethod.ExtractFileSync:
                    return arc.ExtractCore((string)args[0], (string)args[1]);
                case AsyncOperationMethod.ExtractFileStrSync:
                    return arc.ExtractCore((string)args[0], (Stream)args[1]);
                case AsyncOperationMethod.ExtractFileSet:
                    return arc.ExtractSet((FileSetEnumerator)args[0], (string)args[1], (FileCopyType)args[2], (OverwriteMode)args[3]);
                case AsyncOperationMethod.GetItemsSet:
                    return arc.GetItemsCore((FileSetEnumerator)args[0], (ArchiveItemTypes)args[1]);
            }
            throw new InvalidOperationException("Invalid asynchronous method.");
        }

        private static System.Threading.Tasks.Task<TResult> AsyncOperationWrapper<TResult, TInnerResult>(ZipArchive zip,
            AsyncOperationMethod method, ResultConverter<TResult, TInnerResult> converter, object state, params object[] args)
        {
            var tcs = new System.Threading.Tasks.TaskCompletionSource<TResult>(state);
            // This is captured before the operation starts, because handlers may change during the
            // run.
            var hasCompletedEvent = HasCompletedHandler(zip, method);
            BeginAsyncOperation(true, zip, method, ar =>
            {
                try
                {
                    Exception ex;
                    var result = EndAsyncOperation(ar, zip, null, out ex, method);
                    if (ex == null)
                    {
                        TResult resultCasted;
                        // The converter is optional. Without it, the inner result is cast directly
                        // to the task result type.
                        if (converter != null)
                            resultCasted = converter((TInnerResult)result);
                        else
                            resultCasted = (TResult)result;

                        tcs.TrySetResult(resultCasted);
                    }
                    else
                    {
                        // Cancellation sets the task to Canceled rather than Faulted.
                        if (ex is OperationCanceledException)
                            tcs.TrySetCanceled();
                        else
                            tcs.TrySetException(ex);
                    }
                }
                catch (OperationCanceledException) { tcs.TrySetCanceled(); }
                catch (Exception ex) { tcs.TrySetException(ex); }
                // When a Completed handler has already seen the error, reading Exception marks it
                // observed so it is not reported again as an unobserved task exception.
                if (hasCompletedEvent) { var _ = tcs.Task.Exception; }
            }, state, args);
            return tcs.Task;
        }

        private static System.Threading.Tasks.Task<TResult> AsyncOperationWrapper<TResult>(ZipArchive zip,
            AsyncOperationMethod method, object state, params object[] args)
        {
            return AsyncOperationWrapper<TResult, TResult>(zip, method, null, state, args);
        }
        #endregion

        #region Async API

        /// <summary>
        /// Begins an asynchronous save operation.
        /// </summary>
        /// <param name="action">One of the ArchiveSaveAction values.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous request from other requests.</param>
        /// <exception cref="InvalidOperationException">Cannot save the ZIP archive because it is not open for writing. Or another operation is already being performed.</exception>
        /// <exception cref="ObjectDisposedException">Cannot access object that was disposed.</exception>
        /// <exception cref="ZipException"><see cref="ZipException"/> class for more information about errors that can occur.</exception>
        public System.Threading.Tasks.Task SaveAsync(ArchiveSaveAction action, object state = null)
        {
            return SaveAsyncCore(ArchiveOperation.Save, action, true, state);
        }

        private System.Threading.Tasks.Task<bool> SaveAsyncCore(ArchiveOperation operation, ArchiveSaveAction action, bool lockArchive, object state = null)
        {
            ValidateSave(action); // throws
            return AsyncOperationWrapper<bool>(this, AsyncOperationMethod.Save, state, operation, action, lockArchive);
        }

        /// <summary>
        /// Begins an asynchronous operation to delete a file within a ZIP archive.
        /// </summary>
        /// <param name="archiveFilePath">Path to a file within the ZIP archive.</param>
        /// <param name="action">One of the ArchiveSaveAction values that specifies whether to perform save operation immediately after this operation is completed.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous request from other requests.</param>
        public System.Threading.Tasks.Task<ArchiveOperationResult> DeleteFileAsync(string archiveFilePath, ArchiveSaveAction action, object state = null)
        {
            ValidateDelete(archiveFilePath, SearchMode.Single, action); // throws
            return AsyncOperationWrapper<ArchiveOperationResult>(this, AsyncOperationMethod.DeleteSync, state, archiveFilePath, action);
        }

        /// <summary>
        /// Begins an asynchronous operation to delete a file or directory item(s) within a ZIP archive.
        /// </summary>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, or wildcard string with a mask.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the items within the specified ZIP archive.</param>
        /// <param name="action">One of the ArchiveSaveAction values that specifies whether to perform save operation immediately after this operation is completed.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous request from other requests.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This method overload is obsolete. Please use the Delete(string, AlsaVia.FileSystem.SearchMode, AlsaVia.IO.Compression.ArchiveSaveAction) instead.")]
        public System.Threading.Tasks.Task<ArchiveOperationResult> DeleteAsync(string archivePathOrMask, ArchiveTraversalMode mode, ArchiveSaveAction action, object state = null)
        {
            return DeleteAsyncCore(archivePathOrMask, EnumHelper.ToSearchMode(mode), action, true, state);
        }

        /// <summary>
        /// Begins an asynchronous operation to delete a file or directory item(s) within a ZIP archive.
        /// </summary>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, or wildcard string with a mask.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the items within the specified ZIP archive.</param>
        /// <param name="action">One of the ArchiveSaveAction values that specifies whether to perform save operation immediately after this operation is completed.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous request from other requests.</param>
        public System.Threading.Tasks.Task<ArchiveOperationResult> DeleteAsync(string archivePathOrMask, SearchMode mode, ArchiveSaveAction action, object state = null)
        {
            return DeleteAsyncCore(archivePathOrMask, mode, action, false, state);
        }

        private System.Threading.Tasks.Task<ArchiveOperationResult> DeleteAsyncCore(string archivePathOrMask, SearchMode mode, ArchiveSaveAction action, bool fromOldApi, object state = null)
        {
            ValidateDelete(archivePathOrMask, mode, action); // throws
            var set = CreateFileSetEnumerator(archivePathOrMask, mode, ArchiveOperation.Delete, fromOldApi);
            return AsyncOperationWrapper<ArchiveOperationResult>(this, AsyncOperationMethod.DeleteSet, state, set, action);
        }

        /// <summary>
        /// Begins an asynchronous operation to delete a collection of file or directory items within a ZIP archive.
        /// </summary>
        /// <param name="pathCollection">The collection of file or directory paths to be processed.</param>
        /// <param name="action">One of the ArchiveSaveAction values that specifies whether to perform save operation immediately after this operation is completed.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous request from other requests.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This method overload is obsolete. Please use the Delete(AlsaVia.FileSystem.TransferFileList, AlsaVia.IO.Compression.ArchiveSaveAction) instead.")]
        public System.Threading.Tasks.Task<ArchiveOperationResult> DeleteAsync(Legacy.FileSet pathCollection, ArchiveSaveAction action, object state = null)
        {
            ValidateDelete(pathCollection, action); // throws
            var set = CreateFileSetEnumerator(pathCollection, ArchiveOperation.Delete);
            return AsyncOperationWrapper<ArchiveOperationResult>(this, AsyncOperationMethod.DeleteSet, state, set, action);
        }

        /// <summary>
        /// Begins an asynchronous operation to delete a collection of file or directory items within a ZIP archive.
        /// </summary>
        /// <param name="set">The collection of files or wildcard strings to delete.</param>
        /// <param name="action">One of the ArchiveSaveAction values that specifies whether to perform save operation immediately after this operation is completed.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous request from other requests.</param>
        public System.Threading.Tasks.Task<ArchiveOperationResult> DeleteAsync(TransferFileList set, ArchiveSaveAction action, object state = null)
        {
            ValidateDelete(set, action); // throws
            return AsyncOperationWrapper<ArchiveOperationResult>(this, AsyncOperationMethod.DeleteSet, state, CreateFileSetEnumerator(set), action);
        }

        /// <summary>
        /// Begins an asynchronous operation to rename or move a file or directory item within a ZIP archive.
        /// </summary>
        /// <param name="fromPath">The path to the file or directory to be renamed or moved.</param>
        /// <param name="toPath">The new path for the file or directory.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous request from other requests.</param>
        public System.Threading.Tasks.Task MoveAsync(string fromPath, string toPath, object state = null)
        {
            ValidateMove(fromPath, toPath); // throws
            return AsyncOperationWrapper<object>(this, AsyncOperationMethod.Move, state, fromPath, toPath);
        }

        /// <summary>
        /// Begins an asynchronous operation to add a file into a ZIP archive.
        /// </summary>
        /// <param name="sourceFilePath">The path to the file to be added.</param>
        /// <param name="archivePath">The path of the file that is being added within the ZIP archive.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous request from other requests.</param>
        public System.Threading.Tasks.Task<ArchiveOperationResult> AddFileAsync(string sourceFilePath, string archivePath, object state = null)
        {
            ValidateAddFile(sourceFilePath, archivePath); // throws
            return AsyncOperationWrapper<ArchiveOperationResult>(this, AsyncOperationMethod.AddFileSync, state, sourceFilePath, archivePath);
        }

        /// <summary>
        /// Begins an asynchronous operation to add a file into a ZIP archive.
        /// </summary>
        /// <param name="inputStream">The input stream to be added.</param>
        /// <param name="archiveFilePath">The path of the file that is being added within the ZIP archive.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous request from other requests.</param>
        /// <remarks>The <paramref name="inputStream"/> argument must specify an opened stream positioned at the beginning of the data to write.</remarks>
        public System.Threading.Tasks.Task<ArchiveOperationResult> AddFileAsync(Stream inputStream, string archiveFilePath, object state = null)
        {
            ValidateAddFile(inputStream, archiveFilePath); // throws
            return AsyncOperationWrapper<ArchiveOperationResult>(this, AsyncOperationMethod.AddFileStrSync, state, inputStream, archiveFilePath);
        }
        /// <summary>
        /// Begins an asynchronous operation to add a file or directory item(s) into a ZIP archive.
        /// </summary>
        /// <param name="sourcePathOrMask">Path to a file, path to a directory (in which case all files within the directory will be added), or wildcard string with a mask.</param>
        /// <param name="archiveDirectoryPath">Path to a directory within the ZIP archive specifying where the new file or files should be stored.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the source items.</param>
        /// <param name="defaultActionOnExistingFiles">One of ActionOnExistingFile values that determines the action to be performed when a file being added already exists within the destination.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous request from other requests.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This method overload is obsolete. Please use the Add(string, string, AlsaVia.FileSystem.SearchMode, AlsaVia.FileSystem.FileCopyType, AlsaVia.FileSystem.OverwriteMode) instead.")]
        public System.Threading.Tasks.Task<ArchiveOperationResult> AddAsync(string sourcePathOrMask, string archiveDirectoryPath, ArchiveTraversalMode mode, ArchiveActionOnExistingFile defaultActionOnExistingFiles, object state = null)
        {
            return AddAsyncCore(sourcePathOrMask, archiveDirectoryPath, EnumHelper.ToSearchMode(mode), FileCopyType.Copy, EnumHelper.ToOverwriteMode(defaultActionOnExistingFiles), true, state);
        }

        /// <summary>
        /// Begins an asynchronous operation to add a file or directory item(s) into a ZIP archive.
        /// </summary>
        /// <param name="sourcePathOrMask">Path to a file, path to a directory (in which case all files within the directory will be added), or wildcard string with a mask.</param>
        /// <param name="archiveDirectoryPath">Path to a directory within the ZIP archive specifying where the new file or files should be stored.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the source items.</param>
        /// <param name="transferMethod">One of FileCopyType values that determine how files are added into the ZIP archive.</param>
        /// <param name="defaultActionOnExistingFiles">One of ActionOnExistingFile values that determines the action to be performed when a file being added already exists within the destination.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous request from other requests.</param>
        public System.Threading.Tasks.Task<ArchiveOperationResult> AddAsync(string sourcePathOrMask, string archiveDirectoryPath, SearchMode mode, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles, object state = null)
        {
            return AddAsyncCore(sourcePathOrMask, archiveDirectoryPath, mode, transferMethod, defaultActionOnExistingFiles, false, state);
        }

        private System.Threading.Tasks.Task<ArchiveOperationResult> AddAsyncCore(string sourcePathOrMask, string archiveDirectoryPath, SearchMode mode, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles, bool fromOldApi, object state = null)
        {
            ValidateAdd(sourcePathOrMask, archiveDirectoryPath, mode, transferMethod, defaultActionOnExistingFiles); // throws
            var set = CreateFileSetEnumerator(sourcePathOrMask, mode, ArchiveOperation.Add, fromOldApi);
            return AsyncOperationWrapper<ArchiveOperationResult>(this, AsyncOperationMethod.AddFileSet, state, set, archiveDirectoryPath, transferMethod, defaultActionOnExistingFiles);
        }

        /// <summary>
        /// Begins an asynchronous operation to add a file or files into a ZIP archive.
        /// </summary>
        /// <param name="set">The collection of files or wildcard strings to be added.</param>
        /// <param name="archiveDirectoryPath">Path to a directory within the ZIP archive specifying where the new file or files should be stored.</param>
        /// <param name="transferMethod">One of FileCopyType values that determine how files are added into the ZIP archive.</param>
        /// <param name="defaultActionOnExistingFiles">One of ActionOnExistingFile values that determines the action to be performed when a file being added already exists within the destination.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous request from other requests.</param>
        public System.Threading.Tasks.Task<ArchiveOperationResult> AddAsync(TransferFileList set, string archiveDirectoryPath, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles, object state = null)
        {
            ValidateAdd(set, archiveDirectoryPath, transferMethod, defaultActionOnExistingFiles); // throws
            return AsyncOperationWrapper<ArchiveOperationResult>(this, AsyncOperationMethod.AddFileSet, state, CreateFileSetEnumerator(set), archiveDirectoryPath, transferMethod, defaultActionOnExistingFiles);
        }

        /// <summary>
        /// Begins an asynchronous operation to extract a file from a ZIP archive.
        /// </summary>
        /// <param name="archiveFilePath">Path to a file within the ZIP archive.</param>
        /// <param name="targetPath">The path to a file or directory on the local computer's file system.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous request from other requests.</param>
        /// <remarks>If the <paramref name="targetPath"/> ends with a directory separator, the file will be extracted with its original name into this directory; otherwise the file will be written to this exact location.</remarks>
        public System.Threading.Tasks.Task<ArchiveOperationResult> ExtractFileAsync(string archiveFilePath, string targetPath, object state = null)
        {
            ValidateExtractFile(archiveFilePath, targetPath); // throws
            return AsyncOperationWrapper<ArchiveOperationResult>(this, AsyncOperationMethod.ExtractFileSync, state, archiveFilePath, targetPath);
        }

        /// <summary>
        /// Begins an asynchronous operation to extract a file from a ZIP archive.
        /// </summary>
        /// <param name="archiveFilePath">Path to a file within the ZIP archive.</param>
        /// <param name="outputStream">The output stream to write data to.</param>
        /// <param name="state">A user-provided object that identifies the asynchronous request.</param>
        /// <remarks>The <paramref name="outputStream"/> argument must specify an opened stream positioned at the location where the data should be extracted.</remarks>
        public System.Threading.Tasks.Task<ArchiveOperationResult> ExtractFileAsync(string archiveFilePath, Stream outputStream, object state = null)
        {
            ValidateExtractFile(archiveFilePath, outputStream); // throws
            return AsyncOperationWrapper<ArchiveOperationResult>(this, AsyncOperationMethod.ExtractFileStrSync, state, archiveFilePath, outputStream);
        }

        /// <summary>
        /// Begins an asynchronous operation to extract a file or directory item(s) from a ZIP archive into a specified directory on the file system.
        /// </summary>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, wildcard string with a mask.</param>
        /// <param name="targetDirectoryPath">The path of the directory that will contain the items once they are extracted from the archive.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the items within the specified ZIP archive.</param>
        /// <param name="defaultActionOnExistingFiles">One of ActionOnExistingFile values that determines the action to be performed when a file being extracted already exists within the destination.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous request from other requests.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This method overload is obsolete. Please use the Extract(string, string, AlsaVia.FileSystem.SearchMode, AlsaVia.FileSystem.FileCopyType, AlsaVia.FileSystem.OverwriteMode) instead.")]
        public System.Threading.Tasks.Task<ArchiveOperationResult> ExtractAsync(string archivePathOrMask, string targetDirectoryPath, ArchiveTraversalMode mode, ArchiveActionOnExistingFile defaultActionOnExistingFiles, object state = null)
        {
            return ExtractAsyncCore(archivePathOrMask, targetDirectoryPath, EnumHelper.ToSearchMode(mode), FileCopyType.Copy, EnumHelper.ToOverwriteMode(defaultActionOnExistingFiles), true, state);
        }

        /// <summary>
        /// Begins an asynchronous operation to extract a file or directory item(s) from a ZIP archive into a specified directory on the file system.
        /// </summary>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, wildcard string with a mask.</param>
        /// <param name="targetDirectoryPath">The path of the directory that will contain the items once they are extracted from the archive.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the items within the specified ZIP archive.</param>
        /// <param name="transferMethod">One of FileCopyType values that determine how files are extracted from the ZIP archive.</param>
        /// <param name="defaultActionOnExistingFiles">One of ActionOnExistingFile values that determines the action to be performed when a file being extracted already exists within the destination.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous request from other requests.</param>
        public System.Threading.Tasks.Task<ArchiveOperationResult> ExtractAsync(string archivePathOrMask, string targetDirectoryPath, SearchMode mode, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles, object state = null)
        {
            return ExtractAsyncCore(archivePathOrMask, targetDirectoryPath, mode, transferMethod, defaultActionOnExistingFiles, false, state);
        }

        private System.Threading.Tasks.Task<ArchiveOperationResult> ExtractAsyncCore(string archivePathOrMask, string targetDirectoryPath, SearchMode mode, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles, bool fromOldApi, object state = null)
        {
            ValidateExtract(archivePathOrMask, targetDirectoryPath, mode, transferMethod, defaultActionOnExistingFiles); // throws
            var set = CreateFileSetEnumerator(archivePathOrMask, mode, ArchiveOperation.Extract, fromOldApi);
            return AsyncOperationWrapper<ArchiveOperationResult>(this, AsyncOperationMethod.ExtractFileSet, state, set, targetDirectoryPath, transferMethod, defaultActionOnExistingFiles);
        }

        /// <summary>
        /// Begins an asynchronous operation to extract a file or directory item(s) from a ZIP archive into a specified directory on the file system.
        /// </summary>
        /// <param name="set">The collection of files or wildcard strings to be extracted.</param>
        /// <param name="targetDirectoryPath">The path of the directory that will contain the items once they are extracted from the archive.</param>
        /// <param name="transferMethod">One of FileCopyType values that determine how files are extracted from the ZIP archive.</param>
        /// <param name="defaultActionOnExistingFiles">One of ActionOnExistingFile values that determines the action to be performed when a file being extracted already exists within the destination.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous request from other requests.</param>
        public System.Threading.Tasks.Task<ArchiveOperationResult> ExtractAsync(TransferFileList set, string targetDirectoryPath, FileCopyType transferMethod, OverwriteMode defaultActionOnExistingFiles, object state = null)
        {
            ValidateExtract(set, targetDirectoryPath, transferMethod, defaultActionOnExistingFiles); // throws
            return AsyncOperationWrapper<ArchiveOperationResult>(this, AsyncOperationMethod.ExtractFileSet, state, CreateFileSetEnumerator(set), targetDirectoryPath, transferMethod, defaultActionOnExistingFiles);
        }

        /// <summary>
        /// Begins an asynchronous operation to list all items within the ZIP archive.
        /// </summary>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous request from other requests.</param>
        public System.Threading.Tasks.Task<ZipItemCollection> GetItemsAsync(object state = null)
        {
            return GetItemsAsync((string)null, SearchMode.Recurse, ArchiveItemTypes.All, state);
        }

        /// <summary>
        /// Begins an asynchronous operation to list items within the ZIP archive.
        /// </summary>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, path to a directory that contains wildcard characters, or null to specify the root directory.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the items within the specified ZIP archive.</param>
        /// <param name="types">One of the ArchiveItemTypes value that determines how to filter items within the specified ZIP archive.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous request from other requests.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This method overload is obsolete. Please use the GetItems(string, AlsaVia.FileSystem.SearchMode, AlsaVia.IO.Compression.ArchiveItemTypes) instead.")]
        public System.Threading.Tasks.Task<ZipItemCollection> GetItemsAsync(string archivePathOrMask, ArchiveTraversalMode mode, ArchiveItemTypes types, object state = null)
        {
            ValidateGetItems(archivePathOrMask, EnumHelper.ToSearchMode(mode), types); // throws
            if (archivePathOrMask == null)
                archivePathOrMask = _options.directoryNameCharAsFirstChar;
            var set = CreateFileSetEnumerator(archivePathOrMask, EnumHelper.ToSearchMode(mode), ArchiveOperation.GetItems, true);
            return AsyncOperationWrapper<ZipItemCollection>(this, AsyncOperationMethod.GetItemsSet, state, set, types);
        }

        /// <summary>
        /// Begins an asynchronous operation to list items within the ZIP archive.
        /// </summary>
        /// <param name="archivePathOrMask">Path to a file or directory within the ZIP archive, path to a directory that contains wildcard characters, or null to specify the root directory.</param>
        /// <param name="mode">One of the TraversalMode values that determines how to enumerate the items within the specified ZIP archive.</param>
        /// <param name="types">One of the ArchiveItemTypes value that determines how to filter items within the specified ZIP archive.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous request from other requests.</param>
        public System.Threading.Tasks.Task<ZipItemCollection> GetItemsAsync(string archivePathOrMask, SearchMode mode, ArchiveItemTypes types, object state = null)
        {
            ValidateGetItems(archivePathOrMask, mode, types); // throws
            if (archivePathOrMask == null)
                archivePathOrMask = _options.directoryNameCharAsFirstChar;
            var set = CreateFileSetEnumerator(archivePathOrMask, mode, ArchiveOperation.GetItems, false);
            return AsyncOperationWrapper<ZipItemCollection>(this, AsyncOperationMethod.GetItemsSet, state, set, types);
        }

        /// <summary>
        /// Begins an asynchronous operation to list items within the ZIP archive.
        /// </summary>
        /// <param name="set">The collection of files or wildcard strings to list.</param>
        /// <param name="types">One of the ArchiveItemTypes value that determines how to filter items within the specified ZIP archive.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous request from other requests.</param>
        public System.Threading.Tasks.Task<ZipItemCollection> GetItemsAsync(TransferFileList set, ArchiveItemTypes types, object state = null)
        {
            ValidateGetItems(set, types); // throws
            return AsyncOperationWrapper<ZipItemCollection>(this, AsyncOperationMethod.GetItemsSet, state, CreateFileSetEnumerator(set), types);
        }

        /// <summary>
        /// The numeric order does not matter. These values only select the branch in
        /// AsyncOperationHelper and in the completion dispatch.
        /// </summary>
        private enum AsyncOperationMethod
        {
            /// <summary>Save or Shrink process.</summary>
            Save,
            /// <summary>File delete process.</summary>
            DeleteSync,
            /// <summary>Delete process.</summary>
            DeleteSet,
            /// <summary>Move process.</summary>
            Move,
            /// <summary>File add process (file source).</summary>
            AddFileSync,
            /// <summary>File add process (stream source).</summary>
            AddFileStrSync,
            /// <summary>Add process.</summary>
            AddFileSet,
            /// <summary>File extract process (file target).</summary>
            ExtractFileSync,
            /// <summary>File extract process (stream target).</summary>
            ExtractFileStrSync,
            /// <summary>Extract process.</summary>
            ExtractFileSet,
            /// <summary>GetItems process.</summary>
            GetItemsSet,
        }

        private delegate TOutput ResultConverter<out TOutput, TInput>(TInput result);
        #endregion
        #endregion
    }
}
