/*
 * These are the engine's per-item callbacks for SFTP. Getting, listing, creating, uploading,
 * downloading and deleting items each check batchState for an abort first and then call the Sftp
 * session. Failures that belong to one item are rewrapped as TransferException, which IsItemError
 * reports as item-level. CreateTransferException turns those back into SftpException, tagged with
 * the paths that uploads and downloads store in retryState beforehand. Problem, progress,
 * traversal and delete notifications are forwarded to the Sftp session's events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AlsaVia;
using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
    internal partial class SftpTransferAdapter : BaseFileTransferAdapter
    {
        /// <summary>
        /// Throws exactly when batchState.IsActive is true (the operation was aborted), so the
        /// engine stops with an OperationAborted status.
        /// </summary>
        protected override void BeginOperation()
        {
            ThrowIfAborted();
        }

        private void ThrowIfAborted()
        {
            // Every item operation calls this before touching the session, so an abort takes
            // effect at the next item the engine processes.
            if (batchState.IsActive)
                throw new SftpException("The operation was aborted.", (Exception)null, SftpExceptionStatus.OperationAborted);
        }

        protected override FileItem GetItem(string path)
        {
            ThrowIfAborted();
            try
            {
                // Trailing slashes are removed, so "dir/" is looked up as "dir". A path made only
                // of slashes, such as "/", trims to empty, so the original path is kept instead.
                string trimmedPath = path.TrimEnd('/');
                if (trimmedPath.Length == 0)
                    trimmedPath = path;
                SftpItem item = sftp.GetItemInternal(trimmedPath, false, true, false, batchState);
                // No item at the path is reported to the engine as null rather than as an
                // exception.
                if (item == null)
                    return null;
                // The item takes the path string the session builds from the trimmed path, with
                // its name parsed using Unix rules.
                item.SetPathAndParseFileName(sftp.CreatePathString(trimmedPath, true), SftpServerType.Unix);
                return item;
            }
            catch (SftpException ex)
            {
                // Only protocol errors become TransferException; other statuses, including an
                // abort, are rethrown unchanged.
                if (ex.Status == SftpExceptionStatus.ProtocolError)
                    throw new TransferException(ex);
                throw;
            }
        }

        protected override IEnumerable<FileItem> EnumerateItems(string directoryPath)
        {
            ThrowIfAborted();
            SftpItemCollection items;
            try
            {
                // "." means the current remote directory and is passed as null.
                string searchPath = directoryPath == "." ? null : directoryPath;
                // The whole listing is fetched here, so listing errors surface in this try block
                // rather than later while the engine enumerates.
                items = sftp.ListDirectory(searchPath, null, batchState, retryState);
            }
            catch (SftpException ex)
            {
                if (ex.Status == SftpExceptionStatus.ProtocolError)
                    throw new TransferException(string.Format(LibraryInitializer.Culture,
                        "Error when retrieving items from a remote directory ('{0}'). {1}", directoryPath, ex.Message), ex);
                throw;
            }
            // The items are copied into a new list sized to the count and handed to the engine as
            // its sequence.
            List<FileItem> listed = new List<FileItem>(items.Count);
            for (int i = 0; i < items.Count; i++)
                listed.Add(items[i]);
            return listed;
        }

        protected override bool IsItemError(Exception exception)
        {
            // This adds the wrappers made in this class to whatever the base already counts as an
            // item error.
            return exception is TransferException || base.IsItemError(exception);
        }

        protected override Exception CreateOperationException(string message)
        {
            return new SftpException(message, SftpExceptionStatus.OperationFailure);
        }

        protected override Exception CreateTransferException(string message, Exception exception, FileTransferIssueType transferProblemType)
        {
            SftpException newException;
            // When a TransferException made by these methods has an inner exception, that inner
            // exception is used instead. A ProtocolError wrapped in GetItem therefore keeps its
            // ProtocolError status here.
            if (exception is TransferException && exception.InnerException != null)
                exception = exception.InnerException;
            SftpException sftpException = exception as SftpException;
            if (sftpException != null)
                newException = new SftpException(sftpException, message, transferProblemType == FileTransferIssueType.TransferAborted ?
                    SftpExceptionStatus.OperationAborted : sftpException.Status);
            else
                newException = new SftpException(message, exception,
                    transferProblemType == FileTransferIssueType.TransferAborted ?
                    SftpExceptionStatus.OperationAborted : SftpExceptionStatus.ExternalError);
            // Item paths come from retryState, the item currently in progress.
            newException.SetTransferIssue(transferProblemType, retryState.RemotePath,
                retryState.LocalPath);
            return newException;
        }

        protected override void CreateDirectory(string path)
        {
            ThrowIfAborted();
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

        /// <summary>
        /// Uploads the whole local file; an existing remote file is truncated.
        /// </summary>
        protected override long UploadFile(FileItem source, FileItem destination, string sourcePath, string destinationPath, bool overwrite)
        {
            ThrowIfAborted();
            // The remote path comes first in both transfer methods: it is the destination here and
            // the source in DownloadFile. CreateTransferException and progress reports then name
            // this item.
            retryState.AssignPaths(source, destinationPath, sourcePath);
            try
            {
                return sftp.DownloadFileCore(SftpOpenFlags.Truncate, batchState, destinationPath, sourcePath, 0, 0, -1, retryState);
            }
            catch (IOException ex)
            {
                // A local read failure is an item error named by the local path.
                throw new TransferException(string.Format(LibraryInitializer.Culture,
                    "Cannot read file ('{0}'). {1}", sourcePath, ex.Message), ex);
            }
            catch (SftpException ex)
            {
                // Unlike GetItem, OperationFailure is also treated as an item error here, so a
                // failure on one file is reported for that file alone.
                if (ex.Status == SftpExceptionStatus.ProtocolError ||
                    ex.Status == SftpExceptionStatus.OperationFailure)
                    throw new TransferException(string.Format(LibraryInitializer.Culture,
                        "Cannot upload file ('{0}'). {1}", sourcePath, ex.Message), ex);
                throw;
            }
        }

        /// <summary>A full download with FileMode.Create.</summary>
        protected override long DownloadFile(FileItem source, FileItem destination, string sourcePath, string destinationPath, bool overwrite)
        {
            ThrowIfAborted();
            retryState.AssignPaths(source, sourcePath, destinationPath);
            try
            {
                // FileMode.Create replaces an existing local file or creates a new one.
                return sftp.DownloadFileWithModeCore(FileMode.Create, batchState, sourcePath, destinationPath, 0, 0, -1, retryState);
            }
            catch (IOException ex)
            {
                // A local write failure is an item error named by the local path.
                throw new TransferException(string.Format(LibraryInitializer.Culture,
                    "Cannot write file ('{0}'). {1}", destinationPath, ex.Message), ex);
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

        protected override void DeleteItem(FileItem item, string path)
        {
            ThrowIfAborted();
            try
            {
                // Anything that is neither a file nor a link is removed as a directory; links go
                // through the file delete call.
                if (!item.IsFile && !item.IsLink)
                    sftp.RemoveDirectoryCore(batchState, path, retryState);
                else
                    sftp.DeleteFileCore(batchState, path, retryState);
            }
            catch (SftpException ex)
            {
                if (ex.Status == SftpExceptionStatus.ProtocolError)
                {
                    string message = string.Format(LibraryInitializer.Culture,
                        "Cannot delete remote {2} ('{0}'). {1}",
                        path, ex.Message, (item.IsFile ? "file" : "directory"));
                    throw new TransferException(message, ex);
                }
                throw;
            }
        }

        protected override void OnProblemDetected(FileProblemArgs e, FileItem localItem, FileItem remoteItem)
        {
            // When handlers exist, the reaction, overwrite condition and new name they set are
            // copied back into e for the engine to act on. With no handlers, e is left as it was.
            if (sftp.HasFileTransferIssueHandlers)
            {
                SftpProblemDetectedEventArgs sftpEventArgs = new SftpProblemDetectedEventArgs(
                    TransferHelpers.BuildProblemDictionary(e));
                sftp.RaiseFileTransferIssue(sftpEventArgs);
                e.Reaction = TransferHelpers.ToBatchProblemReaction(
                    sftpEventArgs.Reaction, sftpEventArgs.OverwriteCondition);
                e.NewName = sftpEventArgs.NewName;
            }
            // The batch problem event is raised in either case, after any reaction has been set.
            sftp.RaiseBatchTransferProblemDetected(new SftpMultiFileTransferProblemDetectedEventArgs(e));
        }

        protected override void OnStep(TransferEntry entry)
        {
            // The base class handles the step first; only then are the SFTP progress handlers
            // notified.
            base.OnStep(entry);
            // Skipped items are not reported; both enums share the same values.
            if (sftp.HasBatchTransferProgressHandlers && entry.State != TransferOperation.FileSkipped)
                sftp.RaiseMultiFileTransferProgress((SftpBatchTransferOperation)entry.State,
                    retryState, batchState);
        }

        protected override void RaiseTraversing(object args)
        {
            // Each of these raise methods wraps the engine's argument object in the session's
            // matching event-args type.
            sftp.RaiseTraversing(new SftpTraversingEventArgs(args));
        }

        protected override void RaiseTransferProgress(object args)
        {
            sftp.RaiseTransferProgressChanged(new SftpTransferProgressChangedEventArgs(args));
        }

        protected override void RaiseDeleteProgress(object args)
        {
            sftp.RaiseDeleteProgressChanged(new SftpDeleteProgressChangedEventArgs(args));
        }
    }
}
