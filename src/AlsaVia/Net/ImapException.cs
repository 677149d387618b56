/*
 * Describes a failed IMAP operation with an IMAP-specific status and, for server replies, the
 * response that caused it. Both values live in the exception's Data dictionary. Every assignment
 * to Status also translates it into the coarser status of the NetworkSessionException base through
 * MigrateBaseProperties, so code handling only the base type still sees a matching category. Most
 * constructors chain to the three-argument form; the serialization constructor and the ones
 * wrapping another ImapException or an ImapResponse call the base directly.
 */
using System;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace AlsaVia.Net
{
    [Serializable]
    public class ImapException : NetworkSessionException
    {
        private const string StatusKey = "ImapStatus";
        private const string ResponseKey = "ImapResponse";

        public ImapExceptionStatus Status
        {
            get
            {
                // When no status was stored, the getter reports UnclassifiableError instead of
                // failing.
                object value = Data[StatusKey];
                if (value is ImapExceptionStatus)
                    return (ImapExceptionStatus)value;
                return ImapExceptionStatus.UnclassifiableError;
            }
            private set
            {
                Data[StatusKey] = value;
                // Runs after the value is stored so the base status always follows the latest IMAP
                // status.
                MigrateBaseProperties();
            }
        }

        public ImapResponse Response
        {
            get { return Data[ResponseKey] as ImapResponse; }
            private set { Data[ResponseKey] = value; }
        }

        
        /// <summary>
        /// This constructor is required for serialization.
        /// </summary>
        protected ImapException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public ImapException()
            : this("Unclassifiable IMAP error.", null, ImapExceptionStatus.UnclassifiableError)
        {
        }

        public ImapException( String message )
            : this(message, null, ImapExceptionStatus.UnclassifiableError)
        {
        }

        public ImapException( String message, ImapExceptionStatus status )
            : this(message, null, status)
        {
        }

        internal ImapException( ImapException innerException )
            : base(innerException.Message, innerException)
        {
            Status = innerException.Status;
            Response = innerException.Response;
            // Must follow the Status assignment, which has just overwritten base.Status with the
            // mapped value; this line restores the wrapped exception's own base status, which may
            // differ from that mapping.
            base.Status = ((NetworkSessionException)innerException).Status;
        }

        public ImapException( String message, Exception innerException )
            : this(message, innerException, ImapExceptionStatus.UnclassifiableError)
        {
        }

        public ImapException( String message, Exception innerException, ImapExceptionStatus status )
            : base(message, innerException)
        {
            Status = status;
        }


        /// <summary>
        /// The base message is built before the null check can run, so the conditional only avoids
        /// dereferencing null. A description "Mailbox does not exist." with status NO becomes
        /// "Mailbox does not exist (NO).", because Trim drops dots and spaces at both ends.
        /// </summary>
        public ImapException( ImapResponse response )
            : base( response == null ? "" : response.Description.Trim( '.', ' ') + " (" + response.Status + ").")
        {
            if (response == null)
            {
                throw new ArgumentNullException("response");
            }

            SetResponse(response);
            // Set after SetResponse so the base status ends as ProtocolError.
            Status = ImapExceptionStatus.ProtocolError;
        }

        /// <summary>
        /// Copies the response's code and description into the base protocol properties and keeps
        /// the response itself for the Response getter.
        /// </summary>
        void SetResponse( ImapResponse response )
        {
            ProtocolCode = response.Code.ToString();
            ProtocolMessage = response.Description;
            Response = response;
        }

        internal ImapException(SocketException innerException, ImapExceptionStatus status)
            : this(innerException.GetParsedMessage(), (Exception)innerException, status)
        {
        }
   
        /// <summary>
        /// Maps each IMAP status to a base category, several collapsing into one:
        /// ServerProtocolViolation and ParsingError both become InvalidResponse, and Pending,
        /// LoginRequired and OperationFailure become OperationFailure. Any status not listed falls
        /// to UnclassifiableError.
        /// </summary>
        void MigrateBaseProperties()
        {
            switch (Status)
            {
                case (ImapExceptionStatus.ConnectFailure):
                    base.Status = NetworkSessionExceptionStatus.ConnectFailure;
                    break;
                case (ImapExceptionStatus.ConnectionClosed):
                    base.Status = NetworkSessionExceptionStatus.ConnectionClosed;
                    break;
                case (ImapExceptionStatus.SocketError):
                    base.Status = NetworkSessionExceptionStatus.SocketError;
                    break;
                case (ImapExceptionStatus.ProxyNameResolutionFailure):
                case (ImapExceptionStatus.NameResolutionFailure):
                    base.Status = NetworkSessionExceptionStatus.NameResolutionFailure;
                    break;
                case (ImapExceptionStatus.ProtocolError):
                    base.Status = NetworkSessionExceptionStatus.ProtocolError;
                    break;
                case (ImapExceptionStatus.OperationAborted):
                    base.Status = NetworkSessionExceptionStatus.OperationAborted;
                    break;
                case (ImapExceptionStatus.UnclassifiableError):
                    base.Status = NetworkSessionExceptionStatus.UnclassifiableError;
                    break;
                case (ImapExceptionStatus.ServerProtocolViolation):
                case (ImapExceptionStatus.ParsingError):
                    base.Status = NetworkSessionExceptionStatus.InvalidResponse;
                    break;
                case (ImapExceptionStatus.Timeout):
                    base.Status = NetworkSessionExceptionStatus.Timeout;
                    break;
                case (ImapExceptionStatus.AsyncError):
                    base.Status = NetworkSessionExceptionStatus.AsyncError;
                    break;
                case (ImapExceptionStatus.Pending):
                case (ImapExceptionStatus.LoginRequired):
                case (ImapExceptionStatus.OperationFailure):
                    base.Status = NetworkSessionExceptionStatus.OperationFailure;
                    break;
                default:
                    base.Status = NetworkSessionExceptionStatus.UnclassifiableError;
                    break;
            }
        }
    }
}
