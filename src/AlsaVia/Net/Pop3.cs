using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using AlsaVia.Mail;
using AlsaVia.Mime;
using Pop3AsyncResult = AlsaVia.Net.Pop3Internals.AsyncResult;
using Pop3CertificateVerifier = AlsaVia.Net.Pop3Internals.TlsCertificateVerifier;

namespace AlsaVia.Net
{
	/// <summary>
	/// POP3 client (RFC 1939, STLS of RFC 2595, SASL of RFC 5034): connects in plain, explicit or
	/// implicit TLS, logs in, lists, downloads and deletes messages. Begin/End forms are in
	/// AlsaVia.Legacy.Pop3Extensions.
	/// </summary>
	public class Pop3 : IDisposable
	{
		private const int DefaultPort = 110;
		private const int DefaultImplicitPort = 995;

		private static int lastLogId;

		private readonly int logId = Interlocked.Increment(ref lastLogId);
		private Pop3Settings settings = new Pop3Settings();
		private NetProxy proxy = new NetProxy();
		private Encoding encoding = Encoding.Latin1;
		private IVerboseLogger logger;
		private int timeout = 60000;

		private Pop3Channel channel;
		private Pop3State state = Pop3State.Disconnected;
		private Pop3TransferState transferState = Pop3TransferState.None;
		private string serverName;
		private string apopTimestamp;
		private string[] capabilities;
		private bool authenticated;
		private bool awaitingResponse;
		private bool awaitingMultiline;

		private int busy;
		private volatile bool abortRequested;
		private int lastActivity;

		public event Pop3StateChangedEventHandler StateChanged;
		public event Pop3CommandSentEventHandler CommandSent;
		public event Pop3ResponseReadEventHandler ResponseRead;
		public event Pop3TransferProgressEventHandler TransferProgress;
		public event EventHandler<SslCertificateValidationEventArgs> ValidatingCertificate;

		#region Properties

		public Pop3Settings Settings
		{
			get { return settings; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				settings = value;
			}
		}

		/// <summary>Longest wait for the server, in milliseconds; 0 or less waits forever.</summary>
		public int Timeout
		{
			get { return timeout; }
			set { timeout = value; }
		}

		public NetProxy Proxy
		{
			get { return proxy; }
			set { proxy = value ?? new NetProxy(); }
		}

		public IVerboseLogger LogWriter
		{
			get { return logger; }
			set { logger = value; }
		}

		public Pop3State State
		{
			get { return state; }
		}

		public bool IsConnected
		{
			get { return channel != null; }
		}

		public bool IsAuthenticated
		{
			get { return authenticated; }
		}

		public bool IsSecured
		{
			get { return channel != null && channel.SecureSocket != null; }
		}

		/// <summary>The extensions the server announced (APOP by the timestamp in its greeting).</summary>
		public Pop3Extensions ServerExtensions
		{
			get { return apopTimestamp != null ? Pop3Extensions.APop : 0; }
		}

		internal IVerboseLogger Logger
		{
			get { return logger; }
		}

		internal int LogId
		{
			get { return logId; }
		}

		internal Encoding Encoding
		{
			get { return encoding; }
		}

		internal bool AbortRequested
		{
			get { return abortRequested; }
		}

		/// <summary>Whether the certificate check asks the ValidatingCertificate handlers.</summary>
		internal bool notificationsEnabled
		{
			get { return ValidatingCertificate != null; }
		}

		#endregion

		#region Connect, secure, login, disconnect

		public string Connect(string serverName)
		{
			return Connect(serverName, DefaultPort, null, Pop3Security.Unsecure);
		}

		public string Connect(string serverName, int serverPort)
		{
			return Connect(serverName, serverPort, null, Pop3Security.Unsecure);
		}

		public string Connect(string serverName, SslMode security)
		{
			return Connect(serverName, security == SslMode.Implicit ? DefaultImplicitPort : DefaultPort, null, ToSecurity(security));
		}

		public string Connect(string serverName, int serverPort, SslMode security)
		{
			return Connect(serverName, serverPort, null, ToSecurity(security));
		}

		public string Connect(string serverName, int serverPort, TlsParameters parameters, Pop3Security security)
		{
			CheckConnect(serverName, serverPort);
			return ConnectCore(serverName, serverPort, parameters, security);
		}

		internal IAsyncResult BeginConnectInternal(string serverName, int serverPort, AsyncCallback callback, object state)
		{
			return BeginConnectInternal(serverName, serverPort, null, Pop3Security.Unsecure, callback, state);
		}

		internal IAsyncResult BeginConnectInternal(string serverName, SslMode security, AsyncCallback callback, object state)
		{
			return BeginConnectInternal(serverName, security == SslMode.Implicit ? DefaultImplicitPort : DefaultPort, null, ToSecurity(security), callback, state);
		}

		internal IAsyncResult BeginConnectInternal(string serverName, int serverPort, SslMode security, AsyncCallback callback, object state)
		{
			return BeginConnectInternal(serverName, serverPort, null, ToSecurity(security), callback, state);
		}

