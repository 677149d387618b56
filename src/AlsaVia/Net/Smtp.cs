using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using AlsaVia.Mail;
using AlsaVia.Mime;
using AlsaVia.Mime.Headers;
using AlsaVia.Security.Cryptography;

namespace AlsaVia.Net
{
	/// <summary>
	/// SMTP client: connects (plain, implicit TLS or STARTTLS), introduces itself with EHLO,
	/// logs in and sends messages; its static methods deliver through a server, into a pickup
	/// folder, or straight to each recipient domain's mail exchanger.
	/// </summary>
	public partial class Smtp : IDisposable, IVerboseLoggerOwner, ISmtpTransport, ISslSettingsHost
	{
		public const int DefaultPort = 25;
		public const int DefaultImplicitSslPort = 465;

		private static int lastObjectId;
		private readonly int objectId;
		private SmtpConnection connection;
		private SmtpState state;
		private bool disposed;
		private bool authenticated;
		private long deadline = long.MaxValue;
		private int timeout = 60000;
		private Encoding encoding = Encoding.UTF8;
		private IVerboseLogger logWriter;
		private NetProxy proxy = new NetProxy();
		private SslSettings sslSettings = new SslSettings();
		private string serverName;
		private string clientDomain;
		private SmtpExtensions supportedExtensions;
		private SmtpExtensions enabledExtensions = SmtpExtensions.All;
		private readonly List<string> authMechanisms = new List<string>();
		private long maxMessageSize;

		public event SmtpResponseReadEventHandler ResponseRead;
		public event SmtpCommandSentEventHandler CommandSent;
		public event SmtpRejectedRecipientEventHandler RejectedRecipient;
		public event SmtpStateChangedEventHandler StateChanged;
		public event SmtpTransferProgressEventHandler TransferProgress;
		public event EventHandler<SslCertificateValidationEventArgs> ValidatingCertificate;

		public Smtp()
		{
			this.objectId = System.Threading.Interlocked.Increment(ref lastObjectId);
		}

		/// <summary>In milliseconds; how long a reply (or the connect) may take.</summary>
		public int Timeout
		{
			get { return this.timeout; }
			set
			{
				if (value < 1)
				{
					throw ArgumentErrors.ArgumentOutOfRange("value", value, "Timeout must be positive.");
				}
				this.timeout = value;
			}
		}

		public Encoding Encoding
		{
			get { return this.encoding; }
			set { this.encoding = value ?? Encoding.UTF8; }
		}

		public IVerboseLogger LogWriter
		{
			get { return this.logWriter; }
			set { this.logWriter = value; }
		}

		/// <summary>The proxy the connection goes through (none by default).</summary>
		public NetProxy Proxy
		{
			get { return this.proxy; }
			set { this.proxy = value ?? new NetProxy(); }
		}

		public SslSettings SslSettings
		{
			get { return this.sslSettings; }
		}

		public SmtpState State
		{
			get { return this.state; }
		}

		public bool IsConnected
		{
			get { return this.connection != null; }
		}

		public bool IsAuthenticated
		{
			get { return this.authenticated; }
		}

		public bool IsSecured
		{
			get { return this.connection != null && this.connection.SecureSocket != null; }
		}

		bool ISmtpTransport.IsSecure
		{
			get { return this.IsSecured; }
		}

		public TlsSocket TlsSocket
		{
			get { return this.connection == null ? null : this.connection.SecureSocket; }
		}

		/// <summary>The name sent with EHLO; this machine's host name by default.</summary>
		public string ClientDomain
		{
			get { return this.clientDomain ?? System.Net.Dns.GetHostName(); }
			set { this.clientDomain = value; }
		}

		/// <summary>The extensions the server announced in its EHLO reply.</summary>
		public SmtpExtensions SupportedExtensions
		{
			get { return this.supportedExtensions; }
		}

		/// <summary>The extensions the client may use when the server offers them.</summary>
		public SmtpExtensions EnabledExtensions
		{
			get { return this.enabledExtensions; }
			set { this.enabledExtensions = value; }
		}

		/// <summary>The size limit the server announced with SIZE; 0 when none.</summary>
		public long MaxMailSize
		{
			get { return this.maxMessageSize; }
		}

		public SmtpOptions Options { get; set; }

