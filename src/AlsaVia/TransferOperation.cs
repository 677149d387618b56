using System;
using AlsaVia.FileSystem;

namespace AlsaVia
{
    #region TransferOperation class

    /// <summary>
    /// Used to report information about the status of a file transfer (i.e. upload or download).
    /// </summary>
    class TransferOperation
    {
        private bool isForSingleOperation;
        private bool isLocking;
        private FileTransferType action;
        private AlsaVia.FileSystem.FileItem item;
        private string localPath;

        private string remotePath;

        private long currentFileBytesTotal;
        private long currentFileBytesTransferred;

        private int filesTotal; // The total number of files that need to be processed, including files that may be skipped.
        private int filesProcessed; // The number of files that were already processed, in terms of transferred, deleted, skipped, etc.
        private int filesTransferred; // The number of files that were transferred, not including skipped files.

        private long bytesTotal; // The total number of bytes that need to be processed for this transfer operation.
        private long bytesTransferred; // The number of bytes that were successfully transferred.
        private long bytesProcessed; // The number of bytes that were already processed, in terms of skipped or actually transferred.
        private long bytesPerSecond; // The average number of bytes that were transferred per second thus far in the operation.
        private object userState;

        /// <summary>
        /// Action and both flags are fixed here; only their private setters, SetLocking and the
        /// factories change them afterwards.
        /// </summary>
        public TransferOperation(FileTransferType transferAction, bool singleOperation, bool locking)
        {
            Action = transferAction;
            IsForSingleOperation = singleOperation;
            IsLocking = locking;
        }

        /// <summary>
        /// Indicates whether the current status/progress informs about a single item transfer or item deletion, listing, etc.
        /// </summary>
        /// <remarks>If the progress/status is informing about a multiple items transfer, this property will be false.</remarks>
        public bool IsForSingleOperation
        {
            get { return isForSingleOperation; }
            private set { isForSingleOperation = value; }
        }

        public bool IsLocking
        {
            get { return isLocking; }
            private set { isLocking = value; }
        }

        /// <summary>
        /// Specifies whether the <see cref="TransferOperation"/> is informing about a file being uploaded or being downloaded.
        /// </summary>
        public FileTransferType Action
        {
            get { return action; }
            private set { action = value; }
        }

        /// <summary>
        /// Obtains the <see cref="FileItem"/> representing information about the object this <see cref="TransferOperation"/>
        /// instance refers to.
        /// </summary>
        public FileItem Item
        {
            get { return item; }
            private set { item = value; }
        }

        /// <summary>
        /// Gets the path to the object this <see cref="TransferOperation"/> is reporting about.
        /// </summary>
        /// <remarks>When uploading this returns the remote path; otherwise it returns the local path.</remarks>
        public string DestinationPath
        {
            get
            {
                // Any action other than uploading, including deleting and listing, reports the
                // local path, which listings leave null.
                if (Action == FileTransferType.Uploading)
                    return RemotePath;
                else
                    return LocalPath;
            }
        }

        /// <summary>
        /// Gets the path to the object in the local file system this <see cref="TransferOperation"/> refers to.
        /// </summary>
        public string LocalPath
        {
            get { return localPath; }
            set { localPath = value; }
        }

        /// <summary>
        /// Gets the path to the object in the remote file system this <see cref="TransferOperation"/> refers to.
        /// </summary>
        public string RemotePath
        {
            get { return remotePath; }
            set { remotePath = value; }
        }

        /// <summary>
        /// Gets the number of total bytes for the current file transfer being reported by this <see cref="TransferOperation"/>.
        /// </summary>
        public long CurrentFileBytesTotal
        {
            get { return currentFileBytesTotal; }
            set { currentFileBytesTotal = value; }
        }

        /// <summary>
        /// Gets the number of total bytes already transferred of the current file being reported by this <see cref="TransferOperation"/>.
        /// </summary>
        public long CurrentFileBytesTransferred
        {
            get { return currentFileBytesTransferred; }
            set { currentFileBytesTransferred = value; }
        }


