/*
 * Adds asynchronous entry points to the Ftp connection for deleting files and trees, changing,
 * removing and reading directories, reading file times, uploading or appending data, and computing
 * remote and local checksums. Most calls come as an internal Begin method returning an
 * IAsyncResult and a public Task method; both validate arguments the same way, then pack them into
 * an object array tagged with an FtpOperation kind. A matching End method unwraps the result.
 * Upload results come back as TransferResult, which the Task variants reduce to a byte count
 * through selector delegates cached in fields on first use. The local checksum methods are static
 * and pass a null connection.
 */
namespace AlsaVia.Net
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Net.Sockets;
    using System.Threading.Tasks;
    using AlsaVia;
    using AlsaVia.FileSystem;

    public partial class Ftp : NetConnection, IDisposable, IFtpSession, IFtpClient
    {
        /// <summary>
        /// Casts the finished result to string; the name "Site" and the GetRemoteFileHash kind are
        /// handed to EndOperation as the operation this result is expected to carry.
        /// </summary>
        internal string EndSite(IAsyncResult asyncResult)
        {
            return (string) EndOperation(asyncResult, this, "Site", new Enum[] { FtpOperation.GetRemoteFileHash });
        }

        /// <summary>
        /// Validates the path, then starts a SetFileAttributes operation whose array holds the path
        /// and a completion object built from that same path; DeleteFileAsync builds the identical
        /// array.
        /// </summary>
        internal IAsyncResult BeginSite2(string remotePath, AsyncCallback callback, object state)
        {
            ValidateRemotePath(remotePath);
            return BeginOperation(false, this, FtpOperation.SetFileAttributes, callback, state, new object[] { remotePath, this.CreateAlternatePathCompletion(remotePath) });
        }

        /// <summary>
        /// Uses StartAsyncFunction&lt;object&gt; because the caller gets no value back, only a Task
        /// that finishes with the operation.
        /// </summary>
        public Task DeleteFileAsync(string remotePath, object state = null)
        {
            ValidateRemotePath(remotePath);
            return StartAsyncFunction<object>(this, FtpOperation.SetFileAttributes, state, new object[] { remotePath, this.CreateAlternatePathCompletion(remotePath) });
        }

        /// <summary>
        /// The result object is discarded; the call still goes through EndOperation, so its kind
        /// check and any stored failure apply.
        /// </summary>
        internal void EndDeleteFile(IAsyncResult asyncResult)
        {
            EndOperation(asyncResult, this, "DeleteFile", new Enum[] { FtpOperation.SetFileAttributes });
        }

        /// <summary>
        /// The enum check runs before ValidatePathWithSeparators because that validator takes
        /// traversalMode as an input, so it never sees an out-of-range mode.
        /// </summary>
        internal IAsyncResult BeginDelete(string remotePath, SearchMode traversalMode, AsyncCallback callback, object state)
        {
            ValidateRemotePath(remotePath);
            EnumValidator.ValidateSearchMode(traversalMode, "traversalMode");
            PathValidator.ValidatePathWithSeparators(remotePath, traversalMode, GetPathSeparators(), "remotePath");
            // Logs at Info under the "Batch" category before the operation is queued, so the entry
            // appears even if the delete later fails.
            this.WriteLog(LogLevel.Info, "Batch", "Calling Delete(string = '{0}', TraversalMode = '{1}').", new object[] { remotePath, traversalMode });
            // The path, mode and FileTransferType.Delete are wrapped in one RemotePathFileSet, so
            // the handler receives a single array item rather than separate arguments.
            return BeginOperation(false, this, FtpOperation.SetItemPermissions, callback, state, new object[] { new RemotePathFileSet(remotePath, traversalMode, FileTransferType.Delete, false) });
        }

        /// <summary>
        /// Repeats the Begin overload's checks and log line in the same order so both entry points
        /// reject the same input.
        /// </summary>
        public Task DeleteAsync(string remotePath, SearchMode traversalMode, object state = null)
        {
            ValidateRemotePath(remotePath);
            EnumValidator.ValidateSearchMode(traversalMode, "traversalMode");
            PathValidator.ValidatePathWithSeparators(remotePath, traversalMode, GetPathSeparators(), "remotePath");
            this.WriteLog(LogLevel.Info, "Batch", "Calling Delete(string = '{0}', TraversalMode = '{1}').", new object[] { remotePath, traversalMode });
            return StartAsyncFunction<object>(this, FtpOperation.SetItemPermissions, state, new object[] { new RemotePathFileSet(remotePath, traversalMode, FileTransferType.Delete, false) });
        }

        /// <summary>
        /// The null check must come first because the log call reads fileSet.BasePath; without it a
        /// null set would fail with NullReferenceException instead of ArgumentNullException.
        /// </summary>
        internal IAsyncResult BeginDelete(TransferFileList fileSet, AsyncCallback callback, object state)
        {
            if (fileSet == null)
            {
                throw new ArgumentNullException("set", "Set cannot be null.");
            }
            this.WriteLog(LogLevel.Info, "Batch", "Calling Delete(FileSet = '{0}').", new object[] { fileSet.BasePath });
            // Uses the same SetItemPermissions kind as the path overload, which is what lets one
            // EndDelete finish either form.
            return BeginOperation(false, this, FtpOperation.SetItemPermissions, callback, state, new object[] { new RemotePathFileSet(fileSet) });
        }

        public Task DeleteAsync(TransferFileList set, object state = null)
        {
            if (set == null)
            {
                throw new ArgumentNullException("set", "Set cannot be null.");
            }
            this.WriteLog(LogLevel.Info, "Batch", "Calling Delete(FileSet = '{0}').", new object[] { set.BasePath });
            return StartAsyncFunction<object>(this, FtpOperation.SetItemPermissions, state, new object[] { new RemotePathFileSet(set) });
        }

        /// <summary>
        /// Accepts results from both BeginDelete overloads, since both start SetItemPermissions.
        /// </summary>
        internal void EndDelete(IAsyncResult asyncResult)
        {
            EndOperation(asyncResult, this, "Delete", new Enum[] { FtpOperation.SetItemPermissions });
        }

        /// <summary>
        /// Checks the path inline rather than through ValidateRemotePath: null throws
        /// ArgumentNullException, and any character from InvalidPathChars throws ArgumentException.
        /// An empty string passes both checks, because IndexOfAny on "" returns -1.
        /// </summary>
        internal IAsyncResult BeginChangeDirectory(string remotePath, AsyncCallback callback, object state)
        {
            if (remotePath == null)
            {
                throw new ArgumentNullException("remotePath", "Path cannot be null.");
            }
            if (remotePath.IndexOfAny(InvalidPathChars) >= 0)
            {
                throw new ArgumentException("Illegal characters in path.", "remotePath");
            }
            // The array carries the path followed by a false flag.
            return BeginOperation(false, this, FtpOperation.SetCompression, callback, state, new object[] { remotePath, false });
        }

        /// <summary>
        /// Same inline checks as the Begin form, so both throw before any operation is queued.
        /// </summary>
        public Task ChangeDirectoryAsync(string remotePath, object state = null)
        {
            if (remotePath == null)
            {
                throw new ArgumentNullException("remotePath", "Path cannot be null.");
            }
            if (remotePath.IndexOfAny(InvalidPathChars) >= 0)
            {
                throw new ArgumentException("Illegal characters in path.", "remotePath");
            }
            return StartAsyncFunction<object>(this, FtpOperation.SetCompression, state, new object[] { remotePath, false });
        }

        /// <summary>
        /// Matches against SetCompression, the kind both change-directory starters use.
        /// </summary>
        internal void EndChangeDirectory(IAsyncResult asyncResult)
        {
            EndOperation(asyncResult, this, "ChangeDirectory", new Enum[] { FtpOperation.SetCompression });
        }

        /// <summary>
        /// Same array layout as the delete-file calls: the path plus a completion built from it,
        /// under the SetOwnership kind.
        /// </summary>
        internal IAsyncResult BeginRemoveDirectory(string remotePath, AsyncCallback callback, object state)
        {
            ValidateRemotePath(remotePath);
            return BeginOperation(false, this, FtpOperation.SetOwnership, callback, state, new object[] { remotePath, this.CreateAlternatePathCompletion(remotePath) });
        }

        /// <summary>
        /// Task twin of BeginRemoveDirectory, with the same validation and array.
        /// </summary>
        public Task RemoveDirectoryAsync(string remotePath, object state = null)
        {
            ValidateRemotePath(remotePath);
            return StartAsyncFunction<object>(this, FtpOperation.SetOwnership, state, new object[] { remotePath, this.CreateAlternatePathCompletion(remotePath) });
        }

        internal void EndRemoveDirectory(IAsyncResult asyncResult)
        {
            EndOperation(asyncResult, this, "RemoveDirectory", new Enum[] { FtpOperation.SetOwnership });
        }

        /// <summary>
        /// Takes no input; an empty array is passed rather than null so the argument slot is always
        /// an array.
        /// </summary>
        internal IAsyncResult BeginGetCurrentDirectory(AsyncCallback callback, object state)
        {
            return BeginOperation(false, this, FtpOperation.GetStatus, callback, state, new object[0]);
        }

        /// <summary>
        /// Returns Task&lt;string&gt; through StartAsyncFunction&lt;string&gt;, so the operation's
        /// result must be a string.
        /// </summary>
        public Task<string> GetCurrentDirectoryAsync(object state = null)
        {
            return StartAsyncFunction<string>(this, FtpOperation.GetStatus, state, new object[0]);
        }

        /// <summary>
        /// The cast succeeds for a string or null; any other result type throws
        /// InvalidCastException.
        /// </summary>
        internal string EndGetCurrentDirectory(IAsyncResult asyncResult)
        {
            return (string) EndOperation(asyncResult, this, "GetCurrentDirectory", new Enum[] { FtpOperation.GetStatus });
        }

        /// <summary>
        /// Starts an ExecuteSite operation with the path and a false flag.
        /// </summary>
        internal IAsyncResult BeginGetFileDateTime(string remotePath, AsyncCallback callback, object state)
        {
            ValidateRemotePath(remotePath);
            return BeginOperation(false, this, FtpOperation.ExecuteSite, callback, state, new object[] { remotePath, false });
        }

        /// <summary>
        /// Task&lt;DateTime&gt; twin; the operation result must be a boxed DateTime for the Task to
        /// complete with a value.
        /// </summary>
        public Task<DateTime> GetFileDateTimeAsync(string remotePath, object state = null)
        {
            ValidateRemotePath(remotePath);
            return StartAsyncFunction<DateTime>(this, FtpOperation.ExecuteSite, state, new object[] { remotePath, false });
        }

        /// <summary>
        /// Unboxes the result to DateTime; a null result would throw NullReferenceException here.
        /// </summary>
        internal DateTime EndGetFileDateTime(IAsyncResult asyncResult)
        {
            return (DateTime) EndOperation(asyncResult, this, "GetFileDateTime", new Enum[] { FtpOperation.ExecuteSite });
        }

        /// <summary>
        /// ValidateUploadStream is given length 0, while the array passes remote offset 0 and
        /// length -1 after the command from GetUploadCommand and the remote path.
        /// </summary>
        internal IAsyncResult BeginPutFile(Stream sourceStream, string remotePath, AsyncCallback callback, object state)
        {
            ValidateUploadStream(sourceStream, 0L);
            ValidateRemotePath(remotePath);
            return BeginOperation(false, this, FtpOperation.UploadStream, callback, state, new object[] { this.GetUploadCommand(), remotePath, sourceStream, 0L, -1L, this.CreateStreamTransferCompletion(FileTransferType.Upload, remotePath, sourceStream) });
        }

        /// <summary>
        /// The selector delegate is created the first time this overload runs and stored in
        /// putStreamSelector; later calls reuse it and only convert TransferResult to its Bytes
        /// value.
        /// </summary>
        public Task<long> PutFileAsync(Stream sourceStream, string remotePath, object state = null)
        {
            ValidateUploadStream(sourceStream, 0L);
            ValidateRemotePath(remotePath);
            return StartAsyncOperation<long, TransferResult>(this, FtpOperation.UploadStream, putStreamSelector ?? (putStreamSelector = new AsyncOperationDelegate<long, TransferResult>(SelectPutStreamBytes)), state, new object[] { this.GetUploadCommand(), remotePath, sourceStream, 0L, -1L, this.CreateStreamTransferCompletion(FileTransferType.Upload, remotePath, sourceStream) });
        }

        /// <summary>
        /// Local-file uploads use the AppendFile2 kind; the array order is command, remote path,
        /// local path, remote offset, local offset, length, completion.
        /// </summary>
        internal IAsyncResult BeginPutFile(string localPath, string remotePath, AsyncCallback callback, object state)
        {
            ValidateLocalTransfer(localPath, 0L, 0L);
            ValidateRemotePath(remotePath);
            // Both offsets are 0 and length is -1, while ValidateLocalTransfer was called with
            // offset 0 and length 0.
            return BeginOperation(false, this, FtpOperation.AppendFile2, callback, state, new object[] { this.GetUploadCommand(), remotePath, localPath, 0L, 0L, -1L, this.CreateTransferCompletion(FileTransferType.Upload, remotePath, localPath) });
        }

        public Task<long> PutFileAsync(string localPath, string remotePath, object state = null)
        {
            ValidateLocalTransfer(localPath, 0L, 0L);
            ValidateRemotePath(remotePath);
            return StartAsyncOperation<long, TransferResult>(this, FtpOperation.AppendFile2, putFileSelector ?? (putFileSelector = new AsyncOperationDelegate<long, TransferResult>(SelectPutLocalBytes)), state, new object[] { this.GetUploadCommand(), remotePath, localPath, 0L, 0L, -1L, this.CreateTransferCompletion(FileTransferType.Upload, remotePath, localPath) });
        }

        /// <summary>
        /// ValidateRemoteOffset replaces ValidateRemotePath here, checking the path together with
        /// the remote offset.
        /// </summary>
        internal IAsyncResult BeginPutFile(Stream sourceStream, string remotePath, long remoteOffset, long length, AsyncCallback callback, object state)
        {
            ValidateUploadStream(sourceStream, length);
            ValidateRemoteOffset(remotePath, remoteOffset);
            return BeginOperation(false, this, FtpOperation.UploadStream, callback, state, new object[] { this.GetUploadCommand(), remotePath, sourceStream, remoteOffset, length, this.CreateStreamTransferCompletion(FileTransferType.Upload, remotePath, sourceStream) });
        }

        public Task<long> PutFileAsync(Stream sourceStream, string remotePath, long remoteOffset, long length, object state = null)
        {
            ValidateUploadStream(sourceStream, length);
            ValidateRemoteOffset(remotePath, remoteOffset);
            return StartAsyncOperation<long, TransferResult>(this, FtpOperation.UploadStream, putStreamOffsetSelector ?? (putStreamOffsetSelector = new AsyncOperationDelegate<long, TransferResult>(SelectPutStreamOffsetBytes)), state, new object[] { this.GetUploadCommand(), remotePath, sourceStream, remoteOffset, length, this.CreateStreamTransferCompletion(FileTransferType.Upload, remotePath, sourceStream) });
        }

        /// <summary>
        /// The array places remoteOffset before localOffset, the reverse of the parameter order.
        /// For example, localOffset 100 and remoteOffset 0 give { command, remotePath, localPath,
        /// 0, 100, length, completion }.
        /// </summary>
        internal IAsyncResult BeginPutFile(string localPath, string remotePath, long localOffset, long remoteOffset, long length, AsyncCallback callback, object state)
        {
            ValidateLocalTransfer(localPath, localOffset, length);
            ValidateRemoteOffset(remotePath, remoteOffset);
            return BeginOperation(false, this, FtpOperation.AppendFile2, callback, state, new object[] { this.GetUploadCommand(), remotePath, localPath, remoteOffset, localOffset, length, this.CreateTransferCompletion(FileTransferType.Upload, remotePath, localPath) });
        }

        /// <summary>
        /// Same array order as the Begin overload; this one caches its selector in
        /// putFileOffsetSelector.
        /// </summary>
        public Task<long> PutFileAsync(string localPath, string remotePath, long localOffset, long remoteOffset, long length, object state = null)
        {
            ValidateLocalTransfer(localPath, localOffset, length);
            ValidateRemoteOffset(remotePath, remoteOffset);
            return StartAsyncOperation<long, TransferResult>(this, FtpOperation.AppendFile2, putFileOffsetSelector ?? (putFileOffsetSelector = new AsyncOperationDelegate<long, TransferResult>(SelectPutLocalOffsetBytes)), state, new object[] { this.GetUploadCommand(), remotePath, localPath, remoteOffset, localOffset, length, this.CreateTransferCompletion(FileTransferType.Upload, remotePath, localPath) });
        }

        /// <summary>
        /// Accepts both upload kinds, since stream and local-file puts start different operations.
        /// It unboxes TransferResult and returns its Bytes; a null result would throw on unboxing.
        /// </summary>
        internal long EndPutFile(IAsyncResult asyncResult)
        {
            return ((TransferResult) EndOperation(asyncResult, this, "PutFile", new Enum[] { FtpOperation.UploadStream, FtpOperation.AppendFile2 })).Bytes;
        }

        /// <summary>
        /// Puts the literal FTP command "APPE" in the command slot instead of GetUploadCommand(),
        /// so the server appends the data to the remote file; the remote offset stays 0.
        /// </summary>
        internal IAsyncResult BeginAppendFile(Stream sourceStream, string remotePath, AsyncCallback callback, object state)
        {
            ValidateUploadStream(sourceStream, 0L);
            ValidateRemotePath(remotePath);
            return BeginOperation(false, this, FtpOperation.UploadStream, callback, state, new object[] { "APPE", remotePath, sourceStream, 0L, -1L, this.CreateStreamTransferCompletion(FileTransferType.Upload, remotePath, sourceStream) });
        }

        /// <summary>
        /// Checks the local path alone, not an offset or length; the array still carries local
        /// offset 0 and length -1.
        /// </summary>
        internal IAsyncResult BeginAppendFile(string localPath, string remotePath, AsyncCallback callback, object state)
        {
            ValidateLocalPath(localPath);
            ValidateRemotePath(remotePath);
            return BeginOperation(false, this, FtpOperation.AppendFile2, callback, state, new object[] { "APPE", remotePath, localPath, 0L, 0L, -1L, this.CreateTransferCompletion(FileTransferType.Upload, remotePath, localPath) });
        }

        /// <summary>
        /// Same as the stream append above, but the caller's length is both validated and passed on
        /// instead of -1.
        /// </summary>
        internal IAsyncResult BeginAppendFile(Stream sourceStream, string remotePath, long length, AsyncCallback callback, object state)
        {
            ValidateUploadStream(sourceStream, length);
            ValidateRemotePath(remotePath);
            return BeginOperation(false, this, FtpOperation.UploadStream, callback, state, new object[] { "APPE", remotePath, sourceStream, 0L, length, this.CreateStreamTransferCompletion(FileTransferType.Upload, remotePath, sourceStream) });
        }

        /// <summary>
        /// Task twin of the length-taking stream append; its selector is cached in
        /// appendStreamSelector.
        /// </summary>
        public Task<long> AppendFileAsync(Stream sourceStream, string remotePath, long length, object state = null)
        {
            ValidateUploadStream(sourceStream, length);
            ValidateRemotePath(remotePath);
            return StartAsyncOperation<long, TransferResult>(this, FtpOperation.UploadStream, appendStreamSelector ?? (appendStreamSelector = new AsyncOperationDelegate<long, TransferResult>(SelectAppendStreamBytes)), state, new object[] { "APPE", remotePath, sourceStream, 0L, length, this.CreateStreamTransferCompletion(FileTransferType.Upload, remotePath, sourceStream) });
        }

        /// <summary>
        /// Remote offset is fixed at 0 in the array, since APPE writes after the existing content;
        /// only the local offset and length come from the caller.
        /// </summary>
        internal IAsyncResult BeginAppendFile(string localPath, string remotePath, long localOffset, long length, AsyncCallback callback, object state)
        {
            ValidateLocalTransfer(localPath, localOffset, length);
            ValidateRemotePath(remotePath);
            return BeginOperation(false, this, FtpOperation.AppendFile2, callback, state, new object[] { "APPE", remotePath, localPath, 0L, localOffset, length, this.CreateTransferCompletion(FileTransferType.Upload, remotePath, localPath) });
        }

        /// <summary>
        /// Task twin with the same validation and array; it caches its selector in
        /// appendFileSelector.
        /// </summary>
        public Task<long> AppendFileAsync(string localPath, string remotePath, long localOffset, long length, object state = null)
        {
            ValidateLocalTransfer(localPath, localOffset, length);
            ValidateRemotePath(remotePath);
            return StartAsyncOperation<long, TransferResult>(this, FtpOperation.AppendFile2, appendFileSelector ?? (appendFileSelector = new AsyncOperationDelegate<long, TransferResult>(SelectAppendLocalBytes)), state, new object[] { "APPE", remotePath, localPath, 0L, localOffset, length, this.CreateTransferCompletion(FileTransferType.Upload, remotePath, localPath) });
        }

        /// <summary>
        /// Identical to EndPutFile apart from the operation name passed to EndOperation; appends
        /// start the same two kinds as puts.
        /// </summary>
        internal long EndAppendFile(IAsyncResult asyncResult)
        {
            return ((TransferResult) EndOperation(asyncResult, this, "AppendFile", new Enum[] { FtpOperation.UploadStream, FtpOperation.AppendFile2 })).Bytes;
        }

        /// <summary>
        /// Forwards with offset 0 and count -1, the one combination where a negative count is
        /// accepted.
        /// </summary>
        internal IAsyncResult BeginGetRemoteChecksum(FtpChecksumType type, string remotePath, AsyncCallback callback, object state)
        {
            return this.BeginGetRemoteChecksum(type, remotePath, 0, -1L, callback, state);
        }

        /// <summary>
        /// Task twin of the forwarder, with the same defaults.
        /// </summary>
        public Task<string> GetRemoteChecksumAsync(FtpChecksumType type, string remotePath, object state = null)
        {
            return this.GetRemoteChecksumAsync(type, remotePath, 0, -1L, state);
        }

        /// <summary>
        /// Range rules: offset must be at least 0, count at least -1, and count -1 is allowed only
        /// with offset 0. For example, offset 10 with count -1 throws, offset 0 with count -1
        /// passes, and offset 10 with count 500 passes.
        /// </summary>
        internal IAsyncResult BeginGetRemoteChecksum(FtpChecksumType type, string remotePath, int offset, long count, AsyncCallback callback, object state)
        {
            if (offset < 0)
            {
                throw ArgumentChecks.CreateArgumentOutOfRange("offset", offset, "Argument is out of range of valid values.");
            }
            if (count < -1L)
            {
                throw ArgumentChecks.CreateArgumentOutOfRange("count", count, "Argument is out of range of valid values.");
            }
            if ((offset > 0) && (count < 0L))
            {
                throw ArgumentChecks.CreateArgumentOutOfRange("count", count, "Argument is out of range of valid values.");
            }
            // The type and path are checked only after the numeric ranges, so a bad offset is
            // reported before a bad path.
            ChecksumTypeValidator.Validate(type, "type");
            ValidateRemotePath(remotePath);
            // The array is type, path, offset, count and a trailing true flag.
            return BeginOperation(false, this, FtpOperation.GetChecksum, callback, state, new object[] { type, remotePath, offset, count, true });
        }

        /// <summary>
        /// Repeats the Begin overload's range checks in the same order, so both forms throw the
        /// same exceptions.
        /// </summary>
        public Task<string> GetRemoteChecksumAsync(FtpChecksumType type, string remotePath, int offset, long count, object state = null)
        {
            if (offset < 0)
            {
                throw ArgumentChecks.CreateArgumentOutOfRange("offset", offset, "Argument is out of range of valid values.");
            }
            if (count < -1L)
            {
                throw ArgumentChecks.CreateArgumentOutOfRange("count", count, "Argument is out of range of valid values.");
            }
            if ((offset > 0) && (count < 0L))
            {
                throw ArgumentChecks.CreateArgumentOutOfRange("count", count, "Argument is out of range of valid values.");
            }
            ChecksumTypeValidator.Validate(type, "type");
            ValidateRemotePath(remotePath);
            return StartAsyncFunction<string>(this, FtpOperation.GetChecksum, state, new object[] { type, remotePath, offset, count, true });
        }

        /// <summary>
        /// Casts the GetChecksum result to string.
        /// </summary>
        internal string EndGetRemoteChecksum(IAsyncResult asyncResult)
        {
            return (string) EndOperation(asyncResult, this, "GetRemoteChecksum", new Enum[] { FtpOperation.GetChecksum });
        }

        /// <summary>
        /// Static, so it needs no connection: null is passed where other calls pass this. The
        /// attributes hide it from designers and IntelliSense in favour of the Task form.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public static IAsyncResult BeginCalculateLocalChecksum(FtpChecksumType type, string localPath, AsyncCallback callback, object state)
        {
            ValidateLocalTransfer(localPath, 0L, 0L);
            // The checksum array has no command slot, only type, path, offset 0 and length -1.
            return BeginOperation(false, null, FtpOperation.CalculateFileChecksum, callback, state, new object[] { type, localPath, 0, -1L });
        }

        public static Task<string> CalculateLocalChecksumAsync(FtpChecksumType type, string localPath, object state = null)
        {
            ValidateLocalTransfer(localPath, 0L, 0L);
            return StartAsyncFunction<string>(null, FtpOperation.CalculateFileChecksum, state, new object[] { type, localPath, 0, -1L });
        }

        /// <summary>
        /// The int localOffset is widened to long when passed to ValidateLocalTransfer and stored
        /// as an int in the array.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public static IAsyncResult BeginCalculateLocalChecksum(FtpChecksumType type, string localPath, int localOffset, long length, AsyncCallback callback, object state)
        {
            ValidateLocalTransfer(localPath, localOffset, length);
            return BeginOperation(false, null, FtpOperation.CalculateFileChecksum, callback, state, new object[] { type, localPath, localOffset, length });
        }

        public static Task<string> CalculateLocalChecksumAsync(FtpChecksumType type, string localPath, int localOffset, long length, object state = null)
        {
            ValidateLocalTransfer(localPath, localOffset, length);
            return StartAsyncFunction<string>(null, FtpOperation.CalculateFileChecksum, state, new object[] { type, localPath, localOffset, length });
        }

        /// <summary>
        /// Stream checksums use their own CalculateStreamChecksum kind, with an array of type,
        /// stream and length -1; there is no offset slot.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public static IAsyncResult BeginCalculateLocalChecksum(FtpChecksumType type, Stream sourceStream, AsyncCallback callback, object state)
        {
            ValidateUploadStream(sourceStream, 0L);
            return BeginOperation(false, null, FtpOperation.CalculateStreamChecksum, callback, state, new object[] { type, sourceStream, -1L });
        }

        public static Task<string> CalculateLocalChecksumAsync(FtpChecksumType type, Stream sourceStream, object state = null)
        {
            ValidateUploadStream(sourceStream, 0L);
            return StartAsyncFunction<string>(null, FtpOperation.CalculateStreamChecksum, state, new object[] { type, sourceStream, -1L });
        }

        /// <summary>
        /// Passes the caller's length both to the validator and into the array.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public static IAsyncResult BeginCalculateLocalChecksum(FtpChecksumType type, Stream sourceStream, long length, AsyncCallback callback, object state)
        {
            ValidateUploadStream(sourceStream, length);
            return BeginOperation(false, null, FtpOperation.CalculateStreamChecksum, callback, state, new object[] { type, sourceStream, length });
        }

        public static Task<string> CalculateLocalChecksumAsync(FtpChecksumType type, Stream sourceStream, long length, object state = null)
        {
            ValidateUploadStream(sourceStream, length);
            return StartAsyncFunction<string>(null, FtpOperation.CalculateStreamChecksum, state, new object[] { type, sourceStream, length });
        }

        /// <summary>
        /// Accepts both local checksum kinds and, like the static starters, passes null as the
        /// connection.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public static string EndCalculateLocalChecksum(IAsyncResult asyncResult)
        {
            return (string) EndOperation(asyncResult, null, "CalculateLocalChecksum", new Enum[] { FtpOperation.CalculateFileChecksum, FtpOperation.CalculateStreamChecksum });
        }

        /// <summary>
        /// Both this and SelectResponseText return the file path parsed from the response
        /// description.
        /// </summary>
        private static string SelectDescription(TransferResult result)
        {
            return result.ResponseDescription;
        }

        private static string SelectResponseText(TransferResult result)
        {
            return result.ResponseDescription;
        }

        /// <summary>
        /// The six byte selectors share one body; each is a separate method bound to its own cached
        /// delegate field, one per public upload or append overload.
        /// </summary>
        private static long SelectPutStreamBytes(TransferResult result)
        {
            return result.Bytes;
        }

        private static long SelectPutLocalBytes(TransferResult result)
        {
            return result.Bytes;
        }

        private static long SelectPutStreamOffsetBytes(TransferResult result)
        {
            return result.Bytes;
        }

        private static long SelectPutLocalOffsetBytes(TransferResult result)
        {
            return result.Bytes;
        }

        private static long SelectAppendStreamBytes(TransferResult result)
        {
            return result.Bytes;
        }

        private static long SelectAppendLocalBytes(TransferResult result)
        {
            return result.Bytes;
        }

        /// <summary>
        /// Pairs the server response with the count of bytes moved; a value type, so it travels
        /// boxed through EndOperation and must be unboxed with an exact cast.
        /// </summary>
        internal struct TransferResult
        {
            public long Bytes;
            public FtpResponse Response;

            public TransferResult(FtpResponse response, long bytes)
            {
                this.Response = response;
                this.Bytes = bytes;
            }

            /// <summary>
            /// Parses the response description on every read rather than storing the result.
            /// </summary>
            public string ResponseDescription
            {
                get
                {
                    return FtpResponseParser.ParseFilePath(this.Response.Description);
                }
            }
        }
    }
}
