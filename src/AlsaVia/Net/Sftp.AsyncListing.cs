using System;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AlsaVia.FileSystem;
using AlsaVia.Threading;

namespace AlsaVia.Net
{
    /// <summary>
    /// Implements the Secure File Transfer Protocol for sending and receiving data to an SFTP server.
    /// </summary>
    public partial class Sftp : NetConnection, IDisposable, IFtpClient
    {
        #region GetFile (Stream)

        internal IAsyncResult BeginGetFileToStream(string remotePath, Stream outputStream, long remoteOffset, long length, AsyncCallback callback, object state)
        {
            return this.BeginDownloadStream(remotePath, outputStream, remoteOffset, length, this.CreateTransferInfo(FileTransferType.Download, remotePath, outputStream), callback, state);
        }

        /// <summary>
        /// Starts an asynchronous operation to transfer a file from the remote server to a specified stream.
        /// </summary>
        /// <param name="remotePath">The path of the file to transfer (relative or absolute).</param>
        /// <param name="outputStream">The stream that will store the file.</param>
        /// <param name="remoteOffset">The offset at which to start reading from the remote file.</param>
        /// <param name="length">The maximum length of the file.</param>
        /// <param name="state">An user-provided object that distinguishes this async operation from other Task instances. This object is accessible through the Task's AsyncState property.</param>
        /// <returns>A Task that represents an asynchronous operation to download a file from the remote server.</returns>
        public Task<long> GetFileAsync(string remotePath, Stream outputStream, long remoteOffset, long length, object state = null)
        {
            return this.DownloadStreamAsync(remotePath, outputStream, remoteOffset, length, this.CreateTransferInfo(FileTransferType.Download, remotePath, outputStream), state);
        }

        #endregion

        #region GetFile (string, string)

        internal IAsyncResult BeginGetFileToLocal(string remotePath, string localPath, long remoteOffset, long localOffset, long length, AsyncCallback callback, object state)
        {
            // OpenOrCreate keeps an existing local file, so bytes before localOffset are not
            // removed and a transfer can resume into it.
            return this.BeginDownload(FileMode.OpenOrCreate, remotePath, localPath, remoteOffset, localOffset, length, this.CreateTransferInfo(FileTransferType.Download, remotePath, localPath), callback, state);
        }

        /// <summary>
        /// Starts an asynchronous operation to transfer data from the remote server to a file with specified name.
        /// </summary>
        /// <param name="remotePath">The path to the remote file (relative or absolute).</param>
        /// <param name="localPath">The local path where the file should be downloaded.</param>
        /// <param name="remoteOffset">The offset at which to start reading from the remote file.</param>
        /// <param name="localOffset">The offset at which to start writing to the target file.</param>
        /// <param name="length">The maximum length of the file.</param>
        /// <param name="state">An user-provided object that distinguishes this async operation from other Task instances. This object is accessible through the Task's AsyncState property.</param>
        /// <returns>A Task that represents an asynchronous operation to download a file from the remote server.</returns>
        public Task<long> GetFileAsync(string remotePath, string localPath, long remoteOffset, long localOffset, long length, object state = null)
        {            
            return this.DownloadAsync2(FileMode.OpenOrCreate, remotePath, localPath, remoteOffset, localOffset, length, this.CreateTransferInfo(FileTransferType.Download, remotePath, localPath), state);
        }

        internal long EndGetFile(IAsyncResult asyncResult)
        {
            // The name passed here is the operation name used when errors are reported for this
            // end call.
            return this.EndDownload(asyncResult, "GetFile");
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("GetFiles method is obsolete. Please use the Upload method instead.", false)]
        internal void EndGetFiles(IAsyncResult asyncResult)
        {
            // This ends an operation started as a batch download; it checks against the same
            // operation value as EndDownload.
            EndAsyncOperation(asyncResult, this, "GetFiles", new Enum[] { SftpOperation.TransferFiles });
        }

        #endregion

        #region Download (string, string)

