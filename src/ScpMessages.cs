/// <summary>
/// Holds constant SCP error message texts as compile-time strings, so no instance or initialization
/// is involved; two of them need a file name formatted into them.
/// </summary>
internal static class ScpMessages {
	#region Constants
	public const string
	NotConnected = "Not connected to the server.",
	AlreadyConnecting = "Already connecting to the server.",
	AlreadyConnected = "Already connected to the server.";
	/// <summary>
	/// Fallback text for SCP errors that fit no other message.
	/// </summary>
	public const string UnclassifiableError = "Unclassifiable SCP error.";
	public const string PrivateKeyOrPasswordRequired = "Either private key or password must be specified.";
	public const string AlreadyAuthenticated = "Already authenticated to the server.";
	public const string NotAuthenticated = "Not authenticated to the server.";

	public const string UnknownStreamLength = "Unable to determine input stream length.";
	public const string ConnectionClosed = "The server has closed the connection.";
	public const string DisposedDuringOperation = "Scp object was disposed while an operation was in progress.";
	public const string UnparsableResponse = "Unparsable server response.";
	/// <summary>
	/// InvalidRemoteFileName and InvalidLocalFileName contain a {0} placeholder for String.Format;
	/// the other three texts in this group contain none.
	/// </summary>
	public const string
	FilePathExpected = "File path was expected, but directory path was specified.",
	LocalFileChanged = "Local file changed while uploading.",
	InvalidRemoteFileName = "File name '{0}' cannot be used in the remote filesystem.",
	InvalidLocalFileName = "File name '{0}' cannot be used in the local filesystem.",
	MissingName = "Missing file or directory name.";
	#endregion
}
