/*
 * Holds the fixed texts that FTP errors and exceptions carry, as compile-time constants so that
 * every throw site shares one wording. Entries containing {0} are composite format strings, which
 * callers fill with one value such as a command name or a state.
 */
using AlsaVia;


internal class FtpMessages
{
    public const string NullProxy = "Cannot set null proxy.";

    public const string OffsetWithoutCount = "If 'offset' is specified, 'count' must be specified as well.";

    public const string UnknownListingType = "Unknown listing type.";
    public const string TwoServerPorts = "Two different server ports specified.";

    public const string ResponseTooLong = "FTP response is too long.";
    /// <summary>
    /// Needs one format argument before display; if used unformatted, the braces appear literally.
    /// </summary>
    public const string InvalidResponse = "Invalid FTP response ({0}).";
    public const string InvalidCode = "Invalid FTP code.";

    public const string DisposedDuringOperation = "Ftp object was disposed while an operation was in progress.";
    public const string ObjectDisposed = "Ftp object was disposed.";

    public const string AbortTimeout = "Abort timeout exceeded.";
    public const string Timeout = "Timeout exceeded.";
    /// <summary>
    /// Worded for active mode, where the server connects back to the client, so this timeout points
    /// the user at that connection rather than at a slow reply.
    /// </summary>
    public const string ActiveModeTimeout = "Timeout exceeded while waiting for server response. The server was probably unable to establish the active mode data connection.";

    public const string OperationAborted = "The operation was aborted.";

    /// <summary>
    /// Same text as TransferTypeInvalid, so the two cannot be told apart from the message alone.
    /// </summary>
    public const string InvalidTransferType = "Invalid transfer type.";
    public const string InvalidItemType = "Invalid item type.";
    public const string InvalidItemFormat = "Invalid item format.";
    public const string InvalidProxyType = "Invalid proxy type.";
    public const string NonTcpControlChannel = "Unable to transfer data because the FTP control channel is running over a non-TCP socket.";

    public const string InvalidLocalPath = "Local path is not a file path or you do not have permission to access it.";

    /// <summary>
    /// Raised when a completion reply arrives while upload data is still being sent.
    /// </summary>
    public const string PrematureSuccess = "Premature success response was received from the server even though the upload is still in progress.";

    public const string NotConnected = "Not connected to the server.";
    public const string AlreadyConnected = "Already connected to the server.";

    public const string CannotRestoreDirectory = "Cannot change working directory back to the original location.";

    /// <summary>
    /// The single argument completes the sentence with the object's condition that prevents the
    /// flush.
    /// </summary>
    public const string CannotFlush = "Cannot flush control connection because the Ftp object is {0}.";

    /// <summary>
    /// These three cover ordering on the control connection: a command sent before the previous
    /// reply arrived, a read when no reply is due, and a second operation started while one is
    /// still running.
    /// </summary>
    public const string ResponsePending = "Cannot send command to the server because the response for previous one was not received.";
    public const string NoResponseExpected = "No response from the server is expected.";
    public const string OperationPending = "Another operation is pending.";

    public const string NotLocked = "Ftp object is not locked.";

    public const string TransferTypeInvalid = "Invalid transfer type.";

    /// <summary>
    /// The argument is the command whose reply could not be parsed.
    /// </summary>
    public const string UnparsableResponse = "Unable to parse server response to {0} command.";

    public const string UnclassifiableError = "Unclassifiable FTP error.";

    public const string ServerClosedConnection = "The server has closed the connection.";

    public const string ReceiveError = "Error while receiving response from the server.";
    public const string SendError = "Error while sending request to the server.";
    public const string TransferError = "Error while transferring data.";

    public const string SeekNotSupported = "This stream does not support seek operations.";
    public const string ReadNotSupported = "This stream does not support reading.";
    public const string WriteNotSupported = "This stream does not support writing.";
    public const string StreamClosed = "Stream is closed.";

    /// <summary>
    /// The argument names what the request type does not support.
    /// </summary>
    public const string WebRequestNotSupported = "FtpWebRequest does not support {0}.";

    public const string UnsupportedVerb = "Unsupported verb-type.";
    public const string VerbCannotSendData = "Cannot send data with this verb-type.";

    public const string PropertyWhilePending = "Cannot set the property while operation is pending.";

    public const string OperationNotSupported = "The requested operation is not supported.";

    public const string NotLoggedOn = "Not logged on.";

    /// <summary>
    /// The download stream throws this both for an unknown block descriptor and for a block header
    /// cut short by a closed connection.
    /// </summary>
    public const string UnsupportedBlockDescriptor = "Unsupported block descriptor.";

    /// <summary>
    /// These security messages give the user a next step, such as switching from implicit to
    /// explicit mode, rather than only stating the failure.
    /// </summary>
    public const string WelcomeTimeout = "Timeout exceeded while waiting for welcome message. Make sure you are connecting to an ordinary FTP or explicitly secured FTP/SSL server.";
    public const string ImplicitSecurityFailed = "Unable to connect to an ordinary FTP or explicitly secured FTP/SSL server using implicit FTP/SSL. Try using explicit security mode instead.";
    public const string SecureProxyNotPossible = "TLS/SSL through FTP proxy is not possible.";
    public const string SecurityNotInUse = "TLS/SSL is not currently in use.";
    public const string ReinitializeNotSupported = "Reinitialize is not supported by this server at this time.";
    public const string IncomingDataDuringUpload = "Incoming data detected during upload.";
    public const string SecureServerToServerNotSupported = "One or both servers do not support secure server-to-server transfers.";
    public const string SftpNotSupported = "AlsaVia FTP/SSL does not support SFTP/SSH protocol. Use AlsaVia SFTP or SSH component instead.";

    public const string SeekBeforeBeginning = "Cannot seek before the beginning of the file.";

    /// <summary>
    /// Reports that existence checks are unavailable on the server, which the text says rules out
    /// multi-file operations.
    /// </summary>
    public const string ExistenceUndetermined = "It is not easily possible to determine whether a file or directory exists at this server. Multi-file operations will not work.";

    public const string NoTumbleweedServer = "No Tumbleweed server detected.";
    public const string TumbleweedBug = "Tumbleweed bug detected, cannot continue.";
}
