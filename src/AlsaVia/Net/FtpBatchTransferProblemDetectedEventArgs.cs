using System;
using AlsaVia.IO;

namespace AlsaVia.Net
{
    #region Event args

    /// <summary>
    /// Provides data for the batch transfer problem event.
    /// </summary>
    [Serializable]
    public class FtpBatchTransferProblemDetectedEventArgs : EventArgs
    {
        private TransferProblem m_problem;

        /// <summary>
        /// Gets the transfer action being performed.
        /// </summary>
        public FtpTransferState State
        {
            get
            {
                // Any action other than uploading or downloading maps to None.
                switch (m_problem.Action)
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
        /// Gets the exception that caused the event.
        /// </summary>
        public FtpBatchTransferException Exception
        {
            // Builds a new wrapper on every read; throws InvalidCastException if the stored
            // exception is not an FtpException.
            get { return new FtpBatchTransferException((FtpException)(m_problem.Exception)); }
        }

        /// <summary>
        /// Gets the server path to the problematic item.
        /// </summary>
        public string RemotePath
        {
            get { return m_problem.RemotePath; }
        }

        /// <summary>
        /// Gets the length of the remote file.
        /// </summary>
        /// <remarks>
        /// If no remote file information is available, <c>-1</c> is returned.
        /// </remarks>
        public long RemoteFileLength
        {
            get
            {
                if (m_problem.RemoteItem != null)
                    return m_problem.RemoteItem.Length;
                return -1;
            }
        }

        /// <summary>
        /// Gets the date-time the remote file was modified.
        /// </summary>
        /// <remarks>
        /// If no remote file information is available, <see cref="DateTime.MinValue"/> is returned.
        /// </remarks>
        public DateTime RemoteFileModified
        {
            get
            {
                if (m_problem.RemoteItem != null && m_problem.RemoteItem.LastWriteTime != null)
                    return m_problem.RemoteItem.LastWriteTime.Value;
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Gets the local path to the problematic item.
        /// </summary>
        public string LocalPath
        {
            get { return m_problem.LocalPath; }
        }

        /// <summary>
        /// Gets the length of the local file.
        /// </summary>
        /// <remarks>
        /// If no local file information is available, <c>-1</c> is returned.
        /// </remarks>
        public long LocalFileLength
        {
            get
            {
                if (m_problem.LocalItem != null)
                    return m_problem.LocalItem.Length;
                return -1;
            }
        }

        /// <summary>
        /// Gets the date-time the local file was modified.
        /// </summary>
        /// <remarks>
        /// If no local file information is available, <see cref="DateTime.MinValue"/> is returned.
        /// </remarks>
        public DateTime LocalFileModified
        {
            get
            {
                if (m_problem.LocalItem != null && m_problem.LocalItem.LastWriteTime != null)
                    return m_problem.LocalItem.LastWriteTime.Value;
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Gets the problem type.
        /// </summary>
        public FtpBatchTransferProblemType ProblemType
        {
            // Goes through Exception, so each read allocates a wrapper.
            get { return Exception.ProblemType; }
        }

        /// <summary>
        /// Gets which actions are possible to be selected for the current problem.
        /// </summary>
        public FtpBatchTransferAction PossibleActions
        {
            // Bit 0x100 is cleared, so that flag never appears in the public action set.
            get { return (FtpBatchTransferAction)((int)m_problem.PossibleActions & ~0x100); }
        }

        /// <summary>
        /// Gets or sets the action to be taken in order to complete the operation despite the problem.
        /// </summary>
        public FtpBatchTransferAction Action {
            get { return (FtpBatchTransferAction)m_problem.SelectedAction; }
            set
            {
                // Checked before assignment, so a rejected action leaves the earlier selection in
                // place.
                m_problem.CheckAction((TransferProblemAction)value, value.ToString());
                m_problem.SelectedAction = (TransferProblemAction)value;
            }
        }

        /// <summary>
        /// Gets or sets the new name of the item when the selected action is renaming the item.
        /// </summary>
        public string NewName
        {
            get { return m_problem.NewName; }
            set {
                // Validated first; an invalid name leaves NewName unchanged.
                m_problem.CheckNewName(value);
                m_problem.NewName = value;
            }
        }

        internal FtpBatchTransferProblemDetectedEventArgs(TransferProblem problem)
        {
            m_problem = problem;
        }

        /// <summary>
        /// Returns whether the specified action is possible.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <returns><c>true</c> if the specified action is possible; otherwise, <c>false</c>.</returns>
        public bool IsActionPossible(FtpBatchTransferAction action)
        {
            return m_problem.IsActionPossible((TransferProblemAction)action);
        }
    }

    #endregion
}
