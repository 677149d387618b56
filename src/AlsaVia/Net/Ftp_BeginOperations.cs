/*
 * Gives each FTP command an APM Begin/End pair and a Task-returning Async method. Each method that
 * validates its arguments does so on the calling thread before dispatch, then hands an
 * FtpOperation code and a positional object[] of arguments to BeginOperation, StartAsyncFunction
 * or StartAsyncOperation. End methods pass the IAsyncResult back to EndOperation with the codes
 * they accept and cast the returned object to the expected type. The code and argument order
 * chosen at Begin must therefore match what End and the dispatcher expect. Batch transfers wrap
 * their paths in a RemotePathFileSet, and the download overloads take move and link modes from
 * Settings.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;

using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
    public partial class Ftp
    {



        #region Upload
        /// <summary>
        /// Validates every upload argument, then starts a CopyFileTo operation. The array order is
        /// transfer set, remote path, transfer method, move mode, link mode, overwrite mode, and
        /// UploadFilesAsyncCore builds the same array, so change both together.
        /// </summary>
        private IAsyncResult BeginUploadFiles(string localPath, string remotePath,
            SearchMode traversalMode, FileCopyType transferMethod, FileModeMode moveMode,
            LinkFollowMode linkProcessingMode, OverwriteMode actionOnExistingFiles,
            bool transferDirectory,
            AsyncCallback asyncCallback, object state)
        {
            // The local source is checked before the remote target, so a bad local path is
            // reported first even when both are invalid.
            ValidateLocalPath(localPath);

            ValidateRemoteDirectoryPath(remotePath);

            EnumValidator.ValidateSearchMode(traversalMode, "traversalMode");

            EnumValidator.ValidateFileCopyType(transferMethod, "transferMethod");

            EnumValidator.ValidateOverwriteMode(actionOnExistingFiles, "existingFileMode", true);

            // This second check ties the local path to the traversal mode and runs only after the
            // basic local path check has passed.
            PathValidator.ValidatePath(localPath, traversalMode, "localPath");

            // The source path, traversal mode, upload direction and directory flag are packed into
            // one object, so the dispatcher receives a single description of what to send instead
            // of loose values.
            var transferInfo = new RemotePathFileSet(localPath, traversalMode, FileTransferType.Upload,
                transferDirectory);



            // The transfer set goes in the first slot and the destination in the second; downloads
            // use the same layout with the roles reversed, so the two directions share one
            // argument shape.
            return BeginOperation(false, this, FtpOperation.CopyFileTo, asyncCallback, state,
                new object[] { transferInfo, remotePath, transferMethod, moveMode,
                linkProcessingMode, actionOnExistingFiles });
        }


        /// <summary>
        /// Task counterpart of BeginUploadFiles, with identical validation and argument array. It
        /// is dispatched through StartAsyncFunction&lt;object&gt;, so the returned task signals
        /// completion or failure but carries no meaningful value.
        /// </summary>
        private Task UploadFilesAsyncCore(string localPath, string remotePath,
            SearchMode traversalMode, FileCopyType transferMethod, FileModeMode moveMode,
            LinkFollowMode linkProcessingMode, OverwriteMode actionOnExistingFiles,
            bool transferDirectory, object state = null)
        {
            ValidateLocalPath(localPath);

            ValidateRemoteDirectoryPath(remotePath);

            EnumValidator.ValidateSearchMode(traversalMode, "traversalMode");

            EnumValidator.ValidateFileCopyType(transferMethod, "transferMethod");

            EnumValidator.ValidateOverwriteMode(actionOnExistingFiles, "existingFileMode", true);

            PathValidator.ValidatePath(localPath, traversalMode, "localPath");

            var transferInfo = new RemotePathFileSet(localPath, traversalMode, FileTransferType.Upload,
                transferDirectory);



            return StartAsyncFunction<object>(this, FtpOperation.CopyFileTo, state,
                                    new object[] { transferInfo, remotePath, transferMethod, moveMode,
                                    linkProcessingMode, actionOnExistingFiles });
        }

        /// <summary>
        /// Completes an upload started by BeginUploadFiles. CopyFileTo is the only code accepted,
        /// and nothing is returned because an upload yields no value here.
        /// </summary>
        internal void EndUploadFiles(IAsyncResult asyncResult)
        {
            EndOperation(asyncResult, this, "Upload", new Enum[] { FtpOperation.CopyFileTo });
        }





        #endregion






        #region GetFiles

        /// <summary>
        /// Logs the call at debug level, then starts UploadMultipleFiles with the raw paths and
        /// options. Unlike the download methods it validates nothing here, so bad input surfaces
        /// only once the operation runs.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        [Obsolete("GetFiles method is obsolete. Please use Download method instead.")]
        internal IAsyncResult BeginGetFiles(string localPath, string remotePath,
            FtpMultiFileTransferOptions ftpBatchTransferOptions,
            FtpActionOnExistingFiles ftpActionOnExistingFiles,
            AsyncCallback asyncCallback, object state)
        {
            WriteLog(LogLevel.Debug, "Batch",
                "Calling GetFiles(string = '{0}', string = '{1}', FtpBatchTransferOptions = '{2}', FtpActionOnExistingFiles = '{3}').",
                new object[] { localPath, remotePath, ftpBatchTransferOptions, ftpActionOnExistingFiles });


            return BeginOperation(false, this, FtpOperation.UploadMultipleFiles, asyncCallback, state,
                new object[] { localPath, remotePath,
                ftpBatchTransferOptions, ftpActionOnExistingFiles });
        }




        /// <summary>
        /// Must stay paired with BeginGetFiles: it accepts only the UploadMultipleFiles code that
        /// BeginGetFiles dispatches.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        [Obsolete("GetFiles method is obsolete. Please use Download method instead.")]
        internal void EndGetFiles(IAsyncResult asyncResult)
        {
            EndOperation(asyncResult, this, "GetFiles", new Enum[] { FtpOperation.UploadMultipleFiles });
        }





        #endregion







        #region Download

        /// <summary>
        /// Logs the request, then forwards to BeginDownloadFilesCore with transferDirectory fixed
        /// to false. Move and link modes are read from Settings at call time, so changing those
        /// settings affects later calls only.
        /// </summary>
        internal IAsyncResult BeginDownloadFiles(string remotePath, string localDirectoryPath,
            SearchMode traversalMode, FileCopyType transferMethod,
            OverwriteMode actionOnExistingFiles,
            AsyncCallback asyncCallback, object state)
        {
            // Logging runs before any validation, so a call that goes on to throw
            // ArgumentException is still recorded in the log.
            WriteLog(LogLevel.Debug, "Batch",
                "Calling Download(string = '{0}', string = '{1}', TraversalMode = '{2}', TransferMethod = '{3}', " +
                "ActionOnExistingFiles = '{4}').",
                new object[] { remotePath, localDirectoryPath, traversalMode, transferMethod,
                actionOnExistingFiles });

            // All validation happens inside the core method; this wrapper adds only the Settings
            // values and the false directory flag.
            return BeginDownloadFilesCore(remotePath, localDirectoryPath,
                traversalMode, transferMethod, Settings.MultiFileMoveMode,
                Settings.MultiFileLinkMode,
                actionOnExistingFiles, false, asyncCallback, state);
        }



        /// <summary>
        /// Performs the Download operation
        /// </summary>
        public Task DownloadAsync(string remotePath, string localDirectoryPath,
            SearchMode traversalMode, FileCopyType transferMethod,
            OverwriteMode existingFileMode, object state = null)
        {
            // As with BeginDownloadFiles, the log entry is written before validation, so rejected
            // calls still appear in the debug log.
            WriteLog(LogLevel.Debug, "Batch",
                "Calling Download(string = '{0}', string = '{1}', TraversalMode = '{2}', TransferMethod = '{3}', " +
                "ActionOnExistingFiles = '{4}').",
                new object[] { remotePath, localDirectoryPath, traversalMode, transferMethod,
                existingFileMode });

            // Shares DownloadFilesAsyncCore with the Begin path's core logic, so both styles
            // validate and build the argument array the same way.
            return DownloadFilesAsyncCore(remotePath, localDirectoryPath,
                traversalMode, transferMethod, Settings.MultiFileMoveMode,
                Settings.MultiFileLinkMode,
                existingFileMode, false, state);

        }


        /// <summary>
        /// Performs the Download operation
        /// </summary>
        internal IAsyncResult BeginDownloadFileSet(TransferFileList set, string localDirectoryPath,
            FileCopyType transferMethod, OverwriteMode actionOnExistingFiles,
            AsyncCallback asyncCallback, object state)
        {
            // Checked first because the log call below reads set.BasePath, which would otherwise
            // throw NullReferenceException instead of a clear ArgumentNullException.
            if (set == null)
                throw new ArgumentNullException("set", "Set cannot be null.");

            //  Validate the local directory path.
            ValidateLocalDirectoryPath(localDirectoryPath);
            // The literal "existingFileMode" passed on the next line is the name reported for the
            // overwrite argument, whatever the parameter is called here.
            EnumValidator.ValidateFileCopyType(transferMethod, "transferMethod");
            EnumValidator.ValidateOverwriteMode(actionOnExistingFiles, "existingFileMode", true);


            // Unlike the path-based download, logging here comes after validation, so only
            // accepted calls are logged.
            WriteLog(LogLevel.Debug, "Batch",
                "Calling Download(FileSet = '{0}', string = '{1}', TransferMethod = '{2}', ActionOnExistingFiles = '{3}').",
                new object[] { set.BasePath, localDirectoryPath, transferMethod, actionOnExistingFiles });

            // The caller's list is wrapped in a new RemotePathFileSet, so the dispatcher gets the
            // same argument layout as a path-based download. Move and link modes come from
            // Settings because this overload has no parameters for them.
            return BeginOperation(false, this, FtpOperation.CopyFileFrom, asyncCallback, state,
                new object[] { new RemotePathFileSet(set),
                localDirectoryPath, transferMethod,
                Settings.MultiFileMoveMode,
                Settings.MultiFileLinkMode,
                actionOnExistingFiles });
        }


        /// <summary>
        /// Performs the Download operation
        /// </summary>
        public Task DownloadAsync(TransferFileList set, string localDirectoryPath,
            FileCopyType transferMethod, OverwriteMode existingFileMode, object state = null)
        {


            // Must come before the log call, which dereferences set to read BasePath.
            if (set == null)
                throw new ArgumentNullException("set", "Set cannot be null.");



            //  Validate the local directory path.
            ValidateLocalDirectoryPath(localDirectoryPath);
            EnumValidator.ValidateFileCopyType(transferMethod, "transferMethod");
            EnumValidator.ValidateOverwriteMode(existingFileMode, "existingFileMode", true);

            WriteLog(LogLevel.Debug, "Batch",
                "Calling Download(FileSet = '{0}', string = '{1}', TransferMethod = '{2}', ActionOnExistingFiles = '{3}').",
                new object[] { set.BasePath, localDirectoryPath, transferMethod, existingFileMode });

            // Builds exactly the same array as BeginDownloadFileSet, so a set download completes
            // the same way whichever entry point started it.
            return StartAsyncFunction<object>(this, FtpOperation.CopyFileFrom, state,
                               new object[] { new RemotePathFileSet(set),
                               localDirectoryPath, transferMethod,
                               Settings.MultiFileMoveMode,
                               Settings.MultiFileLinkMode,
                               existingFileMode });
        }





        /// <summary>
        /// Shared validation and dispatch for path-based downloads. It checks the remote source,
        /// the local destination, the three enums and finally the remote path against the traversal
        /// mode using this connection's path separators.
        /// </summary>
        private IAsyncResult BeginDownloadFilesCore(string remotePath, string localDirectoryPath,
            SearchMode traversalMode, FileCopyType transferMethod, FileModeMode moveMode,
            LinkFollowMode linkProcessingMode, OverwriteMode actionOnExistingFiles,
            bool transferDirectory, AsyncCallback asyncCallback, object state)
        {
            // The remote source is checked before the local destination, mirroring upload, where
            // the source is also checked first.
            ValidateRemotePath(remotePath);

            ValidateLocalDirectoryPath(localDirectoryPath);

            EnumValidator.ValidateSearchMode(traversalMode, "traversalMode");

            EnumValidator.ValidateFileCopyType(transferMethod, "transferMethod");

            EnumValidator.ValidateOverwriteMode(actionOnExistingFiles, "existingFileMode", true);


            //  Confirm that the remote directory exists.
            PathValidator.ValidatePathWithSeparators(remotePath, traversalMode,
                GetPathSeparators(), "remotePath");



            // Tagged as a download, so the same RemotePathFileSet type describes both directions.
            // transferDirectory is passed through unchanged from the caller, which is false for
            // the public entry points.
            var transferInfo = new RemotePathFileSet(remotePath, traversalMode, FileTransferType.Download,
                transferDirectory);


            // The transfer set is followed by the local destination directory, then transfer
            // method, move mode, link mode and overwrite mode: the same six-slot layout as an
            // upload.
            return BeginOperation(false, this, FtpOperation.CopyFileFrom, asyncCallback, state,
                new object[] { transferInfo, localDirectoryPath,
                transferMethod, moveMode,
                linkProcessingMode, actionOnExistingFiles });
        }



        /// <summary>
        /// Task counterpart of BeginDownloadFilesCore, with identical checks and array. Keep the
        /// two in step when adding a parameter.
        /// </summary>
        private Task DownloadFilesAsyncCore(string remotePath, string localDirectoryPath,
            SearchMode traversalMode, FileCopyType transferMethod, FileModeMode moveMode,
            LinkFollowMode linkProcessingMode, OverwriteMode actionOnExistingFiles,
            bool transferDirectory, object state = null)
        {
            ValidateRemotePath(remotePath);

            ValidateLocalDirectoryPath(localDirectoryPath);

            EnumValidator.ValidateSearchMode(traversalMode, "traversalMode");

            EnumValidator.ValidateFileCopyType(transferMethod, "transferMethod");

            EnumValidator.ValidateOverwriteMode(actionOnExistingFiles, "existingFileMode", true);

            //  Confirm that the remote directory exists.
            PathValidator.ValidatePathWithSeparators(remotePath, traversalMode,
                GetPathSeparators(), "remotePath");




            var transferInfo = new RemotePathFileSet(remotePath, traversalMode, FileTransferType.Download,
                transferDirectory);


            return StartAsyncFunction<object>(this, FtpOperation.CopyFileFrom, state,
                new object[] { transferInfo, localDirectoryPath,
                transferMethod, moveMode,
                linkProcessingMode, actionOnExistingFiles });
        }




        /// <summary>
        /// One End method serves both path-based and set-based downloads, because both start with
        /// the CopyFileFrom code.
        /// </summary>
        internal void EndDownloadFiles(IAsyncResult asyncResult)
        {
            EndOperation(asyncResult, this, "Download", new Enum[] { FtpOperation.CopyFileFrom });
        }






        #endregion



        #region CreateDirectory

        /// <summary>
        /// Validates the path and starts the operation whose code EndCreateDirectory checks for
        /// (GetFileSize). Begin and End must keep using the same code or EndOperation will not
        /// accept the result.
        /// </summary>
        internal IAsyncResult BeginCreateDirectory(string remotePath, AsyncCallback asyncCallback, object state)
        {
            ValidateRemotePath(remotePath);



            return BeginOperation(false, this, FtpOperation.GetFileSize, asyncCallback, state,
                new object[] { remotePath });
        }



        /// <summary>
        /// Performs the CreateDirectory operation
        /// </summary>
        public Task<string> CreateDirectoryAsync(string remotePath, object state = null)
        {
            ValidateRemotePath(remotePath);



            // Typed as Task<string>, so the operation must produce a string, just as
            // EndCreateDirectory expects.
            return StartAsyncFunction<string>(this, FtpOperation.GetFileSize, state, new object[] { remotePath });
        }





        internal string EndCreateDirectory(IAsyncResult asyncResult)
        {
            // The cast throws InvalidCastException if the operation's result is anything other
            // than a string or null.
            return (string)EndOperation(asyncResult, this, "CreateDirectory",
                new Enum[] { FtpOperation.GetFileSize });
        }







        #endregion




        #region Login



        /// <summary>
        /// Credentials are passed through without validation; account may be null, as
        /// BeginLoginWithoutAccount relies on.
        /// </summary>
        internal IAsyncResult BeginLogin(string userName, string password, string account, AsyncCallback asyncCallback, object state)
        {


            // The slot order is user name, password, account, and the login operation reads its
            // arguments by position, so reordering these parameters changes their meaning.
            return BeginOperation(false, this, FtpOperation.RenameFile, asyncCallback, state,
                new object[] { userName, password, account });

        }




        public Task<string> LoginAsync(string userName, string password, string account,
            object state = null)
        {


            // Builds the same three-slot array as BeginLogin, so both styles reach the same
            // operation.
            return StartAsyncFunction<string>(this, FtpOperation.RenameFile,
                state, new object[] { userName, password, account });

        }

        /// <summary>
        /// Forwards a null account, so this overload and BeginLogin share one code path.
        /// </summary>
        internal IAsyncResult BeginLoginWithoutAccount(string userName, string password, AsyncCallback asyncCallback, object state)
        {
            return BeginLogin(userName, password, null, asyncCallback, state);
        }


        public Task<string> LoginAsync(string userName, string password,
            object state = null)
        {
            // Forwards a null account to the three-credential overload, which builds the array.
            return LoginAsync(userName, password, null, state);
        }


        internal string EndLogin(IAsyncResult asyncResult)
        {
            // Accepts only the code used by BeginLogin and casts the result to string.
            return (string)EndOperation(asyncResult, this, "Login", new Enum[] { FtpOperation.RenameFile });
        }



        #endregion




        #region Reinitialize

        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        [Obsolete("Reinitialize method is deprecated. Please disconnect and reconnect instead.")]
        internal IAsyncResult BeginReinitialize(AsyncCallback asyncCallback, object state)
        {
            // An empty array is passed because the operation takes no arguments; the array itself
            // is still required by BeginOperation.
            return BeginOperation(false, this, FtpOperation.Noop, asyncCallback, state, new object[0]);
        }



        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        [Obsolete("Reinitialize method is deprecated. Please disconnect and reconnect instead.")]

        internal void EndReinitialize(IAsyncResult asyncResult)
        {
            // Accepts only the code BeginReinitialize dispatches; no result is returned.
            EndOperation(asyncResult, this, "Reinitialize", new Enum[] { FtpOperation.Noop });
        }



        #endregion




        #region SetFileDateTime

        internal IAsyncResult BeginSetFileDateTime(string remotePath, DateTime newDateTime,
                AsyncCallback asyncCallback, object state)
        {
            //  Validate remote path parameter.
            ValidateRemotePath(remotePath);



            // The trailing false is a fixed third slot. Neither this method nor
            // SetFileDateTimeAsync exposes it, so callers cannot change it.
            return BeginOperation(false, this, FtpOperation.SetModifiedTime, asyncCallback, state,
                new object[] { remotePath, newDateTime, false });
        }



        public Task SetFileDateTimeAsync(string remotePath, DateTime newDateTime,
            object state = null)
        {
            //  Validate remote path parameter.
            ValidateRemotePath(remotePath);



            // Same three-slot array as the Begin form, dispatched as StartAsyncFunction<object>
            // because there is no result value.
            return StartAsyncFunction<object>(this, FtpOperation.SetModifiedTime, state,
                new object[] { remotePath, newDateTime, false });
        }


        internal void EndSetFileDateTime(IAsyncResult asyncResult)
        {
            // Completes only operations started with SetModifiedTime.
            EndOperation(asyncResult, this, "SetFileDateTime", new Enum[] { FtpOperation.SetModifiedTime });
        }




        #endregion



        #region GetFileLength
        internal IAsyncResult BeginGetFileLength(string remotePath, AsyncCallback asyncCallback, object state)
        {
            ValidateRemotePath(remotePath);



            // Starts the operation that EndGetFileLength checks for, with the path as its only
            // argument.
            return BeginOperation(false, this, FtpOperation.FileExists2, asyncCallback, state,
                new object[] { remotePath });
        }



        /// <summary>
        /// Performs the GetFileLength operation
        /// </summary>
        public Task<long> GetFileLengthAsync(string remotePath,
            object state = null)
        {
            ValidateRemotePath(remotePath);



            // The task is typed long, so the operation must return a boxed long for the typed
            // result to match.
            return StartAsyncFunction<long>(this, FtpOperation.FileExists2, state, new object[] { remotePath });
        }


        internal long EndGetFileLength(IAsyncResult asyncResult)
        {
            // Unboxing requires an exact long. A boxed int of 5 would throw InvalidCastException
            // here rather than convert to 5L.
            return (long)EndOperation(asyncResult, this, "GetFileLength",
                new Enum[] { FtpOperation.FileExists2 });
        }


        #endregion


        #region FileExists
        internal IAsyncResult BeginFileExists(string remotePath, AsyncCallback asyncCallback,
                object state)
        {
            //  Validate the remote path.
            ValidateRemotePath(remotePath);



            // Dispatches with the single path argument; EndFileExists accepts only this same code.
            return BeginOperation(false, this, FtpOperation.DirectoryExists2, asyncCallback, state,
                new object[] { remotePath });
        }


        public Task<bool> FileExistsAsync(string remotePath,
            object state = null)
        {
            //  Validate the remote path.
            ValidateRemotePath(remotePath);



            return StartAsyncFunction<bool>(this, FtpOperation.DirectoryExists2, state, new object[] { remotePath });
        }


        internal bool EndFileExists(IAsyncResult asyncResult)
        {
            // Unboxes the result to bool, so the operation must return a boxed bool and not null.
            return (bool)EndOperation(asyncResult, this, "FileExists", new Enum[] { FtpOperation.DirectoryExists2 });
        }



        #endregion


        #region DirectoryExists


        internal IAsyncResult BeginDirectoryExists(string remotePath, AsyncCallback asyncCallback,
                object state)
        {
            //  Validate the remote path.
            ValidateRemotePath(remotePath);



            // Dispatches with the single path argument; EndDirectoryExists accepts only this same
            // code.
            return BeginOperation(false, this, FtpOperation.ChangeWorkingDirectory, asyncCallback, state,
                new object[] { remotePath });
        }


        public Task<bool> DirectoryExistsAsync(string remotePath,
            object state = null)
        {
            //  Validate the remote path.
            ValidateRemotePath(remotePath);



            return StartAsyncFunction<bool>(this, FtpOperation.ChangeWorkingDirectory, state, new object[] { remotePath });
        }

        internal bool EndDirectoryExists(IAsyncResult asyncResult)
        {
            // As with EndFileExists, a null or non-bool result makes this cast throw.
            return (bool)EndOperation(asyncResult, this, "DirectoryExists",
                new Enum[] { FtpOperation.ChangeWorkingDirectory });
        }



        #endregion








        #region SendCommand


        internal IAsyncResult BeginSendCommand(string command, AsyncCallback asyncCallback, object state)
        {
            // Only null and empty are rejected. A command of " " has Length 1 and is passed on
            // as-is.
            if (command == null) throw new ArgumentNullException("command");
            if (command.Length == 0) throw new ArgumentException("Command has zero length.", "command");


            // The command text is the only argument, with no trimming or other processing here.
            return BeginOperation(false, this, FtpOperation.ChangeDirectory2, asyncCallback, state,
                new object[] { command });
        }



        /// <summary>
        /// Performs the SendCommand operation
        /// </summary>
        public Task SendCommandAsync(string command, object state = null)
        {
            if (command == null) throw new ArgumentNullException("command");
            if (command.Length == 0) throw new ArgumentException("Command has zero length.", "command");


            return StartAsyncFunction<object>(this, FtpOperation.ChangeDirectory2, state, new object[] { command });
        }


        internal void EndSendCommand(IAsyncResult asyncResult)
        {
            // Returns nothing; any failure of the command surfaces as an exception thrown by
            // EndOperation.
            EndOperation(asyncResult, this, "SendCommand", new Enum[] { FtpOperation.ChangeDirectory2 });
        }




        #endregion





        #region ReadResponse


        internal IAsyncResult BeginReadResponse(AsyncCallback asyncCallback, object state)
        {
            // Takes no arguments; the operation's result is returned as an FtpResponse by
            // EndReadResponse.
            return BeginOperation(false, this, FtpOperation.GetCurrentDirectory2, asyncCallback, state, new object[0]);
        }



        /// <summary>
        /// Performs the ReadResponse operation
        /// </summary>
        public Task<FtpResponse> ReadResponseAsync(object state = null)
        {
            return StartAsyncFunction<FtpResponse>(this, FtpOperation.GetCurrentDirectory2, state, new object[0]);
        }



        internal FtpResponse EndReadResponse(IAsyncResult asyncResult)
        {
            // A result that is not an FtpResponse (and not null) makes this cast throw.
            return (FtpResponse)EndOperation(asyncResult, this, "ReadResponse",
                new Enum[] { FtpOperation.GetCurrentDirectory2 });
        }





        #endregion



        #region PutUniqueFile


        internal IAsyncResult BeginPutUniqueFileFromStream(Stream sourceStream,
                AsyncCallback asyncCallback, object state)
        {
            //  Validate source stream.
            ValidateUploadStream(sourceStream, 0L);



            // STOU (RFC 959 Store Unique) lets the server choose the file name, so the remote name
            // slot is null. The completion object is built from the same stream that is sent.
            return BeginOperation(false, this, FtpOperation.UploadStream, asyncCallback, state,
                new object[] { "STOU", null, sourceStream, 0L, -1L,
                    CreateStreamTransferCompletion(FileTransferType.Upload, null, sourceStream) });
        }



        /// <summary>
        /// Unlike StartAsyncFunction, this path uses StartAsyncOperation with a selector that turns
        /// the TransferResult into the string the task returns.
        /// </summary>
        public Task<string> PutUniqueFileAsync(Stream sourceStream,
            object state = null)
        {
            //  Validate source stream.
            ValidateUploadStream(sourceStream, 0L);



            //  Note we pass targetStartPosition as zero and length as -1.
            return StartAsyncOperation<string, TransferResult>(this, FtpOperation.UploadStream,
                new AsyncOperationDelegate<string, TransferResult>(SelectDescription), state,
                new object[] { "STOU", null, sourceStream, 0L, -1L,
                    CreateStreamTransferCompletion(FileTransferType.Upload, null, sourceStream) });
        }




        /// <summary>
        /// Path-based unique upload. ValidateLocalTransfer is given zero for both numeric
        /// arguments, so the whole file is treated as the source from its start.
        /// </summary>
        internal IAsyncResult BeginPutUniqueFileFromPath(string localPath,
                AsyncCallback asyncCallback, object state)
        {
            //  Validate the local file.
            ValidateLocalTransfer(localPath, 0L, 0L);



            // The path form has one more 0L before -1L than the stream form, and it dispatches
            // AppendFile2 instead of UploadStream. EndPutUniqueFile accepts both codes.
            return BeginOperation(false, this, FtpOperation.AppendFile2, asyncCallback, state,
                new object[] { "STOU", null, localPath, 0L, 0L, -1L,
                    CreateTransferCompletion(FileTransferType.Upload, null, localPath) });
        }







        public Task<string> PutUniqueFileAsync(string localPath,
            object state = null)
        {
            //  Validate the local file.
            ValidateLocalTransfer(localPath, 0L, 0L);



            // Uses SelectResponseText as the selector, while the stream overload uses
            // SelectDescription. The string each task returns comes from whichever selector is
            // named here.
            return StartAsyncOperation<string, TransferResult>(this, FtpOperation.AppendFile2,
                new AsyncOperationDelegate<string, TransferResult>(SelectResponseText), state,
                new object[] { "STOU", null, localPath, 0L, 0L, -1L,
                    CreateTransferCompletion(FileTransferType.Upload, null, localPath) });
        }



        internal string EndPutUniqueFile(IAsyncResult asyncResult)
        {
            // Accepts both UploadStream and AppendFile2, so one End method completes either Begin
            // variant. The result must be a TransferResult.
            var output = (TransferResult)EndOperation(asyncResult, this, "PutUniqueFile",
                new Enum[] { FtpOperation.UploadStream, FtpOperation.AppendFile2 });


            // The APM path always returns ResponseDescription, whichever Begin variant started the
            // operation.
            return output.ResponseDescription;
        }


        #endregion







        #region KeepAlive


        internal IAsyncResult BeginKeepAlive(AsyncCallback asyncCallback, object state)
        {
            // Dispatches with no arguments; EndKeepAlive accepts only this same code.
            return BeginOperation(false, this, FtpOperation.Abort, asyncCallback, state, new object[0]);
        }



        /// <summary>
        /// Performs the KeepAlive operation
        /// </summary>
        public Task KeepAliveAsync(object state = null)
        {
            return StartAsyncFunction<object>(this, FtpOperation.Abort, state, new object[0]);
        }



        internal void EndKeepAlive(IAsyncResult asyncResult)
        {
            // Returns nothing; a failed keep-alive surfaces as an exception from EndOperation.
            EndOperation(asyncResult, this, "KeepAlive", new Enum[] { FtpOperation.Abort });
        }




        #endregion



        #region GetNameList

        internal IAsyncResult BeginGetNameListForArguments(string arguments, AsyncCallback asyncCallback,
                object state)
        {


            // arguments is passed through unchecked and may be null. The second slot fixes the
            // listing type to NameList, so the listing operation returns plain names.
            return BeginOperation(false, this, FtpOperation.GetListing, asyncCallback, state,
                new object[] { arguments, FtpListingType.NameList });
        }



        /// <summary>
        /// Performs the GetNameList operation
        /// </summary>
        public Task<string[]> GetNameListAsync(string arguments, object state = null)
        {


            // Builds the same two-slot array as BeginGetNameListForArguments.
            return StartAsyncFunction<string[]>(this, FtpOperation.GetListing,
                state, new object[] { arguments, FtpListingType.NameList });
        }




        internal IAsyncResult BeginGetNameList(AsyncCallback asyncCallback, object state)
        {


            // Sends an explicit null in the arguments slot, so the no-argument form reaches the
            // same operation as the one that takes arguments.
            return BeginOperation(false, this, FtpOperation.GetListing, asyncCallback, state,
                new object[] { null, FtpListingType.NameList });
        }





        /// <summary>
        /// Performs the GetNameList operation
        /// </summary>
        public Task<string[]> GetNameListAsync(object state = null)
        {


            // Same null-argument array as BeginGetNameList.
            return StartAsyncFunction<string[]>(this, FtpOperation.GetListing,
                state, new object[] { null, FtpListingType.NameList });
        }




        internal string[] EndGetNameList(IAsyncResult asyncResult)
        {
            // Completes both name-list Begin variants, because both use GetListing. The result is
            // cast to string[].
            return (string[])EndOperation(asyncResult, this, "GetNameList", new Enum[] { FtpOperation.GetListing });
        }



        #endregion




        #region GetSystemName



        internal IAsyncResult BeginGetSystemName(AsyncCallback asyncCallback, object state)
        {
            // Dispatches with no arguments; EndGetSystemName accepts only this code.
            return BeginOperation(false, this, FtpOperation.GetSystemType, asyncCallback, state, new object[0]);
        }





        /// <summary>
        /// Performs the GetSystemName operation
        /// </summary>
        public Task<string> GetSystemNameAsync(object state = null)
        {
            return StartAsyncFunction<string>(this, FtpOperation.GetSystemType, state, new object[0]);
        }



        internal string EndGetSystemName(IAsyncResult asyncResult)
        {
            // The result is cast to string; any other result type throws here.
            return (string)EndOperation(asyncResult, this, "GetSystemName", new Enum[] { FtpOperation.GetSystemType });
        }




        #endregion






        #region Site


        internal IAsyncResult BeginSite(string command, AsyncCallback asyncCallback,
                object state)
        {
            // Same rule as SendCommand: only null and zero-length commands are refused.
            if (command == null) throw new ArgumentNullException("command");
            if (command.Length == 0) throw new ArgumentException("Command has zero length.", "command");



            // The command is the sole argument to the operation started under the
            // GetRemoteFileHash code.
            return BeginOperation(false, this, FtpOperation.GetRemoteFileHash, asyncCallback, state,
                new object[] { command });
        }




        /// <summary>
        /// Performs the Site operation
        /// </summary>
        public Task<string> SiteAsync(string command, object state = null)
        {
            if (command == null) throw new ArgumentNullException("command");
            if (command.Length == 0) throw new ArgumentException("Command has zero length.", "command");



            // Returns the operation's result as Task<string>, so the operation must produce a
            // string.
            return StartAsyncFunction<string>(this, FtpOperation.GetRemoteFileHash,
                state, new object[] { command });
        }








        #endregion



    }
}