        internal IAsyncResult BeginDownloadBatch(string remotePath, string localDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode, AsyncCallback callback, object state)
        {
            ValidateRemotePath(remotePath);
            ValidateLocalDirectoryPath(localDirectoryPath);
            ArgumentValidator.ValidateSearchMode(traversalMode, "traversalMode");
            ArgumentValidator.ValidateFileCopyType(transferMethod, "transferMethod");
            ArgumentValidator.ValidateOverwriteMode(existingFileMode, "existingFileMode", false);
            // The remote path is checked against the traversal mode only after each argument has
            // passed its own check, so a bad enum value is reported before any path rule.
            PathArgumentValidator.ValidatePathWithSeparators(remotePath, traversalMode, this.GetPathSeparators(), "remotePath");
            this.WriteLog(LogLevel.Debug, "Batch", "Calling Download(string = '{0}', string = '{1}', TraversalMode = '{2}', TransferMethod = '{3}', ActionOnExistingFiles = '{4}').", remotePath, localDirectoryPath, traversalMode, transferMethod, existingFileMode);
            // The argument array is positional and must match what the batch download operation
            // reads: transfer type, context, request, local directory, method, move mode, link
            // mode, then overwrite mode. BeginDownloadBatch, both DownloadAsync overloads and
            // BeginDownloadFileSet build the same layout.
            return BeginAsyncOperation(false, this, SftpOperation.TransferFiles, callback, state, new object[]
            {
                FileTransferType.Download,
                new ChannelContext(state),
                new TransferRequest(this.GetPathSeparators(), remotePath, traversalMode, FileTransferType.Download, false),
                localDirectoryPath,
                transferMethod,               
                this.Settings.MultiFileMoveMode,
                this.Settings.MultiFileLinkMode,
                existingFileMode
            });
        }

        /// <summary>
        /// Starts an asynchronous operation to download all the files within a directory on the remote server to a local path.
        /// </summary>
        /// <param name="remotePath">The greatest common ancestor path for all the files to download from the server.</param>
        /// <param name="localDirectoryPath">The local directory path where all downloaded files should be saved.</param>
        /// <param name="traversalMode">Specifies whether to keep or skip files and subfolders of the folders being downloaded.</param>
        /// <param name="transferMethod">The action to perform on the remote file: copy, move, link.</param>
        /// <param name="existingFileMode">Specifies the action to take on the local existing files.</param>
        /// <param name="state">An user-provided object that distinguishes this async operation from other Task instances. This object is accessible through the Task's AsyncState property.</param>
        /// <returns>A Task that represents an asynchronous operation to download files from the remote server to the local computer.</returns>
        public Task DownloadAsync(string remotePath, string localDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode, object state = null)
        {
            ValidateRemotePath(remotePath);
            ValidateLocalDirectoryPath(localDirectoryPath);
            ArgumentValidator.ValidateSearchMode(traversalMode, "traversalMode");
            ArgumentValidator.ValidateFileCopyType(transferMethod, "transferMethod");
            ArgumentValidator.ValidateOverwriteMode(existingFileMode, "existingFileMode", false);
            PathArgumentValidator.ValidatePathWithSeparators(remotePath, traversalMode, this.GetPathSeparators(), "remotePath");
            this.WriteLog(LogLevel.Debug, "Batch", "Calling Download(string = '{0}', string = '{1}', TraversalMode = '{2}', TransferMethod = '{3}', ActionOnExistingFiles = '{4}').", remotePath, localDirectoryPath, traversalMode, transferMethod, existingFileMode);
            // Same argument layout as BeginDownloadBatch; only the way the operation is started
            // differs.
            return StartAsyncTyped<object>(this, SftpOperation.TransferFiles, state, new object[]
            {
                FileTransferType.Download,
                new ChannelContext(state),
                new TransferRequest(this.GetPathSeparators(), remotePath, traversalMode, FileTransferType.Download, false),
                localDirectoryPath,
                transferMethod,          
                this.Settings.MultiFileMoveMode,
                this.Settings.MultiFileLinkMode,
                existingFileMode
            });
        }

        internal IAsyncResult BeginDownloadFileSet(TransferFileList fileSet, string localDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode, AsyncCallback callback, object state)
        {
            // The set is checked before anything else because its BasePath is read for the log
            // line below.
            if (fileSet == null)
            {
                // The parameter name "set" matches the public DownloadAsync overload, so the
                // exception reads the same from either entry point.
                throw new ArgumentNullException("set", "Set cannot be null.");
            }

            ValidateLocalDirectoryPath(localDirectoryPath);
            ArgumentValidator.ValidateFileCopyType(transferMethod, "transferMethod");
            ArgumentValidator.ValidateOverwriteMode(existingFileMode, "existingFileMode", false);
            this.WriteLog(LogLevel.Debug, "Batch", "Calling Download(FileSet = '{0}', string = '{1}', TransferMethod = '{2}', ActionOnExistingFiles = '{3}').", fileSet.BasePath, localDirectoryPath, transferMethod, existingFileMode);
            // A file set replaces the path and traversal mode inside the request; the other
            // entries keep the same positions as the path-based download.
            return BeginAsyncOperation(false, this, SftpOperation.TransferFiles, callback, state, new object[]
            {
                FileTransferType.Download,
                new ChannelContext(state),
                new TransferRequest(fileSet),
                localDirectoryPath,                
                transferMethod,               
                this.Settings.MultiFileMoveMode,
                this.Settings.MultiFileLinkMode,
                existingFileMode
            });
        }