		/// <summary>When the server offers DSN: the NOTIFY conditions sent with each recipient.</summary>
		public DeliveryStatusNotificationConditions DeliveryStatusNotificationConditions { get; set; }

		/// <summary>When the server offers DSN: what a notification returns of the message (RET).</summary>
		public DeliveryStatusNotificationOriginalMessageMethod DeliveryStatusNotificationOriginalMessageMethod { get; set; }

		internal int ObjectId
		{
			get { return this.objectId; }
		}

		bool ISslSettingsHost.HasValidatingCertificateHandler
		{
			get { return this.ValidatingCertificate != null; }
		}

		void ISslSettingsHost.OnValidatingCertificate(SslCertificateValidationEventArgs e)
		{
			this.ValidateCertificate(e);
		}

		public void ValidateCertificate(SslCertificateValidationEventArgs e)
		{
			EventHandler<SslCertificateValidationEventArgs> handler = this.ValidatingCertificate;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		public void Connect(string serverName)
		{
			this.Connect(serverName, DefaultPort, SslMode.None);
		}

		public void Connect(string serverName, int serverPort)
		{
			this.Connect(serverName, serverPort, SslMode.None);
		}

		/// <summary>
		/// Connects, reads the greeting and sends EHLO; with Implicit TLS starts at once, with
		/// Explicit upgrades by STARTTLS after EHLO.
		/// </summary>
		public void Connect(string serverName, int serverPort, SslMode security)
		{
			if (serverName == null)
			{
				throw new ArgumentNullException("serverName");
			}
			if (!ProxySocket.IsValidHost(serverName))
			{
				throw new ArgumentException("Hostname is invalid.", "serverName");
			}
			if (serverPort < 1 || serverPort > 65535)
			{
				throw ArgumentErrors.ArgumentOutOfRange("serverPort", serverPort, "Port is out of range of valid values.");
			}
			try
			{
				CheckLicense();
			}
			catch (SmtpException exception)
			{
				this.WriteLog(LogLevel.Info, ProtocolTags.InfoTag, exception.Message);
				throw;
			}
			this.ConnectInternal(serverName, serverPort, security);
		}

		/// <summary>The licence check every entry point that reaches a server runs first.</summary>
		private static void CheckLicense()
		{
			try
			{
				if (!LicenseKeyProvider.SetLicenseKeyFromLocation())
				{
					throw new SmtpException("This SMTP component is not licensed.");
				}
			}
			catch (LicenseException exception)
			{
				throw new SmtpException(exception.Message, exception);
			}
		}

		internal void ConnectInternal(string serverName, int serverPort, SslMode security)
		{
			this.EnsureNotDisposed();
			if (this.connection != null)
			{
				throw new InvalidOperationException(SmtpErrorMessages.AlreadyConnectedMessage);
			}
			this.WriteLog(LogLevel.Info, ProtocolTags.InfoTag, "Connecting to {0}:{1}.", serverName, serverPort);
			this.SetState(SmtpState.Connecting);
			this.serverName = serverName;
			this.authenticated = false;
			try
			{
				this.deadline = Environment.TickCount64 + this.timeout;
				try
				{
					this.connection = new SmtpConnection(this, this.proxy, serverName, serverPort);
				}
				catch (SocketException exception)
				{
					throw new SmtpException(exception.Message, exception, SmtpExceptionStatus.ConnectFailure);
				}
				if (security == SslMode.Implicit)
				{
					this.connection.UpgradeToTls(this.CreateTlsParameters(null));
				}
				SmtpResponse greeting = this.ReadResponse();
				if (greeting.Code != 220)
				{
					throw new SmtpException(greeting);
				}
				this.Ehlo();
				if (security == SslMode.Explicit)
				{
					this.SecureInternal(null);
				}
				this.SetState(SmtpState.Ready);
			}
			catch
			{
				this.CloseConnection();
				throw;
			}
		}

		/// <summary>Sends EHLO (HELO when the server refuses it) and reads the extensions offered.</summary>
		public void Ehlo()
		{
			this.EnsureConnected();
			string name = this.ClientDomain;
			this.supportedExtensions = 0;
			this.authMechanisms.Clear();
			this.maxMessageSize = 0;
			SmtpResponse response = this.Command("EHLO " + name);
			if (response.Code >= 500)
			{
				response = this.Command("HELO " + name);
			}
			if (response.Code != 250)
			{
				throw new SmtpException(response);
			}
			string[] lines = response.Description.Split('\n');
			for (int i = 1; i < lines.Length; i++)
			{
				this.AddExtension(lines[i].Trim());
			}
			this.SetState(SmtpState.Ready);
		}

		private void AddExtension(string line)
		{
			string[] words = line.Split(new char[] { ' ', '=' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return;
			}
			switch (words[0].ToUpperInvariant())
			{
			case "PIPELINING": this.supportedExtensions |= SmtpExtensions.Pipelining; break;
			case "CHUNKING": this.supportedExtensions |= SmtpExtensions.Chunking; break;
			case "BINARYMIME": this.supportedExtensions |= SmtpExtensions.BinaryMime; break;
			case "8BITMIME": this.supportedExtensions |= SmtpExtensions.EightBitMime; break;
			case "ENHANCEDSTATUSCODES": this.supportedExtensions |= SmtpExtensions.EnhancedStatusCodes; break;
			case "DSN": this.supportedExtensions |= SmtpExtensions.DeliveryStatusNotifications; break;
			case "ETRN": this.supportedExtensions |= SmtpExtensions.EnhancedTurn; break;
			case "STARTTLS": this.supportedExtensions |= SmtpExtensions.ExplicitSecurity; break;
			case "SIZE":
				this.supportedExtensions |= SmtpExtensions.MessageSizeDeclaration;
				if (words.Length > 1)
				{
					long.TryParse(words[1], NumberStyles.None, CultureInfo.InvariantCulture, out this.maxMessageSize);
				}
				break;
			case "AUTH":
				for (int i = 1; i < words.Length; i++)
				{
					string mechanism = words[i].ToUpperInvariant();
					if (!this.authMechanisms.Contains(mechanism))
					{
						this.authMechanisms.Add(mechanism);
					}
				}
				break;
			}
		}

		private bool Offers(SmtpExtensions extension)
		{
			return (this.supportedExtensions & this.enabledExtensions & extension) != 0;
		}

		/// <summary>Upgrades the connection with STARTTLS and sends EHLO again.</summary>
		public void Secure()
		{
			this.Secure(null);
		}

		public void Secure(TlsParameters parameters)
		{
			this.EnsureConnected();
			if (this.IsSecured)
			{
				throw new InvalidOperationException("The connection is already secured.");
			}
			this.SecureInternal(parameters);
		}

		private void SecureInternal(TlsParameters parameters)
		{
			if ((this.supportedExtensions & SmtpExtensions.ExplicitSecurity) == 0)
			{
				throw new SmtpException(SmtpErrorMessages.ExplicitTlsNotSupportedMessage, SmtpExceptionStatus.ProtocolError);
			}
			if ((this.enabledExtensions & SmtpExtensions.ExplicitSecurity) == 0)
			{
				throw new SmtpException(SmtpErrorMessages.ExplicitTlsDisabledMessage, SmtpExceptionStatus.ProtocolError);
			}
			SmtpResponse response = this.Command("STARTTLS");
			if (response.Code != 220)
			{
				throw new SmtpException(response);
			}
			this.connection.UpgradeToTls(this.CreateTlsParameters(parameters));
			this.authenticated = false;
			this.Ehlo();
		}

		/// <summary>
		/// The TLS parameters from SslSettings (or the ones given); the server certificate goes
		/// through SslSettings, the ValidatingCertificate event and the given verifier.
		/// </summary>
		private TlsParameters CreateTlsParameters(TlsParameters given)
		{
			TlsParameters parameters = given == null ? new TlsParameters() : given.Clone();
			if (given == null)
			{
				parameters.CommonName = this.sslSettings.SslServerName ?? this.serverName;
				parameters.Version = this.sslSettings.SslAllowedVersions;
				parameters.AllowedSuites = this.sslSettings.SslAllowedSuites;
			}
			parameters.CertificateVerifier = new CertificateValidatorAdapter(this, given == null ? null : given.CertificateVerifier);
			return parameters;
		}

		/// <summary>The authentication methods the server offers that this client can use.</summary>
		public SmtpAuthentication[] GetSupportedAuthenticationMethods()
		{
			List<SmtpAuthentication> methods = new List<SmtpAuthentication>();
			foreach (SmtpAuthentication method in new SmtpAuthentication[] { SmtpAuthentication.CramMD5, SmtpAuthentication.DigestMD5, SmtpAuthentication.Plain, SmtpAuthentication.Login, SmtpAuthentication.OAuth20 })
			{
				if (this.authMechanisms.Contains(MechanismName(method)))
				{
					methods.Add(method);
				}
			}
			return methods.ToArray();
		}

		private static string MechanismName(SmtpAuthentication method)
		{
			switch (method)
			{
			case SmtpAuthentication.Plain: return "PLAIN";
			case SmtpAuthentication.Login: return "LOGIN";
			case SmtpAuthentication.CramMD5: return "CRAM-MD5";
			case SmtpAuthentication.DigestMD5: return "DIGEST-MD5";
			case SmtpAuthentication.Ntlm: return "NTLM";
			case SmtpAuthentication.GssApi: return "GSSAPI";
			case SmtpAuthentication.OAuth20: return "XOAUTH2";
			}
			return null;
		}

		public void Login(string userName, string password)
		{
			this.Login(userName, password, SmtpAuthentication.Auto);
		}

		/// <summary>
		/// Logs in with the method given, or with Auto the first of CRAM-MD5, DIGEST-MD5, PLAIN
		/// and LOGIN the server offers. For OAuth20 the password is the access token.
		/// </summary>
		public void Login(string userName, string password, SmtpAuthentication method)
		{
			this.EnsureConnected();
			if (this.authenticated)
			{
				throw new InvalidOperationException(SmtpErrorMessages.AlreadyAuthenticatedMessage);
			}
			if (method == SmtpAuthentication.OAuth20)
			{
				if (string.IsNullOrEmpty(password))
				{
					throw new ArgumentException(string.Format(SmtpErrorMessages.TokenRequiredMessage, method));
				}
			}
			else if (userName == null || password == null)
			{
				throw new ArgumentException(string.Format(SmtpErrorMessages.CredentialsRequiredMessage, method));
			}
			if (method == SmtpAuthentication.Auto)
			{
				SmtpAuthentication[] offered = this.GetSupportedAuthenticationMethods();
				if (offered.Length == 0 || offered[0] == SmtpAuthentication.OAuth20)
				{
					throw new SmtpException(SmtpErrorMessages.NoAuthMethodAcceptedMessage, SmtpExceptionStatus.OperationFailure);
				}
				method = offered[0];
			}
			else if (MechanismName(method) == null)
			{
				throw new ArgumentException(SmtpErrorMessages.UnknownAuthMethodMessage, "method");
			}
			else if (!this.authMechanisms.Contains(MechanismName(method)))
			{
				throw new SmtpException(string.Format(SmtpErrorMessages.UnsupportedAuthMethodMessage, method), SmtpExceptionStatus.OperationFailure);
			}
			this.WriteLog(LogLevel.Info, ProtocolTags.InfoTag, "Authenticating as '{0}' using {1}.", userName, MechanismName(method));
			SmtpResponse response;
			switch (method)
			{
			case SmtpAuthentication.Plain:
				response = this.Command("AUTH PLAIN " + Base64("\0" + userName + "\0" + password), "AUTH PLAIN ***");
				break;
			case SmtpAuthentication.Login:
				response = this.Expect334(this.Command("AUTH LOGIN"));
				response = this.Expect334(this.Command(Base64(userName), "***"));
				response = this.Command(Base64(password), "***");
				break;
			case SmtpAuthentication.CramMD5:
				response = this.Expect334(this.Command("AUTH CRAM-MD5"));
				byte[] challenge = Convert.FromBase64String(response.Description.Trim());
				byte[] digest = new HmacMd5(this.encoding.GetBytes(password)).ComputeHash(challenge);
				response = this.Command(Base64(userName + " " + Hex(digest)), "***");
				break;
			case SmtpAuthentication.DigestMD5:
				response = this.AuthDigestMD5(userName, password);
				break;
			case SmtpAuthentication.OAuth20:
				response = this.Command("AUTH XOAUTH2 " + Base64("user=" + userName + "\u0001auth=Bearer " + password + "\u0001\u0001"), "AUTH XOAUTH2 ***");
				if (response.Code == 334)
				{
					// The server sends its error details as a challenge; an empty line ends the exchange.
					response = this.Command("", "");
				}
				break;
			default:
				throw new SmtpException(string.Format(SmtpErrorMessages.UnsupportedAuthMethodMessage, method), SmtpExceptionStatus.OperationFailure);
			}
			if (response.Code != 235)
			{
				throw new SmtpException(response);
			}
			this.authenticated = true;
		}

		/// <summary>DIGEST-MD5 (RFC 2831) with qop "auth"; the server's rspauth is checked.</summary>
		private SmtpResponse AuthDigestMD5(string userName, string password)
		{
			SmtpResponse response = this.Expect334(this.Command("AUTH DIGEST-MD5"));
			Dictionary<string, string> challenge = ParseDigestChallenge(Encoding.UTF8.GetString(Convert.FromBase64String(response.Description.Trim())));
			string realm, nonce;
			challenge.TryGetValue("realm", out realm);
			if (!challenge.TryGetValue("nonce", out nonce))
			{
				throw new SmtpException(SmtpErrorMessages.BadDigestResponseMessage, SmtpExceptionStatus.ProtocolError);
			}
			realm = realm ?? "";
			string cnonce = Hex(Guid.NewGuid().ToByteArray());
			string digestUri = "smtp/" + this.serverName;
			byte[] secret = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(userName + ":" + realm + ":" + password));
			byte[] tail = Encoding.UTF8.GetBytes(":" + nonce + ":" + cnonce);
			byte[] a1 = new byte[secret.Length + tail.Length];
			secret.CopyTo(a1, 0);
			tail.CopyTo(a1, secret.Length);
			string ha1 = Md5Hex(a1);
			string prefix = ha1 + ":" + nonce + ":00000001:" + cnonce + ":auth:";
			string answer = "charset=utf-8,username=\"" + userName + "\",realm=\"" + realm + "\",nonce=\"" + nonce + "\",nc=00000001,cnonce=\"" + cnonce
				+ "\",digest-uri=\"" + digestUri + "\",response=" + Md5Hex(Encoding.UTF8.GetBytes(prefix + Md5Hex(Encoding.UTF8.GetBytes("AUTHENTICATE:" + digestUri)))) + ",qop=auth";
			response = this.Command(Base64(answer), "***");
			if (response.Code != 334)
			{
				return response;
			}
			string rspauth;
			ParseDigestChallenge(Encoding.UTF8.GetString(Convert.FromBase64String(response.Description.Trim()))).TryGetValue("rspauth", out rspauth);
			if (rspauth != Md5Hex(Encoding.UTF8.GetBytes(prefix + Md5Hex(Encoding.UTF8.GetBytes(":" + digestUri)))))
			{
				this.Command("*");
				throw new SmtpException(SmtpErrorMessages.BadDigestResponseMessage, SmtpExceptionStatus.ProtocolError);
			}
			return this.Command("");
		}

		internal static Dictionary<string, string> ParseDigestChallenge(string text)
		{
			Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			int i = 0;
			while (i < text.Length)
			{
				int equals = text.IndexOf('=', i);
				if (equals < 0)
				{
					break;
				}
				string name = text.Substring(i, equals - i).Trim(' ', ',');
				string value;
				i = equals + 1;
				if (i < text.Length && text[i] == '"')
				{
					StringBuilder quoted = new StringBuilder();
					for (i++; i < text.Length && text[i] != '"'; i++)
					{
						if (text[i] == '\\' && i + 1 < text.Length)
						{
							i++;
						}
						quoted.Append(text[i]);
					}
					value = quoted.ToString();
					i++;
				}
				else
				{
					int comma = text.IndexOf(',', i);
					value = (comma < 0 ? text.Substring(i) : text.Substring(i, comma - i)).Trim();
					i = comma < 0 ? text.Length : comma;
				}
				if (!values.ContainsKey(name))
				{
					values[name] = value;
				}
			}
			return values;
		}

		private SmtpResponse Expect334(SmtpResponse response)
		{
			if (response.Code != 334)
			{
				throw new SmtpException(response);
			}
			return response;
		}

		private static string Base64(string text)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
		}