		internal IAsyncResult BeginConnectInternal(string serverName, int serverPort, TlsParameters parameters, Pop3Security security, AsyncCallback callback, object state)
		{
			CheckConnect(serverName, serverPort);
			return BeginCall("ConnectCore", callback, state, serverName, serverPort, parameters, security);
		}

		internal string EndConnectInternal(IAsyncResult asyncResult)
		{
			return (string)EndCall(asyncResult, "ConnectCore");
		}

		private static Pop3Security ToSecurity(SslMode security)
		{
			switch (security)
			{
				case SslMode.Implicit: return Pop3Security.Implicit;
				case SslMode.Explicit: return Pop3Security.Secure;
				default: return Pop3Security.Unsecure;
			}
		}

		/// <summary>
		/// The arguments, then the licence check that every connect passes first.
		/// </summary>
		private void CheckConnect(string serverName, int serverPort)
		{
			if (serverName == null)
				throw new ArgumentNullException("serverName");
			if (serverPort < 1 || serverPort > 65535)
				throw ArgumentErrors.ArgumentOutOfRange("serverPort", serverPort, "Port is out of range of valid values.");
			try
			{
				if (!LicenseKeyProvider.SetLicenseKeyFromLocation())
				{
					WriteLog(LogLevel.Info, "Info", "The component is not licensed.");
					throw new Pop3Exception("The component is not licensed.");
				}
			}
			catch (LicenseException exception)
			{
				WriteLog(LogLevel.Info, "Info", exception.Message);
				throw new Pop3Exception(exception.Message, exception);
			}
		}

		/// <summary>What a connect runs after its licence check: returns the server's greeting.</summary>
		internal string ConnectCore(string serverName, int serverPort, TlsParameters parameters, Pop3Security security)
		{
			Enter();
			try
			{
				if (channel != null)
					throw new InvalidOperationException(Pop3ErrorMessages.AlreadyConnected);
				this.serverName = serverName;
				apopTimestamp = null;
				capabilities = null;
				authenticated = false;
				awaitingResponse = false;
				SetState(Pop3State.Connecting);
				try
				{
					channel = new Pop3Channel(this, proxy, serverName, serverPort);
					if (security == Pop3Security.Implicit)
						channel.UpgradeToTls(GetTlsParameters(parameters));
					string greeting = ReadStatus();
					Match match = Regex.Match(greeting, "<[^<>]+@[^<>]+>");
					if (match.Success)
						apopTimestamp = match.Value;
					if (security == Pop3Security.Secure)
						SecureCore(parameters);
					SetState(Pop3State.Ready);
					return greeting;
				}
				catch (Exception e)
				{
					CloseChannel();
					SetState(Pop3State.Disconnected);
					throw Translate(e, Pop3ExceptionStatus.ConnectFailure);
				}
			}
			finally
			{
				Leave();
			}
		}

		public void Secure()
		{
			Secure(null);
		}

		public void Secure(TlsParameters parameters)
		{
			Run<object>(delegate
			{
				RequireConnected();
				if (channel.SecureSocket != null)
					throw new InvalidOperationException("Already secured.");
				SecureCore(parameters);
				return null;
			});
		}

		internal IAsyncResult BeginSecureInternal(AsyncCallback callback, object state)
		{
			return BeginCall("Secure", callback, state, (TlsParameters)null);
		}

		internal IAsyncResult BeginSecureInternal(TlsParameters parameters, AsyncCallback callback, object state)
		{
			return BeginCall("Secure", callback, state, parameters);
		}

		internal void EndSecureInternal(IAsyncResult asyncResult)
		{
			EndCall(asyncResult, "Secure");
		}

		private void SecureCore(TlsParameters parameters)
		{
			Command("STLS");
			capabilities = null;
			try
			{
				channel.UpgradeToTls(GetTlsParameters(parameters));
			}
			catch (Exception e)
			{
				CloseChannel();
				throw Translate(e, Pop3ExceptionStatus.ConnectFailure);
			}
		}

		/// <summary>
		/// The settings' TLS parameters (or a copy of the given ones) naming the server, with this
		/// client's certificate check in front of the given verifier.
		/// </summary>
		private TlsParameters GetTlsParameters(TlsParameters parameters)
		{
			IServerCertificateValidator user = parameters == null ? null : parameters.CertificateVerifier;
			parameters = parameters == null ? settings.ToTlsParameters() : parameters.Clone();
			if (string.IsNullOrEmpty(parameters.CommonName))
				parameters.CommonName = serverName;
			parameters.CertificateVerifier = new Pop3CertificateVerifier(this, user);
			return parameters;
		}

		public void Login(string userName, string password)
		{
			Login(userName, password, Pop3Authentication.Auto);
		}

		public void Login(Pop3Authentication method)
		{
			Login(null, null, method);
		}

		public void Login(GssApiProvider provider)
		{
			Run<object>(delegate
			{
				RequireConnected();
				throw new Pop3Exception(string.Format(CultureInfo.InvariantCulture, Pop3ErrorMessages.AuthenticationMethodNotSupported, Pop3Authentication.GssApi), Pop3ExceptionStatus.OperationFailure);
			});
		}