        /// <summary>
        /// Starts an asynchronous operation to download the specified SftpItem instances to a local path.
        /// </summary>
        /// <param name="set">A collection of SftpItem instances to download to a local path.</param>
        /// <param name="localDirectoryPath">The local directory path where all downloaded files should be saved.</param>
        /// <param name="transferMethod">The action to perform on the remote file: copy, move, link.</param>
        /// <param name="existingFileMode">Specifies the action to take on the local existing files.</param>
        /// <param name="state">An user-provided object that distinguishes this async operation from other Task instances. This object is accessible through the Task's AsyncState property.</param>
        /// <returns>A Task that represents an asynchronous operation to download files from the remote server to the local computer.</returns>
        public Task DownloadAsync(TransferFileList set, string localDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode, object state = null)
        {
            if (set == null)
            {
                throw new ArgumentNullException("set", "Set cannot be null.");
            }

            ValidateLocalDirectoryPath(localDirectoryPath);
            ArgumentValidator.ValidateFileCopyType(transferMethod, "transferMethod");
            ArgumentValidator.ValidateOverwriteMode(existingFileMode, "existingFileMode", false);
            this.WriteLog(LogLevel.Debug, "Batch", "Calling Download(FileSet = '{0}', string = '{1}', TransferMethod = '{2}', ActionOnExistingFiles = '{3}').", set.BasePath, localDirectoryPath, transferMethod, existingFileMode);
            return StartAsyncTyped<object>(this, SftpOperation.TransferFiles, state, new object[]
            {
                FileTransferType.Download,
                new ChannelContext(state),
                new TransferRequest(set),
                localDirectoryPath,
                transferMethod,               
                this.Settings.MultiFileMoveMode,
                this.Settings.MultiFileLinkMode,
                existingFileMode
            });
        }

        internal void EndDownload(IAsyncResult asyncResult)
        {
            // Only results started with the batch download operation are accepted here.
            EndAsyncOperation(asyncResult, this, "Download", new Enum[] { SftpOperation.TransferFiles });
        }

        #endregion

        #region GetList

        internal IAsyncResult BeginGetList(AsyncCallback callback, object state)
        {
            // Listing arguments are positional: path, pattern, context, then the value from
            // CreateListInfo. Null path and pattern list the current directory.
            return BeginAsyncOperation(false, this, SftpOperation.GetList, callback, state, new object[]
            {
                null,
                null,
                new ChannelContext(state),
                this.CreateListInfo(null)
            });
        }

        /// <summary>
        /// Starts an asynchronous operation to return a list of objects that describe all folders and files in the current directory on a remote server.
        /// </summary>
        /// <param name="state">An user-provided object that distinguishes this async operation from other Task instances. This object is accessible through the Task's AsyncState property.</param>
        /// <returns>A Task that represents an asynchronous operation to return a list of SftpItem instances containing info for all files and folders in the current directory.</returns>
        public Task<SftpItemCollection> GetListAsync(object state = null)
        {
            return StartAsyncTyped<SftpItemCollection>(this, SftpOperation.GetList, state, new object[]
            {                
                null,
                null,
                new ChannelContext(state),
                this.CreateListInfo(null)
            });
        }

        internal IAsyncResult BeginGetListForPath(string path, AsyncCallback callback, object state)
        {
            Regex pattern;
            // SplitListPath may split the path and give back a pattern in addition to it; both go to
            // the operation, so the path used is the returned one, not the caller's original.
            path = this.SplitListPath(path, out pattern);
            return BeginAsyncOperation(false, this, SftpOperation.GetList, callback, state, new object[]
            {
                path,
                pattern,
                new ChannelContext(state),
                this.CreateListInfo(path)
            });
        }

        /// <summary>
        /// Starts an asynchronous operation to return a list of objects that describe all folders and files in a specified directory on a remote server.
        /// </summary>
        /// <param name="path">The path to the remote folder whose item list should be returned. If null is specified, the remote working directory is used.</param>
        /// <param name="state">An user-provided object that distinguishes this async operation from other Task instances. This object is accessible through the Task's AsyncState property.</param>
        /// <returns>A Task that represents an asynchronous operation to return a list of SftpItem instances containing info for all files and folders in the specified remote directory.</returns>
        public Task<SftpItemCollection> GetListAsync(string path, object state = null)
        {
            Regex pattern;
            path = this.SplitListPath(path, out pattern);
            return StartAsyncTyped<SftpItemCollection>(this, SftpOperation.GetList, state, new object[]
            {
                path,
                pattern,
                new ChannelContext(state),
                this.CreateListInfo(path)
            });
        }