		private static string Hex(byte[] data)
		{
			return Convert.ToHexString(data).ToLowerInvariant();
		}

		private static string Md5Hex(byte[] data)
		{
			return Hex(System.Security.Cryptography.MD5.HashData(data));
		}

		public void Send(MailMessage message)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}
			this.Send(message.ToMimeMessage());
		}

		/// <summary>Sends the message to its To, Cc and Bcc recipients, from its From (or Sender).</summary>
		public void Send(MimeMessage message)
		{
			this.Send(message, null);
		}

		internal void Send(MimeMessage message, string defaultSender)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}
			this.EnsureConnected();
			string sender;
			string[] recipients;
			MimeMessage prepared = this.PrepareForDelivery(message, defaultSender, out sender, out recipients);
			this.SendData(prepared.ToStream(), sender, recipients);
		}

		/// <summary>Sends a message that is already MIME text (the stream from its current position) as it is.</summary>
		public void Send(Stream mimeMessage, string sender, string recipients)
		{
			if (mimeMessage == null)
			{
				throw new ArgumentNullException("mimeMessage");
			}
			if (sender == null)
			{
				throw new SmtpException(SmtpErrorMessages.NoSenderSpecifiedMessage);
			}
			MailAddressCollection addresses;
			if (recipients == null || !MailAddressCollection.TryParse(recipients, out addresses))
			{
				throw new SmtpException(SmtpErrorMessages.InvalidMailboxMessage);
			}
			this.EnsureConnected();
			this.SendData(mimeMessage, sender, GetAddresses(addresses));
		}

		/// <summary>
		/// A copy of the message with Date and Message-ID set and Bcc removed, with its envelope
		/// sender and recipients.
		/// </summary>
		private MimeMessage PrepareForDelivery(MimeMessage message, string defaultSender, out string sender, out string[] recipients)
		{
			MimeMessage copy = (MimeMessage)message.Clone();
			PrepareMessage(copy);
			sender = null;
			if (copy.From.Count > 0)
			{
				sender = copy.From[0].Address;
			}
			else if (copy.Sender != null)
			{
				sender = copy.Sender.Address;
			}
			else if (!string.IsNullOrEmpty(defaultSender))
			{
				sender = defaultSender;
			}
			else if ((this.Options & SmtpOptions.AllowNullSender) != 0)
			{
				sender = "";
			}
			else
			{
				throw new SmtpException(SmtpErrorMessages.NoSenderFoundMessage);
			}
			List<string> list = new List<string>();
			list.AddRange(GetAddresses(copy.To));
			list.AddRange(GetAddresses(copy.Cc));
			list.AddRange(GetAddresses(copy.Bcc));
			recipients = list.ToArray();
			copy.Headers.Set("Bcc", null);
			return copy;
		}

		/// <summary>Gives a message the Date and Message-ID headers a sent message carries.</summary>
		internal static void PrepareMessage(MimeMessage message)
		{
			if (message.Headers["Date"] == null)
			{
				message.Date = new MailDateTime(DateTime.Now);
			}
			if (message.Headers["Message-ID"] == null)
			{
				message.MessageId = new MessageId();
			}
		}

		private static string[] GetAddresses(MailAddressCollection addresses)
		{
			List<string> list = new List<string>();
			foreach (MailAddress address in addresses)
			{
				// An empty group such as "undisclosed recipients:;" names nobody to deliver to.
				if (!string.IsNullOrEmpty(address.Address) && !address.Address.EndsWith(":;", StringComparison.Ordinal))
				{
					list.Add(address.Address);
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// MAIL FROM, RCPT TO for each recipient, DATA with the dot-stuffed message. A refused
		/// recipient raises RejectedRecipient; unless every handler sets Ignore (and one recipient
		/// is accepted), the transaction is reset and Send fails naming the refused ones.
		/// </summary>
		private void SendData(Stream data, string sender, string[] recipients)
		{
			if (recipients.Length == 0)
			{
				throw new SmtpException(SmtpErrorMessages.NoRecipientsMessage);
			}
			StringBuilder mail = new StringBuilder("MAIL FROM:<" + sender + ">");
			if (this.Offers(SmtpExtensions.MessageSizeDeclaration) && data.CanSeek)
			{
				mail.Append(" SIZE=").Append((data.Length - data.Position).ToString(CultureInfo.InvariantCulture));
			}
			bool dsn = this.Offers(SmtpExtensions.DeliveryStatusNotifications);
			if (dsn && this.DeliveryStatusNotificationOriginalMessageMethod != DeliveryStatusNotificationOriginalMessageMethod.Default)
			{
				mail.Append(this.DeliveryStatusNotificationOriginalMessageMethod == DeliveryStatusNotificationOriginalMessageMethod.FullMessage ? " RET=FULL" : " RET=HDRS");
			}
			string notify = null;
			if (dsn && this.DeliveryStatusNotificationConditions != DeliveryStatusNotificationConditions.None)
			{
				List<string> conditions = new List<string>();
				if ((this.DeliveryStatusNotificationConditions & DeliveryStatusNotificationConditions.Success) != 0)
				{
					conditions.Add("SUCCESS");
				}
				if ((this.DeliveryStatusNotificationConditions & DeliveryStatusNotificationConditions.Failure) != 0)
				{
					conditions.Add("FAILURE");
				}
				if ((this.DeliveryStatusNotificationConditions & DeliveryStatusNotificationConditions.Delay) != 0)
				{
					conditions.Add("DELAY");
				}
				notify = " NOTIFY=" + string.Join(",", conditions);
			}
			SmtpResponse response = this.Command(mail.ToString());
			if (response.Code != 250)
			{
				throw new SmtpException(response);
			}
			List<SmtpRejectedRecipient> refused = new List<SmtpRejectedRecipient>();
			List<SmtpRejectedRecipient> ignored = new List<SmtpRejectedRecipient>();
			foreach (string recipient in recipients)
			{
				response = this.Command("RCPT TO:<" + recipient + ">" + notify);
				if (response.Code == 250 || response.Code == 251)
				{
					continue;
				}
				SmtpRejectedRecipientEventArgs e = new SmtpRejectedRecipientEventArgs(recipient, response);
				SmtpRejectedRecipientEventHandler handler = this.RejectedRecipient;
				if (handler != null)
				{
					handler(this, e);
				}
				(e.Ignore ? ignored : refused).Add(new SmtpRejectedRecipient(recipient, response));
			}
			if (refused.Count > 0 || ignored.Count == recipients.Length)
			{
				this.Command("RSET");
				refused.AddRange(ignored);
				throw new SmtpException(SmtpErrorMessages.RecipientsRejectedMessage, SmtpExceptionStatus.OperationFailure, refused.ToArray());
			}
			response = this.Command("DATA");
			if (response.Code != 354)
			{
				throw new SmtpException(response);
			}
			this.SetState(SmtpState.Sending);
			SmtpDataStream stuffed = new SmtpDataStream(data, true);
			byte[] buffer = new byte[4096];
			long sent = 0;
			while (!stuffed.AtStreamEnd)
			{
				int count = stuffed.ReadData(buffer, 0, buffer.Length);
				if (count == 0)
				{
					break;
				}
				this.connection.Send(buffer, 0, count);
				sent += count;
				this.OnTransferProgress(SmtpTransferState.Sending, sent);
			}
			byte[] end = Encoding.ASCII.GetBytes(stuffed.IsUnterminated ? "\r\n.\r\n" : ".\r\n");
			this.connection.Send(end, 0, end.Length);
			response = this.ReadResponse();
			if (response.Code != 250)
			{
				throw new SmtpException(response);
			}
			this.OnTransferProgress(SmtpTransferState.None, sent);
			this.SetState(SmtpState.Ready);
		}

		private void OnTransferProgress(SmtpTransferState transferState, long bytes)
		{
			SmtpTransferProgressEventHandler handler = this.TransferProgress;
			if (handler != null)
			{
				handler(this, new SmtpTransferProgressEventArgs(transferState, bytes));
			}
		}

		/// <summary>Sends QUIT and closes the connection.</summary>
		public void Disconnect()
		{
			this.EnsureConnected();
			try
			{
				this.Command("QUIT");
			}
			catch (Exception exception)
			{
				this.WriteLog(LogLevel.Debug, ProtocolTags.InfoTag, "QUIT failed: {0}", exception.Message);
			}
			this.CloseConnection();
		}

		public void Dispose()
		{
			if (this.disposed)
			{
				return;
			}
			this.CloseConnection();
			this.disposed = true;
			this.SetState(SmtpState.Disposed);
			GC.SuppressFinalize(this);
		}

		private void CloseConnection()
		{
			SmtpConnection closing = this.connection;
			this.connection = null;
			this.authenticated = false;
			if (closing != null)
			{
				try
				{
					closing.Close();
				}
				catch (Exception exception)
				{
					this.WriteLog(LogLevel.Debug, ProtocolTags.InfoTag, "Closing failed: {0}", exception.Message);
				}
			}
			if (!this.disposed)
			{
				this.SetState(SmtpState.Disconnected);
			}
		}

		private void EnsureNotDisposed()
		{
			if (this.disposed)
			{
				throw new ObjectDisposedException(base.GetType().Name, SmtpErrorMessages.DisposedMessage);
			}
		}

		private void EnsureConnected()
		{
			this.EnsureNotDisposed();
			if (this.connection == null)
			{
				throw new InvalidOperationException(SmtpErrorMessages.NotConnectedMessage);
			}
		}

		private void SetState(SmtpState newState)
		{
			SmtpState oldState = this.state;
			if (oldState == newState)
			{
				return;
			}
			this.state = newState;
			SmtpStateChangedEventHandler handler = this.StateChanged;
			if (handler != null)
			{
				handler(this, new SmtpStateChangedEventArgs(oldState, newState));
			}
		}

		/// <summary>Sends a command (logged as shown, when given) and reads the reply.</summary>
		private SmtpResponse Command(string command, string shown = null)
		{
			this.EnsureConnected();
			shown = shown ?? command;
			this.WriteLog(LogLevel.Info, ProtocolTags.CommandTag, "{0}", shown);
			this.SetState(SmtpState.Sending);
			byte[] data = this.encoding.GetBytes(command + "\r\n");
			this.connection.Send(data, 0, data.Length);
			SmtpCommandSentEventHandler handler = this.CommandSent;
			if (handler != null)
			{
				handler(this, new SmtpCommandSentEventArgs(shown));
			}
			return this.ReadResponse();
		}

		/// <summary>Waits for a whole reply, at most Timeout milliseconds.</summary>
		private SmtpResponse ReadResponse()
		{
			this.SetState(SmtpState.Reading);
			this.deadline = Environment.TickCount64 + this.timeout;
			SmtpResponse response;
			while ((response = this.connection.ReadResponse()) == null)
			{
				this.CheckAbortOrTimeout();
			}
			this.SetState(SmtpState.Processing);
			return response.Copy();
		}

		/// <summary>Called while waiting for the server: fails once disposed or past the deadline.</summary>
		internal void CheckAbortOrTimeout()
		{
			if (this.disposed)
			{
				throw new SmtpException(SmtpErrorMessages.DisposedDuringOperationMessage, SmtpExceptionStatus.OperationAborted);
			}
			if (Environment.TickCount64 > this.deadline)
			{
				throw new SmtpException(SmtpErrorMessages.TimeoutMessage, SmtpExceptionStatus.Timeout);
			}
		}

		/// <summary>A line of a reply: logged and passed to ResponseRead.</summary>
		internal void OnResponseLineRead(string line)
		{
			this.WriteLog(LogLevel.Info, ProtocolTags.ResponseTag, "{0}", line);
			SmtpResponseReadEventHandler handler = this.ResponseRead;
			if (handler != null)
			{
				handler(this, new SmtpResponseReadEventArgs(line));
			}
		}

		internal void WriteLog(LogLevel level, string area, string format, params object[] args)
		{
			IVerboseLogger logger = this.logWriter;
			if (logger == null || logger.Level > level)
			{
				return;
			}
			logger.Write(level, base.GetType(), this.objectId, area, args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args));
		}

		internal void WriteLogData(LogLevel level, string area, string message, byte[] buffer, int offset, int count)
		{
			IVerboseLogger logger = this.logWriter;
			if (logger == null || logger.Level > level)
			{
				return;
			}
			logger.Write(level, base.GetType(), this.objectId, area, message, buffer, offset, count);
		}
	}
}
