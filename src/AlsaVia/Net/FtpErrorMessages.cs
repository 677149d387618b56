/*
 * Holds the fixed English message texts for FTP client errors as compile-time constants, so each
 * message is written once and shared across the assembly. Being const, each value is embedded into
 * the code that reads it at compile time. Texts containing {0} are composite format strings: a
 * call such as string.Format must supply one argument, otherwise the braces would appear literally
 * in the message. All other texts are used exactly as written.
 */
namespace AlsaVia.Net
{
    /// <summary>
    /// Has no fields or methods, only constants, which callers read through the class name;
    /// internal limits their use to this assembly.
    /// </summary>
    internal class FtpErrorMessages
    {
        public const string ProxyCannotBeNull = "Cannot set null proxy.";
        public const string OffsetRequiresCount = "If 'offset' is specified, 'count' must be specified as well.";
        public const string TimeoutExceeded = "Timeout exceeded.";
        /// <summary>
        /// In active mode the server opens the data connection back to the client, so a reply that
        /// never arrives is reported as that connection most likely having failed.
        /// </summary>
        public const string ActiveModeConnectionTimeout = "Timeout exceeded while waiting for server response. The server was probably unable to establish the active mode data connection.";
        public const string OperationAborted = "The operation was aborted.";
        public const string InvalidTransferType = "Invalid transfer type.";
        public const string InvalidItemType = "Invalid item type.";
        public const string InvalidItemFormat = "Invalid item format.";
        public const string InvalidProxyType = "Invalid proxy type.";
        public const string NonTcpControlChannel = "Unable to transfer data because the FTP control channel is running over a non-TCP socket.";
        public const string InvalidLocalPath = "Local path is not a file path or you do not have permission to access it.";
        public const string PrematureSuccessResponse = "Premature success response was received from the server even though the upload is still in progress.";
        public const string UnknownListingType = "Unknown listing type.";
        public const string NotConnected = "Not connected to the server.";
        public const string AlreadyConnected = "Already connected to the server.";
        public const string WorkingDirectoryRestoreFailed = "Cannot change working directory back to the original location.";
        /// <summary>
        /// One argument fills the {0} placeholder and completes the sentence "the Ftp object is
        /// ...".
        /// </summary>
        public const string CannotFlushControlConnection = "Cannot flush control connection because the Ftp object is {0}.";
        public const string CommandResponsePending = "Cannot send command to the server because the response for previous one was not received.";
        public const string NoResponseExpected = "No response from the server is expected.";
        public const string OperationPending = "Another operation is pending.";
        public const string NotLocked = "Ftp object is not locked.";
        /// <summary>
        /// Has exactly the same text as InvalidTransferType, so a caught message alone cannot show
        /// which of the two constants produced it.
        /// </summary>
        public const string InvalidTransferTypeRequest = "Invalid transfer type.";
        /// <summary>
        /// The {0} placeholder takes the command whose reply could not be parsed.
        /// </summary>
        public const string UnparsableServerResponse = "Unable to parse server response to {0} command.";
        public const string ConflictingServerPorts = "Two different server ports specified.";
        public const string UnclassifiableFtpError = "Unclassifiable FTP error.";
        public const string ConnectionClosedByServer = "The server has closed the connection.";
        public const string ResponseReceiveError = "Error while receiving response from the server.";
        public const string RequestSendError = "Error while sending request to the server.";
        public const string DataTransferError = "Error while transferring data.";
        public const string SeekNotSupported = "This stream does not support seek operations.";
        public const string ReadNotSupported = "This stream does not support reading.";
        public const string WriteNotSupported = "This stream does not support writing.";
        public const string StreamClosed = "Stream is closed.";
        /// <summary>
        /// The {0} placeholder takes the name of the FtpWebRequest feature being refused.
        /// </summary>
        public const string UnsupportedRequestProperty = "FtpWebRequest does not support {0}.";
        /// <summary>
        /// Marks a server reply that exceeds whatever length limit the reading code applies.
        /// </summary>
        public const string ResponseTooLong = "FTP response is too long.";
        public const string UnsupportedVerbType = "Unsupported verb-type.";
        public const string VerbTypeCannotSendData = "Cannot send data with this verb-type.";
        public const string PropertySetWhilePending = "Cannot set the property while operation is pending.";
        public const string OperationNotSupported = "The requested operation is not supported.";
        public const string NotLoggedOn = "Not logged on.";
        public const string UnsupportedBlockDescriptor = "Unsupported block descriptor.";
        /// <summary>
        /// With implicit FTP/SSL the client starts the TLS handshake at once, while an ordinary or
        /// explicit server first sends a plain welcome line; this text and the next describe the
        /// two sides of that mismatch.
        /// </summary>
        public const string WelcomeMessageTimeout = "Timeout exceeded while waiting for welcome message. Make sure you are connecting to an ordinary FTP or explicitly secured FTP/SSL server.";
        public const string ImplicitSecurityConnectFailed = "Unable to connect to an ordinary FTP or explicitly secured FTP/SSL server using implicit FTP/SSL. Try using explicit security mode instead.";
        public const string TlsProxyNotSupported = "TLS/SSL through FTP proxy is not possible.";
        public const string TlsNotInUse = "TLS/SSL is not currently in use.";
        /// <summary>
        /// The {0} placeholder takes the reply text that failed the format check.
        /// </summary>
        public const string InvalidResponseFormat = "Invalid FTP response ({0}).";
        public const string ReinitializeNotSupported = "Reinitialize is not supported by this server at this time.";
        public const string IncomingDataDuringUpload = "Incoming data detected during upload.";
        public const string SecureTransferNotSupported = "One or both servers do not support secure server-to-server transfers.";
        /// <summary>
        /// SFTP runs over SSH and is a different protocol from FTP over TLS, so this text redirects
        /// the user to another component.
        /// </summary>
        public const string SftpProtocolNotSupported = "AlsaVia FTP/SSL does not support SFTP/SSH protocol. Use AlsaVia SFTP or SSH component instead.";
        /// <summary>
        /// Applies when a seek would move the position to a negative offset within the file.
        /// </summary>
        public const string SeekBeforeStartInvalid = "Cannot seek before the beginning of the file.";
        public const string FileExistenceUndetectable = "It is not easily possible to determine whether a file or directory exists at this server. Multi-file operations will not work.";
        public const string TumbleweedServerNotDetected = "No Tumbleweed server detected.";
        public const string TumbleweedBugDetected = "Tumbleweed bug detected, cannot continue.";
        public const string InvalidFtpCode = "Invalid FTP code.";
        /// <summary>
        /// Differs from ObjectDisposed only by stating that an operation was in progress when the
        /// object was disposed.
        /// </summary>
        public const string DisposedDuringOperation = "Ftp object was disposed while an operation was in progress.";
        public const string ObjectDisposed = "Ftp object was disposed.";
        /// <summary>
        /// A separate timeout text for the abort step, distinct from the general TimeoutExceeded
        /// message.
        /// </summary>
        public const string AbortTimeoutExceeded = "Abort timeout exceeded.";
    }
}