        internal SftpItemCollection EndGetList(IAsyncResult asyncResult)
        {
            // The cast assumes the listing operation produces an SftpItemCollection; a result from
            // a different operation is rejected by the operation check first.
            return (SftpItemCollection)EndAsyncOperation(asyncResult, this, "GetList", new Enum[] { SftpOperation.GetList });
        }

        #endregion

        #region GetItems

        internal IAsyncResult BeginGetItems(string remotePath, SearchMode traversalMode, AsyncCallback callback, object state)
        {
            ValidateRemotePath(remotePath);
            ArgumentValidator.ValidateSearchMode(traversalMode, "traversalMode");
            PathArgumentValidator.ValidatePathWithSeparators(remotePath, traversalMode, this.GetPathSeparators(), "remotePath");
            this.WriteLog(LogLevel.Debug, "Batch", "Calling GetItems(string = '{0}', TraversalMode = '{1}').", remotePath, traversalMode);
            // The request uses the SftpItems transfer type, so the same traversal as a download
            // collects item descriptions instead of moving files.
            return BeginAsyncOperation(false, this, SftpOperation.GetItems, callback, state, new object[]
            {
                new ChannelContext(state),
                new TransferRequest(this.GetPathSeparators(), remotePath, traversalMode, FileTransferType.List, false)
            });
        }

        /// <summary>
        /// Starts an asynchronous operation to return a list of SftpItem objects describing the contents of folder within the remote folder identified by remotePath.
        /// </summary>
        /// <param name="remotePath">The greatest common ancestor path for all the items to retrieve information for. Must be the path to a folder.</param>
        /// <param name="traversalMode">Specifies whether to keep or skip files and subfolders of the folders on the remote server.</param>
        /// <param name="state">An user-provided object that distinguishes this async operation from other Task instances. This object is accessible through the Task's AsyncState property.</param>
        /// <returns>A Task that represents an asynchronous operation to return a list of SftpItem instances that describe the contents of the remote path.</returns>
        public Task<SftpItemCollection> GetItemsAsync(string remotePath, SearchMode traversalMode, object state = null)
        {
            ValidateRemotePath(remotePath);
            ArgumentValidator.ValidateSearchMode(traversalMode, "traversalMode");
            PathArgumentValidator.ValidatePathWithSeparators(remotePath, traversalMode, this.GetPathSeparators(), "remotePath");
            this.WriteLog(LogLevel.Debug, "Batch", "Calling GetItems(string = '{0}', TraversalMode = '{1}').", remotePath, traversalMode);
            return StartAsyncTyped<SftpItemCollection>(this, SftpOperation.GetItems, state, new object[]
            {
                new ChannelContext(state),
                new TransferRequest(this.GetPathSeparators(), remotePath, traversalMode, FileTransferType.List, false)
            });
        }

        internal IAsyncResult BeginGetItemsFileSet(TransferFileList fileSet, AsyncCallback callback, object state)
        {
            if (fileSet == null)
            {
                throw new ArgumentNullException("set", "Set cannot be null.");
            }

            this.WriteLog(LogLevel.Debug, "Batch", "Calling GetItems(FileSet = '{0}').", fileSet.BasePath);
            return BeginAsyncOperation(false, this, SftpOperation.GetItems, callback, state, new object[]
            {
                new ChannelContext(state),
                new TransferRequest(fileSet)
            });
        }

        /// <summary>
        /// Starts an asynchronous operation to return a list of SftpItem objects for all objects in the specified file set.
        /// </summary>
        /// <param name="set">The file set whose items should be returned.</param>
        /// <param name="state">An user-provided object that distinguishes this async operation from other Task instances. This object is accessible through the Task's AsyncState property.</param>
        /// <returns>A Task that represents an asynchronous operation to return a list of SftpItem instances that describe the contents of the remote folder.</returns>
        public Task<SftpItemCollection> GetItemsAsync(TransferFileList set, object state = null)
        {
            if (set == null)
            {
                throw new ArgumentNullException("set", "Set cannot be null.");
            }

            this.WriteLog(LogLevel.Debug, "Batch", "Calling GetItems(FileSet = '{0}').", set.BasePath);
            return StartAsyncTyped<SftpItemCollection>(this, SftpOperation.GetItems, state, new object[]
            {
                new ChannelContext(state),
                new TransferRequest(set)
            });
        }

