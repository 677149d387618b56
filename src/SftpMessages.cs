/// <summary>
/// Holds constant SFTP error message texts; with only constants and a private constructor, members
/// are reached through the class name and no instance is made.
/// </summary>
internal class SftpMessages {
	#region Constants

	public const string IllegalCharactersInPath = "Illegal characters in path.";
	public const string TimeoutExceeded = "Timeout exceeded.";
	public const string OperationAborted = "The operation was aborted.";
	public const string DisposedDuringOperation = "Sftp object was disposed while an operation was in progress.";
	public const string PrivateKeyOrPasswordRequired = "Either private key or password must be specified.";
	/// <summary>
	/// UnexpectedReply, UnsupportedReply and InvalidMessageLength contain a {0} placeholder for
	/// String.Format; the other texts in this group are complete as they stand.
	/// </summary>
	public const string NotConnected = "Not connected to the server.",
		NotAuthenticated = "Not authenticated to the server.",
		AlreadyConnecting = "Already connecting to the server.",
		AlreadyConnected = "Already connected to the server.",
		AlreadyAuthenticated = "Already authenticated to the server.",
		TargetHostRequired = "Target host name needs to be specified for GSSAPI authentication.",
		UnclassifiableError = "Unclassifiable SFTP error.",
		ConnectionClosed = "The server has closed the connection.",
		SingleNameExpected = "A name reply with a single item was expected.",
		UnexpectedReply = "Unexpected reply {0} was received.",
		UnsupportedReply = "Unsupported reply {0} was received.",
		UnknownRequestReply = "Reply for an unknown request was received.",
		InvalidMessageLength = "Message with invalid length {0} was received.";
	public const string NoSuchDirectory = "No such directory.",
		NoSuchFile = "No such file.",
		RawListNotSupported = "Server doesn't support retrieving GetRawList for single file, use GetInfo method instead.";
	/// <summary>
	/// SftpStream.Seek passes SeekBeforeBegin to ExceptionHelper.Create when a seek would land at a
	/// negative position.
	/// </summary>
	public const string SeekBeforeBegin = "An attempt was made to move the position before the beginning of the stream.",
		OperationNotSupported = "The requested operation is not supported.",
		WsFtpWorkaroundFailed = "Unable to apply workaround for WS_FTP SFTPv3 bug.";
	#endregion
	/// <summary>
	/// Private and empty, so no instance can be created outside the class; the class is not marked
	/// static, which this constructor makes up for.
	/// </summary>
	private SftpMessages() {
	}
}
