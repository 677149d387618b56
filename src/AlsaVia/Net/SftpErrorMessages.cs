/*
 * Holds the fixed message texts used for SFTP errors as compile-time constants. The private
 * constructor keeps the class from being instantiated, so the members are reached only through the
 * type name.
 */
using AlsaVia.Net;

namespace AlsaVia.Net
{
	internal class SftpErrorMessages
	{
		/// <summary>
		/// These texts are const, so their values are copied into the calling code at build time.
		/// Changing one therefore requires rebuilding its users.
		/// </summary>
		public const string IllegalPathMessage = "Illegal characters in path.";

		public const string TimeoutMessage = "Timeout exceeded.";

		public const string OperationAbortedMessage = "The operation was aborted.";

		public const string SftpDisposedMessage = "Sftp object was disposed while an operation was in progress.";

		public const string MissingCredentialsMessage = "Either private key or password must be specified.";

		public const string NotConnectedMessage = "Not connected to the server.";

		public const string NotAuthenticatedMessage = "Not authenticated to the server.";

		public const string AlreadyConnectingMessage = "Already connecting to the server.";

		public const string AlreadyConnectedMessage = "Already connected to the server.";

		public const string AlreadyAuthenticatedMessage = "Already authenticated to the server.";

		public const string GssapiHostRequiredMessage = "Target host name needs to be specified for GSSAPI authentication.";

		public const string UnclassifiableErrorMessage = "Unclassifiable SFTP error.";

		public const string ConnectionClosedMessage = "The server has closed the connection.";

		public const string SingleItemExpectedMessage = "A name reply with a single item was expected.";

		/// <summary>
		/// This text contains a {0} placeholder, so it must go through string.Format with the reply
		/// as the argument. The same applies to UnsupportedReplyMessage.
		/// </summary>
		public const string UnexpectedReplyMessage = "Unexpected reply {0} was received.";

		public const string UnsupportedReplyMessage = "Unsupported reply {0} was received.";

		public const string UnknownRequestReplyMessage = "Reply for an unknown request was received.";

		/// <summary>
		/// {0} is filled with the received length. For example, formatting with 0 gives "Message
		/// with invalid length 0 was received."
		/// </summary>
		public const string InvalidLengthMessage = "Message with invalid length {0} was received.";

		public const string NoSuchDirectoryMessage = "No such directory.";

		public const string NoSuchFileMessage = "No such file.";

		public const string GetRawListSingleFileMessage = "Server doesn't support retrieving GetRawList for single file, use GetInfo method instead.";

		/// <summary>
		/// SftpFileStream.Seek throws the same text as a literal string, so editing this constant
		/// alone does not change that message.
		/// </summary>
		public const string PositionBeforeStartMessage = "An attempt was made to move the position before the beginning of the stream.";

		public const string OperationNotSupportedMessage = "The requested operation is not supported.";

		public const string WsFtpWorkaroundMessage = "Unable to apply workaround for WS_FTP SFTPv3 bug.";

		public const string FileReadErrorMessage = "Unable to read file data";

		public const string AuthenticationRequestOrderMessage = "AuthenticationRequest event must be registered first.";

		private SftpErrorMessages()
		{
		}
	}
}