        internal SftpItemCollection EndGetItems(IAsyncResult asyncResult)
        {
            // The cast assumes the GetItems operation returns an SftpItemCollection.
            return (SftpItemCollection)EndAsyncOperation(asyncResult, this, "GetItems", new Enum[] { SftpOperation.GetItems });
        }

        /// <summary>
        /// Used where an item's length is needed as a delegate.
        /// </summary>
        private static long GetItemLength(SftpItem item)
        {
            return item.Length;
        }

        /// <summary>
        /// Used where an item's modified time is needed as a delegate.
        /// </summary>
        private static DateTime GetItemModified(SftpItem item)
        {
            return item.Modified;
        }

        #endregion

        #region GetRawList

        internal IAsyncResult BeginGetRawList(AsyncCallback callback, object state)
        {
            // Raw listing takes path, pattern and context only; unlike GetList there is no fourth
            // entry.
            return BeginAsyncOperation(false, this, SftpOperation.GetRawList, callback, state, new object[]
            {
                null,
                null,
                new ChannelContext(state)
            });
        }

        /// <summary>
        /// Starts an asynchronous operation to return a raw, unparsed format for the list of files and folders in the current remote directory.
        /// </summary>
        /// <param name="state">An user-provided object that distinguishes this async operation from other Task instances. This object is accessible through the Task's AsyncState property.</param>
        /// <returns>A Task that represents an asynchronous operation to return a list of strings containing the raw data returned by the server for the remote directory listing.</returns>
        public Task<string[]> GetRawListAsync(object state = null)
        {
            return StartAsyncTyped<string[]>(this, SftpOperation.GetRawList, state, new object[]
            {
                null,
                null,
                new ChannelContext(state)
            });
        }

        internal IAsyncResult BeginGetRawListForPath(string path, AsyncCallback callback, object state)
        {
            Regex pattern;
            // The pattern taken from the path is passed along with the path that is left.
            path = this.SplitListPath(path, out pattern);
            return BeginAsyncOperation(false, this, SftpOperation.GetRawList, callback, state, new object[]
            {
                path,
                pattern,
                new ChannelContext(state)
            });
        }

        /// <summary>
        /// Starts an asynchronous operation to return a raw, unparsed format for list of files and folders in a specified directory on the remote server.
        /// </summary>
        /// <param name="path">The remote path to list. If null is specified, the remote working directory is used.</param>
        /// <param name="state">An user-provided object that distinguishes this async operation from other Task instances. This object is accessible through the Task's AsyncState property.</param>
        /// <returns>A Task that represents an asynchronous operation to return a list of strings containing the raw data returned by the server for the specified remote directory listing.</returns>
        public Task<string[]> GetRawListAsync(string path, object state = null)
        {
            Regex pattern;
            path = this.SplitListPath(path, out pattern);
            return StartAsyncTyped<string[]>(this, SftpOperation.GetRawList, state, new object[]
            {
                path,
                pattern,
                new ChannelContext(state)
            });
        }

        internal string[] EndGetRawList(IAsyncResult asyncResult)
        {
            return (string[])EndAsyncOperation(asyncResult, this, "GetRawList", new Enum[] { SftpOperation.GetRawList });
        }

        #endregion

        #region GetNameList

        internal IAsyncResult BeginGetNameList(AsyncCallback callback, object state)
        {
            // Name listing takes the same three arguments as raw listing.
            return BeginAsyncOperation(false, this, SftpOperation.GetNameList, callback, state, new object[]
            {
                null,
                null,
                new ChannelContext(state)
            });
        }

        /// <summary>
        /// Starts an asynchronous operation to return a short-form list of files and folders (without ownership, permission or date information) in the current remote directory.
        /// </summary>
        /// <param name="state">An user-provided object that distinguishes this async operation from other Task instances. This object is accessible through the Task's AsyncState property.</param>
        /// <returns>A Task that represents an asynchronous operation to return a list of strings containing the name of each entry in the current remote directory.</returns>
        public Task<string[]> GetNameListAsync(object state = null)
        {
            return StartAsyncTyped<string[]>(this, SftpOperation.GetNameList, state, new object[]
            {
                null,
                null,
                new ChannelContext(state)
            });
        }

        internal IAsyncResult BeginGetNameListForPath(string path, AsyncCallback callback, object state)
        {
            Regex pattern;
            // As in the other listings, the path goes through SplitListPath before it is used.
            path = this.SplitListPath(path, out pattern);
            return BeginAsyncOperation(false, this, SftpOperation.GetNameList, callback, state, new object[]
            {
                path,
                pattern,
                new ChannelContext(state)
            });
        }