        /// <summary>
        /// Gets the number of files involved in the overall transfer operation.
        /// </summary>
        /// <remarks>This is a fixed value that represents the overall total number of files to be reported, and is often paired with <see cref="FilesProcessed"/>
        /// to inform about the overall file progress.</remarks>
        public int FilesTotal
        {
            get { return filesTotal; }
            set { filesTotal = value; }
        }

        /// <summary>
        /// Gets the number of files that were already processed (i.e. ready for transfer).
        /// </summary>
        /// <remarks>This property differs in meaning from <see cref="FilesTransferred"/>, which only increments with successfully transferred files, whereas
        /// this file increments every time a transferr is no longer pending, no matter whether it succeeded or was skipped, for example.</remarks>
        public int FilesProcessed
        {
            get { return filesProcessed; }
            set { filesProcessed = value; }
        }

        /// <summary>
        /// Gets the number of files that were successfully transferred.
        /// </summary>
        public int FilesTransferred
        {
            get { return filesTransferred; }
            set { filesTransferred = value; }
        }

        /// <summary>
        /// Gets the number of total bytes for this entire transfer operation being reported.
        /// </summary>
        /// <remarks>This represents the total number of bytes for the entire transfer operation, which involves one or more files being transferred. The
        /// value is fixed and represents the total number of bytes for the overall transfer operation, and may be paired with <see cref="BytesProcessed"/> to
        /// inform about the overall byte progress of the operation.</remarks>
        public long BytesTotal
        {
            get { return bytesTotal; }
            set { bytesTotal = value; }
        }


        /// <summary>
        /// Gets the number of bytes already transferred for this entire transfer operation being reported.
        /// </summary>
        /// <remarks>Internally, this property maintains a sum of the number of bytes successfully transferred (i.e. not being skipped, for instance).</remarks>
        public long BytesTransferred
        {
            get { return bytesTransferred; }
            set { bytesTransferred = value; }
        }

        /// <summary>
        /// Gets the total number of bytes that were already processed (i.e. ready for transfer).
        /// </summary>
        /// <remarks>This property differs in meaning from <see cref="BytesTransferred"/>, which maintains a sum of successfully transferred bytes. On the
        /// other hand, this property maintains a sum no matter whether some transfer/byte were successful, skipped, or whatever.</remarks>
        public long BytesProcessed
        {
            get { return bytesProcessed; }
            set { bytesProcessed = value; }
        }

        /// <summary>
        /// Gets the average number of bytes transferred per second thus far for the entire transfer operation.
        /// </summary>
        public long BytesPerSecond
        {
            get { return bytesPerSecond; }
            set { bytesPerSecond = value; }
        }

        public object UserState
        {
            get { return userState; }
            set { userState = value; }
        }

        /// <summary>
        /// Indicates whether the current status/progress informs about a file upload.
        /// </summary>
        public bool IsUploading
        {
            get { return Action == FileTransferType.Uploading; }
        }

        /// <summary>
        /// Indicates whether the current status/progress informs about a file download.
        /// </summary>
        public bool IsDownloading
        {
            get { return Action == FileTransferType.Downloading; }
        }

        /// <summary>
        /// Indicates whether the current status/progress informs about file or directory deletion.
        /// </summary>
        public bool IsDeleting
        {
            get { return Action == FileTransferType.Deleting; }
        }

        /// <summary>
        /// Indicates whether the current status/progress informs about the status of a directory/file listing operation.
        /// </summary>
        public bool IsListing
        {
            get { return Action == FileTransferType.Listing; }
        }

        /// <summary>
        /// The copy is shallow: Item and UserState are shared with the original, so a snapshot
        /// handed to a listener still sees later changes made through SetLength on the same item.
        /// </summary>
        public TransferOperation Clone()
        {
            return (TransferOperation)MemberwiseClone();
        }

        public void SetPaths(FileItem fileItem, string remote, string local)
        {
            Item = fileItem;
            RemotePath = remote;
            LocalPath = local;
        }

