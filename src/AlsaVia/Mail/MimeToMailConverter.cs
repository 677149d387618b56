/*
 * Turns a library MimeMessage into a System.Net.Mail.MailMessage once, in the constructor, and
 * later sends that stored result through System.Net.Mail.SmtpClient. Conversion serializes the
 * message, reloads it as a new object and passes that copy to Smtp.PrepareMessage before copying
 * addresses, subject, priority and the remaining headers. The whole body goes into one
 * AlternateView, built from the raw content or from the encoded enveloped or signed data. Send
 * builds a fresh client from the shared SmtpConfiguration, for either SMTP or pickup-directory
 * delivery, and maps framework failures to the library's SmtpException. Failures other than
 * recipient rejections are logged through the configuration's log writer before they are rethrown.
 */
using System;

using System.IO;
using System.Security.Cryptography.X509Certificates;
using AlsaVia.Mime;
using AlsaVia.Mime.Headers;
using AlsaVia.Net;
using AlsaVia.Security;
using AlsaVia.Threading;
using SNM = System.Net.Mail;

namespace AlsaVia.Mail
{
	/// <summary>
	/// Each instance holds one converted message. Because the constructor converts right away,
	/// conversion errors surface at construction, and Send is only reachable on an instance whose
	/// conversion succeeded.
	/// </summary>
	internal class MimeToMailConverter
	{
		/// <summary>
		/// Supplies the fallback From address, the server, authentication and SSL settings, the
		/// pickup path and the log writer, for both conversion and sending.
		/// </summary>
		private SmtpConfiguration configuration;
		/// <summary>
		/// Built once in the constructor and handed unchanged to SendMessage on every Send call.
		/// </summary>
		private SNM.MailMessage convertedMessage;
		internal MimeToMailConverter(SmtpConfiguration configuration, MimeMessage mimeMessage)
		{
			this.configuration = configuration;
			// The configuration must be assigned first, because conversion reads
			// configuration.From and logs through Logger.
			this.convertedMessage = ConvertMessage(mimeMessage);
		}
		/// <summary>
		/// May be null, in which case Log writes nothing.
		/// </summary>
		private IVerboseLogger Logger
		{
			get
			{
				return this.configuration.LogWriter;
			}
		}
		/// <summary>
		/// Logs any conversion failure once, then rethrows it with a bare throw so the original
		/// stack trace is kept.
		/// </summary>
		private SNM.MailMessage ConvertMessage(MimeMessage mimeMessage)
		{
			try
			{
				return this.ConvertCore(mimeMessage);
			}
			catch (Exception exception)
			{
				this.LogException(exception);
				throw;
			}
		}
		private SNM.MailMessage ConvertCore(MimeMessage mimeMessage)
		{
			this.Log(LogLevel.Info, "Info", "Converting to System.Net.Mail.MailMessage.", new object[0]);
			// Reloading from the serialized stream produces a separate MimeMessage, so
			// Smtp.PrepareMessage receives that copy rather than the caller's instance.
			Stream mimeStream = mimeMessage.ToStream();
			MimeMessage message = new MimeMessage();
			// Options are set before Load so that they apply while the stream is parsed.
			message.Options = MimeOptions.BareLineFeed;
			message.Load(mimeStream);
			Smtp.PrepareMessage(message);
			var mailMessage = new SNM.MailMessage();
			this.Log(LogLevel.Verbose, "Info", "Converting message headers.", new object[0]);
			// Zero From addresses require a configured fallback, more than one address is
			// rejected, and exactly one is converted. For example, an empty From with
			// configuration.From set uses the configured value.
			if (message.From.Count == 0 && string.IsNullOrEmpty(this.configuration.From))
			{
				throw new SmtpException("From must be specified when sending via SmtpDeliveryEngine.SystemSmtpClient.");
			}
			if (message.From.Count > 1)
			{
				throw new SmtpException("From can be only one address when sending via SmtpDeliveryEngine.SystemSmtpClient.");
			}
			if (message.From.Count == 1)
			{
				mailMessage.From = this.ConvertAddressAt(message.From, 0);
			}
			else
			{
				mailMessage.From = new SNM.MailAddress(this.configuration.From);
			}
			// Each address list is copied in order. Entries that IsUndisclosedRecipients matches
			// are skipped without being converted, so they cannot raise address errors.
			for (int i = 0; i < message.To.Count; i++)
			{
				if (!this.IsUndisclosedRecipients(message.To[i]))
				{
					mailMessage.To.Add(this.ConvertAddressAt(message.To, i));
				}
			}
			for (int i = 0; i < message.Cc.Count; i++)
			{
				if (!this.IsUndisclosedRecipients(message.Cc[i]))
				{
					mailMessage.CC.Add(this.ConvertAddressAt(message.Cc, i));
				}
			}
			for (int i = 0; i < message.Bcc.Count; i++)
			{
				if (!this.IsUndisclosedRecipients(message.Bcc[i]))
				{
					mailMessage.Bcc.Add(this.ConvertAddressAt(message.Bcc, i));
				}
			}
			for (int i = 0; i < message.ReplyTo.Count; i++)
			{
				if (!this.IsUndisclosedRecipients(message.ReplyTo[i]))
				{
					mailMessage.ReplyToList.Add(this.ConvertAddressAt(message.ReplyTo, i));
				}
			}
			// Sender and Subject are copied only when present; otherwise the MailMessage defaults
			// stay in place.
			if (message.Sender != null)
			{
				mailMessage.Sender = this.ConvertAddress(message.Sender);
			}
			if (message.Subject != null)
			{
				mailMessage.Subject = message.Subject;
			}
			// Priority values other than these three leave MailPriority at its framework default.
			MimePriority priority = message.Priority;
			switch (priority)
			{
			case MimePriority.Low:
				mailMessage.Priority = SNM.MailPriority.Low;
				break;
			case MimePriority.Normal:
				mailMessage.Priority = SNM.MailPriority.Normal;
				break;
			case MimePriority.High:
				mailMessage.Priority = SNM.MailPriority.High;
				break;
			}
			// Copies the remaining headers verbatim through their raw value. The listed names are
			// skipped case-insensitively; they cover the address, subject, priority, date,
			// MIME-version and content headers. Names rejected by IsValidHeaderName and headers
			// with an empty name or raw value are also skipped.
			foreach (MimeHeader header in message.Headers)
			{
				if (!header.Name.Equals("from", StringComparison.OrdinalIgnoreCase) && !header.Name.Equals("to", StringComparison.OrdinalIgnoreCase) && !header.Name.Equals("cc", StringComparison.OrdinalIgnoreCase) && !header.Name.Equals("bcc", StringComparison.OrdinalIgnoreCase) && !header.Name.Equals("content-type", StringComparison.OrdinalIgnoreCase) && !header.Name.Equals("content-transfer-encoding", StringComparison.OrdinalIgnoreCase) && !header.Name.Equals("date", StringComparison.OrdinalIgnoreCase) && !header.Name.Equals("mime-version", StringComparison.OrdinalIgnoreCase) && !header.Name.Equals("importance", StringComparison.OrdinalIgnoreCase) && !header.Name.Equals("reply-to", StringComparison.OrdinalIgnoreCase) && !header.Name.Equals("sender", StringComparison.OrdinalIgnoreCase) && !header.Name.Equals("subject", StringComparison.OrdinalIgnoreCase) && !header.Name.Equals("x-priority", StringComparison.OrdinalIgnoreCase) && !header.Name.Equals("priority", StringComparison.OrdinalIgnoreCase) && MailHeaderUtilities.IsValidHeaderName(header.Name, false) && !string.IsNullOrEmpty(header.Name) && !string.IsNullOrEmpty(header.Raw))
				{
					mailMessage.Headers.Add(header.Name, header.Raw);
				}
			}
			this.Log(LogLevel.Verbose, "Info", "Converting the message.", new object[0]);
			SNM.AlternateView alternateView;
			// A single-part message uses its content stream with its own Content-type, or
			// text/plain when that header is absent. Enveloped and signed messages use their
			// encoded content-info bytes. Any other kind throws InvalidOperationException.
			if (message.Kind == MimeEntityKind.SinglePart)
			{
				Stream contentStream = message.GetContentStream();
				if (message.Headers["Content-type"] != null)
				{
					alternateView = new SNM.AlternateView(contentStream, message.Headers["Content-type"].Raw);
				}
				else
				{
					alternateView = new SNM.AlternateView(contentStream, "text/plain");
				}
			}
			else
			{
				if (message.Kind == MimeEntityKind.EnvelopedData)
				{
					// These branches read the Content-type header directly, so they expect it to
					// be present.
					alternateView = new SNM.AlternateView(new MemoryStream(message.EnvelopedContentInfo.Encode()), message.Headers["Content-type"].Raw);
				}
				else
				{
					if (message.Kind == MimeEntityKind.SignedData)
					{
						alternateView = new SNM.AlternateView(new MemoryStream(message.SignedContentInfo.Encode()), message.Headers["Content-type"].Raw);
					}
					else
					{
						throw new InvalidOperationException("Unexpected message kind.");
					}
				}
			}
			// Copies the transfer encoding onto the view before the view is attached to the
			// MailMessage.
			alternateView.TransferEncoding = message.TransferEncoding;
			mailMessage.AlternateViews.Add(alternateView);
			return mailMessage;
		}
		/// <summary>
		/// Compares the whole address, ignoring case, against the literal group placeholder; a
		/// partial match does not count.
		/// </summary>
		private bool IsUndisclosedRecipients(MailAddress address)
		{
			return address.Address.Equals("undisclosed recipients:;", StringComparison.OrdinalIgnoreCase);
		}
		/// <summary>
		/// An empty address with a display name containing both "@" and "." uses the display name
		/// as the address. An address with no display name uses the one-argument constructor. Every
		/// other case passes both values.
		/// </summary>
		private SNM.MailAddress ConvertAddress(MailAddress address)
		{
			string text = "Error converting AlsaVia MailAddress to System MailAddress.";
			SNM.MailAddress result;
			try
			{
				if (string.IsNullOrEmpty(address.Address) && !string.IsNullOrEmpty(address.DisplayName) && address.DisplayName.Contains("@") && address.DisplayName.Contains("."))
				{
					result = new SNM.MailAddress(address.DisplayName);
				}
				else
				{
					if (!string.IsNullOrEmpty(address.Address) && string.IsNullOrEmpty(address.DisplayName))
					{
						result = new SNM.MailAddress(address.Address);
					}
					else
					{
						result = new SNM.MailAddress(address.Address, address.DisplayName);
					}
				}
			}
			catch (ArgumentNullException innerException)
			{
				text += " Address or name is null.";
				throw new SmtpException(text, innerException);
			}
			catch (FormatException ex)
			{
				// The extra reason is chosen by matching the framework's English message text; any
				// other wording leaves only the base text.
				if (ex.Message == "The specified string is not in the form required for an e-mail address.")
				{
					text += " Invalid address format.";
				}
				else
				{
					if (ex.Message.StartsWith("An invalid character was found in the mail header"))
					{
						text += " Address contains invalid character.";
					}
				}
				throw new SmtpException(text, ex);
			}
			catch (ArgumentException ex)
			{
				if (ex.Message.StartsWith("The parameter 'address' cannot be an empty string."))
				{
					text += " Address is empty.";
				}
				throw new SmtpException(text, ex);
			}
			return result;
		}
		private SNM.MailAddress ConvertAddressAt(MailAddressCollection addresses, int index)
		{
			return this.ConvertAddress(addresses[index]);
		}
		/// <summary>
		/// A recipient rejection becomes an OperationFailure SmtpException that carries the
		/// rejected addresses and is not logged. Other framework SmtpExceptions are mapped by
		/// ConvertException and logged, and any other exception is logged and rethrown unchanged.
		/// </summary>
		internal void Send()
		{
			try
			{
				this.Log(LogLevel.Info, "Info", "Sending via SmtpDeliveryEngine.SystemSmtpClient.", new object[0]);
				this.SendMessage(this.convertedMessage);
			}
			catch (SNM.SmtpFailedRecipientException ex)
			{
				// The framework reports several failed recipients through its multi-recipient
				// subclass, so each of its inner failures becomes one entry in the rejected list.
				SNM.SmtpFailedRecipientsException multiple = ex as SNM.SmtpFailedRecipientsException;
				// Falls back to the caught exception when it reports a single recipient or its
				// inner array is empty. For example, three inner failures produce three rejected
				// entries.
				SNM.SmtpFailedRecipientException[] failures = (multiple != null && multiple.InnerExceptions != null && multiple.InnerExceptions.Length > 0) ? multiple.InnerExceptions : new SNM.SmtpFailedRecipientException[] { ex };
				SmtpRejectedRecipient[] rejected = new SmtpRejectedRecipient[failures.Length];
				for (int i = 0; i < failures.Length; i++)
				{
					rejected[i] = new SmtpRejectedRecipient(failures[i].FailedRecipient, failures[i]);
				}
				throw new SmtpException("One or more recipients rejected. Call SmtpException.GetRejectedRecipients() to get a collection of rejected email addresses.", SmtpExceptionStatus.OperationFailure, rejected);
			}
			catch (SNM.SmtpException smtpException)
			{
				SmtpException converted = this.ConvertException(smtpException);
				this.LogException(converted);
				throw converted;
			}
			catch (Exception exception)
			{
				this.LogException(exception);
				throw;
			}
		}
		/// <summary>
		/// Creates a new client for each send and disposes it in finally.
		/// </summary>
		private void SendMessage(SNM.MailMessage mailMessage)
		{
			SNM.SmtpClient smtpClient = null;
			try
			{
				smtpClient = new SNM.SmtpClient();
				// For SMTP delivery, GssApi, CramMD5 and DigestMD5 authentication and implicit SSL
				// throw ArgumentException before any connection is made. Other authentication
				// values are not mapped onto the client here.
				if (this.configuration.DeliveryMethod == SmtpDeliveryMethod.Smtp)
				{
					smtpClient.Host = this.configuration.ServerName;
					smtpClient.Port = this.configuration.ServerPort;
					if (this.configuration.AuthenticationMethod == SmtpAuthentication.GssApi)
					{
						throw new ArgumentException("System.Net.SmtpClient does not support GssApi authentication.");
					}
					if (this.configuration.AuthenticationMethod == SmtpAuthentication.CramMD5)
					{
						throw new ArgumentException("System.Net.SmtpClient does not support CramMD5 authentication.");
					}
					if (this.configuration.AuthenticationMethod == SmtpAuthentication.DigestMD5)
					{
						throw new ArgumentException("System.Net.SmtpClient does not support DigestMD5 authentication.");
					}
					if (this.configuration.ClientCertificate != null)
					{
						foreach (SysCertificate current in this.configuration.ClientCertificate)
						{
							// Each configured certificate is added through an explicit cast to
							// X509Certificate2.
							smtpClient.ClientCertificates.Add((X509Certificate2)current);
						}
					}
					if (this.configuration.SslMode == SslMode.Implicit)
					{
						throw new ArgumentException("System.Net.SmtpClient does not support implicit SmtpSecurity.");
					}
					// Any SslMode other than None turns on EnableSsl, because Implicit has already
					// thrown by this point.
					if (this.configuration.SslMode != SslMode.None)
					{
						smtpClient.EnableSsl = true;
					}
					// Default credentials take precedence. Otherwise a NetworkCredential is set
					// only for a non-empty user name and a non-null password, so an empty password
					// is still sent.
					if (this.configuration.UseDefaultCredentials)
					{
						smtpClient.UseDefaultCredentials = true;
					}
					else
					{
						if (this.configuration.UserName != null && this.configuration.UserName.Length > 0 && this.configuration.Password != null)
						{
							smtpClient.Credentials = new System.Net.NetworkCredential(this.configuration.UserName, this.configuration.Password);
						}
					}
				}
				else
				{
					// Any delivery method other than Smtp writes the message to the configured
					// pickup directory with SSL off. Host, port, credentials and the
					// authentication checks are all skipped.
					smtpClient.DeliveryMethod = SNM.SmtpDeliveryMethod.SpecifiedPickupDirectory;
					smtpClient.PickupDirectoryLocation = this.configuration.PickupDirectoryPath;
					smtpClient.EnableSsl = false;
				}
				smtpClient.Send(mailMessage);
			}
			finally
			{
				smtpClient.Dispose();
				smtpClient = null;
			}
		}
		private void LogException(Exception exception)
		{
			this.Log(LogLevel.Error, "Info", exception.ToString(), new object[0]);
		}
		/// <summary>
		/// Only the generic "Failure sending mail." message with an inner WebException is
		/// classified. For example, a NameResolutionFailure status yields NameResolutionFailure
		/// with "Unable to resolve domain.", while unlisted statuses stay UnclassifiableError with
		/// the default text.
		/// </summary>
		private SmtpException ConvertException(System.Net.Mail.SmtpException smtpException)
		{
			string text = "Failure sending via SystemSmtpClient.";
			SmtpExceptionStatus smtpExceptionStatus = SmtpExceptionStatus.UnclassifiableError;
			if (smtpException.Message == "Failure sending mail.")
			{
				System.Net.WebException ex = smtpException.InnerException as System.Net.WebException;
				if (smtpException.InnerException != null && ex != null)
				{
					switch (ex.Status)
					{
					case System.Net.WebExceptionStatus.ConnectFailure:
						smtpExceptionStatus = SmtpExceptionStatus.ConnectFailure;
						text = "Not connected to the server.";
						break;
					case System.Net.WebExceptionStatus.NameResolutionFailure:
						smtpExceptionStatus = SmtpExceptionStatus.NameResolutionFailure;
						text = "Unable to resolve domain.";
						break;
					case System.Net.WebExceptionStatus.ConnectionClosed:
						smtpExceptionStatus = SmtpExceptionStatus.ConnectionClosed;
						text = "The server has closed the connection.";
						break;
					default:
						smtpExceptionStatus = SmtpExceptionStatus.UnclassifiableError;
						break;
					}
				}
			}
			return new SmtpException(text, smtpException, smtpExceptionStatus);
		}
		/// <summary>
		/// Writes only when a logger exists and its Level is at or below the requested level.
		/// String.Format runs only when arguments are supplied, so exception text containing braces
		/// is written literally instead of failing to format.
		/// </summary>
		private void Log(LogLevel level, string area, string message, params object[] args)
		{
			if (this.Logger != null && this.Logger.Level <= level)
			{
				string arg;
				if (args != null && args.Length > 0)
				{
					arg = string.Format(message, args);
				}
				else
				{
					arg = message;
				}
				this.Logger.Write(level, base.GetType(), 0, area, arg);
			}
		}
	}
}