        /// <summary>
        /// Starts an asynchronous operation to return a short-form list of files and folders (without ownership, permission or date information) in the specified path on the remote server.
        /// </summary>
        /// <param name="path">The remote path to list. If null is specified, the remote working directory is used.</param>
        /// <param name="state">An user-provided object that distinguishes this async operation from other Task instances. This object is accessible through the Task's AsyncState property.</param>
        /// <returns>A Task that represents an asynchronous operation to return a list of strings containing the name of each entry in the specified remote directory.</returns>
        public Task<string[]> GetNameListAsync(string path, object state = null)
        {
            Regex pattern;
            path = this.SplitListPath(path, out pattern);
            return StartAsyncTyped<string[]>(this, SftpOperation.GetNameList, state, new object[]
            {
                path,
                pattern,
                new ChannelContext(state)
            });
        }

        internal string[] EndGetNameList(IAsyncResult asyncResult)
        {
            return (string[])EndAsyncOperation(asyncResult, this, "GetNameList", new Enum[] { SftpOperation.GetNameList });
        }

        #endregion

        #region FileExists

        internal IAsyncResult BeginFileExists(string remotePath, AsyncCallback callback, object state)
        {
            // The path is checked before the operation starts, so an invalid path fails the call
            // right away instead of failing the operation.
            ValidateRemotePath(remotePath);
            return BeginAsyncOperation(false, this, SftpOperation.FileExists, callback, state, new object[]
            {
                remotePath,
                new ChannelContext(state)
            });
        }

        /// <summary>
        /// Starts an asynchronous operation to determine if a file exists on the remote server.
        /// </summary>
        /// <param name="remotePath">The file to determine existence for. If the path is not absolute, it is relative to the active working directory.</param>
        /// <param name="state">An user-provided object that distinguishes this async operation from other Task instances. This object is accessible through the Task's AsyncState property.</param>
        /// <returns>A Task that represents an asynchronous operation to determine whether a file exists on the remote server.</returns>
        public Task<bool> FileExistsAsync(string remotePath, object state = null)
        {
            ValidateRemotePath(remotePath);
            return StartAsyncTyped<bool>(this, SftpOperation.FileExists, state, new object[]
            {
                remotePath,
                new ChannelContext(state)
            });
        }

        internal bool EndFileExists(IAsyncResult asyncResult)
        {
            // The result is unboxed to bool, so the existence operation must always produce a
            // boolean.
            return (bool)EndAsyncOperation(asyncResult, this, "FileExists", new Enum[] { SftpOperation.FileExists });
        }

        #endregion

        #region DirectoryExists

        internal IAsyncResult BeginDirectoryExists(string remotePath, AsyncCallback callback, object state)
        {
            // Same early path check as FileExists.
            ValidateRemotePath(remotePath);
            return BeginAsyncOperation(false, this, SftpOperation.DirectoryExists, callback, state, new object[]
            {
                remotePath,
                new ChannelContext(state)
            });
        }

        /// <summary>
        /// Starts an asynchronous operation to determine if a directory exists on the remote server.
        /// </summary>
        /// <param name="remotePath">The directory path to determine existence for. If the path is not absolute, it is relative to the active working directory.</param>
        /// <param name="state">An user-provided object that distinguishes this async operation from other Task instances. This object is accessible through the Task's AsyncState property.</param>
        /// <returns>A Task that represents an asynchronous operation to determine whether a directory exists on the remote server.</returns>
        public Task<bool> DirectoryExistsAsync(string remotePath, object state = null)
        {
            ValidateRemotePath(remotePath);
            return StartAsyncTyped<bool>(this, SftpOperation.DirectoryExists, state, new object[]
            {
                remotePath,
                new ChannelContext(state)
            });
        }

        internal bool EndDirectoryExists(IAsyncResult asyncResult)
        {
            return (bool)EndAsyncOperation(asyncResult, this, "DirectoryExists", new Enum[] { SftpOperation.DirectoryExists });
        }

        #endregion

        #region OpenFile

        internal IAsyncResult BeginOpenFileStream(string remotePath, SeekOrigin origin, long offset, AsyncCallback callback, object state)
        {
            ValidateRemotePath(remotePath);
            // Origin and offset are checked together before anything starts, since a valid offset
            // depends on the origin.
            ValidateSeekOrigin(origin, offset);
            // Stream arguments are positional: remote path, origin, offset, then context.
            return BeginAsyncOperation(false, this, SftpOperation.OpenDownloadStream, callback, state, new object[]
            {
                remotePath,
                origin,
                offset,
                new ChannelContext(state)
            });
        }

