using System;
using AlsaVia.IO;

namespace AlsaVia.Net
{
    /// <summary>
    /// Provides data for the <see cref="Ftp.BatchTransferProgress"/> event.
    /// </summary>
    [Serializable]
    public class FtpBatchTransferProgressEventArgs : EventArgs
    {
        private TransferProgressChangedEventArgs m_args;

        private FtpBatchTransferOperation m_operation;

        /// <summary>
        /// Gets the state of the file transfer.
        /// </summary>
        public FtpTransferState State
        {
            get
            {
                // Only uploading and downloading have a matching transfer state; everything else
                // reports None.
                switch (m_args.Action)
                {
                    case TransferAction.Uploading:
                        return FtpTransferState.Uploading;

                    case TransferAction.Downloading:
                        return FtpTransferState.Downloading;

                    default:
                        return FtpTransferState.None;
                }
            }
        }

        /// <summary>
        /// Gets the transfer operation being performed.
        /// </summary>
        public FtpBatchTransferOperation Operation
        {
            get { return m_operation; }
        }

        /// <summary>
        /// Gets the server path to the file currently processed.
        /// </summary>
        public string RemotePath { get { return m_args.Action == TransferAction.Uploading ? m_args.TargetPath : m_args.SourceItem.Path; } }

        /// <summary>
        /// Gets the local path to the file currently processed.
        /// </summary>
        public string LocalPath { get { return m_args.Action == TransferAction.Uploading ? m_args.SourceItem.Path : m_args.TargetPath; } }

        /// <summary>
        /// Gets the length of the file currently processed.
        /// </summary>
        public long CurrentFileLength { get { return m_args.SourceItem.IsFile ? m_args.SourceItem.Length : -1; } }

        /// <summary>
        /// Gets the date-time of the last change of the file currently processed.
        /// </summary>
        public DateTime CurrentFileModified { get { return m_args.SourceItem.LastWriteTime == null ? DateTime.MinValue : m_args.SourceItem.LastWriteTime.Value; } }

        /// <summary>
        /// Gets the total number of files to be processed, or negative value if amount is unknown.
        /// </summary>
        public int FilesTotal { get { return m_args.FilesTotal; } }

        /// <summary>
        /// Gets the number of files already processed.
        /// </summary>
        public int FilesProcessed { get { return m_args.FilesProcessed; } }

        /// <summary>
        /// Gets the number of files actually transferred to or downloaded from the server.
        /// </summary>
        public int FilesTransferred { get { return m_args.FilesTransferred; } }

        /// <summary>
        /// Gets the total number of bytes to be transferred to or downloaded from the server.
        /// </summary>
        public long BytesTotal { get { return m_args.BytesTotal; } }

        /// <summary>
        /// Gets the current progress as a value within the range of 0 and 100. This the proces
        /// of processing and not transfer progress.
        /// </summary>
        public int ProcessedPercentage { get { return FtpEventArgsHelper.GetProcessedPercentage(m_args.Action, (BatchOperationKind)m_operation, m_args.ProgressPercentage); } }

        /// <summary>
        /// Wraps the shared arguments without copying them, so every property reads the live
        /// values.
        /// </summary>
        internal FtpBatchTransferProgressEventArgs(FtpBatchTransferOperation operation, TransferProgressChangedEventArgs args)
        {
            m_args = args;
            m_operation = operation;
        }
    }
}
