/*
 * Adapts the batch transfer engine to an SFTP session. The engine walks file sets and decides each
 * step, and this class carries it out through the Sftp object's core methods for lookup, listing,
 * upload, download, deletion and directory creation, all sharing one OperationState.
 * SftpExceptions with ProtocolError status, plus OperationFailure during transfers, are wrapped in
 * BatchItemException with a path-specific message; other statuses are rethrown unchanged. Abort
 * checks, problem resolution, logging and events are forwarded to the Sftp object and its
 * handlers. GetItems runs the engine in Listing mode to collect items instead of transferring
 * them.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

using AlsaVia.IO;

namespace AlsaVia.Net
{
    internal class SftpBatchTransfer : BatchTransferEngine
    {
        private Sftp _sftp;
        private OperationState _state;
        private char[] _specialCharacters;

        public SftpBatchTransfer(Sftp sftp, OperationState state)
        {
            _sftp = sftp;
            _state = state;
        }

        public void Transfer(TransferAction action, FileSetBase fileSet, string targetPath, TransferMethod method, MoveMode moveMode, LinkProcessingMode linkMode, ActionOnExistingFiles existingFilesAction)
        {
            // Wraps a single file set in a collection and passes null as the final engine
            // argument.
            Transfer(action, new FileSetCollection(fileSet), targetPath, method, moveMode, linkMode, existingFilesAction, null);
        }

        public SftpItemCollection GetItems(FileSetBase fileSet, LinkProcessingMode linkMode)
        {
            // Runs the engine in Listing mode with no target path; afterwards Items holds the
            // entries it collected.
            Transfer(TransferAction.Listing, new FileSetCollection(fileSet), null, TransferMethod.Replace, MoveMode.None, linkMode, ActionOnExistingFiles.DoNotOverwrite, null);
            SftpItemCollection items = new SftpItemCollection();
            items.UsePath = true;
            // Walks Items backwards, so the result is in reverse order. A link contributes its
            // target item, and if the cast to SftpItem fails, null is passed to Add.
            for (int i = Items.Count - 1; i >= 0; --i)
            {
                TransferItem item = Items[i].Item;
                SftpItem sftpItem = (item.IsLink ? item.LinkTarget : item.Item) as SftpItem;
                items.Add(sftpItem);
            }
            return items;
        }

        #region Base members

        protected override char PathSeparator
        {
            get
            {
                return '/';
            }
        }

        protected override char AltPathSeparator
        {
            get
            {
                // On servers reported as Windows, backslash is the alternative separator;
                // otherwise both separators are '/'.
                return _sftp.ServerType == SftpServerType.Windows ? '\\' : '/';
            }
        }

        protected override char[] SpecialCharacters
        {
            get
            {
                // Built once and cached, so it reflects the ServerType at first access.
                if (_specialCharacters == null)
                {
                    int count = Sftp.ListSeparators.Length;
                    // The length is the list separators plus '*', '?', ':' and the separator, plus
                    // the alternative separator when it differs. For example, two list separators
                    // on a Windows server give a length of 7, ending with '/' and '\\'.
                    _specialCharacters = new Char[count + (PathSeparator != AltPathSeparator ? 5 : 4)];
                    Array.Copy(Sftp.ListSeparators, 0, _specialCharacters, 0, count);
                    _specialCharacters[count] = '*';
                    _specialCharacters[count + 1] = '?';
                    _specialCharacters[count + 2] = ':';
                    _specialCharacters[count + 3] = PathSeparator;
                    if (PathSeparator != AltPathSeparator)
                    {
                        _specialCharacters[count + 4] = AltPathSeparator;
                    }
                }
                return _specialCharacters;
            }
        }

        protected override bool SupportsItemComparison
        {
            get
            {
                return true;
            }
        }

        protected override TimeComparisonGranularity TimeComparisonGranularity
        {
            get
            {
                return _sftp.Settings.TimeComparisonGranularity;
            }
        }

        protected override bool RecheckItemExistence
        {
            get
            {
                return _sftp.Settings.RecheckItemExistence;
            }
        }

        protected override bool IsReady()
        {
            // Only the Ready state counts as ready; any other session state reports false.
            return _sftp.State == SftpState.Ready;
        }

        protected override string NormalizePath(string path)
        {
            return _sftp.NormalizePath(path, true);
        }

        protected override void CheckAborted()
        {
            // Turns an abort request recorded in the shared state into an OperationAborted
            // SftpException at the point the engine checks.
            if (_state.IsAborted)
            {
                throw new SftpException("The operation was aborted.", null, SftpExceptionStatus.OperationAborted);
            }
        }

        /// <summary>
        /// Only one case is translated: an inner SftpException with OperationAborted status is
        /// re-wrapped. A null error and every other error return null.
        /// </summary>
        protected override Exception TranslateException(Exception error)
        {
            if (error == null)
            {
                return null;
            }
            else
            {
                SftpException inner = error.InnerException as SftpException;
                if (inner != null && inner.Status == SftpExceptionStatus.OperationAborted)
                {
                    return new SftpException(inner);
                }
            }
            return null;
        }

        protected override void Log(string format, params object[] args)
        {
            _sftp.Log(LogLevel.Batch, "Batch", format, args);
        }

        protected override TransferItem ResolveItem(string path, bool followLinks, TransferItem parent)
        {
            // Resolution is strict and may follow links, unlike GetItem below, which is lenient
            // and never follows them.
            return GetItem(path, parent, followLinks, true);
        }

        protected override TransferItem GetItem(string path, TransferItem parent)
        {
            return GetItem(path, parent, false, false);
        }

        private TransferItem GetItem(string path, TransferItem parent, bool followLinks, bool strict)
        {
            try
            {
                // Trailing separators are removed before the lookup unless nothing would remain.
                // For example, "/" trims to "", so "/" itself is looked up.
                string trimmedPath = path.TrimEnd(PathSeparators);
                if (trimmedPath.Length == 0)
                {
                    trimmedPath = path;
                }
                // A null result means no item was found, and null is passed on to the engine.
                SftpItem item = _sftp.GetItemCore(trimmedPath, followLinks, strict, false, _state);
                if (item == null)
                {
                    return null;
                }
                string targetPath = GetTargetPath(parent, item.Name);
                // The item keeps the caller's untrimmed path as its source, with a target path
                // derived from the parent and the item name.
                item.SetPaths(path, targetPath);
                return new TransferItem(item, targetPath, path);
            }
            catch (SftpException error)
            {
                // Only ProtocolError is wrapped; other statuses, such as OperationAborted,
                // propagate unchanged.
                if (error.Status == SftpExceptionStatus.ProtocolError)
                {
                    throw new BatchItemException(error);
                }
                else
                {
                    throw;
                }
            }
        }

        protected override int ListDirectory(TraversalDirectory directory, bool addItems)
        {
            SftpItemCollection items;
            try
            {
                // "." stands for the current remote directory and is passed on as null.
                // SplitWildcardPath then separates a directory part and a Regex pattern, and both
                // go to GetListCore.
                string path = directory.Path == "." ? null : directory.Path;
                Regex pattern;
                path = _sftp.SplitWildcardPath(path, out pattern);
                items = _sftp.GetListCore(path, pattern, _state, CurrentItem);
            }
            catch (SftpException error)
            {
                if (error.Status == SftpExceptionStatus.ProtocolError)
                {
                    string message = String.Format(BatchTransferEngine.FormatCulture, "Error when retrieving items from a remote directory ('{0}'). {1}", directory.Path, error.Message);
                    throw new BatchItemException(message, error);
                }
                else
                {
                    throw;
                }
            }
            if (addItems)
            {
                for (int i = 0; i < items.Count; ++i)
                {
                    SftpItem item = items[i];
                    string itemPath, targetPath;
                    CombinePaths(directory.Path, item.Name, out itemPath, out targetPath);
                    // Entries that are not files are always added. Files are added only when they
                    // match the directory's file set pattern.
                    if (!item.IsFile || directory.FileSet.IsMatch(itemPath, MatchOptions, FileSetMatchMode.Pattern))
                    {
                        item.SetPaths(itemPath, targetPath);
                        AddItem(directory, new TransferItem(item, targetPath, itemPath));
                    }
                }
            }
            // Returns the number of listed entries, counting those skipped by the filter and those
            // not added when addItems is false.
            return items.Count;
        }

        protected override Exception CreateException(string message)
        {
            return new SftpException(message, SftpExceptionStatus.OperationFailure);
        }

        protected override Exception CreateProblemException(string message, Exception error, ActionRequiredReason reason)
        {
            // An OperationAbortConfirmation reason always yields OperationAborted status.
            // Otherwise the status of an SftpException error is kept, and any other error becomes
            // OperationFailure.
            SftpException result;
            SftpException sftpError = error as SftpException;
            if (sftpError != null)
            {
                result = new SftpException(sftpError, message, reason == ActionRequiredReason.OperationAbortConfirmation ? SftpExceptionStatus.OperationAborted : sftpError.Status);
            }
            else
            {
                result = new SftpException(message, error, reason == ActionRequiredReason.OperationAbortConfirmation ? SftpExceptionStatus.OperationAborted : SftpExceptionStatus.OperationFailure);
            }
            // Attaches the reason and the current item's source and target paths, so CurrentItem
            // must be set when this runs.
            result.SetProblemInfo(reason, CurrentItem.SourcePath, CurrentItem.TargetPath);
            return result;
        }

        protected override void CreateTargetDirectory(string remotePath)
        {
            try
            {
                _sftp.CreateDirectory(remotePath);
            }
            catch (SftpException error)
            {
                if (error.Status == SftpExceptionStatus.ProtocolError)
                {
                    throw new BatchItemException(String.Format(BatchTransferEngine.FormatCulture, "Cannot create remote directory ('{0}'). {1}", remotePath, error.Message), error);
                }
                else
                {
                    throw;
                }
            }
        }

        protected override long UploadFile(TransferItem localItem, TransferItem remoteItem, string localPath, string remotePath, bool overwrite)
        {
            // A fresh upload in New mode from offset 0 on both sides; the overwrite flag is not
            // used.
            return UploadFile(UploadMode.New, localPath, remotePath, 0, 0);
        }

        protected override long UploadFile(TransferItem localItem, TransferItem remoteItem, string localPath, string remotePath, long localOffset, long remoteOffset)
        {
            // A resumed upload uses AppendOrNew with the offsets the engine supplies.
            return UploadFile(UploadMode.AppendOrNew, localPath, remotePath, localOffset, remoteOffset);
        }

        private long UploadFile(UploadMode mode, string localPath, string remotePath, long localOffset, long remoteOffset)
        {
            try
            {
                // UploadCore takes the remote offset before the local one, the reverse of this
                // method's parameter order.
                return _sftp.UploadCore(mode, _state, remotePath, localPath, remoteOffset, localOffset, -1, CurrentItem);
            }
            catch (IOException ioError)
            {
                // A local IOException is reported as a read failure of the local file.
                throw new BatchItemException(String.Format(BatchTransferEngine.FormatCulture, "Cannot read file ('{0}'). {1}", localPath, ioError.Message), ioError);
            }
            catch (SftpException error)
            {
                // Unlike lookups and listing, OperationFailure is wrapped here as well as
                // ProtocolError.
                if (error.Status == SftpExceptionStatus.ProtocolError || error.Status == SftpExceptionStatus.OperationFailure)
                {
                    throw new BatchItemException(String.Format(BatchTransferEngine.FormatCulture, "Cannot upload file ('{0}'). {1}", localPath, error.Message), error);
                }
                else
                {
                    throw;
                }
            }
        }

        protected override long DownloadFile(TransferItem remoteItem, TransferItem localItem, string remotePath, string localPath, bool overwrite)
        {
            // FileMode.Create is passed, which in .NET replaces any existing local file.
            return DownloadFile(FileMode.Create, remotePath, localPath, 0, 0);
        }

        protected override long DownloadFile(TransferItem remoteItem, TransferItem localItem, string remotePath, string localPath, long remoteOffset, long localOffset)
        {
            // FileMode.OpenOrCreate keeps an existing local file so a download can resume at the
            // given offsets.
            return DownloadFile(FileMode.OpenOrCreate, remotePath, localPath, remoteOffset, localOffset);
        }

        private long DownloadFile(FileMode mode, string remotePath, string localPath, long remoteOffset, long localOffset)
        {
            try
            {
                return _sftp.DownloadCore(mode, _state, remotePath, localPath, remoteOffset, localOffset, -1, CurrentItem);
            }
            catch (IOException ioError)
            {
                throw new BatchItemException(String.Format(BatchTransferEngine.FormatCulture, "Cannot write file ('{0}'). {1}", localPath, ioError.Message), ioError);
            }
            catch (SftpException error)
            {
                if (error.Status == SftpExceptionStatus.ProtocolError || error.Status == SftpExceptionStatus.OperationFailure)
                {
                    throw new BatchItemException(String.Format(BatchTransferEngine.FormatCulture, "Cannot download file ('{0}'). {1}", remotePath, error.Message), error);
                }
                else
                {
                    throw;
                }
            }
        }

        protected override void DeleteItem(TransferItem remoteItem, string remotePath)
        {
            try
            {
                // Links are deleted as files; only other non-file items go through directory
                // removal.
                if (remoteItem.IsFile || remoteItem.IsLink)
                {
                    _sftp.DeleteFileCore(_state, remotePath, CurrentItem);
                }
                else
                {
                    _sftp.RemoveDirectoryCore(_state, remotePath, CurrentItem);
                }
            }
            catch (SftpException error)
            {
                if (error.Status == SftpExceptionStatus.ProtocolError)
                {
                    // The message names the item as a file or a directory according to IsFile.
                    string message = String.Format(BatchTransferEngine.FormatCulture, "Cannot delete remote {2} ('{0}'). {1}", remotePath, error.Message, remoteItem.IsFile ? "file" : "directory");
                    throw new BatchItemException(message, error);
                }
                else
                {
                    throw;
                }
            }
        }

        protected override void ResolveProblem(ActionRequiredInfo problem, TransferItem sourceItem, TransferItem targetItem)
        {
            // Without problem handlers the problem is left as the engine set it.
            if (_sftp.HasProblemHandlers)
            {
                SftpActionRequiredEventArgs args = new SftpActionRequiredEventArgs(ActionConverter.ToEventData(problem));
                _sftp.RaiseProblem(args, _state);
                // The handler's reaction and overwrite condition are turned back into an engine
                // action, and its new name is copied, before the resolution is logged.
                problem.Action = ActionConverter.ToAction(args.Reaction, args.FileOverwriteCondition);
                problem.NewName = args.NewName;
                _sftp.LogProblemResolution(problem, _state);
            }
        }

        protected override void OnOperation(BatchOperation operation)
        {
            // The base handling runs first. BatchOperation.None is never forwarded, and other
            // values are cast directly to the SFTP operation enum.
            base.OnOperation(operation);
            if (_sftp.HasBatchTransferHandlers)
            {
                if (operation != BatchOperation.None)
                {
                    _sftp.RaiseBatchTransferProgress((SftpBatchTransferOperation) operation, CurrentItem, _state);
                }
            }
        }

        protected override object UserState
        {
            get
            {
                return _state.UserState;
            }
        }

        protected override bool HasProgressHandlers
        {
            get
            {
                return _sftp.HasProgressHandlers;
            }
        }

        protected override bool HasTraversingHandlers
        {
            get
            {
                return _sftp.HasTraversingHandlers;
            }
        }

        protected override bool HasDeletingHandlers
        {
            get
            {
                return _sftp.HasDeletingHandlers;
            }
        }

        /// <summary>
        /// Progress, traversing and deleting events go to the Sftp object together with the shared
        /// operation state.
        /// </summary>
        protected override void RaiseProgress(object data)
        {
            _sftp.RaiseProgress(data, _state);
        }

        protected override void RaiseTraversing(object data)
        {
            _sftp.RaiseTraversing(data, _state);
        }

        protected override void RaiseDeleting(object data)
        {
            _sftp.RaiseDeleting(data, _state);
        }

        #endregion
    }
}
