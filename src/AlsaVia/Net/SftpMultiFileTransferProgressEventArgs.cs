/*
 * Wraps a general file transfer progress event together with the batch operation it belongs to and
 * presents it under SFTP names. Every property reads from the wrapped arguments at call time,
 * mapping the transfer direction onto local and remote paths and onto state values.
 */
namespace AlsaVia.Net
{
    using AlsaVia;
    using AlsaVia.FileSystem;
    using System;
    using System.Runtime.CompilerServices;

    [Serializable]
    public class SftpMultiFileTransferProgressEventArgs : EventArgs
    {
        private FileTransferProgressEventArgs _args;
        private SftpBatchTransferOperation _step;

        internal SftpMultiFileTransferProgressEventArgs(SftpBatchTransferOperation operation, FileTransferProgressEventArgs args)
        {
            _args = args;
            _step = operation;
        }

        /// <summary>
        /// Only Upload and Download map to a transfer state; any other action reports None.
        /// </summary>
        public SftpTransferState State
        {
            get
            {
                switch (_args.Action)
                {
                    case FileTransferType.Upload:
                        return SftpTransferState.Uploading;

                    case FileTransferType.Download:
                        return SftpTransferState.Downloading;
                }
                return SftpTransferState.None;
            }
        }

        public SftpBatchTransferOperation Operation
        {
            get
            {
                return _step;
            }
        }

        /// <summary>
        /// The transferred item is the local file on upload and the remote file on download, so the
        /// two paths swap sources with the direction, and the other side comes from the FileName
        /// progress entry.
        /// </summary>
        public string RemotePath
        {
            get
            {
                if (_args.Action == FileTransferType.Upload)
                {
                    return _args.Get<string>(ProgressKey.FileName);
                }
                return _args.Item.Path;
            }
        }

        public string LocalPath
        {
            get
            {
                if (_args.Action == FileTransferType.Upload)
                {
                    return _args.Item.Path;
                }
                return _args.Get<string>(ProgressKey.FileName);
            }
        }

        /// <summary>
        /// Returns -1 when the current item is not a file, for example a directory.
        /// </summary>
        public long CurrentFileLength
        {
            get
            {
                if (!_args.Item.IsFile)
                {
                    return -1L;
                }
                return _args.Item.Length;
            }
        }

        /// <summary>
        /// A missing last write time is reported as DateTime.MinValue instead of null.
        /// </summary>
        public DateTime CurrentFileModified
        {
            get
            {
                DateTime? nullable = _args.Item.LastWriteTime;
                if (!nullable.HasValue)
                {
                    return DateTime.MinValue;
                }
                return _args.Item.LastWriteTime.Value;
            }
        }

        public int FilesTotal
        {
            get
            {
                return _args.FilesTotal;
            }
        }

        public int FilesProcessed
        {
            get
            {
                return _args.FilesProcessed;
            }
        }

        public int FilesTransferred
        {
            get
            {
                return _args.FilesTransferred;
            }
        }

        public long BytesTotal
        {
            get
            {
                return _args.BytesTotal;
            }
        }

        /// <summary>
        /// TransferHelpers computes the percentage from the action, the batch operation cast to
        /// TransferOperation, and the ItemPercent progress entry.
        /// </summary>
        public int ProcessedPercentage
        {
            get
            {
                return TransferHelpers.GetItemPercent(_args.Action, (TransferOperation) _step, _args.Get<int>(ProgressKey.ItemPercent));
            }
        }
    }
}
