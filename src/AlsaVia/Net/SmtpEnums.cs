using Rb = AlsaVia;
using AlsaVia.Mail;
using AlsaVia.Mime;
using AlsaVia.Net;
using System;
using System.ComponentModel;
using System.Security.Authentication;

namespace AlsaVia.Net
{
	/// <summary>
	/// Handlers for events raised during an SMTP session: responses read, rejected recipients,
	/// commands sent, state changes and transfer progress.
	/// </summary>
	public delegate void SmtpResponseReadEventHandler(object sender, SmtpResponseReadEventArgs e);
	public delegate void SmtpRejectedRecipientEventHandler(object sender, SmtpRejectedRecipientEventArgs e);
	public delegate void SmtpCommandSentEventHandler(object sender, SmtpCommandSentEventArgs e);
	public delegate void SmtpStateChangedEventHandler(object sender, SmtpStateChangedEventArgs e);
	public delegate void SmtpTransferProgressEventHandler(object sender, SmtpTransferProgressEventArgs e);
	/// <summary>
	/// Lists the available SMTP authentication methods.
	/// </summary>
	public enum SmtpAuthentication
	{
		/// <summary>
		/// Authentication methods are selected automatically. Default.
		/// </summary>
		Auto,
		/// <summary>
		/// "Plain" authentication method is explicitly used.
		/// </summary>
		/// <remarks>AUTH PLAIN is the most common SMTP AUTH method. It is safe to use only over SSL or TLS.</remarks>
		Plain,
		/// <summary>
		/// "DigestMD5" authentication method is explicitly used.
		/// </summary>
		DigestMD5,
		/// <summary>
		/// "CramMD5" authentication method is explicitly used.
		/// </summary>
		CramMD5,
		/// <summary>
		/// "Login" authentication method is explicitly used.
		/// </summary>
		Login,
		/// <summary>
		/// "Ntlm" authentication method is explicitly used.
		/// </summary>
		Ntlm = 7,
		/// <summary>
		/// "GssApi/Kerberos" authentication method is explicitly used.
		/// </summary>
		GssApi = 9,
        /// <summary>
        /// OAuth 2.0 token authentication method used for OAuth APIs, such as Gmail API.
        /// Requires authorized access token on input.
        /// </summary>
        OAuth20,
	}
	/// <summary>
	/// Specifies how to deliver the message.
	/// </summary>
	public enum SmtpDeliveryMethod
	{
		/// <summary>
		/// Deliver the message by ordinary SMTP protocol. Default.
		/// </summary>
		Smtp,
		/// <summary>
		/// Store the message in a pickup directory, from which a mail server delivers it.
		/// </summary>
		IisPickupDirectory
	}

	/// <summary>
	/// Lists the available SMTP delivery engines.
	/// </summary>
	public enum SmtpDeliveryEngine
	{
		/// <summary>
		/// Use the library's own SMTP client. Default.
		/// </summary>
		Rebex,
		/// <summary>
		/// Use native System.Net.Mail.SmtpClient library.
		/// </summary>
		System
	}

	/// <summary>
	/// Specifies the state of the asynchronous data transfer.
	/// </summary>
	public enum SmtpTransferState
	{
		/// <summary>
		/// No data transfer in progress.
		/// </summary>
		None,

		/// <summary>
		/// Data is being sent.
		/// </summary>
		Sending = 2
	}

	/// <summary>
	/// This enum is deprecated. Use <see cref="SslMode"/> instead.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Obsolete("This enum is deprecated. Use SslMode instead.", false)]
	[Browsable(false)]
	public enum SmtpSecurity
	{
		/// <summary>
		/// No SSL will be used for this connection.
		/// </summary>
		Unsecure,

		/// <summary>
		/// Implicit SSL will be used for this connection.
		/// </summary>
		Implicit,

		/// <summary>
		/// Explicit SSL will be used for this connection.
		/// </summary>
		Explicit,

		/// <summary>
		/// (Same as <see cref="Explicit"/>) Explicit SSL will be used for this connection.
		/// </summary>
		Secure = Explicit,
	}


	/// <summary>
	/// Specifies the current state of the object.
	/// </summary>
	public enum SmtpState
	{
		/// <summary>
		/// The object is not connected to a server.
		/// </summary>
		Disconnected,

		/// <summary>
		/// The client is connecting to the server.
		/// </summary>
		Connecting,

		/// <summary>
		/// The client is connected to the server and authenticated.
		/// </summary>
		Ready,

		/// <summary>
		/// The client is sending data to the server.
		/// </summary>
		Sending,

		/// <summary>
		/// The client is reading the response from the server.
		/// </summary>
		Reading,

		/// <summary>
		/// The client is processing data from the server.
		/// </summary>
		Processing,

		/// <summary>
		/// The client is sending a pipelined SMTP commands.
		/// </summary>
		Pipelining = 7,

		/// <summary>
		/// The client was disposed.
		/// </summary>
		Disposed = 6
	}

	/// <summary>
	/// Lists the available configuration sources.
	/// </summary>
	public enum SmtpConfigurationSource
	{
		/// <summary>
		/// No configuration. Program may set all settings manually.
		/// </summary>
		Empty,

		/// <summary>
		/// Configuration section from current config file (<c>app.config</c>, <c>web.config</c>, etc.) is used. Default.
		/// </summary>
		ConfigFile,
	}

