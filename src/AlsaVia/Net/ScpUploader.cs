/*
 * Uploads a local file or folder tree over an SCP channel by running it through the base transfer
 * adapter. StartUpload lists the local items and starts the run against a run root of "/".
 * CreateDirectory and UploadFile, called during the run, keep the sink's current directory in step
 * with each item's path by sending directory-open and directory-end messages, using a stack of
 * parent paths. StartUpload closes any directories still open once the run ends, and OnStep
 * forwards selected progress steps to the Scp object.
 */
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
        /// <summary>
        /// One entry per directory opened on the sink: the run path that was current before it was
        /// entered, restored when that directory is ended.
        /// </summary>
        private readonly Stack<string> directoryStack;
        private ChannelContext bookkeeper;
        /// <summary>
        /// Run path of the sink's current directory; it starts as "/" and always ends with '/', so
        /// prefix checks against it match whole path segments.
        /// </summary>
        private string currentRemoteDirectory;
        /// <summary>
        /// Holds the remote root given to StartUpload, which RemoteJoin puts in front of run paths
        /// for uploads and progress reports.
        /// </summary>
        private string localRootPath;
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
            localRootPath = remoteRootPath;
            TransferFileList fileSet;
            if (FileHelper.DirectoryExists(localPath))
            {
                // For a folder upload its contents go into the sink's directory (the remote
                // path); no "." directory is opened for it, which OpenSSH's sink refuses.
                fileSet = new TransferFileList(localPath, LibraryInitializer.PathSeparators);
                fileSet.Include("*", SearchMode.Recurse);
            }
            else
            {
                // A single file is listed by its name within its full parent directory, so only
                // that file is included.
                fileSet = new TransferFileList(Path.GetDirectoryName(Path.GetFullPath(localPath)), LibraryInitializer.PathSeparators);
                fileSet.Include(Path.GetFileName(localPath), SearchMode.Single);
            }
            // Run paths are rooted at "/", which GetItem reports as an existing directory; after
            // the run, every directory still open on the sink is ended so each open message gets
            // its matching end.
            RunTransfer(
                FileTransferType.Upload
                , fileSet
                , "/"
                , FileCopyType.Copy
                , FileModeMode.None
                , LinkFollowMode.FollowLinks
                , OverwriteMode.Overwrite);
            while (directoryStack.Count > 0) PullDirectory();
        }

        protected override char RemoteSeparator
        {
            get { return '/'; }
        }

        /// <summary>
        /// Entries are never resolved, so no remote item is looked up before an upload; only the
        /// root of the run, the sink's directory, is known to be there.
        /// </summary>
        protected override FileItem GetItem(string path) => path == "/" ? SizedItem.CreateDirectory(path, "") : null;

        protected override IEnumerable<FileItem> EnumerateItems(string directoryPath)
        {
            throw new NotSupportedException();
        }

        protected override void CreateDirectory(string directoryPath)
        {
            var remote = Path.GetFileName(directoryPath);
            // Example: current is "/a/" and directoryPath is "/b". Since "/b" does not start with
            // "/a/", "a" is ended and current returns to "/". Then "/" is pushed, current becomes
            // "/b/" and "b" is opened.
            while (!directoryPath.StartsWith(currentRemoteDirectory, StringComparison.Ordinal))
                PullDirectory();
            directoryStack.Push(currentRemoteDirectory);
            currentRemoteDirectory += remote + '/';
            PushDirectory(remote);
        }

        protected override long UploadFile(FileItem source, FileItem target, string left, string right, bool isCopy)
        {
            // The sink gets only the last segment of the run path as the name; the joined remote
            // path is passed to the channel alongside it.
            var name = Path.GetFileName(right);
            // The file goes into the directory its path names; directories entered for earlier
            // items and not above this one are closed first, as in CreateDirectory.
            while (!right.StartsWith(currentRemoteDirectory, StringComparison.Ordinal))
                PullDirectory();
            // The file's byte length is passed with the stream, and the value the channel returns
            // is this method's result.
            using (var stream = File.OpenRead(left))
            {
                return connection.Upload(
                    left,
                    RemoteJoin(localRootPath, right),
                    name,
                    stream,
                    stream.Length);
            }
        }

        /// <summary>
        /// Only these five steps are reported to the caller; all others are dropped.
        /// </summary>
        protected override void OnStep(TransferEntry entry)
        {
            base.OnStep(entry);
            // State is expected to hold a boxed ScpBatchTransferOperation; a value of an unrelated
            // type makes the unboxing cast throw.
            var scpOperation = (ScpBatchTransferOperation)entry.State;
            switch (scpOperation)
            {
                case ScpBatchTransferOperation.FileProcessingStarted:
                case ScpBatchTransferOperation.FileTransferStarting:
                case ScpBatchTransferOperation.FileTransferred:
                case ScpBatchTransferOperation.DirectoryProcessingStarted:
                case ScpBatchTransferOperation.DirectoryCreated:
                    // A missing destination path is reported as the remote root itself, and a
                    // missing write time as DateTime.MinValue.
                    scp.RaiseBatchTransferProgress(
                        ScpTransferState.Uploading,
                        scpOperation,
                        RemoteJoin(localRootPath, entry.DestinationPath ?? "/"),
                        entry.SourcePath,
                        entry.Item.Length,
                        entry.Item.LastWriteTime == null
                            ? DateTime.MinValue
                            : entry.Item.LastWriteTime.Value,
                        FilesProcessed,
                        FilesTransferred,
                        BytesTransferred,
                        bookkeeper);
                    break;
            }
        }

        /// <summary>
        /// Both kinds of failure become an ScpException with OperationFailure status.
        /// </summary>
        protected override Exception CreateOperationException(string message) =>
            new ScpException(message, ScpExceptionStatus.OperationFailure);

        protected override Exception CreateTransferException(string message, Exception exception, FileTransferIssueType transferProblemType) =>
            new ScpException(message, ScpExceptionStatus.OperationFailure);

        protected override long DownloadFile(FileItem localSource, FileItem localTarget, string left, string right, bool retainAttributes)
        {
            throw new NotSupportedException();
        }

        protected override void DeleteItem(FileItem localSource, string left)
        {
            throw new NotSupportedException();
        }

        /// <summary>The remote root with a path of this run ("/" based) under it.</summary>
        private static string RemoteJoin(string root, string path)
        {
            // Example: root "/home/u/" and path "/a/b.txt" give "/home/u/a/b.txt"; root "/" trims
            // to empty, giving "/a/b.txt".
            return root.TrimEnd('/') + path;
        }

        private void PullDirectory()
        {
            // The end message is sent before popping, so if the sink refuses it, the exception
            // leaves the stack and the current path unchanged.
            DoEndDirectory();
            currentRemoteDirectory = directoryStack.Pop();
        }

        private void PushDirectory(string remote)
        {
            // Opens a directory named remote, with mode 0755 and size 0, inside the sink's current
            // directory; any reply other than success throws a ProtocolError.
            connection.SendCommand(new ScpMessage(ScpCommand.CreateDirectory, "0755", 0L, remote));
            var response = connection.ReceiveCommand();
            if (response.Command != ScpCommand.SetSuccess) throw new ScpException(@"Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);
        }

        private void DoEndDirectory()
        {
            // Ends the sink's current directory, returning it to the parent; the reply is checked
            // as in PushDirectory.
            connection.SendCommand(new ScpMessage(ScpCommand.FinishDirectory));
            var response = connection.ReceiveCommand();
            if (response.Command != ScpCommand.SetSuccess) throw new ScpException(@"Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);
        }
    }
}
