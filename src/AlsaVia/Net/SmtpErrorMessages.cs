/*
 * Holds the exception texts as constants, which the compiler copies into each use. Texts with {0}
 * or {1} are composite format strings whose arguments must be filled in, for example by
 * string.Format, before use. SmtpConnection writes three of these texts as its own literals rather
 * than naming the constants, so editing a text here leaves those throws unchanged. The private
 * constructor keeps the class from being created.
 */
namespace AlsaVia.Net
{
	internal sealed class SmtpErrorMessages
	{
		public const string ResponseTooLongMessage = "SMTP response is too long.";
		public const string InvalidResponseMessage = "Invalid SMTP response.";
		public const string InvalidCodeMessage = "Invalid SMTP code.";
		/// <summary>
		/// Two disposal texts: one for disposal during a running operation, one for an object
		/// already disposed.
		/// </summary>
		public const string DisposedDuringOperationMessage = "Smtp object was disposed while an operation was in progress.";
		public const string DisposedMessage = "Smtp object was disposed.";
		public const string AbortTimeoutMessage = "Abort timeout exceeded.";
		public const string TimeoutMessage = "Timeout exceeded.";
		public const string OperationAbortedMessage = "The operation was aborted.";
		public const string InvalidProxyTypeMessage = "Invalid proxy type.";
		public const string NotConnectedMessage = "Not connected to the server.";
		public const string AlreadyConnectedMessage = "Already connected to the server.";
		/// <summary>
		/// Takes one argument, placed after "is" to describe the object.
		/// </summary>
		public const string CannotFlushMessage = "Cannot flush control connection because the Smtp object is {0}.";
		/// <summary>
		/// Refers to sending a command before the previous reply was read.
		/// </summary>
		public const string CommandPendingMessage = "Cannot send command to the server because the response for previous one was not received.";
		public const string NoResponseExpectedMessage = "No response from the server is expected.";
		public const string NotLockedMessage = "Smtp object is not locked.";
		public const string UnclassifiableErrorMessage = "Unclassifiable SMTP error.";
		public const string ConnectionClosedMessage = "The server has closed the connection.";
		public const string ReceiveErrorMessage = "Error while receiving response from the server.";
		public const string SendErrorMessage = "Error while sending request to the server.";
		/// <summary>
		/// Points callers to SmtpException.GetRejectedRecipients for the addresses.
		/// </summary>
		public const string RecipientsRejectedMessage = "One or more recipients rejected. Call SmtpException.GetRejectedRecipients() to get a collection of rejected email addresses.";
		public const string NoAuthMethodAcceptedMessage = "None of the supported authentication methods is accepted by the server.";
		/// <summary>
		/// Takes one argument, the method name, shown between single quotes.
		/// </summary>
		public const string UnsupportedAuthMethodMessage = "Authentication method '{0}' is not supported by the server. Consider using 'Auto' or use another method from the list returned by GetSupportedAuthenticationMethods.";
		public const string UnknownAuthMethodMessage = "Unknown authentication method.";
		public const string NotTokenBasedMessage = "Authentication method {0} is not token-based.";
		public const string AlreadyAuthenticatedMessage = "Already authenticated.";
		/// <summary>
		/// Takes one argument, the method name in quotes; TokenRequiredMessage below has the same
		/// shape.
		/// </summary>
		public const string CredentialsRequiredMessage = "You have to specify username and password for '{0}' authentication method.";
		public const string TokenRequiredMessage = "You have to specify token for '{0}' authentication method.";
		/// <summary>
		/// NoSenderFoundMessage refers to the message content, while NoSenderSpecifiedMessage
		/// refers to a sender that was not given.
		/// </summary>
		public const string NoRecipientsMessage = "No recipients found in the message.";
		public const string NoSenderFoundMessage = "No sender found in the message.";
		public const string NoSenderSpecifiedMessage = "No sender specified.";
		public const string BadDigestResponseMessage = "Bad DIGEST-MD5 response was received from the server.";
		public const string InvalidMailboxMessage = "A specified mailbox is invalid.";
		/// <summary>
		/// Takes two arguments: what kind of value it is, then the value itself.
		/// </summary>
		public const string InvalidValueMessage = "Invalid {0} value: {1}";
		public const string UnsupportedMimeEncodingMessage = "Unsupported MIME message encoding.";
		public const string TransferEncodingNotAcceptedMessage = "A message part uses a content-transfer-encoding which is not accepted by the server and cannot be changed.";
		public const string MimeStreamNotSeekableMessage = "MIME message stream is not seekable.";
		/// <summary>
		/// The DNS texts from here to DomainResolveFailedMessage cover finding servers, timeouts
		/// and malformed MX answers.
		/// </summary>
		public const string DnsServersUnknownMessage = "Unable to determine DNS servers.";
		public const string DnsResolveFailedMessage = "Unable to resolve DNS records.";
		public const string DnsMxTimeoutMessage = "DNS MX query timed out.";
		public const string DnsTimeoutMessage = "DNS query timed out.";
		public const string InvalidDnsMxAnswerMessage = "Invalid answer for DNS MX query.";
		public const string DnsMxInvalidPointerMessage = "DNS MX record contains invalid pointer.";
		public const string DnsMxPrematureEndMessage = "DNS MX record ends prematurely.";
		public const string DnsMxUnsupportedRecordMessage = "DNS MX record contains an unsupported record type.";
		public const string DomainResolveFailedMessage = "Unable to resolve domain.";
		/// <summary>
		/// Two explicit TLS texts: one for a server that lacks it, one for a client that turned it
		/// off.
		/// </summary>
		public const string ExplicitTlsNotSupportedMessage = "Explicit TLS/SSL is not supported by the SMTP server.";
		public const string ExplicitTlsDisabledMessage = "Explicit TLS/SSL is supported by the server, but was disabled at the client.";
		private SmtpErrorMessages()
		{
		}
	}
}
