/*
 * Turns a library MimeMessage into a System.Net.Mail.MailMessage and sends it with the framework's
 * SmtpClient, using settings taken from an SmtpConfiguration. The message is converted once, in
 * the constructor; each Send then creates, configures and disposes its own framework client.
 * Framework failures are translated into the library's SmtpException, with failed recipients
 * gathered into a rejected-recipient list. Conversion and send errors are logged through the
 * configuration's logger before they are rethrown.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using AlsaVia;
using AlsaVia.Extensions;
using AlsaVia.Mime;
using AlsaVia.Mime.Headers;
using AlsaVia.Net;
using AlsaVia.Security.Certificates;
using MailAddress = AlsaVia.Mime.Headers.MailAddress;
using MailAddressCollection = AlsaVia.Mime.Headers.MailAddressCollection;
using MailMessage = System.Net.Mail.MailMessage;
using MailPriority = System.Net.Mail.MailPriority;
using MimeMessage = AlsaVia.Mime.MimeMessage;
using SmtpClient = System.Net.Mail.SmtpClient;
using SmtpException = AlsaVia.Net.SmtpException;

internal class SystemSmtpClient
{
	/// <summary>
	/// Supplies the server, port, credentials, security, pickup path, fallback From address and
	/// logger; Send reads it again on each call.
	/// </summary>
	private SmtpConfiguration _configuration;
	/// <summary>
	/// Built once by the constructor and reused by every Send call.
	/// </summary>
	private MailMessage _message;

	/// <summary>
	/// May be null; Log checks for that before writing.
	/// </summary>
	private ILogger Logger {
		get { return _configuration.Logger; }
	}


	/// <summary>
	/// Conversion runs here, so a message that can't be converted fails at construction rather than
	/// at Send.
	/// </summary>
	internal SystemSmtpClient(SmtpConfiguration configuration, MimeMessage message)
	{
		_configuration = configuration;
		_message = BuildMailMessage(message);
	}


	/// <summary>
	/// Logs any conversion failure and rethrows it with a bare throw, which keeps the original
	/// exception and stack trace.
	/// </summary>
	private MailMessage BuildMailMessage(MimeMessage message)
	{
		try {
			return ConvertMessage(message);
		}
		catch (Exception exc) {
			LogException(exc);
			throw;
		}
	}

	private MailMessage ConvertMessage(MimeMessage message)
	{
		// Use the raw stream to rebuild a fresh copy and handle SMTP-specific quirks.
		Log(LogLevel.Info, "Info", "Converting to System.Net.Mail.MailMessage.");

		Stream baseStream = message.ToStream();
		// The later steps read only from this reloaded copy, never from the message that was
		// passed in.
		MimeMessage processedMessage = new MimeMessage();
		// Set before Load so that it applies while the stream is parsed.
		processedMessage.Options = MimeOptions.DoNotParseMimeTree;
		processedMessage.Load(baseStream);
		Smtp.___ddAUK(processedMessage);

		MailMessage systemMessage = new MailMessage();

		Log(LogLevel.Debug, "Info", "Converting message headers.");
		if (processedMessage.From.Count == 0 && string.IsNullOrEmpty(_configuration.From)) {
			throw new SmtpException("From must be specified when sending via SmtpDeliveryEngine.SystemSmtpClient.");
		}

		if (processedMessage.From.Count > 1) {
			throw new SmtpException("From can be only one adress when sending via SmtpDeliveryEngine.SystemSmtpClient.");
		}

		if (processedMessage.From.Count == 1) {
			systemMessage.From = ConvertAddressAt(processedMessage.From, 0);
		}
		else {
			systemMessage.From = new System.Net.Mail.MailAddress(_configuration.From);
		}

		// The undisclosed-recipients placeholder is dropped here and in the CC, Bcc and Reply-To
		// loops, so it never reaches MailAddress parsing.
		for (int i = 0; i < processedMessage.To.Count; i++) {
			if (!IsUndisclosedRecipients(processedMessage.To[i])) {
				systemMessage.To.Add(ConvertAddressAt(processedMessage.To, i));
			}
		}

		for (int i = 0; i < processedMessage.CC.Count; i++) {
			if (!IsUndisclosedRecipients(processedMessage.CC[i])) {
				systemMessage.CC.Add(ConvertAddressAt(processedMessage.CC, i));
			}
		}

		for (int i = 0; i < processedMessage.Bcc.Count; i++) {
			if (!IsUndisclosedRecipients(processedMessage.Bcc[i])) {
				systemMessage.Bcc.Add(ConvertAddressAt(processedMessage.Bcc, i));
			}
		}

		for (int i = 0; i < processedMessage.ReplyTo.Count; i++) {
			if (!IsUndisclosedRecipients(processedMessage.ReplyTo[i])) {
				systemMessage.ReplyToList.Add(ConvertAddressAt(processedMessage.ReplyTo, i));
			}
		}

		if (processedMessage.Sender != null) {
			systemMessage.Sender = ConvertAddress(processedMessage.Sender);
		}

		if (processedMessage.Subject != null) {
			systemMessage.Subject = processedMessage.Subject;
		}

		// Any priority other than these three leaves MailPriority at its default, Normal.
		switch (processedMessage.Priority) {
			case MimePriority.High:
				systemMessage.Priority = MailPriority.High;
				break;
			case MimePriority.Normal:
				systemMessage.Priority = MailPriority.Normal;
				break;
			case MimePriority.Low:
				systemMessage.Priority = MailPriority.Low;
				break;
		}

		// Headers copied through here keep their raw text. The skipped names are either set from
		// MailMessage properties above or come from the AlternateView and the framework client.
		// Headers with an empty name or value are dropped, and ___ddLNE(false) must also hold for
		// the name.
		foreach (MimeHeader header in processedMessage.Headers)
		{
			if (!header.Name.Equals("from", StringComparison.OrdinalIgnoreCase) &&
				!header.Name.Equals("to", StringComparison.OrdinalIgnoreCase) &&
				!header.Name.Equals("cc", StringComparison.OrdinalIgnoreCase) &&
				!header.Name.Equals("bcc", StringComparison.OrdinalIgnoreCase) &&
				!header.Name.Equals("content-type", StringComparison.OrdinalIgnoreCase) &&
				!header.Name.Equals("content-transfer-encoding", StringComparison.OrdinalIgnoreCase) &&
				!header.Name.Equals("date", StringComparison.OrdinalIgnoreCase) &&
				!header.Name.Equals("mime-version", StringComparison.OrdinalIgnoreCase) &&
				!header.Name.Equals("importance", StringComparison.OrdinalIgnoreCase) &&
				!header.Name.Equals("reply-to", StringComparison.OrdinalIgnoreCase) &&
				!header.Name.Equals("sender", StringComparison.OrdinalIgnoreCase) &&
				!header.Name.Equals("subject", StringComparison.OrdinalIgnoreCase) &&
				!header.Name.Equals("x-priority", StringComparison.OrdinalIgnoreCase) &&
				!header.Name.Equals("priority", StringComparison.OrdinalIgnoreCase) &&
				header.Name.___ddLNE(false) &&
				!string.IsNullOrEmpty(header.Name) &&
				!string.IsNullOrEmpty(header.Raw)) {
				// As long as it's not a header we treat separately.
				systemMessage.Headers.Add(header.Name, header.Raw);
			}
		}

		Log(LogLevel.Debug, "Info", "Converting the message.");

		AlternateView mainView;

		// The whole body becomes one AlternateView. A text body uses its content stream and its
		// raw Content-Type, or text/plain when that header is missing. Nested and attachment kinds
		// wrap bytes in a MemoryStream. Any other kind throws.
		if (processedMessage.Kind == MimeEntityKind.Text) {
			if (processedMessage.Headers["Content-type"] != null)
				mainView = new AlternateView(processedMessage.GetContentStream(), processedMessage.Headers["Content-type"].Raw);
			else
				mainView = new AlternateView(processedMessage.GetContentStream(), "text/plain");
		}
		else if (processedMessage.Kind == MimeEntityKind.Nested)
			mainView = new AlternateView(new MemoryStream(processedMessage.___ddG1E.___ddP6()), processedMessage.Headers["Content-type"].Raw);
		else if (processedMessage.Kind == MimeEntityKind.Attachment)
			mainView = new AlternateView(new MemoryStream(processedMessage.___ddLOE.___ddP6()), processedMessage.Headers["Content-type"].Raw);
		else
			throw new InvalidOperationException("Unexpected message kind.");

		// Copied so that the framework encodes the view the way the source message declared.
		mainView.TransferEncoding = processedMessage.TransferEncoding;

		// Body is left unset, so this view carries all of the content.
		systemMessage.AlternateViews.Add(mainView);

		return systemMessage;
	}

	/// <summary>
	/// Only the exact text matches, ignoring case: "Undisclosed Recipients:;" matches, but a
	/// variant with extra spaces does not.
	/// </summary>
	private bool IsUndisclosedRecipients(MailAddress address)
	{
		return address.Address.Equals("undisclosed recipients:;", StringComparison.OrdinalIgnoreCase);
	}


	private System.Net.Mail.MailAddress ConvertAddress(MailAddress address)
	{
		string err = "Error converting AlsaVia MailAddress to System MailAddress.";

		try {
			// When the address is empty but the display name holds an e-mail address
			// (such as "Foo Bar <foo@bar.example>"), let System.Net.Mail.MailAddress
			// parse the display name and the address out of it.
			if (!string.IsNullOrEmpty(address.Address) == false &&
					!string.IsNullOrEmpty(address.DisplayName) &&
					address.DisplayName.Contains("@") &&
					address.DisplayName.Contains(".")) {
				return new System.Net.Mail.MailAddress(address.DisplayName);
			}
			else if (!string.IsNullOrEmpty(address.Address) && string.IsNullOrEmpty(address.DisplayName)) {
				return new System.Net.Mail.MailAddress(address.Address);
			}

			return new System.Net.Mail.MailAddress(address.Address, address.DisplayName);
		}
		catch (ArgumentNullException exc) {
			err += " Address or name is null.";
			throw new SmtpException(err, exc);
		}
		catch (FormatException exc) {
			// The extra detail depends on an exact match with the framework's English message
			// text. When it doesn't match, the generic text is kept and the inner exception is
			// still attached.
			if (exc.Message == "The specified string is not in the form required for an e-mail address.") {
				err += " Invalid address format.";
			}
			else if (exc.Message.StartsWith("An invalid character was found in the mail header")) {
				err += " Address contains invalid character.";
			}

			throw new SmtpException(err, exc);
		}
		catch (ArgumentException exc) {
			if (exc.Message.StartsWith("The parameter 'address' cannot be an empty string.")) {
				err += " Address is empty.";
			}

			throw new SmtpException(err, exc);
		}
	}


	private System.Net.Mail.MailAddress ConvertAddressAt(MailAddressCollection addresses, int index)
	{
		return ConvertAddress(addresses[index]);
	}


	/// <summary>
	/// Callers see only the library's SmtpException for framework SMTP failures. Every failure is
	/// logged before it propagates.
	/// </summary>
	internal void Send()
	{
		try {
			Log(LogLevel.Info, "Info", "Sending via via SmtpDeliveryEngine.SystemSmtpClient.");
			Send(_message);
		}
		catch (SmtpFailedRecipientException exc) {
			// Each failed recipient, or the single one, is wrapped in a rejected list, so callers read
			// it the same way as other rejections.
			SmtpFailedRecipientsException multiple = exc as SmtpFailedRecipientsException;
			// SmtpFailedRecipientsException derives from SmtpFailedRecipientException, so this one
			// catch handles both. Example: three refused recipients give an array of three
			// SmtpRejectedRecipient entries; a single refusal gives one.
			SmtpFailedRecipientException[] failures = multiple != null ? multiple.InnerExceptions : new SmtpFailedRecipientException[] { exc };
			SmtpRejectedRecipient[] rejectedrecipients = new SmtpRejectedRecipient[failures.Length];
			for (int i = 0; i < failures.Length; i++) {
				rejectedrecipients[i] = new SmtpRejectedRecipient(failures[i].FailedRecipient, failures[i]);
			}
			SmtpException nexc = new SmtpException("One or more recipients rejected. Call SmtpException.GetRejectedRecipients() to get a collection of rejected email addresses.", SmtpExceptionStatus.OperationFailure, rejectedrecipients);
			LogException(nexc);
			throw nexc;
		}
		catch (System.Net.Mail.SmtpException exc) {
			SmtpException nexc = ConvertException(exc);
			LogException(nexc);
			throw nexc;
		}
		catch (Exception exc) {
			LogException(exc);
			throw;
		}
	}


	/// <summary>
	/// Creates a new framework client for every send. Unsupported settings are rejected with
	/// ArgumentException before client.Send is reached.
	/// </summary>
	private void Send(MailMessage message)
	{
		SmtpClient client = null;

		try {
			client = new SmtpClient();

			if (_configuration.DeliveryMethod == AlsaVia.Net.SmtpDeliveryMethod.Smtp) {
				client.Host = _configuration.ServerName;
				client.Port = _configuration.ServerPort;

				// These three mechanisms throw. Auto, Plain, Login, Ntlm and OAuth20 are not
				// mapped at all; the framework client negotiates on its own with the credentials
				// set below.
				if (_configuration.AuthenticationMethod == SmtpAuthentication.GssApi) {
					throw new ArgumentException("System.Net.SmtpClient does not support GssApi authentication.");
				}
				else if (_configuration.AuthenticationMethod == SmtpAuthentication.CramMD5) {
					throw new ArgumentException("System.Net.SmtpClient does not support CramMD5 authentication.");
				}
				else if (_configuration.AuthenticationMethod == SmtpAuthentication.DigestMD5) {
					throw new ArgumentException("System.Net.SmtpClient does not support DigestMD5 authentication.");
				}


				if (_configuration.ClientCertificate != null) {
					foreach (Certificate certificate in _configuration.ClientCertificate) {
						// Each library certificate is converted by an explicit cast to
						// X509Certificate2 before it is added.
						X509Certificate cert = (X509Certificate2)certificate;
						client.ClientCertificates.Add(cert);
					}
				}

				// The framework client only upgrades a connection with STARTTLS, so Implicit is
				// refused. Explicit, and its alias Secure, turn on EnableSsl.
				if (_configuration.Security == SmtpSecurity.Implicit) {
					throw new ArgumentException("System.Net.SmtpClient does not support implicit SmtpSecurity.");
				}
				else if (_configuration.Security != SmtpSecurity.Unsecure) {
					client.EnableSsl = true;
				}

				// Default credentials take precedence. Otherwise credentials are set only for a
				// non-empty user name with a non-null password, so an empty password is still
				// sent. An empty user name leaves the client without credentials.
				if (_configuration.UseDefaultCredentials == true) {
					client.UseDefaultCredentials = true;
				}
				else if (_configuration.UserName != null && _configuration.UserName.Length > 0 && _configuration.Password != null) {
					client.Credentials = new NetworkCredential(_configuration.UserName, _configuration.Password);
				}
			}
			else {
				// Pickup delivery writes the message to the configured folder, so the server,
				// authentication and security settings are not used.
				client.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.SpecifiedPickupDirectory;
				client.PickupDirectoryLocation = _configuration.PickupDirectoryPath;
			}

			client.Send(message);
		}
		finally {
			// Runs whether the send succeeds or throws, so no client outlives a single call.
			client.Dispose();
			client = null;
		}
	}


	private void LogException(Exception exc)
	{
		// ToString includes the exception type, message, stack trace and inner exceptions.
		Log(LogLevel.Error, "Info", exc.ToString());
	}


	/// <summary>
	/// Only the exact framework text "Failure sending mail." with a WebException inside is
	/// classified further. Its Status maps to ConnectFailure, ConnectionClosed or
	/// NameResolutionFailure. Any other case gives UnclassifiableError with the generic message.
	/// The original exception is kept as the inner exception.
	/// </summary>
	private SmtpException ConvertException(System.Net.Mail.SmtpException exc)
	{
		string message = "Failure sending via SystemSmtpClient.";
		SmtpExceptionStatus status = SmtpExceptionStatus.UnclassifiableError;

		if (exc.Message == "Failure sending mail.") {
			WebException webexception = exc.InnerException as WebException;

			if (exc.InnerException != null && webexception != null) {
				switch (webexception.Status) {
					case WebExceptionStatus.ConnectFailure:
						status = SmtpExceptionStatus.ConnectFailure;
						message = "Not connected to the server.";
						break;
					case WebExceptionStatus.ConnectionClosed:
						status = SmtpExceptionStatus.ConnectionClosed;
						message = "The server has closed the connection.";
						break;
					case WebExceptionStatus.NameResolutionFailure:
						status = SmtpExceptionStatus.NameResolutionFailure;
						message = "Unable to resolve domain.";
						break;
					default:
						status = SmtpExceptionStatus.UnclassifiableError;
						break;
				}
			}
		}

		return new SmtpException(message, exc, status);
	}


	private void Log(LogLevel logLevel, string tag, string message, params object[] args)
	{
		// Writes only when a logger is set and logLevel is at or above the logger's Level.
		if (Logger != null && Logger.Level <= logLevel) {
			string logmessage;

			// string.Format runs only when arguments are given, so braces in a message with no
			// arguments are written as they are.
			if (args == null || args.Length == 0) {
				logmessage = message;
			}
			else {
				logmessage = string.Format(message, args);
			}

			Logger.Write(logLevel, GetType(), 0, tag, logmessage);
		}
	}
}