	/// <summary>
	/// Controls which options are used in delivery status notifications.
	/// </summary>
	[Flags]
	public enum DeliveryStatusNotificationConditions
	{
		/// <summary>
		/// No options are used.
		/// </summary>
		None = 0x0,
		/// <summary>
		/// Option that causes a notification to be generated when the message is successfully delivered.
		/// </summary>
		Success = 0x1,
		/// <summary>
		/// Option that causes a notification to be generated when delivery of the message fails.
		/// </summary>
		Failure = 0x2,
		/// <summary>
		/// Option indicates that the mail server should send notification if delivery is delayed.
		/// </summary>
		Delay = 0x4,
		/// <summary>
		/// Option that notifies use of all available options.
		/// </summary>
		All = Success | Failure | Delay
	}

	/// <summary>
	/// Lists the exceptions that can occur.
	/// </summary>
	public enum SmtpExceptionStatus
	{
		/// <summary>
		/// An error occurred when using a connection-oriented protocol.
		/// </summary>
		ConnectFailure,

		/// <summary>
		/// The connection with the remote host was unexpectedly closed.
		/// </summary>
		ConnectionClosed,

		/// <summary>
		/// An error occurred when using sockets. To determine the source of the error, inspect the Socket property.
		/// </summary>
		SocketError,

		/// <summary>
		/// The remote server name could not be resolved.
		/// </summary>
		NameResolutionFailure,

		/// <summary>
		/// An internal asynchronous request is pending.
		/// </summary>
		Pending,

		/// <summary>
		/// An unexpected response was received from the remote server.
		/// </summary>
		ProtocolError,

		/// <summary>
		/// The proxy server name could not be resolved.
		/// </summary>
		ProxyNameResolutionFailure,

		/// <summary>
		/// The connection was terminated unexpectedly.
		/// </summary>
		ReceiveFailure,

		/// <summary>
		/// The operation was aborted.
		/// </summary>
		OperationAborted,

		/// <summary>
		/// Unclassifiable error occurred.
		/// </summary>
		UnclassifiableError,

		/// <summary>
		/// The connection was terminated unexpectedly.
		/// </summary>
		SendFailure,

		/// <summary>
		/// The server returned an illegal response.
		/// </summary>
		ServerProtocolViolation,

		/// <summary>
		/// No response was received within the time-out period.
		/// </summary>
		Timeout,

		/// <summary>
		/// An asynchronous request could not be completed.
		/// </summary>
		AsyncError,

		/// <summary>
		/// An application level operation failed.
		/// </summary>
		OperationFailure
	}

	/// <summary>
	/// Lists all recognized SMTP extensions.
	/// </summary>
	[Flags]
	public enum SmtpExtensions : long
	{
		/// <summary>
		/// The PIPELINING extension (RFC 1854).
		/// </summary>
		Pipelining = 1,
		/// <summary>
		/// The CHUNKING extension (RFC 1830).
		/// </summary>
		Chunking = 2,
		/// <summary>
		/// The BINARYMIME extension (RFC 1830).
		/// </summary>
		BinaryMime = 4,
		/// <summary>
		/// The 8BITMIME extension (RFC 1652).
		/// </summary>
		EightBitMime = 8,
		/// <summary>
		/// The ENHANCEDSTATUSCODES extension (RFC 2034).
		/// </summary>
		EnhancedStatusCodes = 131072,
		/// <summary>
		/// The DSN extension (RFC 1891).
		/// </summary>
		DeliveryStatusNotifications = 262144,
		/// <summary>
		/// The SIZE extension (RFC 1870).
		/// </summary>
		MessageSizeDeclaration = 524288,
		/// <summary>
		/// The ETRN extension (RFC 1985).
		/// </summary>
		EnhancedTurn = 65536,
		/// <summary>
		/// The STARTTLS extension (RFC 2487).
		/// </summary>
		ExplicitSecurity = 1048576,
		/// <summary>
		/// This is the combination of all extension flags.
		/// </summary>
		All = Pipelining | Chunking | BinaryMime | EightBitMime | EnhancedTurn |
		EnhancedStatusCodes | DeliveryStatusNotifications | MessageSizeDeclaration | ExplicitSecurity
	}

	/// <summary>
	/// Controls optional behaviour of the SMTP client.
	/// </summary>
	[Flags]
	public enum SmtpOptions
	{
		/// <summary>
		/// No options.
		/// </summary>
		None = 0,
		/// <summary>
		/// <see cref="Smtp"/> allows an empty sender in the MAIL FROM command.
		/// </summary>
		AllowNullSender = 0x01,
		/// <summary>
		/// <see cref="Smtp"/> does not buffer the mail message before sending it.
		/// </summary>
		SendWithNoBuffer = 0x02
	}

	/// <summary>
	/// Specifies which options are used to generate a delivery notification.
	/// </summary>
	public enum DeliveryStatusNotificationOriginalMessageMethod
	{
		/// <summary>
		/// Use the default behavior of the mail server.
		/// </summary>
		Default,

		/// <summary>
		/// Return the full original message.
		/// </summary>
		FullMessage,

		/// <summary>
		/// Return only the message headers.
		/// </summary>
		HeadersOnly
    }
}
