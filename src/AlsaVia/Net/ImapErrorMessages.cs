/*
 * Holds the constant message texts used for IMAP errors; the private constructor means they are
 * reached only through the type name.
 */
using System;

namespace AlsaVia.Net
{
	internal sealed partial class ErrorMessages
	{
		// Errors
		public const string ObjectDisposed = "Imap object was disposed.";
		public const string ObjectDisposedDuringOperation = "Imap object was disposed while an operation was in progress.";
		public const string ObjectNotLocked = "Imap object is not locked.";
		public const string NotConnected = "Not connected to the server.";
		public const string AlreadyConnected = "Already connected to the server.";
		public const string CommandResponsePending = "Cannot send command to the server because the response for previous one was not received.";
		public const string NoCommandSent = "Cannot read response from the server because the no command was sent previously.";
		public const string LoginRequired = "The operation cannot be performed before a successful login.";
		public const string AbortTimeoutExceeded = "Abort timeout exceeded.";
		public const string TimeoutExceeded = "Timeout exceeded.";
		public const string OperationAborted = "The operation was aborted.";
		public const string UnclassifiableError = "Unclassifiable IMAP error.";
		public const string NullProxy = "Cannot set null proxy.";
		/// <summary>
		/// ReceiveData throws this text with ImapExceptionStatus.ConnectionClosed when a receive
		/// returns 0 bytes.
		/// </summary>
		public const string ConnectionClosedByServer = "The server has closed the connection.";
		public const string UnexpectedResponse = "Unexpected IMAP response.";
		public const string UnexpectedExpungeResponse = "Unexpected IMAP EXPUNGE response.";
		public const string InvalidResponse = "Invalid IMAP response.";
		public const string NoSupportedAuthMethod = "None of the supported authentication methods is accepted by the server. Try using TLS/SSL connection.";
		/// <summary>
		/// Contains a {0} placeholder, so it must go through string.Format with at least one
		/// argument; used unformatted, the braces appear literally in the message.
		/// </summary>
		public const string AuthMethodNotSupported = "Authentication method '{0}' is not supported by the server. Consider using 'Auto' or use another method from the list returned by GetSupportedAuthenticationMethods.";
		public const string UnknownAuthMethod = "Unknown authentication method.";
		public const string AlreadyAuthenticated = "Already authenticated.";
		/// <summary>
		/// Both this template and the next expect the method name as the {0} argument of
		/// string.Format.
		/// </summary>
		public const string AuthCredentialsRequired = "You have to specify username and password for '{0}' authentication method.";
		public const string AuthTokenRequired = "You have to specify token for '{0}' authentication method.";
		public const string AuthMethodNotTokenBased = "Authentication method {0} is not token-based.";
		public const string NoFolderSelected = "No folder is selected.";
		public const string BadDigestMd5Response = "Bad DIGEST-MD5 response was received from the server.";
		public const string MachineDomainUnknown = "Cannot determine machine domain.";
		public const string ResponseEndedPrematurely = "Server response ended prematurely.";
		/// <summary>
		/// {0} is a format placeholder, which string.Format fills with the unknown code.
		/// </summary>
		public const string UnknownResponseCode = "IMAP response code '{0}' is unknown.";
		public const string UnexpectedContinuation = "Unexpected continuation request received from the server.";
		public const string InvalidLiteral = "Server response contains invalid literal.";
		public const string FolderCollectionMissingMessage = "ImapFolderCollection does not contain the message.";
		public const string SearchParameterRequired = "At least one search parameter must be specified.";
		/// <summary>
		/// This template and the three after it each need one string.Format argument for {0}.
		/// </summary>
		public const string FolderAlreadyExists = "ImapFolderCollection already contains folder '{0}'.";
		public const string FolderNotInCollection = "ImapFolderCollection does not contain folder '{0}'.";
		public const string MessageUidAlreadyExists = "ImapMessageCollection already contains message with unique ID '{0}'.";
		public const string MessageSequenceAlreadyExists = "ImapMessageCollection already contains message with sequence number '{0}'.";
		public const string InvalidHeaderName = "Header name is invalid.";
		public const string NoFieldsSpecified = "No fields specified.";
		public const string UidExcludeInvalid = "Cannot exclude specified unique ID from the range.";
		public const string SequenceExcludeInvalid = "Cannot exclude specified sequence number from the range.";
		public const string SequenceNumberOutOfRange = "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.";
		public const string RangeBoundsInverted = "Lower bound is greater that upper bound.";
		public const string RecentFlagReadOnly = "The 'Recent' flag cannot be set by the client, it is assigned and cleared automatically by the server.";
		public const string CriteriaEncodingUnsupported = "The specified criteria contains characters that cannot be encoded using the current encoding.";
		public const string FolderNameWildcards = "The specified folder name contains special wildcard characters.";
		public const string PurgeRequiresUids = "Purge method only accepts message sets based on unique IDs.";
		public const string PurgeRequiresUidPlus = "Purge method can only accept message sets on servers that support the UIDPLUS extension.";
		public const string MessagesMissing = "One or more messages missing.";
		/// <summary>
		/// The {0} placeholder takes the name of the expected response.
		/// </summary>
		public const string MissingExpectedResponse = "Missing expected '{0}' response.";
		public const string ExpungeNotAllowed = "Expunge response received from the server, but it is not allowed at the moment.";
		/// <summary>
		/// Needs two string.Format arguments: {0} for the type and {1} for the index.
		/// </summary>
		public const string UnsupportedParameterType = "Unsupported parameters type '{0}' at index '{1}'.";
		public const string ParameterNull = "Parameter at index '{1}' is null.";
		public const string MessageHasNoFlags = "Message has no flags.";
		/// <summary>
		/// ResponseReader and ResponseList throw this text with ImapExceptionStatus.ParsingError
		/// for every kind of malformed input they detect.
		/// </summary>
		public const string ResponseParseFailed = "Unable to parse server response.";
		public const string FolderNotFound = "Folder not found.";
		public const string StreamNotWritable = "Stream is not writable.";
		public const string MessageNotFound = "Message not found.";
		public const string NoMessageDataInResponse = "No message data found in response.";
		public const string MessagePartDownloadFailed = "Error while downloading message part.";
		public const string UniqueIdInvalid = "Specified unique ID is invalid.";
		public const string SectionIdInvalid = "Specified section ID is invalid.";
		public const string UniqueIdsMultipleFolders = "Specified unique IDs do not describe messages in a single folder.";
		public const string MessageSetWrongFolder = "Specified message set contains messages that do not belong to the current folder.";
		public const string UniqueIdNotInFolder = "Specified message unique ID is not valid in the current folder.";
		public const string UidAndSequenceMixed = "Unique IDs and sequence numbers cannot be combined in a single message set.";
		public const string DelimiterUnavailable = "Delimiter is only available in ImapFolder objects returned by a call to Imap.GetFolderList.";
		public const string FlagsUnavailable = "SupportedFlags and PermanentFlags properties are only available in ImapFolder object returned by Imap.CurrentFolder property.";
		public const string MessageSetEmpty = "Message set is empty.";
		/// <summary>
		/// A {0} template; unlike most other messages here it has no closing period.
		/// </summary>
		public const string InvalidKeyword = "Invalid keyword '{0}'";
		public const string StreamDataInsufficient = "Not enough data in a stream.";
		public const string StreamTooLong = "Stream is too long.";
		public const string NoMessageInfoBySequence = "No message info with sequence number found in the collection.";
		public const string NoMessageInfoByUid = "No message info with unique IDs found in the collection.";
		public const string ImplicitSslConnectFailed = "Unable to connect to an ordinary IMAP or explicitly secured IMAP/SSL server using implicit IMAP/SSL. Try using explicit security mode instead.";
		public const string SslNegotiationRefused = "Server refused the connection when SSL negotiation was just about to start.";

		private ErrorMessages()
		{
		}
	}
}