		public void Login(string userName, string password, Pop3Authentication method)
		{
			Run<object>(delegate
			{
				RequireConnected();
				if (authenticated)
					throw new InvalidOperationException(Pop3ErrorMessages.AlreadyAuthenticated);
				if (userName == null || password == null)
					throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, Pop3ErrorMessages.CredentialsRequired, method));
				Authenticate(userName, password, method);
				authenticated = true;
				return null;
			});
		}

		internal IAsyncResult BeginLoginInternal(Pop3Authentication method, AsyncCallback callback, object state)
		{
			return BeginCall("Login", callback, state, null, null, method);
		}

		internal IAsyncResult BeginLoginInternal(GssApiProvider provider, AsyncCallback callback, object state)
		{
			return BeginCall("Login", callback, state, provider);
		}

		internal IAsyncResult BeginLoginInternal(string userName, string password, Pop3Authentication method, AsyncCallback callback, object state)
		{
			return BeginCall("Login", callback, state, userName, password, method);
		}

		internal void EndLoginInternal(IAsyncResult asyncResult)
		{
			EndCall(asyncResult, "Login");
		}

		private void Authenticate(string userName, string password, Pop3Authentication method)
		{
			if (method == Pop3Authentication.Auto)
				method = ChooseAuthentication();
			switch (method)
			{
				case Pop3Authentication.ClearText:
					Command("USER " + userName);
					Command("PASS " + password, "PASS ********");
					break;
				case Pop3Authentication.APop:
					if (apopTimestamp == null)
						throw NotSupported(method);
					byte[] hash;
					using (MD5 md5 = MD5.Create())
						hash = md5.ComputeHash(encoding.GetBytes(apopTimestamp + password));
					Command("APOP " + userName + " " + ToHex(hash));
					break;
				case Pop3Authentication.Plain:
					RequireSasl("PLAIN", method);
					SaslStep("AUTH PLAIN", null);
					SaslLastStep(Encoding.UTF8.GetBytes("\0" + userName + "\0" + password));
					break;
				case Pop3Authentication.Login:
					RequireSasl("LOGIN", method);
					SaslStep("AUTH LOGIN", null);
					SaslStep(Convert.ToBase64String(Encoding.UTF8.GetBytes(userName)), null);
					SaslLastStep(Encoding.UTF8.GetBytes(password));
					break;
				case Pop3Authentication.CramMD5:
					RequireSasl("CRAM-MD5", method);
					byte[] challenge = SaslStep("AUTH CRAM-MD5", null) ?? new byte[0];
					using (HMACMD5 hmac = new HMACMD5(Encoding.UTF8.GetBytes(password)))
						SaslLastStep(Encoding.UTF8.GetBytes(userName + " " + ToHex(hmac.ComputeHash(challenge))));
					break;
				case Pop3Authentication.DigestMD5:
				case Pop3Authentication.Ntlm:
				case Pop3Authentication.GssApi:
					throw NotSupported(method);
				default:
					throw new ArgumentException(Pop3ErrorMessages.UnknownAuthenticationMethod, "method");
			}
		}

		/// <summary>
		/// The strongest the server offers: CRAM-MD5, then APOP, then SASL PLAIN or LOGIN, then
		/// USER/PASS.
		/// </summary>
		private Pop3Authentication ChooseAuthentication()
		{
			string[] sasl = GetSaslMechanisms();
			if (sasl.Contains("CRAM-MD5"))
				return Pop3Authentication.CramMD5;
			if (apopTimestamp != null)
				return Pop3Authentication.APop;
			if (sasl.Contains("PLAIN"))
				return Pop3Authentication.Plain;
			if (sasl.Contains("LOGIN"))
				return Pop3Authentication.Login;
			return Pop3Authentication.ClearText;
		}

		private void RequireSasl(string mechanism, Pop3Authentication method)
		{
			if (!GetSaslMechanisms().Contains(mechanism))
				throw NotSupported(method);
		}

		private static Pop3Exception NotSupported(Pop3Authentication method)
		{
			return new Pop3Exception(string.Format(CultureInfo.InvariantCulture, Pop3ErrorMessages.AuthenticationMethodNotSupported, method), Pop3ExceptionStatus.OperationFailure);
		}

		/// <summary>The SASL mechanisms of the server's CAPA answer (none if it has no CAPA).</summary>
		private string[] GetSaslMechanisms()
		{
			if (capabilities == null)
			{
				SendLine("CAPA", null);
				string status = ReadLine();
				capabilities = status.StartsWith("+OK", StringComparison.Ordinal) ? ReadText().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
			}
			foreach (string line in capabilities)
			{
				if (line.StartsWith("SASL ", StringComparison.OrdinalIgnoreCase))
					return line.Substring(5).ToUpperInvariant().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			}
			return new string[0];
		}

		/// <summary>
		/// One SASL step: sends the line, returns the decoded challenge of a "+ " reply, or null
		/// when the server says +OK; -ERR ends in a Pop3Exception.
		/// </summary>
		private byte[] SaslStep(string line, string logText)
		{
			SendLine(line, logText);
			string reply = ReadLine();
			if (reply.StartsWith("+OK", StringComparison.Ordinal))
				return null;
			if (reply == "+" || reply.StartsWith("+ ", StringComparison.Ordinal))
				return Convert.FromBase64String(reply.Substring(1).Trim());
			throw ErrorReply(reply);
		}

		/// <summary>Sends the last answer (the secret, not logged); the server must then say +OK.</summary>
		private void SaslLastStep(byte[] answer)
		{
			if (SaslStep(Convert.ToBase64String(answer), "********") != null)
				throw new Pop3Exception(Pop3ErrorMessages.InvalidResponse, Pop3ExceptionStatus.ServerProtocolViolation);
		}

		public string Disconnect()
		{
			return Disconnect(false);
		}

		/// <summary>
		/// Sends QUIT (after RSET when rollbackChanges is set), so the server deletes the messages
		/// marked, and closes the connection. Returns the server's farewell.
		/// </summary>
		public string Disconnect(bool rollbackChanges)
		{
			return Run(delegate
			{
				RequireConnected();
				try
				{
					if (rollbackChanges && authenticated)
						Command("RSET");
					return Command("QUIT");
				}
				finally
				{
					CloseChannel();
				}
			});
		}

		internal IAsyncResult BeginDisconnectInternal(bool rollbackChanges, AsyncCallback callback, object state)
		{
			return BeginCall("Disconnect", callback, state, rollbackChanges);
		}

		internal string EndDisconnectInternal(IAsyncResult asyncResult)
		{
			return (string)EndCall(asyncResult, "Disconnect");
		}

		/// <summary>Stops the running operation; the connection is closed.</summary>
		public void Abort()
		{
			abortRequested = true;
		}

		public void Dispose()
		{
			CloseChannel();
			SetState(Pop3State.Disposed);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region Mailbox

		public int GetMessageCount()
		{
			return Run(delegate
			{
				int count;
				long size;
				Stat(out count, out size);
				return count;
			});
		}

		public long GetMailboxSize()
		{
			return Run(delegate
			{
				int count;
				long size;
				Stat(out count, out size);
				return size;
			});
		}

		internal IAsyncResult BeginGetMessageCountInternal(AsyncCallback callback, object state)
		{
			return BeginCall("GetMessageCount", callback, state);
		}

		internal int EndGetMessageCountInternal(IAsyncResult asyncResult)
		{
			return (int)EndCall(asyncResult, "GetMessageCount");
		}

		internal IAsyncResult BeginGetMailboxSizeInternal(AsyncCallback callback, object state)
		{
			return BeginCall("GetMailboxSize", callback, state);
		}

		internal long EndGetMailboxSizeInternal(IAsyncResult asyncResult)
		{
			return (long)EndCall(asyncResult, "GetMailboxSize");
		}

		private void Stat(out int count, out long size)
		{
			RequireAuthenticated();
			Pop3ResponseParser.ParseNumberAndLength(Command("STAT"), out count, out size);
		}

		public Pop3MessageCollection GetMessageList()
		{
			return GetMessageList(Pop3ListFields.Fast);
		}

		/// <summary>
		/// LIST for sequence numbers and sizes, UIDL for unique ids, TOP n 0 for each message's
		/// headers, as the fields ask.
		/// </summary>
		public Pop3MessageCollection GetMessageList(Pop3ListFields fields)
		{
			if ((fields & Pop3ListFields.FullHeaders) == 0)
				throw new ArgumentException(Pop3ErrorMessages.NoFieldsSpecified, "fields");
			return Run(delegate
			{
				RequireAuthenticated();
				SortedDictionary<int, long> lengths = null;
				Dictionary<int, string> uniqueIds = new Dictionary<int, string>();
				if ((fields & (Pop3ListFields.Length | Pop3ListFields.SequenceNumber)) != 0)
				{
					lengths = new SortedDictionary<int, long>();
					foreach (string line in MultiLineCommand("LIST"))
					{
						int number;
						long length;
						Pop3ResponseParser.ParseNumberAndLength(line, out number, out length);
						lengths[number] = length;
					}
				}
				if ((fields & Pop3ListFields.UniqueId) != 0)
				{
					foreach (string line in MultiLineCommand("UIDL"))
					{
						int number;
						string uniqueId;
						Pop3ResponseParser.ParseNumberAndUniqueId(line, out number, out uniqueId);
						uniqueIds[number] = uniqueId;
					}
				}
				IEnumerable<int> numbers = lengths != null ? lengths.Keys : (IEnumerable<int>)uniqueIds.Keys.OrderBy(n => n);
				Pop3MessageCollection list = new Pop3MessageCollection();
				foreach (int number in numbers.ToList())
				{
					string uniqueId;
					long length;
					uniqueIds.TryGetValue(number, out uniqueId);
					if (lengths == null || !lengths.TryGetValue(number, out length))
						length = 0;
					Pop3MessageInfo info = CreateInfo(number, uniqueId, length, fields);
					list.Add(info, !settings.DoNotAllowDuplicateUniqueIds);
				}
				return list;
			});
		}

		internal IAsyncResult BeginGetMessageListInternal(Pop3ListFields fields, AsyncCallback callback, object state)
		{
			return BeginCall("GetMessageList", callback, state, fields);
		}

		internal Pop3MessageCollection EndGetMessageListInternal(IAsyncResult asyncResult)
		{
			return (Pop3MessageCollection)EndCall(asyncResult, "GetMessageList");
		}

		public Pop3MessageInfo GetMessageInfo(int sequenceNumber, Pop3ListFields fields)
		{
			CheckSequenceNumber(sequenceNumber);
			if ((fields & Pop3ListFields.FullHeaders) == 0)
				throw new ArgumentException(Pop3ErrorMessages.NoFieldsSpecified, "fields");
			return Run(delegate
			{
				RequireAuthenticated();
				int number = sequenceNumber;
				long length = 0;
				string uniqueId = null;
				if ((fields & Pop3ListFields.Length) != 0)
					Pop3ResponseParser.ParseNumberAndLength(Command("LIST " + sequenceNumber), out number, out length);
				if ((fields & Pop3ListFields.UniqueId) != 0)
					Pop3ResponseParser.ParseNumberAndUniqueId(Command("UIDL " + sequenceNumber), out number, out uniqueId);
				if (number != sequenceNumber)
					throw new Pop3Exception(Pop3ErrorMessages.MessageNumberMismatch, Pop3ExceptionStatus.ServerProtocolViolation);
				return CreateInfo(sequenceNumber, uniqueId, length, fields);
			});
		}

		internal IAsyncResult BeginGetMessageInfoInternal(int sequenceNumber, Pop3ListFields fields, AsyncCallback callback, object state)
		{
			return BeginCall("GetMessageInfo", callback, state, sequenceNumber, fields);
		}

		internal Pop3MessageInfo EndGetMessageInfoInternal(IAsyncResult asyncResult)
		{
			return (Pop3MessageInfo)EndCall(asyncResult, "GetMessageInfo");
		}

		/// <summary>With FullHeaders the headers are fetched and parsed; a parse error is kept in the info.</summary>
		private Pop3MessageInfo CreateInfo(int number, string uniqueId, long length, Pop3ListFields fields)
		{
			Pop3MessageInfo info;
			if ((fields & Pop3ListFields.FullHeaders) == Pop3ListFields.FullHeaders)
			{
				MemoryStream headers = new MemoryStream();
				DataCommand("TOP " + number + " 0", headers);
				headers.Position = 0;
				MimeMessage message = CreateMimeMessage();
				Exception error = null;
				try
				{
					message.Load(headers);
				}
				catch (MimeException e)
				{
					error = e;
					message = null;
				}
				info = new Pop3MessageInfo(number, uniqueId, length, message, error);
			}
			else
			{
				info = new Pop3MessageInfo(number, uniqueId, length);
			}
			info.ClearUnrequestedFields(fields);
			return info;
		}

		public int? GetMessageSequenceNumber(string uniqueId)
		{
			if (uniqueId == null)
				throw new ArgumentNullException("uniqueId");
			return Run<int?>(delegate
			{
				RequireAuthenticated();
				foreach (string line in MultiLineCommand("UIDL"))
				{
					int number;
					string id;
					Pop3ResponseParser.ParseNumberAndUniqueId(line, out number, out id);
					if (id == uniqueId)
						return number;
				}
				return null;
			});
		}

		internal IAsyncResult BeginGetMessageSequenceNumberInternal(string uniqueId, AsyncCallback callback, object state)
		{
			if (uniqueId == null)
				throw new ArgumentNullException("uniqueId");
			return BeginCall("GetMessageSequenceNumber", callback, state, uniqueId);
		}

		internal int? EndGetMessageSequenceNumberInternal(IAsyncResult asyncResult)
		{
			return (int?)EndCall(asyncResult, "GetMessageSequenceNumber");
		}

		#endregion

		#region Messages

		/// <summary>Writes the message's headers (TOP n 0) to the stream; returns the bytes written.</summary>
		public long GetMessageHeaders(int sequenceNumber, Stream output)
		{
			CheckSequenceNumber(sequenceNumber);
			CheckOutput(output);
			return Run(delegate
			{
				RequireAuthenticated();
				return DataCommand("TOP " + sequenceNumber + " 0", output);
			});
		}

		internal IAsyncResult BeginGetMessageHeadersInternal(int sequenceNumber, Stream output, AsyncCallback callback, object state)
		{
			return BeginCall("GetMessageHeaders", callback, state, sequenceNumber, output);
		}

		internal long EndGetMessageHeadersInternal(IAsyncResult asyncResult)
		{
			return (long)EndCall(asyncResult, "GetMessageHeaders");
		}

		/// <summary>Writes the message (RETR) to the stream; returns the bytes written.</summary>
		public long GetMessage(int sequenceNumber, Stream output)
		{
			CheckSequenceNumber(sequenceNumber);
			CheckOutput(output);
			return Run(delegate
			{
				RequireAuthenticated();
				return DataCommand("RETR " + sequenceNumber, output);
			});
		}

		public long GetMessage(int sequenceNumber, string fileName)
		{
			CheckSequenceNumber(sequenceNumber);
			if (fileName == null)
				throw new ArgumentNullException("fileName");
			return Run(delegate
			{
				RequireAuthenticated();
				using (FileStream output = File.Create(fileName))
					return DataCommand("RETR " + sequenceNumber, output);
			});
		}

		internal IAsyncResult BeginGetMessageInternal(int sequenceNumber, Stream output, AsyncCallback callback, object state)
		{
			return BeginCall("GetMessage", callback, state, sequenceNumber, output);
		}

		internal IAsyncResult BeginGetMessageInternal(int sequenceNumber, string fileName, AsyncCallback callback, object state)
		{
			return BeginCall("GetMessage", callback, state, sequenceNumber, fileName);
		}

		internal long EndGetMessageInternal(IAsyncResult asyncResult)
		{
			return (long)EndCall(asyncResult, "GetMessage");
		}

		public MimeMessage GetMimeMessage(int sequenceNumber)
		{
			CheckSequenceNumber(sequenceNumber);
			return Run(delegate
			{
				RequireAuthenticated();
				MemoryStream data = new MemoryStream();
				DataCommand("RETR " + sequenceNumber, data);
				data.Position = 0;
				MimeMessage message = CreateMimeMessage();
				try
				{
					message.Load(data);
				}
				catch (MimeException e)
				{
					throw new Pop3Exception(e.Message, e, Pop3ExceptionStatus.OperationFailure);
				}
				return message;
			});
		}

		internal IAsyncResult BeginGetMimeMessageInternal(int sequenceNumber, AsyncCallback callback, object state)
		{
			return BeginCall("GetMimeMessage", callback, state, sequenceNumber);
		}

		internal MimeMessage EndGetMimeMessageInternal(IAsyncResult asyncResult)
		{
			return (MimeMessage)EndCall(asyncResult, "GetMimeMessage");
		}

		public MailMessage GetMailMessage(int sequenceNumber)
		{
			return new MailMessage(GetMimeMessage(sequenceNumber));
		}

		internal IAsyncResult BeginGetMailMessageInternal(int sequenceNumber, AsyncCallback callback, object state)
		{
			return BeginCall("GetMailMessage", callback, state, sequenceNumber);
		}

		internal MailMessage EndGetMailMessageInternal(IAsyncResult asyncResult)
		{
			return (MailMessage)EndCall(asyncResult, "GetMailMessage");
		}

		private MimeMessage CreateMimeMessage()
		{
			MimeMessage message = new MimeMessage();
			MimeOptions options = MimeOptions.None;
			if (settings.IgnoreUnparsableHeaders)
				options |= MimeOptions.IgnoreUnparsableHeaders;
			if (settings.IgnoreUnparsableSignatures)
				options |= MimeOptions.IgnoreUnparsableSignatures;
			message.Options = options;
			return message;
		}

		/// <summary>Marks the message deleted (DELE); the server deletes it when the session ends with QUIT.</summary>
		public void Delete(int sequenceNumber)
		{
			CheckSequenceNumber(sequenceNumber);
			Run<object>(delegate
			{
				RequireAuthenticated();
				Command("DELE " + sequenceNumber);
				return null;
			});
		}

		internal IAsyncResult BeginDeleteInternal(int sequenceNumber, AsyncCallback callback, object state)
		{
			return BeginCall("Delete", callback, state, sequenceNumber);
		}

		internal void EndDeleteInternal(IAsyncResult asyncResult)
		{
			EndCall(asyncResult, "Delete");
		}

		/// <summary>Unmarks all messages marked deleted in this session (RSET).</summary>
		public void Undelete()
		{
			Run<object>(delegate
			{
				RequireAuthenticated();
				Command("RSET");
				return null;
			});
		}

		internal IAsyncResult BeginUndeleteInternal(AsyncCallback callback, object state)
		{
			return BeginCall("Undelete", callback, state);
		}

		internal void EndUndeleteInternal(IAsyncResult asyncResult)
		{
			EndCall(asyncResult, "Undelete");
		}

		#endregion

		#region Raw commands

		/// <summary>Sends a command; its response is read by ReadResponse (multiline: with its data lines).</summary>
		public void SendCommand(string command, bool multiline)
		{
			if (command == null)
				throw new ArgumentNullException("command");
			Run<object>(delegate
			{
				RequireConnected();
				if (awaitingResponse)
					throw new InvalidOperationException(Pop3ErrorMessages.PreviousResponseNotReceived);
				SendLine(command, null);
				awaitingResponse = true;
				awaitingMultiline = multiline;
				return null;
			});
		}

		internal IAsyncResult BeginSendCommandInternal(string command, bool multiline, AsyncCallback callback, object state)
		{
			return BeginCall("SendCommand", callback, state, command, multiline);
		}

		internal void EndSendCommandInternal(IAsyncResult asyncResult)
		{
			EndCall(asyncResult, "SendCommand");
		}

		/// <summary>The response to the command SendCommand sent, data lines following the status line.</summary>
		public string ReadResponse()
		{
			return Run(delegate
			{
				RequireConnected();
				if (!awaitingResponse)
					throw new InvalidOperationException(Pop3ErrorMessages.NotAwaitingResponse);
				awaitingResponse = false;
				string status = ReadLine();
				if (awaitingMultiline && status.StartsWith("+OK", StringComparison.Ordinal))
					return status + "\r\n" + ReadText();
				return status;
			});
		}

		internal IAsyncResult BeginReadResponseInternal(AsyncCallback callback, object state)
		{
			return BeginCall("ReadResponse", callback, state);
		}

		internal string EndReadResponseInternal(IAsyncResult asyncResult)
		{
			return (string)EndCall(asyncResult, "ReadResponse");
		}

		#endregion

		#region Conversation

		/// <summary>Sends a command and returns its +OK line; -ERR ends in a Pop3Exception.</summary>
		private string Command(string command, string logText = null)
		{
			SendLine(command, logText);
			return ReadStatus();
		}

		private List<string> MultiLineCommand(string command)
		{
			Command(command);
			return ReadText().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
		}

		private long DataCommand(string command, Stream output)
		{
			Command(command);
			return ReadData(output);
		}

		private void SendLine(string command, string logText)
		{
			lastActivity = Environment.TickCount;
			SetState(Pop3State.Sending);
			channel.Send(encoding.GetBytes(command + "\r\n"));
			logText = logText ?? command;
			WriteLog(LogLevel.Info, "Command", logText);
			Pop3CommandSentEventHandler handler = CommandSent;
			if (handler != null)
				handler(this, new Pop3CommandSentEventArgs(logText));
		}

		private string ReadLine()
		{
			lastActivity = Environment.TickCount;
			SetState(Pop3State.Reading);
			int received;
			string line = channel.ReadLine(out received);
			WriteLog(LogLevel.Info, "Response", line);
			Pop3ResponseReadEventHandler handler = ResponseRead;
			if (handler != null)
				handler(this, new Pop3ResponseReadEventArgs(line));
			SetState(Pop3State.Ready);
			return line;
		}

		private string ReadStatus()
		{
			string line = ReadLine();
			if (line.StartsWith("+OK", StringComparison.Ordinal))
				return line;
			throw ErrorReply(line);
		}

		private static Pop3Exception ErrorReply(string line)
		{
			if (line.StartsWith("-ERR", StringComparison.Ordinal))
			{
				string text = line.Substring(4).Trim();
				return new Pop3Exception(text.Length != 0 ? text : Pop3ErrorMessages.InvalidResponse, Pop3ExceptionStatus.ProtocolError);
			}
			return new Pop3Exception(Pop3ErrorMessages.InvalidResponse, Pop3ExceptionStatus.ServerProtocolViolation);
		}

		/// <summary>The data lines of a multi-line reply, dot-unstuffed, up to the "." line.</summary>
		private long ReadData(Stream output)
		{
			Pop3DataStream data = new Pop3DataStream(output);
			SetState(Pop3State.Downloading);
			transferState = Pop3TransferState.Downloading;
			long transferred = 0;
			try
			{
				while (!data.IsComplete)
				{
					lastActivity = Environment.TickCount;
					int count = channel.ReceiveData(data, settings.IgnoreInvalidEndings);
					transferred += count;
					Pop3TransferProgressEventHandler handler = TransferProgress;
					if (handler != null)
						handler(this, new Pop3TransferProgressEventArgs(transferState, transferred, count));
				}
			}
			catch
			{
				// Whatever fails mid-data (the output, the server) leaves the rest of it unread:
				// the session cannot go on.
				CloseChannel();
				throw;
			}
			finally
			{
				transferState = Pop3TransferState.None;
			}
			SetState(Pop3State.Ready);
			return data.BytesWritten;
		}

		private string ReadText()
		{
			MemoryStream text = new MemoryStream();
			ReadData(text);
			return encoding.GetString(text.GetBuffer(), 0, (int)text.Length);
		}

		#endregion

		#region Operation frame

		private void Enter()
		{
			if (state == Pop3State.Disposed)
				throw new ObjectDisposedException(GetType().Name, Pop3ErrorMessages.ObjectDisposed);
			if (Interlocked.CompareExchange(ref busy, 1, 0) != 0)
				throw new InvalidOperationException(Pop3ErrorMessages.AnotherOperationPending);
			abortRequested = false;
			lastActivity = Environment.TickCount;
		}

		private void Leave()
		{
			Interlocked.Exchange(ref busy, 0);
		}

		/// <summary>
		/// Runs one operation: one at a time; a failure of the connection itself (closed, socket,
		/// timeout, abort) closes it.
		/// </summary>
		private T Run<T>(Func<T> operation)
		{
			Enter();
			try
			{
				return operation();
			}
			catch (Exception e)
			{
				Exception translated = Translate(e, Pop3ExceptionStatus.SocketError);
				Pop3Exception pop3 = translated as Pop3Exception;
				if (pop3 != null && pop3.Status != Pop3ExceptionStatus.ProtocolError && pop3.Status != Pop3ExceptionStatus.OperationFailure && pop3.Status != Pop3ExceptionStatus.ServerProtocolViolation)
					CloseChannel();
				if (translated == e)
					throw;
				throw translated;
			}
			finally
			{
				Leave();
			}
		}

		private static Exception Translate(Exception e, Pop3ExceptionStatus status)
		{
			if (e is SocketException)
				return new Pop3Exception((SocketException)e, status);
			if (e is TlsException || e is ProxySocketException)
				return new Pop3Exception(e.Message, e, status);
			return e;
		}

		private void RequireConnected()
		{
			if (channel == null)
				throw new InvalidOperationException(Pop3ErrorMessages.NotConnected);
		}

		private void RequireAuthenticated()
		{
			RequireConnected();
			if (!authenticated)
				throw new InvalidOperationException(Pop3ErrorMessages.LoginRequired);
		}

		private static void CheckSequenceNumber(int sequenceNumber)
		{
			if (sequenceNumber < 1 || sequenceNumber == int.MaxValue)
				throw ArgumentErrors.ArgumentOutOfRange("sequenceNumber", sequenceNumber, Pop3ErrorMessages.SequenceNumberOutOfRange);
		}

		private static void CheckOutput(Stream output)
		{
			if (output == null)
				throw new ArgumentNullException("output");
			if (!output.CanWrite)
				throw new ArgumentException(Pop3ErrorMessages.StreamNotWritable, "output");
		}

		private void CloseChannel()
		{
			Pop3Channel closing = channel;
			channel = null;
			authenticated = false;
			awaitingResponse = false;
			if (closing != null)
			{
				closing.Close();
				SetState(Pop3State.Disconnected);
			}
		}

		/// <summary>Called by the channel while it waits: an abort or the timeout ends the wait.</summary>
		internal void CheckAbortAndTimeout()
		{
			if (abortRequested)
				throw new Pop3Exception(Pop3ErrorMessages.OperationAborted, Pop3ExceptionStatus.OperationAborted);
			if (timeout > 0 && Environment.TickCount - lastActivity > timeout)
				throw new Pop3Exception(Pop3ErrorMessages.TimeoutExceeded, Pop3ExceptionStatus.Timeout);
		}

		private void SetState(Pop3State newState)
		{
			Pop3State oldState = state;
			if (oldState == newState || oldState == Pop3State.Disposed)
				return;
			state = newState;
			Pop3StateChangedEventHandler handler = StateChanged;
			if (handler != null)
				handler(this, new Pop3StateChangedEventArgs(oldState, newState));
		}

		internal void OnSslCertificateValidation(SslCertificateValidationEventArgs e)
		{
			EventHandler<SslCertificateValidationEventArgs> handler = ValidatingCertificate;
			if (handler != null)
				handler(this, e);
		}

		internal void WriteLog(LogLevel level, string area, string message)
		{
			IVerboseLogger log = logger;
			if (log != null && level >= log.Level)
				log.Write(level, GetType(), logId, area, message);
		}

		internal void WriteLog(LogLevel level, string area, string message, byte[] buffer, int offset, int count)
		{
			IVerboseLogger log = logger;
			if (log != null && level >= log.Level)
				log.Write(level, GetType(), logId, area, message, buffer, offset, count);
		}

		private static string ToHex(byte[] data)
		{
			return Convert.ToHexString(data).ToLowerInvariant();
		}

		#endregion

		#region Begin/End

		/// <summary>Runs the named method (the overload taking these arguments) on a worker thread.</summary>
		private IAsyncResult BeginCall(string methodName, AsyncCallback callback, object state, params object[] arguments)
		{
			MethodInfo method = FindMethod(methodName, arguments);
			Pop3AsyncResult result = new Pop3AsyncResult(this, method, callback, state, arguments);
			result.Start();
			return result;
		}

		private object EndCall(IAsyncResult asyncResult, string methodName)
		{
			if (asyncResult == null)
				throw new ArgumentNullException("asyncResult");
			Pop3AsyncResult result = asyncResult as Pop3AsyncResult;
			if (result == null)
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", methodName), "asyncResult");
			MethodInfo method = typeof(Pop3).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).First(m => m.Name == methodName);
			object value = result.End(this, method);
			Exception error = value as Exception;
			if (error != null)
			{
				if (error is Pop3Exception)
					throw new Pop3Exception((Pop3Exception)error);
				ExceptionDispatchInfo.Capture(error).Throw();
			}
			return value;
		}

		private static MethodInfo FindMethod(string name, object[] arguments)
		{
			foreach (MethodInfo method in typeof(Pop3).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (method.Name != name)
					continue;
				ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length != arguments.Length)
					continue;
				bool fits = true;
				for (int i = 0; i < parameters.Length && fits; i++)
				{
					Type type = parameters[i].ParameterType;
					fits = arguments[i] == null ? !type.IsValueType : type.IsInstanceOfType(arguments[i]);
				}
				if (fits)
					return method;
			}
			throw new MissingMethodException(typeof(Pop3).Name, name);
		}

		#endregion
	}
}