        internal Task<Stream> OpenFileStreamAsync(string remotePath, SeekOrigin origin, long offset, object state = null)
        {
            ValidateRemotePath(remotePath);
            ValidateSeekOrigin(origin, offset);
            return StartAsyncTyped<Stream>(this, SftpOperation.OpenDownloadStream, state, new object[]
            {
                remotePath,
                origin,
                offset,
                new ChannelContext(state)
            });
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        private Stream EndOpenFileStream(IAsyncResult asyncResult, string methodName)
        {
            // methodName lets the caller choose which name appears in errors reported for this end
            // call.
            return (Stream)EndAsyncOperation(asyncResult, this, methodName, new Enum[] { SftpOperation.OpenDownloadStream });
        }

        #endregion

        #region OpenFileForWrite

        internal IAsyncResult BeginOpenFileStreamForWrite(string remotePath, SeekOrigin origin, long offset, AsyncCallback callback, object state)
        {
            ValidateRemotePath(remotePath);
            ValidateSeekOrigin(origin, offset);
            // Uses the same argument layout as opening for read; only the operation value differs.
            return BeginAsyncOperation(false, this, SftpOperation.OpenUploadStream, callback, state, new object[]
            {
                remotePath,
                origin,
                offset,
                new ChannelContext(state)
            });
        }

        internal Task<Stream> OpenFileStreamForWriteAsync(string remotePath, SeekOrigin origin, long offset, object state = null)
        {
            ValidateRemotePath(remotePath);
            ValidateSeekOrigin(origin, offset);
            return StartAsyncTyped<Stream>(this, SftpOperation.OpenUploadStream, state, new object[]
            {
                remotePath,
                origin,
                offset,
                new ChannelContext(state)
            });
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        private Stream EndOpenFileStreamForWrite(IAsyncResult asyncResult, string methodName)
        {
            // Accepts only results from the open-for-write operation, so a read stream's result
            // cannot be ended here.
            return (Stream)EndAsyncOperation(asyncResult, this, methodName, new Enum[] { SftpOperation.OpenUploadStream });
        }

        #endregion

        #region KeepAlive

        internal IAsyncResult BeginKeepAlive(AsyncCallback callback, object state)
        {
            // Keep-alive takes no arguments and uses no channel context.
            return BeginAsyncOperation(false, this, SftpOperation.KeepAlive, callback, state, new object[0]);
        }

        /// <summary>
        /// Starts an asynchronous keep-alive operation on the connection.
        /// </summary>
        /// <param name="state">An user-provided object that distinguishes this async operation from other Task instances. This object is accessible through the Task's AsyncState property.</param>
        /// <returns>A Task that represents the asynchronous keep-alive operation.</returns>
        public Task KeepAliveAsync(object state = null)
        {
            return StartAsyncTyped<object>(this, SftpOperation.KeepAlive, state, new object[0]);
        }

        internal void EndKeepAlive(IAsyncResult asyncResult)
        {
            EndAsyncOperation(asyncResult, this, "KeepAlive", new Enum[] { SftpOperation.KeepAlive });
        }

        #endregion

        #region GetCurrentDirectory
                
        internal IAsyncResult BeginGetWorkingDirectory(AsyncCallback callback, object state)
        {
            // Takes no arguments; the operation produces the working directory as a string.
            return BeginAsyncOperation(false, this, SftpOperation.GetCurrentDirectory, callback, state, new object[0]);
        }

        internal Task<string> GetWorkingDirectoryAsync(object state = null)
        {            
            return StartAsyncTyped<string>(this, SftpOperation.GetCurrentDirectory, state, new object[0]);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        private string EndGetWorkingDirectory(IAsyncResult asyncResult, string methodName)
        {
            // The cast assumes the operation produces a string.
            return (string)EndAsyncOperation(asyncResult, this, methodName, new Enum[] { SftpOperation.GetCurrentDirectory });
        }

        #endregion

        #region Private Nested Classes

        /// <summary>
        /// An SSH session that forwards banner, host-key fingerprint and login prompt events to the
        /// owning Sftp client's handlers. The contexts it holds are non-null only while one of its
        /// authenticate or negotiate calls is running.
        /// </summary>
        private class AuthenticatingSshSession : SshSession
        {
            private Sftp owner;
            private ChannelContext bannerState;
            private ChannelContext negotiationState;

            public AuthenticatingSshSession(Sftp sftp, ISocket socket)
                : base(socket)
            {
                this.owner = sftp;
            }

            public void AuthenticateUser(string userName, string password, SshPrivateKey privateKey, ChannelContext context)
            {
                // The context is held only for this call so banners and login prompts raised
                // during it reach the right operation; finally resets it so a later event cannot
                // reuse a stale context.
                this.bannerState = context;

                try
                {
                    // With neither a password nor a key, the user-name-only overload is used,
                    // which leaves the server's prompts to drive the login through
                    // OnAuthenticationRequest.
                    if (password == null && privateKey == null)
                    {
                        this.Authenticate(userName);
                    }
                    else
                    {
                        this.Authenticate(userName, password, privateKey);
                    }
                }
                finally
                {
                    this.bannerState = null;
                }
            }

            /// <summary>
            /// Same pattern as AuthenticateUser: the context lives only for the duration of the
            /// GSSAPI exchange and is cleared in finally.
            /// </summary>
            public void AuthenticateGssApi(SshGssApiCredentials credentials, ChannelContext context)
            {
                this.bannerState = context;

                try
                {
                    this.Authenticate(credentials);
                }
                finally
                {
                    this.bannerState = null;
                }
            }

            /// <summary>
            /// Keeps the caller's context only for the length of the negotiation, so fingerprint
            /// events raised during it can carry that context; the finally block clears it even
            /// when negotiation throws.
            /// </summary>
            public void NegotiateSession(ChannelContext context)
            {
                this.negotiationState = context;

                try
                {
                    this.Negotiate();
                }
                finally
                {
                    this.negotiationState = null;
                }
            }

            protected override void OnBannerReceived(SshMessageEventArgs e)
            {
                if (this.owner.bannerHandler != null)
                {
                    // The banner is raised with the context saved by the authenticating call, so
                    // the handler sees the state of the operation that triggered it.
                    this.owner.RaiseEvent<SshMessageEventArgs>(new AlsaVia.Threading.EventCallback<SshMessageEventArgs>(this.owner.RaiseBannerReceived), e, this.bannerState);
                }

                // The base handler always runs after the client's handler, whether or not the
                // client subscribed.
                base.OnBannerReceived(e);
            }

            protected override void OnFingerprintCheck(SshFingerprintEventArgs e)
            {
                if (this.owner.fingerprintHandler != null)
                {
                    // The fingerprint is raised with the negotiation context, which is set only
                    // while NegotiateSession runs; a check outside that call passes null.
                    this.owner.RaiseEventAsync<SshFingerprintEventArgs>(new AlsaVia.Threading.EventCallback<SshFingerprintEventArgs>(this.owner.RaiseFingerprintCheck), e, this.negotiationState);
                }

                // The base check runs only when the session has its own fingerprint handler, so
                // with no handler at all the fingerprint is not checked: the key is accepted.
                if (this.HasFingerprintEventHandler)
                {
                    base.OnFingerprintCheck(e);
                }
                else if (this.owner.fingerprintHandler == null)
                {
                    e.Accept = true;
                }
            }

            protected override void OnAuthenticationRequest(SshAuthnRequestEventArgs e)
            {
                // Tracks whether any handler saw the request, from the client or on the session
                // itself.
                var ok = false;

                if (this.owner.authenticationRequestHandler != null)
                {
                    // The prompt is raised with the banner context, because authentication
                    // requests arrive while AuthenticateUser or AuthenticateGssApi holds that
                    // context; outside those calls it is null.
                    this.owner.RaiseEventAsync<SshAuthnRequestEventArgs>(new AlsaVia.Threading.EventCallback<SshAuthnRequestEventArgs>(this.owner.RaiseAuthenticationRequest), e, this.bannerState);
                    ok = true;
                }

                // This runs even after the client's handler was raised, so a handler attached to
                // the session itself still gets the request; either path counts as handled.
                if (this.HasAuthenticationRequestEventHandler)
                {
                    base.OnAuthenticationRequest(e);
                    ok = true;
                }

                // Only when no handler saw the prompt is it ignored, so the session declines the
                // request rather than waiting on an answer that never comes.
                if (!ok)
                {
                    e.Ignore();
                }
            }
        }

        private sealed partial class AsyncOperationState<T, U>
        {
            /// <summary>
            /// The task handed to the caller of an ...Async method; the operation completes it when
            /// it finishes.
            /// </summary>
            public TaskCompletionSource<T> completionSource;
            /// <summary>
            /// Records whether the operation finished on the starting thread.
            /// </summary>
            public bool completesSynchronously;

            public Sftp sftp;

            public SftpOperation operation;

            public AsyncCompletedCallback<T, U> callback;            
        }

        #endregion
    }
}
