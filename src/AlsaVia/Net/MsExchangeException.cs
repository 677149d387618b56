/*
 * An exception for Exchange operations that records a detailed Exchange status and a protocol
 * code, and mirrors each detailed status onto the coarser status kept by NetConnectionException.
 * The detailed status lives in the exception's Data dictionary rather than in a field, and setting
 * it at once recomputes the base status through UpdateBaseStatus, so both agree once a status
 * constructor has run. A wrapping constructor carries an existing instance forward and turns
 * logging off for the wrapper.
 */
using System;

namespace AlsaVia.Net {
    [Serializable]
    public class MsExchangeException : NetConnectionException {
        private const string StatusDataKey = "EwsStatus";
        private const string ResponseDataKey = "EwsResponse";
        /// <summary>
        /// Starts true; only the wrapping constructor or the internal setter turns it off.
        /// </summary>
        private bool _logException = true;

        /// <summary>
        /// Constructors without a status never write the Data entry, so Status reads back as
        /// UnclassifiableError and the base status is left as the base class set it.
        /// </summary>
        public MsExchangeException(string message)
            : base(message) { }

        public MsExchangeException(string message, Exception innerException)
            : base(message, innerException) { }

        public MsExchangeException(string message, MsExchangeExceptionStatus status)
            : this(message, null, status) { }

        public MsExchangeException(string message, Exception innerException, MsExchangeExceptionStatus status)
            : this(message, innerException, status, null) { }

        public MsExchangeException(string message, MsExchangeExceptionStatus status, string protocolCode)
            : this(message, null, status, protocolCode) { }

        public MsExchangeException(string message, Exception innerException, MsExchangeExceptionStatus status, string protocolCode)
            : base(message, innerException) {
            Status = status;
            ProtocolCode = protocolCode;
        }

        /// <summary>
        /// The original becomes the inner exception, and its message, status and protocol code are
        /// carried over before logging is switched off for the wrapper.
        /// </summary>
        internal MsExchangeException(MsExchangeException exception)
            : this(exception.Message, exception, exception.Status, exception.ProtocolCode) {
            _logException = false;
        }

        public MsExchangeExceptionStatus Status {
            get {
                object value = Data[StatusDataKey];

                // The type test also covers a missing key, which reads as null, and an entry of
                // another type; both fall back to UnclassifiableError.
                if (value is MsExchangeExceptionStatus) {
                    return (MsExchangeExceptionStatus)value;
                }

                return MsExchangeExceptionStatus.UnclassifiableError;
            }
            private set {
                Data[StatusDataKey] = value;
                UpdateBaseStatus();
            }
        }

        internal bool LogException {
            get { return _logException; }
            set { _logException = value; }
        }

        private void UpdateBaseStatus() {

            // Several detailed statuses fold into one base status, e.g. ProxyNameResolutionFailure
            // becomes NameResolutionFailure and Pending becomes OperationFailure; any status not
            // listed, including UnclassifiableError, maps to UnclassifiableError.
            switch (Status) {
                case MsExchangeExceptionStatus.ConnectFailure: {
                    base.Status = NetConnectionExceptionStatus.ConnectFailure;
                    break;
                }
                case MsExchangeExceptionStatus.ConnectionClosed: {
                    base.Status = NetConnectionExceptionStatus.ConnectionClosed;
                    break;
                }
                case MsExchangeExceptionStatus.SocketError: {
                    base.Status = NetConnectionExceptionStatus.SocketError;
                    break;
                }
                case MsExchangeExceptionStatus.ProtocolError: {
                    base.Status = NetConnectionExceptionStatus.ProtocolError;
                    break;
                }
                case MsExchangeExceptionStatus.NameResolutionFailure:
                case MsExchangeExceptionStatus.ProxyNameResolutionFailure: {
                    base.Status = NetConnectionExceptionStatus.NameResolutionFailure;
                    break;
                }
                case MsExchangeExceptionStatus.Timeout: {
                    base.Status = NetConnectionExceptionStatus.Timeout;
                    break;
                }
                case MsExchangeExceptionStatus.AsyncError: {
                    base.Status = NetConnectionExceptionStatus.AsyncError;
                    break;
                }
                case MsExchangeExceptionStatus.LoginRequired:
                case MsExchangeExceptionStatus.OperationFailure:
                case MsExchangeExceptionStatus.Pending: {
                    base.Status = NetConnectionExceptionStatus.OperationFailure;
                    break;
                }
                case MsExchangeExceptionStatus.ParsingError:
                case MsExchangeExceptionStatus.ServerProtocolViolation: {
                    base.Status = NetConnectionExceptionStatus.ServerProtocolViolation;
                    break;
                }
                default: {
                    base.Status = NetConnectionExceptionStatus.UnclassifiableError;
                    break;
                }
            }
        }
    }
}
