/*
 * Uploads a local file or directory tree over an SCP channel by plugging into the batch transfer
 * engine, which walks the local items and calls back into CreateTargetDirectory and UploadFile.
 * SCP has no way to address an arbitrary remote directory, so the class opens and closes
 * directories with Directory and EndDirectory messages. _currentDirectory and _directoryStack
 * track that nesting so each new directory is announced from its parent. Upload drives the whole
 * sequence: it opens the root for a directory source, runs the engine against the target "/", then
 * closes every directory still open. Listing, downloading, deleting and resumed uploads throw
 * NotSupportedException, and only batch progress events reach handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;

using AlsaVia.IO;

using RIS = System.IO.Stream;

namespace AlsaVia.Net
{
    internal class ScpBatchUploader : BatchTransferEngine
    {
        public ScpBatchUploader(Scp scp, ScpChannel channel, OperationState state)
        {
            _scp = scp;
            _channel = channel;
            _state = state;
            _directoryStack = new Stack<string>();
            // Starts at "/" to match the target root "/" that Upload passes to the engine, so
            // engine target paths begin with this prefix.
            _currentDirectory = "/";
        }

        public void Upload(string localPath, string remotePath)
        {
            // The engine only ever sees paths under "/"; the real remote path is prefixed back on
            // in UploadFile and OnOperation.
            _remotePath = remotePath;
            if (LocalFileSystem.DirectoryExists(localPath))
            {
                // For a directory source, "/" is pushed and a "." Directory message is sent while
                // _currentDirectory stays "/"; the final loop pops it and sends the matching
                // EndDirectory.
                _directoryStack.Push(_currentDirectory);
                SendDirectory(".");
            }
            Transfer(TransferAction.Upload, new FileSetCollection(new LocalItemFileSet(localPath)), "/", TransferMethod.Replace, MoveMode.None, LinkProcessingMode.None, ActionOnExistingFiles.DoNotOverwrite, null);
            // Sends one EndDirectory for each directory still open, including the "." opened
            // above, so the remote side returns to its starting level.
            while (_directoryStack.Count > 0)
            {
                LeaveDirectory();
            }
        }

        #region Base members

        protected override string NormalizePath(string path)
        {
            return PathHelper.Normalize(path, PathSeparators, true, true);
        }

        protected override TransferItem GetItem(string remotePath, TransferItem parent)
        {
            return null;
        }

        /// <summary>
        /// The target of this engine is the remote side, never the local file system.
        /// </summary>
        protected override bool IsLocalTarget
        {
            get
            {
                return false;
            }
        }

        protected override bool SupportsItemComparison
        {
            get
            {
                return false;
            }
        }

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
                return '/';
            }
        }

        protected override char[] SpecialCharacters
        {
            get
            {
                return _specialCharacters;
            }
        }

        protected override bool IsReady()
        {
            return true;
        }

        protected override object UserState
        {
            get
            {
                return null;
            }
        }

        protected override bool HasProgressHandlers
        {
            get
            {
                return false;
            }
        }

        protected override bool HasTraversingHandlers
        {
            get
            {
                return false;
            }
        }

        protected override bool HasDeletingHandlers
        {
            get
            {
                return false;
            }
        }

        protected override void RaiseProgress(object data)
        {
            throw new NotSupportedException();
        }

        protected override void RaiseTraversing(object data)
        {
            throw new NotSupportedException();
        }

        protected override void RaiseDeleting(object data)
        {
            throw new NotSupportedException();
        }
        
        /// <summary>
        /// Casts the engine operation to the SCP enum and forwards only the five listed operations;
        /// any other value reaches no handler.
        /// </summary>
        protected override void OnOperation(BatchOperation operation)
        {
            base.OnOperation(operation);
            if (_scp.HasBatchTransferHandlers)
            {
                ScpBatchTransferOperation scpOperation = (ScpBatchTransferOperation) operation;
                switch (scpOperation)
                {
                    case ScpBatchTransferOperation.FileProcessingStarted:
                    case ScpBatchTransferOperation.FileTransferStarting:
                    case ScpBatchTransferOperation.FileTransferred:
                    case ScpBatchTransferOperation.DirectoryProcessingStarted:
                    case ScpBatchTransferOperation.DirectoryCreated:
                        // The target path reported to handlers is the upload path combined with
                        // the relative target path. A missing modification time is reported as
                        // DateTime.MinValue.
                        _scp.RaiseBatchTransferProgress(ScpTransferState.Uploading, scpOperation, CurrentItem.SourcePath, CombinePath(_remotePath, CurrentItem.TargetPath, false), CurrentItem.Item.Length, CurrentItem.Item.LastWriteTime.HasValue ? CurrentItem.Item.LastWriteTime.Value : DateTime.MinValue, CurrentItem.ProcessedFiles, CurrentItem.TotalFiles, CurrentItem.ProcessedBytes, _state);
                        break;
                }
            }
        }

        protected override void ResolveProblem(ActionRequiredInfo problem, TransferItem sourceItem, TransferItem targetItem)
        {
            // NOP
        }

        protected override void CheckAborted()
        {
            // NOP
        }

        /// <summary>
        /// Every error becomes an OperationFailure ScpException that keeps the original as its
        /// inner exception.
        /// </summary>
        protected override Exception TranslateException(Exception error)
        {
            return new ScpException(error.Message, error, ScpExceptionStatus.OperationFailure);
        }

        protected override Exception CreateException(string message)
        {
            return new ScpException(message, ScpExceptionStatus.OperationFailure);
        }

        protected override Exception CreateProblemException(string message, Exception error, ActionRequiredReason reason)
        {
            // Only the message is kept; the original error and the reason are not attached.
            return new ScpException(message, ScpExceptionStatus.OperationFailure);
        }

        /// <summary>
        /// Leaves directories until remotePath lies under the current one, enters the new directory
        /// and announces it by name. For example, with _currentDirectory "/a/b/" and remotePath
        /// "/a/c", "/a/c" does not start with "/a/b/", so EndDirectory is sent and "/a/" is popped.
        /// It then matches, "/a/" is pushed, _currentDirectory becomes "/a/c/" and Directory "c" is
        /// sent. This works only if each directory's parent has been entered before it. A path not
        /// starting with "/" would pop until Pop throws InvalidOperationException on the empty
        /// stack.
        /// </summary>
        protected override void CreateTargetDirectory(string remotePath)
        {
            string name = Path.GetFileName(remotePath);
            while (true)
            {
                if (remotePath.StartsWith(_currentDirectory, StringComparison.Ordinal))
                {
                    _directoryStack.Push(_currentDirectory);
                    _currentDirectory = _currentDirectory + name + "/";
                    break;
                }
                else
                {
                    LeaveDirectory();
                }
            }
            SendDirectory(name);
        }

        /// <summary>
        /// Only the file name goes into the SCP message, because earlier Directory messages have
        /// already placed the channel in the target directory. The full path, combined with
        /// _remotePath, and the stream length are also given to the channel. The overwrite flag is
        /// ignored, and the local stream is disposed once the channel returns the count.
        /// </summary>
        protected override long UploadFile(TransferItem localItem, TransferItem remoteItem, string localPath, string remotePath, bool overwrite)
        {
            string name = Path.GetFileName(remotePath);
            using (RIS file = LocalFileSystem.OpenRead(localPath))
            {
                return _channel.UploadFile(localPath, CombinePath(_remotePath, remotePath, false), name, file, file.Length);
            }
        }

        protected override long UploadFile(TransferItem localItem, TransferItem remoteItem, string localPath, string remotePath, long localOffset, long remoteOffset)
        {
            throw new NotSupportedException();
        }

        protected override long DownloadFile(TransferItem remoteItem, TransferItem localItem, string remotePath, string localPath, bool overwrite)
        {
            throw new NotSupportedException();
        }

        protected override long DownloadFile(TransferItem remoteItem, TransferItem localItem, string remotePath, string localPath, long remoteOffset, long localOffset)
        {
            throw new NotSupportedException();
        }

        protected override void DeleteItem(TransferItem remoteItem, string remotePath)
        {
            throw new NotSupportedException();
        }

        protected override TransferItem ResolveItem(string remotePath, bool followLinks, TransferItem parent)
        {
            throw new NotSupportedException();
        }

        protected override int ListDirectory(TraversalDirectory directory, bool addItems)
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// EndDirectory is sent before the pop, so if the server's reply is rejected and
        /// SendDirectory throws, _currentDirectory and the stack stay unchanged.
        /// </summary>
        private void LeaveDirectory()
        {
            SendEndDirectory();
            _currentDirectory = _directoryStack.Pop();
        }

        /// <summary>
        /// Announces a directory with mode "0755" and size 0. Any reply other than OK throws a
        /// ProtocolError ScpException with a generic message, and the reply's content is not used.
        /// </summary>
        private void SendDirectory(string name)
        {
            _channel.Send(new ScpMessage(ScpMessageCode.Directory, "0755", 0, name));
            ScpMessage response = _channel.Receive();
            if (response.Code != ScpMessageCode.OK)
            {
                throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);
            }
        }

        private void SendEndDirectory()
        {
            _channel.Send(new ScpMessage(ScpMessageCode.EndDirectory));
            ScpMessage response = _channel.Receive();
            if (response.Code != ScpMessageCode.OK)
            {
                throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);
            }
        }

        private readonly Scp _scp;
        private readonly ScpChannel _channel;
        /// <summary>
        /// Holds the parent path of each open remote directory, one entry per Directory message
        /// that no EndDirectory has yet matched.
        /// </summary>
        private readonly Stack<string> _directoryStack;
        private OperationState _state;
        /// <summary>
        /// Always ends with "/", for example "/a/b/", so StartsWith in CreateTargetDirectory
        /// compares whole directory names.
        /// </summary>
        private string _currentDirectory;
        private string _remotePath;
        /// <summary>
        /// Empty, so no character in a path is treated as special.
        /// </summary>
        private readonly char[] _specialCharacters = new char[0];
    }
}
