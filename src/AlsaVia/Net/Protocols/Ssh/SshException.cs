/*
 * An exception for SSH failures that records whether the error is fatal, whether it came from the
 * remote side, and a disconnect reason; every constructor chains into the four-argument one.
 */
using System;
using AlsaVia.Net.Protocols.Ssh.Packets;

namespace AlsaVia.Net.Protocols.Ssh
{
    internal class SshException : Exception
    {
        /// <summary>
        /// Wraps another SshException as the inner exception, reusing its fatal flag, reason and
        /// message.
        /// </summary>
        public SshException(SshException other) : this(other.isFatal, other.reason, other.Message, other)
        {
        }

        public SshException(bool isFatal, DisconnectReason reason, string message) : this(isFatal, reason, message, null)
        {
        }

        /// <summary>
        /// isRemote is set after the chained constructor runs, which has no parameter for it; the
        /// other constructors leave it false.
        /// </summary>
        public SshException(bool isFatal, bool isRemote, DisconnectReason reason, string message) : this(isFatal, reason, message, null)
        {
            this.isRemote = isRemote;
        }

        public SshException(bool isFatal, DisconnectReason reason, string message, Exception innerException) : base(message, innerException)
        {
            this.isFatal = isFatal;
            this.reason = reason;
        }

        public bool IsFatal
        {
            get
            {
                return isFatal;
            }
        }

        public bool IsRemote
        {
            get
            {
                return isRemote;
            }
        }

        public DisconnectReason Reason
        {
            get
            {
                return reason;
            }
        }

        private readonly bool isFatal;

        private readonly bool isRemote;

        private readonly DisconnectReason reason;
    }
}
