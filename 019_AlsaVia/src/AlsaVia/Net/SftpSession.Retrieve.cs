using System;
using System.Text.RegularExpressions;
using System.IO;
using AlsaVia;
using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
    internal partial class SftpTransferAdapter : BaseFileTransferAdapter
    {
        /// <summary>
        /// Throws exactly when batchState.IsActive is true, so the engine stops with an
        /// OperationAborted status.
        /// </summary>
        protected override void ThrowIfAborted()
        {
            if (batchState.IsActive)
                throw new SftpException("The operation was aborted.", (Exception)null, SftpExceptionStatus.OperationAborted);
        }

        /// <summary>
        /// Returns a new exception only when the inner exception is an SftpException with
        /// OperationAborted status; any other input, including null, yields null.
        /// </summary>
        protected override Exception WrapAbortException(Exception exception)
        {
            if (exception == null)
                return null;

            SftpException abortException = exception.InnerException as SftpException;
            if (abortException != null && abortException.Status == SftpExceptionStatus.OperationAborted)
                return new SftpException(abortException);

            return null;
        }

        protected override void LogBatchMessage(string format, params object[] args)
        {
            sftp.WriteLog(LogLevel.Info, "Batch", format, args);
        }

        protected override TransferItem ResolveItem(string rawPath, bool isRemoteTree,
            TransferItem parentItem)
        {
            return FillTransferItem(rawPath, parentItem, isRemoteTree, true);
        }

        protected override TransferItem ResolveExistingItem(string path, TransferItem parentItem)
        {
            return FillTransferItem(path, parentItem, false, false);
        }

        private TransferItem FillTransferItem(string rawPath, TransferItem parentItem,
            bool fillRemoteTree, bool checkItemExists)
        {
            try
            {
                // Trailing separators are stripped before the lookup, but a path made only of
                // separators, such as "/", is kept as given so the root is not reduced to an empty
                // string.
                string trimmedPath = rawPath.TrimEnd(DirectorySeparators);
                if (trimmedPath.Length == 0)
                    trimmedPath = rawPath;

                SftpItem item = sftp.GetItemInternal(trimmedPath, fillRemoteTree,
                    checkItemExists, false, batchState);
                // A null item is passed back to the engine as null.
                if (item == null)
                    return null;

                string transferPath = CombineLocalPath(parentItem, item.Name);
                // The item keeps the raw path as given by the caller alongside its combined local
                // path.
                item.SetPathAndName(rawPath, transferPath);
                return new TransferItem(item, transferPath, rawPath);
            }
            catch (SftpException ex)
            {
                // Only protocol errors become TransferException; every other SftpException status
                // is rethrown unchanged.
                if (ex.Status == SftpExceptionStatus.ProtocolError)
                    throw new TransferException(ex);

                throw;
            }
        }

        protected override int ListRemoteItems(FileMatchEntry parentItem, bool fillRemoteTree)
        {
            SftpItemCollection items;
            string searchPath;
            Regex nameRegex;

            try
            {
                // "." means the current remote directory and is passed as null to
                // NormalizeRemotePath.
                if (parentItem.ItemPath == ".")
                    searchPath = null;
                else
                    searchPath = parentItem.ItemPath;
                // NormalizeRemotePath may split a mask from the path and return it through
                // nameRegex, which then filters the listing.
                searchPath = sftp.NormalizeRemotePath(searchPath, out nameRegex);

                items = sftp.ListDirectory(searchPath, nameRegex, batchState, retryState);
            }
            catch (SftpException ex)
            {
                // A protocol error is rethrown with the directory path added to the message; other
                // statuses propagate unchanged.
                if (ex.Status == SftpExceptionStatus.ProtocolError)
                    throw new TransferException(string.Format(LibraryInitializer.Culture,
                        "Error when retrieving items from a remote directory ('{0}'). {1}", parentItem.ItemPath, ex.Message), ex);

                throw;
            }

            if (fillRemoteTree)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    SftpItem item = items[i];

                    string locPath;
                    string finalLocPath;
                    GetTransferredPath(parentItem.ItemPath, item.Name,
                        out locPath, out finalLocPath);

                    // Directories and other non-file items are always added so the traversal can
                    // go into them; files are added only when the specification matches their
                    // local path in FilesOnly mode.
                    if (!item.IsFile || parentItem.Specification.MatchesPath(locPath, pathSeparatorChars,
                        TransferFileListMatchMode.FilesOnly))
                    {
                        item.SetPathAndName(locPath, finalLocPath);
                        AddRemoteTreeItem(parentItem,
                            new TransferItem(item, finalLocPath, locPath));
                    }
                }
            }

            // Returns the full listing count, including entries the filter above did not add.
            return items.Count;
        }

        protected override Exception CreateFailureException(string message)
        {
            return new SftpException(message, SftpExceptionStatus.OperationFailure);
        }

        protected override Exception CreateTransferException(string path, Exception exception, FileTransferIssueType transferProblemType)
        {
            SftpException newException;

            SftpException sftpException = exception as SftpException;
            if (sftpException != null)
                newException = new SftpException(sftpException, path, transferProblemType == FileTransferIssueType.TransferAborted ?
                    SftpExceptionStatus.OperationAborted : sftpException.Status);
            else
                newException = new SftpException(path, exception,
                    transferProblemType == FileTransferIssueType.TransferAborted ?
                    SftpExceptionStatus.OperationAborted : SftpExceptionStatus.ExternalError);

            // Item paths come from retryState, the item currently in progress, not from the path
            // argument.
            newException.SetItemInfo(transferProblemType, retryState.RemotePath,
                retryState.LocalPath);

            return newException;
        }

        protected override void CreateRemoteDirectory(string path)
        {
            try
            {
                sftp.CreateDirectory(path);
            }
            catch (SftpException ex)
            {
                if (ex.Status == SftpExceptionStatus.ProtocolError)
                    throw new TransferException(
                        string.Format(LibraryInitializer.Culture, "Cannot create remote directory ('{0}'). {1}",
                        path, ex.Message), ex);

                throw;
            }
        }

        protected override long ReadFile(TransferItem item, TransferItem parentItem,
            string sourcePath, string targetPath, bool hasProgress)
        {
            // Both overloads named TransferData go through the SftpOpenFlags form: a full read with
            // Truncate and zero start and length, while UploadFile uses None with the requested
            // range.
            return TransferData(SftpOpenFlags.Truncate, sourcePath, targetPath, 0, 0);
        }

        protected override long UploadFile(TransferItem item, TransferItem parentItem,
            string sourcePath, string targetPath, long start, long length)
        {
            return TransferData(SftpOpenFlags.None, sourcePath, targetPath, start, length);
        }

        private long TransferData(SftpOpenFlags openFlags,
            string sourcePath, string targetPath, long start, long length)
        {
            try
            {
                // Argument order is targetPath then sourcePath here, the reverse of the FileMode
                // overload.
                return sftp.DownloadFileCore(openFlags, batchState, targetPath, sourcePath, length, start, -1, retryState);
            }
            catch (IOException ex)
            {
                throw new TransferException(string.Format(LibraryInitializer.Culture,
                    "Cannot read file ('{0}'). {1}", sourcePath, ex.Message), ex);
            }
            catch (SftpException ex)
            {
                // OperationFailure is wrapped here as well as ProtocolError, unlike the resolve,
                // list and directory paths.
                if (ex.Status == SftpExceptionStatus.ProtocolError ||
                    ex.Status == SftpExceptionStatus.OperationFailure)
                    throw new TransferException(string.Format(LibraryInitializer.Culture,
                        "Cannot upload file ('{0}'). {1}", sourcePath, ex.Message), ex);

                throw;
            }
        }

        protected override long OverwriteFile(TransferItem item, TransferItem parentItem,
            string sourcePath, string targetPath, bool hasProgress)
        {
            // A full download with FileMode.Create and zero start and length.
            const FileMode fileMode = FileMode.Create;
            return TransferData(fileMode, sourcePath, targetPath, 0, 0);
        }

        protected override long ResumeFile(TransferItem item, TransferItem parentItem,
            string sourcePath, string targetPath, long start, long length)
        {
            // A resume uses OpenOrCreate with the caller's start offset and length.
            const FileMode fileMode = FileMode.OpenOrCreate;
            return TransferData(fileMode, sourcePath, targetPath, start, length);
        }

        private long TransferData(FileMode fileMode,
            string sourcePath, string targetPath, long start, long length)
        {
            try
            {
                return sftp.DownloadFileWithModeCore(fileMode, batchState, sourcePath, targetPath, start, length, -1, retryState);
            }
            catch (IOException ex)
            {
                throw new TransferException(string.Format(LibraryInitializer.Culture,
                    "Cannot write file ('{0}'). {1}", targetPath, ex.Message), ex);
            }
            catch (SftpException ex)
            {
                if (ex.Status == SftpExceptionStatus.ProtocolError ||
                    ex.Status == SftpExceptionStatus.OperationFailure)
                    throw new TransferException(string.Format(LibraryInitializer.Culture,
                        "Cannot download file ('{0}'). {1}", sourcePath, ex.Message), ex);

                throw;
            }
        }

        protected override void DeleteRemoteItem(TransferItem item, string path)
        {
            try
            {
                // Anything that is neither a file nor a link is removed as a directory; a link to
                // a directory is deleted as a file.
                if (!item.IsFile && !item.IsLink)
                    sftp.RemoveDirectoryCore(batchState, path, retryState);
                else
                    sftp.DeleteFileCore(batchState, path, retryState);
            }
            catch (SftpException ex)
            {
                if (ex.Status == SftpExceptionStatus.ProtocolError)
                {
                    // The {2} placeholder gives the item kind; a link that is not a file is
                    // reported as a directory.
                    string message = string.Format(LibraryInitializer.Culture,
                        "Cannot delete remote {2} ('{0}'). {1}",
                        path, ex.Message, (item.IsFile ? "file" : "directory"));
                    throw new TransferException(message, ex);
                }

                throw;
            }
        }

        protected override void HandleProblemDetected(FileProblemArgs e,
            TransferItem item, TransferItem parentItem)
        {
            // Without subscribed handlers the event is never raised and e keeps the engine's
            // default reaction and name.
            if (sftp.HasFileTransferIssueHandlers)
            {
                SftpProblemDetectedEventArgs sftpEventArgs = new SftpProblemDetectedEventArgs(
                    TransferHelpers.BuildProblemDictionary(e));

                sftp.OnProblemDetected(sftpEventArgs, batchState);

                e.Reaction = TransferHelpers.ToBatchProblemReaction(
                    sftpEventArgs.Reaction, sftpEventArgs.OverwriteCondition);
                e.NewName = sftpEventArgs.NewName;

                // Called after the handler's reaction and new name have been copied back into e.
                sftp.OnRetryTransferDelayed(e, batchState);
            }
        }

        protected override void NotifyOperation(TransferOperation operation)
        {
            base.NotifyOperation(operation);

            // Skipped operations are not reported; the cast assumes both enums share the same
            // values.
            if (sftp.HasBatchTransferProgressHandlers && operation != TransferOperation.FileSkipped)
                sftp.RaiseMultiFileTransferProgress((SftpBatchTransferOperation)operation,
                    retryState, batchState);
        }

        protected override object UserState
        {
            get { return batchState.Context; }
        }

        protected override bool ShouldLogTransfers
        {
            get { return sftp.HasTraversingHandlers; }
        }

        protected override bool PreserveAttributes
        {
            get { return sftp.HasTransferProgressChangedHandlers; }
        }

        protected override bool ResumeSupported
        {
            get { return sftp.HasDeleteProgressChangedHandlers; }
        }

        protected override void BeginOperation(object context)
        {
            sftp.OnDirectoryExcluded(context, batchState);
        }

        protected override void EndOperation(object context)
        {
            sftp.OnFileExcluded(context, batchState);
        }

        protected override void PauseOperation(object context)
        {
            sftp.OnItemExcluded(context, batchState);
        }
    }
}
