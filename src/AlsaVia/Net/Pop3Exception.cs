using System;
using System.Net.Sockets;
using System.Runtime.Serialization;

namespace AlsaVia.Net
{
    /// <summary>
    /// The exception that is thrown when an error occurs in the <see cref="Pop3"/>.
    /// </summary>
    [Serializable]
    public class Pop3Exception : NetworkSessionException
    {
        #region Constants
        /// <summary>
        /// Defines the key for the POP3 specific status code value in the <see cref="Exception.Data"/> collection.
        /// </summary>
        private const string StatusKey = "Pop3Status";
        #endregion
        #region Properties
        /// <summary>
        /// Gets the POP3 specific status code value from the exception data.
        /// </summary>
        /// <value>
        /// The POP3 specific status code value from the exception data. 
        /// If an exception occurs during a network operation, this holds a code value 
        /// that identifies the error reported by <see cref="Pop3"/>. Returns 
        /// <see cref="Pop3ExceptionStatus.UnclassifiableError"/> if the exception has been constructed
        /// without providing the status code.
        /// </value>
        public Pop3ExceptionStatus Status
        {
            get
            {
                // The status lives in the Data dictionary rather than in a field, so it travels
                // with the exception's serialized data. The protected serialization constructor
                // therefore needs no extra handling.
                object statusObject = Data[StatusKey];
                // A missing entry, or a value of some other type, reads as UnclassifiableError
                // instead of throwing a cast error.
                return ((statusObject is Pop3ExceptionStatus) ? (Pop3ExceptionStatus)statusObject : Pop3ExceptionStatus.UnclassifiableError);
            }
            private set
            {
                // Every assignment also refreshes the base status. The two codes stay in step
                // unless the base status is written directly afterwards.
                Data[StatusKey] = value;
                InitializeGenericStatus();
            }
        }
        #endregion
        #region Instance Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Pop3Exception"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the 
        /// serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains 
        /// contextual information about the source or destination.</param>
        protected Pop3Exception(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pop3Exception"/> class with default values.
        /// </summary>
        public Pop3Exception() : this("Unclassifiable POP3 error.", null, Pop3ExceptionStatus.UnclassifiableError)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pop3Exception"/> class with a specified 
        /// error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public Pop3Exception(string message) : this(message, null, Pop3ExceptionStatus.UnclassifiableError)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pop3Exception"/> class with a specified 
        /// error message and POP3 specific status code.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="status">A <see cref="Pop3ExceptionStatus"/> value that identifies the error that occurred.</param>
        public Pop3Exception(string message, Pop3ExceptionStatus status) : this(message, null, status)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pop3Exception"/> class by wrapping an existing instance
        /// of the <see cref="Pop3Exception"/> class.
        /// </summary>
        /// <param name="exception">The <see cref="Pop3Exception"/> to wrap with this instance.</param>
        internal Pop3Exception(Pop3Exception exception) : base(exception.Message, exception)
        {
            // Keeps the wrapped exception's POP3 status, and through the setter derives a generic
            // status from it.
            Status = exception.Status;
            // Runs after the POP3 status setter, so the generic status copied from the wrapped
            // exception wins over the one derived from the POP3 code.
            base.Status = ((NetworkSessionException)exception).Status;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pop3Exception"/> class with a specified 
        /// error message and an inner exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the underlying cause of the current exception.</param>
        public Pop3Exception(string message, Exception innerException) : this(message, innerException, Pop3ExceptionStatus.UnclassifiableError)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pop3Exception"/> class with a specified 
        /// error message, POP3 error code and an inner exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the underlying cause of the current exception.</param>
        /// <param name="status">A <see cref="Pop3ExceptionStatus"/> value that identifies the error that occurred.</param>
        public Pop3Exception(string message, Exception innerException, Pop3ExceptionStatus status) : base(message, innerException)
        {
            // Sets both the POP3 status and the generic status. The status-less overloads all
            // route here with UnclassifiableError.
            Status = status;
        }

        /// <summary>
        /// The message comes from the socket exception's parsed text. The caller supplies the
        /// status, because a socket error alone does not say which POP3 condition it represents.
        /// </summary>
        internal Pop3Exception(SocketException socketException, Pop3ExceptionStatus defaultStatus)
            : this(socketException.GetParsedMessage(), socketException, defaultStatus)
        {
        }
        #endregion
        #region Methods
        /// <summary>
        /// Parses a <see cref="Pop3ExceptionStatus"/> and sets generic <see cref="NetworkSessionExceptionStatus"/>
        /// that represents the same condition.
        /// </summary>
        private void InitializeGenericStatus()
        {
            // Maps each POP3 status onto the generic status that describes the same condition.
            // Several POP3 codes share one generic code, and unmapped values fall back to
            // UnclassifiableError.
            switch (Status)
            {
                case Pop3ExceptionStatus.ConnectFailure: 
                    base.Status = NetworkSessionExceptionStatus.ConnectFailure; break;
                case Pop3ExceptionStatus.ConnectionClosed: 
                    base.Status = NetworkSessionExceptionStatus.ConnectionClosed; break;
                case Pop3ExceptionStatus.SocketError: 
                    base.Status = NetworkSessionExceptionStatus.SocketError; break;
                // Direct and proxy name-resolution failures are not told apart at the generic
                // level.
                case Pop3ExceptionStatus.NameResolutionFailure:
                case Pop3ExceptionStatus.ProxyNameResolutionFailure: 
                    base.Status = NetworkSessionExceptionStatus.NameResolutionFailure; break;
                case Pop3ExceptionStatus.ProtocolError: 
                    base.Status = NetworkSessionExceptionStatus.ProtocolError; break;
                case Pop3ExceptionStatus.OperationAborted: 
                    base.Status = NetworkSessionExceptionStatus.OperationAborted; break;
                case Pop3ExceptionStatus.UnclassifiableError: 
                    base.Status = NetworkSessionExceptionStatus.UnclassifiableError; break;
                case Pop3ExceptionStatus.ServerProtocolViolation: 
                    base.Status = NetworkSessionExceptionStatus.ServerProtocolViolation; break;
                case Pop3ExceptionStatus.Timeout: 
                    base.Status = NetworkSessionExceptionStatus.Timeout; break;
                case Pop3ExceptionStatus.AsyncError: 
                    base.Status = NetworkSessionExceptionStatus.AsyncError; break;
                // Pending, LoginRequired and OperationFailure all report as a generic
                // OperationFailure.
                case Pop3ExceptionStatus.Pending:
                case Pop3ExceptionStatus.LoginRequired:
                case Pop3ExceptionStatus.OperationFailure:
                    base.Status = NetworkSessionExceptionStatus.OperationFailure; break;
                // A status value added later without a case here is reported as
                // UnclassifiableError.
                default: 
                    base.Status = NetworkSessionExceptionStatus.UnclassifiableError; break;
            }
        }
        #endregion
    }
}
