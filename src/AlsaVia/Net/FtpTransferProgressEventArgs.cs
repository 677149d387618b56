using System;
using AlsaVia.IO;

namespace AlsaVia.Net
{
    /// <summary>
    /// Provides data for the <see cref="Ftp.TransferProgress"/> event.
    /// </summary>
    [Serializable]
    public class FtpTransferProgressEventArgs : EventArgs
    {
        private FtpTransferState m_state;
        private bool m_finished;
        private long m_bytesTransferred;
        private int m_bytesSinceLastEvent;
        private long m_bytesPerSecond;
        private long m_bytesTotal;
        private string m_localPath;
        private string m_remotePath;

        /// <summary>
        /// Gets the state of the file transfer.
        /// </summary>
        public FtpTransferState State
        {
            get { return m_state; }
        }

        /// <summary>
        /// Gets whether the transfer has finished successfully (not necessarily complete!).
        /// </summary>
        /// <remarks>
        /// <para>
        /// It is safe to consider the operation was successful if this property is <b>true</b>.
        /// </para>
        /// <para>
        /// This property has no meaningful value if the <see cref="State"/> is not <see cref="AlsaVia.Net.FtpTransferState.Finished"/>.
        /// </para>
        /// </remarks>
        public bool Finished
        {
            get { return m_finished; }
        }

        /// <summary>
        /// Gets the number of bytes transferred.
        /// </summary>
        [Obsolete("The BytesTransfered property is obsolete. Please use the BytesTransferred property instead.", true)]
        public long BytesTransfered { get { return m_bytesTransferred; } }

        /// <summary>
        /// Gets the number of bytes transferred.
        /// </summary>
        public long BytesTransferred
        {
            get { return m_bytesTransferred; }
        }

        /// <summary>
        /// Gets the number of bytes transferred since last progress event.
        /// </summary>
        /// <remarks>
        /// This is reliable in case a previous event has been given for the current transfer,
        /// otherwise it may represent any amount of transferred bytes so far.
        /// </remarks>
        public long BytesSinceLastEvent
        {
            get { return m_bytesSinceLastEvent; }
        }

        /// <summary>
        /// Gets the current transfer rate in bytes per second.
        /// </summary>
        public long BytesPerSecond
        {
            get { return m_bytesPerSecond; }
        }

        /// <summary>
        /// Gets the total number of bytes of the current transfer.
        /// </summary>
        /// <remarks>
        /// This value is less than zero if total number of bytes is unknown and unpredictable.
        /// </remarks>
        public long BytesTotal
        {
            get { return m_bytesTotal; }
        }

        /// <summary>
        /// Gets the current progress as a value within the range of 0 and 100.
        /// </summary>
        /// <remarks>
        /// If this property has no meaningful value currently, the value returned is 0.00.
        /// </remarks>
        public double ProgressPercentage
        {
            // A negative total gives 0; a total of 0 gives 100, because that branch runs before
            // the division. For example, 512 of 2048 bytes gives 25.0.
            get
            {
                // Check for no progress information.
                if (m_bytesTotal < 0)
                    return 0.0;

                // Check for nothing to transfer.
                if (m_bytesTransferred >= m_bytesTotal)
                    return 100.0;

                double percentage = 100d * m_bytesTransferred;
                percentage /= m_bytesTotal;

                // Ensure boundaries.
                percentage = Math.Min(100d, percentage);
                // Keeps the result at 0 or above when the transferred count is negative.
                percentage = Math.Max(0d, percentage);

                return percentage;
            }
        }

        /// <summary>
        /// Gets the local file path of the file currently being transferred.
        /// </summary>
        public string LocalPath { get { return m_localPath; } }

        /// <summary>
        /// Gets the remote file path of the file currently being transferred.
        /// </summary>
        public string RemotePath { get { return m_remotePath; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="FtpTransferProgressEventArgs"/> class.
        /// </summary>
        /// <param name="state">The current state of the file transfer.</param>
        public FtpTransferProgressEventArgs(FtpTransferState state, long bytesTransferred)
            :
            this(state, false, null, null, -1, bytesTransferred, 0, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FtpTransferProgressEventArgs"/> class.
        /// </summary>
        /// <param name="state">The current state of the file transfer.</param>
        public FtpTransferProgressEventArgs(FtpTransferState state, long bytesTransferred, int bytesSinceLastEvent)
            :
            this(state, false, null, null, -1, bytesTransferred, bytesSinceLastEvent, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FtpTransferProgressEventArgs"/> class.
        /// </summary>
        /// <param name="state">The state of the file transfer.</param>
        /// <param name="finished">The value indicating whether the transfer attempt has finished.</param>
        /// <param name="remotePath">The remote path of the file transferred, or <b>null</b> if the value is not available.</param>
        /// <param name="localPath">The local path of the file transferred, or <b>null</b> if the value is not available.</param>
        /// <param name="bytesTotal">The total number of bytes to be transferred, or negative value if value is not available.</param>
        /// <param name="bytesTransferred">The number of bytes transferred so far.</param>
        /// <param name="bytesSinceLastEvent">The number of bytes transferred since last event, or negative value if the value is not available or unreliable.</param>
        /// <param name="bytesPerSecond">The current bytes per second transfer rate.</param>
        internal FtpTransferProgressEventArgs(FtpTransferState state, bool finished, string remotePath, string localPath, long bytesTotal, long bytesTransferred, int bytesSinceLastEvent, long bytesPerSecond)
        {
            m_state = state;
            m_finished = finished;
            // In the None state the byte counts are forced to 0 and the rate stays 0, whatever is
            // passed in.
            if (state == FtpTransferState.None)
            {
                m_bytesTransferred = 0;
                m_bytesSinceLastEvent = 0;
            }
            else
            {
                m_bytesTransferred = bytesTransferred;
                m_bytesSinceLastEvent = bytesSinceLastEvent;
                m_bytesPerSecond = bytesPerSecond;
            }
            m_remotePath = remotePath;
            m_localPath = localPath;
            // Stored whatever the state, so a negative value still marks the total as unknown.
            m_bytesTotal = bytesTotal;
        }
    }
}
