/*
 * Holds the state of one file operation: the action kind, the item it acts on, the local and
 * remote paths, progress counters for the current file and for the whole batch, and an opaque user
 * state. The static factories build the usual cases: a single-file transfer, a transfer fed from a
 * stream, a remote directory creation (counted or uncounted), and an idle List entry. Action and
 * IsForSingleOperation are fixed by the constructor. Item changes only through SetPaths and
 * IsLocking only through SetLocking. The progress counters are public setters that callers update
 * while the operation runs.
 */
namespace AlsaVia
{
    internal class CommandCompletion
    {
        private bool isForSingleOperation;

        private bool isLocking;

        private AlsaVia.FileSystem.FileTransferType action;

        private AlsaVia.FileSystem.FileItem item;

        private string localPath;

        private string remotePath;

        private long currentFileBytesTotal;

        private long currentFileBytesTransferred;

        private int filesTotal;

        private int filesProcessed;

        private int filesTransferred;

        private long bytesTotal;

        private long bytesTransferred;

        private long bytesProcessed;

        private long bytesPerSecond;

        private object userState;

        /// <summary>
        /// Every factory passes IsForSingleOperation as true, and only this constructor sets
        /// Action.
        /// </summary>
        public CommandCompletion(AlsaVia.FileSystem.FileTransferType action, bool isForSingleOperation, bool isLocking)
        {
            Action = action;
            IsForSingleOperation = isForSingleOperation;
            IsLocking = isLocking;
        }

        public bool IsForSingleOperation
        {
            get
            {
                return isForSingleOperation;
            }
            private set
            {
                isForSingleOperation = value;
            }
        }

        public bool IsLocking
        {
            get
            {
                return isLocking;
            }
            private set
            {
                isLocking = value;
            }
        }

        public AlsaVia.FileSystem.FileTransferType Action
        {
            get
            {
                return action;
            }
            private set
            {
                action = value;
            }
        }

        public AlsaVia.FileSystem.FileItem Item
        {
            get
            {
                return item;
            }
            private set
            {
                item = value;
            }
        }

        /// <summary>
        /// For uploads this is the remote path; every other action, including Delete,
        /// CreateDirectory and List, yields the local path. For example, a download of "/a/b.txt"
        /// to "C:\b.txt" returns "C:\b.txt", while the directory factories leave it null.
        /// </summary>
        public string EffectivePath
        {
            get
            {
                if (Action != AlsaVia.FileSystem.FileTransferType.Upload)
                {
                    return LocalPath;
                }

                return RemotePath;
            }
        }

        public string LocalPath
        {
            get
            {
                return localPath;
            }
            set
            {
                localPath = value;
            }
        }

        public string RemotePath
        {
            get
            {
                return remotePath;
            }
            set
            {
                remotePath = value;
            }
        }

        /// <summary>
        /// The factories copy Item.Length here, so it is -1 whenever the item is a file SizedItem
        /// whose length is not known.
        /// </summary>
        public long CurrentFileBytesTotal
        {
            get
            {
                return currentFileBytesTotal;
            }
            set
            {
                currentFileBytesTotal = value;
            }
        }

        public long CurrentFileBytesTransferred
        {
            get
            {
                return currentFileBytesTransferred;
            }
            set
            {
                currentFileBytesTransferred = value;
            }
        }

        /// <summary>
        /// CreateTransfer and CreateRemoteItem set this to 1, while CreateRemoteItemUncounted and
        /// CreateIdle leave it at 0.
        /// </summary>
        public int FilesTotal
        {
            get
            {
                return filesTotal;
            }
            set
            {
                filesTotal = value;
            }
        }

        public int FilesProcessed
        {
            get
            {
                return filesProcessed;
            }
            set
            {
                filesProcessed = value;
            }
        }

        public int FilesTransferred
        {
            get
            {
                return filesTransferred;
            }
            set
            {
                filesTransferred = value;
            }
        }

        public long BytesTotal
        {
            get
            {
                return bytesTotal;
            }
            set
            {
                bytesTotal = value;
            }
        }

        public long BytesTransferred
        {
            get
            {
                return bytesTransferred;
            }
            set
            {
                bytesTransferred = value;
            }
        }

        public long BytesProcessed
        {
            get
            {
                return bytesProcessed;
            }
            set
            {
                bytesProcessed = value;
            }
        }

        public long BytesPerSecond
        {
            get
            {
                return bytesPerSecond;
            }
            set
            {
                bytesPerSecond = value;
            }
        }

        /// <summary>
        /// Carried along untouched by this class and shared by reference with any clone.
        /// </summary>
        public object UserState
        {
            get
            {
                return userState;
            }
            set
            {
                userState = value;
            }
        }

        public bool IsUpload
        {
            get
            {
                return Action == AlsaVia.FileSystem.FileTransferType.Upload;
            }
        }

        public bool IsDownload
        {
            get
            {
                return Action == AlsaVia.FileSystem.FileTransferType.Download;
            }
        }

        public bool IsRemoteDelete
        {
            get
            {
                return Action == AlsaVia.FileSystem.FileTransferType.Delete;
            }
        }

