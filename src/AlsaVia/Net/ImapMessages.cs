/*
 * Holds the fixed English texts of IMAP error messages as string constants in one class that
 * cannot be instantiated. Most entries are complete sentences. Several are composite format
 * strings with {0} or {1} placeholders, and these must go through String.Format with matching
 * arguments before they are shown. Being const, each value is compiled into every place that uses
 * it, so editing a text takes effect only after the code that uses it is rebuilt.
 */
using System;
using System.Resources;
using System.Threading;
using System.Reflection;

namespace AlsaVia.Net
{
	/// <summary>
	/// The class is sealed and has only a private constructor, so it serves purely as a container
	/// of constants, reached through the type name as in ImapMessages.NOT_CONNECTED.
	/// </summary>
	internal sealed class ImapMessages
	{
		public const string IMAP_OBJECT_DISPOSED = "Imap object was disposed.";
		public const string IMAP_OBJECT_DISPOSED_DURING_OPERATION = "Imap object was disposed while an operation was in progress.";
		public const string OPERATION_PENDING = "Another operation is pending.";
		public const string OBJECT_NOT_LOCKED = "Imap object is not locked.";
		public const string NOT_CONNECTED = "Not connected to the server.";
		public const string ALREADY_CONNECTED = "Already connected to the server.";
		public const string CANNOT_SEND_API = "Cannot send command to the server because the response for previous one was not received.";
		public const string NO_COMMAND_SENT = "Cannot read response from the server because the no command was sent previously.";
		public const string CALL_LOGIN_API = "The operation cannot be performed before a successful login.";
		public const string ABORT_TIMEOUT_EXPIRED = "Abort timeout exceeded.";
		public const string TIMEOUT_EXPIRED = "Timeout exceeded.";
		public const string OPERATION_ABORTED = "The operation was aborted.";
		public const string IMAP_ERROR = "Unclassifiable IMAP error.";
		public const string NULL_PROXY = "Cannot set null proxy.";
		public const string CONNECTION_CLOSED = "The server has closed the connection.";
		public const string UNEXPECTED_RESPONSE = "Unexpected IMAP response.";
		public const string UNEXPECTED_EXPUNGE_RESPONSE = "Unexpected IMAP EXPUNGE response.";
		public const string INVALID_RESPONSE = "Invalid IMAP response.";
		public const string AUTHENTICATION_METHOD_NOT_SUPPORTED = "None of the supported authentication methods is accepted by the server. Try using TLS/SSL connection.";
		/// <summary>
		/// This is a composite format string whose single placeholder {0} takes one argument, and
		/// the resulting text points the reader to GetSupportedAuthenticationMethods and to an
		/// 'Auto' choice.
		/// </summary>
		public const string NOT_SUPORTED_AUTHENTICATION_ = "Authentication method '{0}' is not supported by the server. Consider using 'Auto' or use another method from the list returned by GetSupportedAuthenticationMethods.";
		public const string UNKNWON_AUTHENTICATION_METHOD = "Unknown authentication method.";
		public const string ALREADY_AUTHENTICATED = "Already authenticated.";
		/// <summary>
		/// Takes one argument for {0}, which ends up between single quotes in the sentence.
		/// </summary>
		public const string NOT_ENOUGH_AUTHENTICATION_PARAMETERS = "You have to specify username and password for '{0}' authentication method.";
		public const string NOT_TOKEN_BASED_METHOD = "Authentication method {0} is not token-based.";
		public const string FOLDER_NOT_SELECTED = "No folder is selected.";
		public const string BAD_RESPONSE_CHALLENGE = "Bad DIGEST-MD5 response was received from the server.";
		public const string CANNOT_DETERMINE_MACHINE_DOMAIN = "Cannot determine machine domain.";
		public const string INCOMPLETE_RESPONSE = "Server response ended prematurely.";
		/// <summary>
		/// Format string with one {0} slot for the response code, shown in single quotes in the
		/// output.
		/// </summary>
		public const string UNKNOWN_RESPONSE_CODE = "IMAP response code '{0}' is unknown.";
		public const string UNEXPECTED_CR = "Unexpected continuation request received from the server.";
		public const string INVALID_LITERAL = "Server response contains invalid literal.";
		public const string MESSAGE_NOT_INSIDE = "ImapFolderCollection does not contain the message.";
		public const string EMPTY_SEARCH = "At least one search parameter must be specified.";
		/// <summary>
		/// The {0} here, and in FOLDER_NOT_FOUND below, expects one argument that names the folder.
		/// </summary>
		public const string FOLDER_ALREADY_EXISTS = "ImapFolderCollection already contains folder '{0}'.";
		public const string FOLDER_NOT_FOUND = "ImapFolderCollection does not contain folder '{0}'.";
		/// <summary>
		/// The unique-ID and sequence-number variants differ only in wording, and each takes a
		/// single {0} argument.
		/// </summary>
		public const string MESSAGE_ALREADY_EXISTS_UID = "ImapMessageCollection already contains message with unique ID '{0}'.";
		public const string MESSAGE_ALREADY_EXISTS_SN = "ImapMessageCollection already contains message with sequence number '{0}'.";
		public const string INVALID_FIELD_NAME = "Header name is invalid.";
		public const string FIELD_LIST_EMPTY = "No fields specified.";
		/// <summary>
		/// States the accepted range in words only and has no placeholder, so the offending value
		/// does not appear in the message.
		/// </summary>
		public const string INVALID_SEQUENCE_NUMBER = "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.";
		public const string INVALID_RANGE = "Lower bound is greater that upper bound.";
		public const string RECENT_SET = "The 'Recent' flag cannot be set by the client, it is assigned and cleared automatically by the server.";
		public const string INVALID_SEARCH_CRITERIA_CHARACTER = "The specified criteria contains characters that cannot be encoded using the current encoding.";
		public const string FOLDER_INVALID_GLOB = "The specified folder ame contains special wildcard characters.";
		public const string PURGE_ALLOWED_ONLY_UID = "Purge method only accepts message sets based on unique IDs.";
		public const string UIDPLUS_CAPABILITY_REQUIRED_PURGE = "Purge method can only accept message sets on servers that support the UIDPLUS extension.";
		public const string MISSING_MESSAGES = "One or more messages missing.";
		/// <summary>
		/// Takes one argument for {0}, which is shown inside single quotes.
		/// </summary>
		public const string MISSING_EXPECTED_RESPONSE_ = "Missing expected '{0}' response.";
		public const string UNEXPECTED_EXPUNGE = "Expunge response received from the server, but it is not allowed at the moment.";
		/// <summary>
		/// Has two placeholders, {0} for the type and {1} for the index, so String.Format needs two
		/// arguments in that order.
		/// </summary>
		public const string UNSUPPORTED_PARAMETER_TYPE = "Unsupported parameters type '{0}' at index '{1}'.";
		/// <summary>
		/// Refers only to placeholder {1}, so String.Format must receive at least two arguments,
		/// and the second one is the index. Passing a single argument makes String.Format throw
		/// FormatException.
		/// </summary>
		public const string NULL_PARAMETER_IN_PARAMETERS = "Parameter at index '{1}' is null.";
		public const string MESSAGE_HAS_NO_FLAGS = "Message has no flags.";
		public const string CANNOT_PARSE = "Unable to parse server response.";
		/// <summary>
		/// Counterpart of FOLDER_NOT_FOUND without a placeholder, usable directly as a message with
		/// no formatting.
		/// </summary>
		public const string FOLDER_NOT_FOUND2 = "Folder not found.";
		public const string READ_ONLY_STREAM = "Stream is not writable.";
		public const string MESSAGE_NOT_FOUND = "Message not found.";
		public const string NO_MSG_DATA_FOUND = "No message data found in response.";
		public const string PART_DOWNLOAD_ERROR = "Error while downloading message part.";
		public const string INVALID_UID = "Specified unique ID is invalid.";
		public const string INVALID_PART_ID = "Specified section ID is invalid.";
		public const string PART_DOWNLOAD_RANGE_UIDS_NOT_IN_THIS_FOLDER = "Specified unique IDs do not describe messages in a single folder.";
		public const string INVALID_PART_DOWNLOAD_RANGE_NOT_IN_THIS_FOLDER = "Specified message set contains messages that do not belong to the current folder.";
		public const string PART_DOWNLOAD_NOT_IN_THIS_FOLDER = "Specified message unique ID is not valid in the current folder.";
		public const string INVALID_RANGE_BOTH_SEQUENCE_NUMBERS_AND_UIDS = "Unique IDs and sequence numbers cannot be combined in a single message set.";
		public const string DELIMITER_NOT_AVAILABLE = "Delimiter is only available in ImapFolder objects returned by a call to Imap.GetFolderList.";
		public const string FLAGS_NOT_AVAILABLE = "SupportedFlags and PermanentFlags properties are only available in ImapFolder object returned by Imap.CurrentFolder property.";
		public const string EMPTY_MESSAGE_SET = "Message set is empty.";
		/// <summary>
		/// Format string with one {0} slot for the keyword; unlike most entries, it ends without a
		/// period.
		/// </summary>
		public const string INVALID_KEYWORD = "Invalid keyword '{0}'";
		public const string UNEXPECTED_DATA_END = "Not enough data in a stream.";
		public const string STREAM_OUT_OF_RANGE = "Stream is too long.";
		public const string NO_INFO_FOR_SN = "No message info with sequence number found in the collection.";
		public const string NO_INFO_FOR_UID = "No message info with unique IDs found in the collection.";
		public const string AUTOMATIC_NEGOTIATION_NOT_POSSIBLE = "Unable to connect to an ordinary IMAP or explicitly secured IMAP/SSL server using implicit IMAP/SSL. Try using explicit security mode instead.";
		public const string IMPLICIT_CLOSE_BEFORE_NEGOTIATION = "Server refused the connection when SSL negotiation was just about to start.";

		/// <summary>
		/// Private and empty, so no instance can be created outside the class; every member is
		/// const and needs no instance.
		/// </summary>
		ImapMessages()
		{
		}
	}
}