        public void SetLocking(bool locking)
        {
            IsLocking = locking;
        }

        public static TransferOperation CreateTransfer(FileTransferType transferAction, string remote,
            string local, char[] separators)
        {
            // A single transfer always counts as one file, even when the paths name a directory.
            TransferOperation result = new TransferOperation(transferAction, true /*single op*/, true /*locking*/);

            result.FilesTotal = 1;

            // Note we are not reporting bytes, only files being transferred, for directory transfers.

            if (transferAction == FileTransferType.Uploading)
            {
                // Uploading with no local path means the data comes from a stream, so a
                // placeholder entry with unknown length (-1) stands in for the file.
                if (local == null)
                    result.SetPaths(FileEntry.CreateFile(null, null, -1), remote, local);
                else
                    result.SetPaths(new AlsaVia.FileSystem.LocalFileItem(local), remote, local);
            }
            else // Downloading
            {
                // For downloads the size is unknown until the remote side reports it, so the entry
                // starts with length -1 and a name cut from the remote path.
                result.SetPaths(FileEntry.CreateFile(remote, GetItemName(remote, separators), -1), remote, local);
            }

            // Mirrors the item's length, so this stays -1 whenever the size is unknown at creation
            // time.
            result.CurrentFileBytesTotal = result.Item.Length;

            return result;
        }

        public static TransferOperation CreateTransferFromStream(FileTransferType transferAction, string remote,
            System.IO.Stream stream, char[] separators)
        {
            // A null stream yields a null operation rather than an exception; callers must check
            // the result.
            if (stream == null)
                return null;

            // A null result here is what sends CreateTransfer down the placeholder-entry branch
            // for uploads.
            string local = StreamText.smethod_0(stream);

            TransferOperation result = CreateTransfer(transferAction, remote, local, separators);

            // This is important so that the Length of the item is correctly reported back to the listener.
            if (transferAction == FileTransferType.Uploading &&
                local == null && stream.CanSeek)
            {
                ((FileEntry)result.Item).SetLength(stream.Length);
                // Only seekable streams expose a usable Length; for non-seekable streams the total
                // stays at -1.
                result.CurrentFileBytesTotal = result.Item.Length;
            }

            return result;
        }

        /// <summary>
        /// Unlike CreateListingItem, this sets FilesTotal to 1 so the listing counts as one unit of
        /// progress.
        /// </summary>
        public static TransferOperation CreateListing(string path, char[] separators)
        {
            TransferOperation result =
                new TransferOperation(FileTransferType.Listing, true /*single op*/, true /*locking*/);

            result.SetPaths(FileEntry.CreateDirectory(path,
                GetItemName(path, separators)), path, null);

            result.FilesTotal = 1;

            return result;
        }

        /// <summary>
        /// Leaves FilesTotal at zero, so the item does not add to the file progress totals.
        /// </summary>
        public static TransferOperation CreateListingItem(string path, char[] separators)
        {
            TransferOperation result =
                new TransferOperation(FileTransferType.Listing, true /*single op*/, true /*locking*/);

            result.SetPaths(FileEntry.CreateDirectory(path,
                GetItemName(path, separators)), path, null);

            return result;
        }

        /// <summary>
        /// With default(FileTransferType) as the action, the Is... properties report whatever that
        /// zero-valued member is; the operation is locking when unlocked is false.
        /// </summary>
        public static TransferOperation CreateLockToggle(bool unlocked)
        {
            // Create a default TransferOperation that carries no specific action.
            return new TransferOperation(default(FileTransferType), true /*single op*/, !unlocked);
        }

        private static string GetItemName(string path, char[] separators)
        {
            if (path == null)
                return null;

            // The index of the last separator, or negative when there is none; e.g. "a/b/c.txt"
            // gives 3 and the name "c.txt".
            int i = PathUtility.smethod_1(path, separators);

            // Just return original name as it appears there is no parent directory.
            if (i < 0)
                return path;

            // A path ending in a separator yields an empty name here.
            return path.Substring(i + 1);
        }
    }

    #endregion TransferOperation class
}
