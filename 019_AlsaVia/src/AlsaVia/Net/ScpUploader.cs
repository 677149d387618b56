using System;
using System.Collections.Generic;
using System.IO;
using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
    internal class ScpUploader : BaseFileTransferAdapter
    {
        private readonly Scp scp;
        private readonly ScpChannel connection;
        private readonly Stack<string> directoryStack;
        private ChannelContext bookkeeper;
        private string currentRemoteDirectory;
        private string localRootPath;
        /// <summary>
        /// No characters count as invalid in a path.
        /// </summary>
        private readonly char[] wildcards = new char[0];

        public ScpUploader(
            Scp scp
            , ScpChannel connection
            , ChannelContext bookkeeper)
        {
            this.connection = connection;
            this.bookkeeper = bookkeeper;
            this.scp = scp;
            directoryStack = new Stack<string>();
            currentRemoteDirectory = @"/";
        }

        public void StartUpload(string localPath, string remoteRootPath)
        {
            // UploadFile and progress reports join remote paths onto this value.
            localRootPath = remoteRootPath;
            if (FileHelper.DirectoryExists(localPath))
            {
                // For a folder upload, "/" is saved and a "." directory is opened first. The final
                // loop then has one more entry to pop, which closes this root with its own E.
                directoryStack.Push(currentRemoteDirectory);
                PushDirectory(".");
            }

            DoProcess(
                FileTransferType.File
                , new FileTransferSpecificationList(new LocalFileSource(localPath))
                , "/"
                , FileCopyType.Respective
                , FileModeMode.System
                , LinkFollowMode.Follow
                , OverwriteMode.Force
                , null);

            while (directoryStack.Count > 0) PullDirectory();
        }

        protected override string NormalizeRemotePath(string path)
        {
            return LibraryInitializer.PreparePath(path, DirectorySeparatorChar, true, true);
        }

        /// <summary>
        /// Entries are never resolved, so no remote item is looked up before an upload.
        /// </summary>
        protected override TransferItem ResolveEntry(string path, TransferItem item) => null;

        protected override void CreateDirectory(string directoryPath)
        {
            var remote = Path.GetFileName(directoryPath);
            // The SCP sink follows one current directory: each D message enters a directory and
            // each E message leaves one. Directories are closed until the current one is a prefix
            // of the new path. For example, current "/a/b/" and new "/a/c" closes once back to
            // "/a/", then enters "c". If the stack empties before a prefix is found, Pop throws
            // InvalidOperationException.
            while (!directoryPath.StartsWith(currentRemoteDirectory, StringComparison.Ordinal))
                PullDirectory();

            // The parent is saved before entering the directory, so PullDirectory can restore it
            // when the matching E is sent.
            directoryStack.Push(currentRemoteDirectory);
            // The trailing '/' keeps the ordinal prefix test on whole segments, so "/ab" never
            // counts as inside "/a/".
            currentRemoteDirectory += remote + '/';
            PushDirectory(remote);
        }

        protected override long UploadFile(TransferItem source, TransferItem target, string left, string right, bool isCopy)
        {
            var name = Path.GetFileName(right);

            using (var stream = FileHelper.OpenRead(left))
            {
                // The declared size comes from the opened stream's Length, read when the upload
                // starts.
                return connection.Upload(
                    left,
                    RemoteJoin(localRootPath, right, false),
                    name,
                    stream,
                    stream.Length);
            }
        }

        protected override bool SupportsResume => false;

        protected override bool SupportsRename => false;

        protected override char DirectorySeparator => '/';

        protected override char AltDirectorySeparator => '/';

        protected override char[] InvalidPathChars => wildcards;

        protected override bool PreserveTimestamps() => true;

        protected override object ExtraState => null;

        protected override bool SupportsAttributes => false;

        protected override bool SupportsOwnership => false;

        protected override bool SupportsSymlinks => false;

        protected override void SetAttributes(object localState) => throw new NotSupportedException();

        protected override void SetLastWriteTime(object localState) => throw new NotSupportedException();

        protected override void SetOwner(object localState) => throw new NotSupportedException();

        protected override void OnOperationChanged(TransferOperation operation)
        {
            base.OnOperationChanged(operation);
            // The base handler always runs; the progress callback is raised only when events are
            // enabled.
            if (!scp.AreEventsEnabled) return;

            var scpOperation = (ScpBatchTransferOperation)operation;
            // Only these five operations are forwarded to the caller; all others are dropped.
            switch (scpOperation)
            {
                case ScpBatchTransferOperation.FileProcessingStarted:
                case ScpBatchTransferOperation.FileTransferStarting:
                case ScpBatchTransferOperation.FileTransferred:
                case ScpBatchTransferOperation.DirectoryProcessingStarted:
                case ScpBatchTransferOperation.DirectoryCreated:
                    scp.OnTransferProgress(
                        ScpTransferState.Uploading,
                        scpOperation,
                        RemoteJoin(localRootPath, Item.RemotePath, false),
                        Item.LocalPath,
                        Item.Item.Length,
                        Item.Item.LastWriteTime == null
                            ? DateTime.MinValue
                            : Item.Item.LastWriteTime.Value,
                        Item.FilesProcessed,
                        Item.FilesTransferred,
                        Item.BytesProcessed,
                        bookkeeper);
                    break;
            }
        }

        protected override void OnProgress(FileProblemArgs e, TransferItem source, TransferItem target)
        {
        }

        protected override void ResetState()
        {
        }

        protected override Exception WrapException(Exception exception) =>
            new ScpException(exception.Message, exception, ScpExceptionStatus.OperationFailure);

        protected override Exception CreateException(string message) =>
            new ScpException(message, ScpExceptionStatus.OperationFailure);

        protected override Exception CreateTransferException(string message, Exception exception, FileTransferIssueType transferProblemType) =>
            new ScpException(message, ScpExceptionStatus.OperationFailure);

        protected override long ResumeUpload(TransferItem localSource, TransferItem localTarget, string left, string right, long localCreated, long localLastAccessed)
        {
            throw new NotSupportedException();
        }

        protected override long DownloadFile(TransferItem localSource, TransferItem localTarget, string left, string right, bool retainAttributes)
        {
            throw new NotSupportedException();
        }

        protected override long ResumeDownload(TransferItem localSource, TransferItem localTarget, string left, string right, long localCreated, long localLastAccessed)
        {
            throw new NotSupportedException();
        }

        protected override void DeleteFile(TransferItem localSource, string left)
        {
            throw new NotSupportedException();
        }

        protected override TransferItem GetFileInfo(string path, bool local, TransferItem localSource)
        {
            throw new NotSupportedException();
        }

        protected override int CompareEntries(FileMatchEntry entry, bool moveFile)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The E goes out before the pop, so the remote side leaves the directory before the local
        /// path is rolled back to the parent.
        /// </summary>
        private void PullDirectory()
        {
            DoEndDirectory();
            currentRemoteDirectory = directoryStack.Pop();
        }

        private void PushDirectory(string remote)
        {
            // A D message with mode 0755 and size 0 creates or enters the named directory. The
            // server has to answer Ok before anything else is sent.
            connection.SendCommand(new ScpMessage(ScpCommand.D, "0755", 0L, remote));
            var response = connection.ReceiveCommand();
            // Any reply other than Ok ends the transfer with a protocol error. Nothing is retried.
            if (response.Type != ScpCommand.Ok) throw new ScpException(@"Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);
        }

        private void DoEndDirectory()
        {
            connection.SendCommand(new ScpMessage(ScpCommand.E));
            var response = connection.ReceiveCommand();
            if (response.Type != ScpCommand.Ok) throw new ScpException(@"Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);
        }
    }
}