        public bool IsRemoteCreate
        {
            get
            {
                return Action == AlsaVia.FileSystem.FileTransferType.CreateDirectory;
            }
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so Item and UserState still point to the same
        /// objects; calling SetLength on a cloned SizedItem item changes the original's item too.
        /// </summary>
        public CommandCompletion Clone()
        {
            return (CommandCompletion)this.MemberwiseClone();
        }

        /// <summary>
        /// Item is private-set, so this is the only way to attach an item after construction.
        /// </summary>
        public void SetPaths(AlsaVia.FileSystem.FileItem item, string remotePath, string localPath)
        {
            Item = item;
            RemotePath = remotePath;
            LocalPath = localPath;
        }

        public void SetLocking(bool isLocking)
        {
            IsLocking = isLocking;
        }

        /// <summary>
        /// Builds a single-file transfer with FilesTotal 1 and IsLocking true. An upload with no
        /// local path gets an anonymous SizedItem of length -1, and an upload with a path gets a
        /// LocalFileItem. Any other action gets a SizedItem of length -1 named after the last
        /// segment of remotePath.
        /// </summary>
        public static CommandCompletion CreateTransfer(AlsaVia.FileSystem.FileTransferType action, string remotePath, string localPath, char[] separators)
        {
            CommandCompletion completion = new CommandCompletion(action, true, true);
            completion.FilesTotal = 1;

            if (action == AlsaVia.FileSystem.FileTransferType.Upload)
            {
                if (localPath == null)
                {
                    completion.SetPaths(SizedItem.CreateFile(null, null, -1L), remotePath, localPath);
                }
                else
                {
                    completion.SetPaths(new AlsaVia.FileSystem.LocalFileItem(localPath), remotePath, localPath);
                }
            }
            else
            {
                completion.SetPaths(SizedItem.CreateFile(remotePath, GetFileName(remotePath, separators), -1L), remotePath, localPath);
            }

            // For the SizedItem cases this is -1; for a LocalFileItem it is whatever that item
            // reports.
            completion.CurrentFileBytesTotal = completion.Item.Length;
            return completion;
        }

        /// <summary>
        /// Returns null for a null stream instead of throwing. The local path is taken from the
        /// stream itself, and it may be null, for example when the stream is not backed by a file.
        /// </summary>
        public static CommandCompletion CreateFromStream(AlsaVia.FileSystem.FileTransferType action, string remotePath, System.IO.Stream stream, char[] separators)
        {
            if (stream == null)
            {
                return null;
            }

            string localPath = LocalFileHelper.GetStreamFullPath(stream);
            CommandCompletion completion = CommandCompletion.CreateTransfer(action, remotePath, localPath, separators);

            // Only an upload with no local path has a SizedItem whose length is unknown, so that
            // cast is valid here. A seekable stream supplies the real length, and the current-file
            // total is refreshed to match; otherwise both stay -1.
            if (action == AlsaVia.FileSystem.FileTransferType.Upload && localPath == null && stream.CanSeek)
            {
                ((SizedItem)completion.Item).SetLength(stream.Length);
                completion.CurrentFileBytesTotal = completion.Item.Length;
            }

            return completion;
        }

        /// <summary>
        /// Builds a directory-creation entry with no local path, whose item is named after the last
        /// segment of remotePath; FilesTotal is 1, so it counts as a file in the batch.
        /// </summary>
        public static CommandCompletion CreateRemoteItem(string remotePath, char[] separators)
        {
            CommandCompletion completion = new CommandCompletion(AlsaVia.FileSystem.FileTransferType.CreateDirectory, true, true);
            completion.SetPaths(SizedItem.CreateDirectory(remotePath, GetFileName(remotePath, separators)), remotePath, null);
            completion.FilesTotal = 1;
            return completion;
        }

        /// <summary>
        /// Same as CreateRemoteItem but leaves FilesTotal at 0.
        /// </summary>
        public static CommandCompletion CreateRemoteItemUncounted(string remotePath, char[] separators)
        {
            CommandCompletion completion = new CommandCompletion(AlsaVia.FileSystem.FileTransferType.CreateDirectory, true, true);
            completion.SetPaths(SizedItem.CreateDirectory(remotePath, GetFileName(remotePath, separators)), remotePath, null);
            return completion;
        }

        /// <summary>
        /// IsLocking is set to the negation of the argument: CreateIdle(true) yields IsLocking
        /// false and CreateIdle(false) yields true.
        /// </summary>
        public static CommandCompletion CreateIdle(bool isLocking)
        {
            return new CommandCompletion(AlsaVia.FileSystem.FileTransferType.List, true, !isLocking);
        }

        /// <summary>
        /// Returns the text after the last separator, the whole path when no separator is found, or
        /// null for a null path. For example, "/dir/file.txt" with '/' gives "file.txt".
        /// </summary>
        private static string GetFileName(string path, char[] separators)
        {
            if (path == null)
            {
                return null;
            }

            int index = PathSplitter.LastIndexOfAnyChar(path, separators);

            if (index < 0)
            {
                return path;
            }

            return path.Substring(index + 1);
        }
    }
}
