/*
 * An SCP-specific network exception that keeps its own status and a transferred byte count in the
 * exception's Data dictionary rather than in fields. Setting Status also translates it into the
 * coarser NetConnectionException status through DetermineNSStatus, which keeps both views in step.
 * Constructors chain toward the message, inner-exception and status overload, or turn socket and
 * SSH exceptions into SCP statuses.
 */
using AlsaVia.FileSystem;
using System;
using System.Net.Sockets;
using System.Runtime.Serialization;

namespace AlsaVia.Net
{
    [Serializable()]
    public class ScpException : NetConnectionException
    {
        /// <summary>
        /// These are the keys under which Status and Transferred are stored in Data. A missing or
        /// wrong-typed entry reads back as the defaults UnclassifiableError and 0.
        /// </summary>
        private const string sStrStatus = "ScpStatus";
        private const string sStrTransferred = "ScpTransferred";

        // Serialization constructor
        protected ScpException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        /// <summary>
        /// The parameterless and message-only forms both default to UnclassifiableError with no
        /// inner exception.
        /// </summary>
        public ScpException() : this("Unclassifiable SCP error.", null, ScpExceptionStatus.UnclassifiableError) { }

        public ScpException(string message) : this(message, null, ScpExceptionStatus.UnclassifiableError) { }

        public ScpException(string message, ScpExceptionStatus status)
            : this(message, null, status) { }

        /// <summary>
        /// Wraps the original as the inner exception. Status is set first, which also derives
        /// base.Status. The last line then overwrites base.Status with the original's own base
        /// value, so an original base status that differs from the derived mapping is kept.
        /// </summary>
        internal ScpException(ScpException seOriginal) : base(seOriginal.Message, seOriginal)
        {
            this.Status = seOriginal.Status;
            this.Transferred = seOriginal.Transferred;
            base.Status = ((NetConnectionException)seOriginal).Status;
        }

        /// <summary>
        /// Chains to the status overload first, then records the byte count. Transferred stays 0
        /// unless this overload or the copy constructor sets it.
        /// </summary>
        internal ScpException(string message, ScpException seOriginal, ScpExceptionStatus status,
            long lTransferred)
            : this(message, seOriginal, status)
        {
            this.Transferred = lTransferred;
        }

        public ScpException(string message, Exception innerException) : 
            this(message, innerException, ScpExceptionStatus.UnclassifiableError) { }

        /// <summary>
        /// Every public overload ends here, and assigning Status also fills in the base status.
        /// </summary>
        public ScpException(string message, Exception innerException, ScpExceptionStatus status) 
            : base(message, innerException)
        {
            this.Status = status;
        }

        /// <summary>
        /// The message comes from DnsHelper for the socket error, and the socket exception becomes
        /// the inner exception.
        /// </summary>
        internal ScpException(SocketException socketException, ScpExceptionStatus status)
            : this(DnsHelper.GetSocketErrorMessage(socketException), socketException, status) { }

        internal ScpException(SshException sshException)
            : base(sshException.Message, sshException)
        {
            // Only ConnectFailure and Timeout keep their meaning. Every other SSH status,
            // including SocketError and any unlisted value, is reported as ConnectionClosed.
            switch (sshException.Status)
            {
                case SshExceptionStatus.ConnectFailure:
                    this.Status = ScpExceptionStatus.ConnectFailure;
                    break;
                case SshExceptionStatus.Timeout:
                    this.Status = ScpExceptionStatus.Timeout;
                    break;

                case SshExceptionStatus.ConnectionClosed:
                case SshExceptionStatus.OperationAborted:
                case SshExceptionStatus.SocketError:
                default:
                    this.Status = ScpExceptionStatus.ConnectionClosed;
                    break;
            }
        }




        /// <summary>
        /// Hides the base Status; casting to NetConnectionException reaches the coarser value, as
        /// the copy constructor does.
        /// </summary>
        public ScpExceptionStatus Status
        {
            get 
            {
                object oStatus = this.Data[sStrStatus];
                if (oStatus is ScpExceptionStatus)
                    return (ScpExceptionStatus)oStatus;
                else
                    return ScpExceptionStatus.UnclassifiableError; 
            }
            // Every write re-runs the mapping, so the stored SCP status and the base status cannot
            // drift apart.
            private set 
            { 
                this.Data[sStrStatus] = value;
                this.DetermineNSStatus();
            }
        }

        public long Transferred
        {
            get
            {
                object oTransferred = this.Data[sStrTransferred];
                if (oTransferred is long)
                    return (long)oTransferred;
                else
                    return 0;
            }
            private set
            { 
                this.Data[sStrTransferred] = value;
            }
        }




        /// <summary>
        /// Maps each SCP status onto the base enum, for example Timeout becomes Timeout. Both
        /// name-resolution failures collapse to NameResolutionFailure, and unmatched values fall to
        /// UnclassifiableError.
        /// </summary>
        private void DetermineNSStatus()
        {
            switch (this.Status)
            {
                case ScpExceptionStatus.AsyncError:
                    base.Status = NetConnectionExceptionStatus.AsyncError;
                    break;
                case ScpExceptionStatus.ConnectFailure:
                    base.Status = NetConnectionExceptionStatus.ConnectFailure;
                    break;
                case ScpExceptionStatus.ConnectionClosed:
                    base.Status = NetConnectionExceptionStatus.ConnectionClosed;
                    break;
                case ScpExceptionStatus.NameResolutionFailure:
                case ScpExceptionStatus.ProxyNameResolutionFailure:
                    base.Status = NetConnectionExceptionStatus.NameResolutionFailure;
                    break;
                case ScpExceptionStatus.OperationFailure:
                    base.Status = NetConnectionExceptionStatus.OperationFailure;
                    break;
                case ScpExceptionStatus.ProtocolError:
                    base.Status = NetConnectionExceptionStatus.ProtocolError;
                    break;
                case ScpExceptionStatus.ServerProtocolViolation:
                    base.Status = NetConnectionExceptionStatus.ServerProtocolViolation;
                    break;
                case ScpExceptionStatus.SocketError:
                    base.Status = NetConnectionExceptionStatus.SocketError;
                    break;
                case ScpExceptionStatus.Timeout:
                    base.Status = NetConnectionExceptionStatus.Timeout;
                    break;
                case ScpExceptionStatus.UnclassifiableError:
                default:
                    base.Status = NetConnectionExceptionStatus.UnclassifiableError;
                    break;
            }
        }
    }
}
