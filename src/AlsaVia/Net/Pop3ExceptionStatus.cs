namespace AlsaVia.Net {
    /// <summary>
    /// Defines error status codes for Pop3Exception.
    /// </summary>
    public enum Pop3ExceptionStatus {

        /// <summary>
        /// The connection to the server could not be established.
        /// </summary>
        ConnectFailure,

        /// <summary>
        /// The connection with the server was unexpectedly closed.
        /// </summary>
        ConnectionClosed,

        /// <summary>
        /// A socket error occurred.
        /// </summary>
        SocketError,

        /// <summary>
        /// The name resolver service could not resolve the host name.
        /// </summary>
        NameResolutionFailure,

        /// <summary>
        /// Another operation is pending.
        /// </summary>
        Pending,

        /// <summary>
        /// The POP3 protocol level error occurred. ProtocolError can be returned if the server refused to process the command.
        /// </summary>
        ProtocolError,

        /// <summary>
        /// The name resolver service could not resolve the proxy host name.
        /// </summary>
        ProxyNameResolutionFailure,

        /// <summary>
        /// The POP3 request was cancelled using the Abort() method.
        /// </summary>
        OperationAborted,

        /// <summary>
        /// An exception of unknown type was thrown while executing the command.
        /// </summary>
        UnclassifiableError,


        /// <summary>
        /// The remote server response does not comply with the POP3 specification.
        /// </summary>
        ServerProtocolViolation,

        /// <summary>
        /// The specified timeout has expired.
        /// </summary>
        Timeout,

        /// <summary>
        /// Error occured in async thread.
        /// </summary>
        AsyncError,

        /// <summary>
        /// Login is required to complete this operation.
        /// </summary>
        LoginRequired,

        /// <summary>
        /// Operation failed because of an error in data or because operation is invalid in current context (opposite to protocol errors).
        /// </summary>
        OperationFailure,
    }
}
