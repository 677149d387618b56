using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using AlsaVia.Net.Protocols.Ssh;
using AlsaVia.Net.Protocols.Ssh.Packets;
using AlsaVia.Security;
using AlsaVia.Security.Cryptography;
using ByteBuffer = global::FileSystem.ByteBuffer;
using Transport = AlsaVia.Net.Protocols.Ssh.SshSession;

namespace AlsaVia.Net
{
	/// <summary>
	/// The SSH client session used by Ssh, Sftp and Scp: the connection over an ISocket, key
	/// exchange and authentication (008's client transport), and the channels of the connection
	/// protocol (sessions, TCP/IP tunnels, remote forwarding).
	/// </summary>
	public class SshSession : IDisposable
	{
		private readonly ISocket socket;
		private readonly object syncRoot = new object();
		private readonly ManualResetEvent changed = new ManualResetEvent(false);
		private ClientTransport transport;
		private ClientConnection connection;
		private ClientAuthentication authentication;
		private ClientAlgorithms algorithms;
		private SshParameters parameters = new SshParameters();
		private SshPublicKey hostKey;
		private Exception closeError;
		private SshState state;
		private bool negotiated, authenticated;
		private string userName;
		private int timeout = 60000;

		private SshFingerprintEventHandler fingerprintCheck;
		private SshAuthnRequestEventHandler authenticationRequest;
		private EventHandler<PortForwardingRequestEventArgs> forwardingRequest;

		public SshSession(ISocket socket)
		{
			if (socket == null)
				throw new ArgumentNullException("socket");
			this.socket = socket;
			this.Encoding = Encoding.UTF8;
		}

		public event SshMessageEventHandler BannerReceived;

		public event SshFingerprintEventHandler FingerprintCheck
		{
			add { fingerprintCheck += value; }
			remove { fingerprintCheck -= value; }
		}

		public event SshAuthnRequestEventHandler AuthenticationRequest
		{
			add { authenticationRequest += value; }
			remove { authenticationRequest -= value; }
		}

		public event EventHandler<PortForwardingRequestEventArgs> ForwardingRequest
		{
			add { forwardingRequest += value; }
			remove { forwardingRequest -= value; }
		}

		protected bool HasFingerprintEventHandler { get { return fingerprintCheck != null; } }
		protected bool HasAuthenticationRequestEventHandler { get { return authenticationRequest != null; } }
		internal bool HasForwardingRequestEventHandler { get { return forwardingRequest != null; } }

		public ISocket Socket { get { return socket; } }
		public SshParameters Parameters { get { return parameters; } set { parameters = value ?? new SshParameters(); } }
		public SshOptions Options { get; set; }
		public Encoding Encoding { get; set; }
		public IVerboseLogger LogWriter { get; set; }
		public int Timeout { get { return timeout; } set { timeout = value; } }
		public SshState State { get { return state; } }
		public bool IsAuthenticated { get { return authenticated && state == SshState.Ready; } }
		public string UserName { get { return userName; } }
		public EndPoint LocalEndPoint { get { return socket.LocalEndPoint; } }

		/// <summary>The server's address and port, from the socket.</summary>
		public string ServerName { get { IPEndPoint end = socket.RemoteEndPoint as IPEndPoint; return end == null ? null : end.Address.ToString(); } }
		public int ServerPort { get { IPEndPoint end = socket.RemoteEndPoint as IPEndPoint; return end == null ? 0 : end.Port; } }
		public EndPoint RemoteEndPoint { get { return socket.RemoteEndPoint; } }

		/// <summary>The server's software name from its identification line.</summary>
		public string ServerIdentification { get { return transport == null ? null : transport.Name; } }

		/// <summary>The server's host key fingerprint ("SHA256:..."), known after negotiation.</summary>
		public string Fingerprint { get { return hostKey == null ? null : hostKey.GetFingerprint(); } }

		/// <summary>The negotiated cipher and MAC, e.g. "aes256-ctr/hmac-sha2-256".</summary>
		public string Cipher { get { return algorithms == null ? null : algorithms.Description; } }

		#region Events

		protected virtual void OnBannerReceived(SshMessageEventArgs e)
		{
			SshMessageEventHandler handler = BannerReceived;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>Without a handler every host key is accepted.</summary>
		protected virtual void OnFingerprintCheck(SshFingerprintEventArgs e)
		{
			SshFingerprintEventHandler handler = fingerprintCheck;
			if (handler != null)
				handler(this, e);
			else
				e.Accept = true;
		}

		protected virtual void OnAuthenticationRequest(SshAuthnRequestEventArgs e)
		{
			SshAuthnRequestEventHandler handler = authenticationRequest;
			if (handler != null)
				handler(this, e);
		}

		internal void OnForwardingRequest(PortForwardingRequestEventArgs e)
		{
			EventHandler<PortForwardingRequestEventArgs> handler = forwardingRequest;
			if (handler != null)
				handler(this, e);
			else
				e.Reject();
		}

		#endregion

		#region Negotiation and authentication

		/// <summary>Exchanges versions and keys with the server and checks its host key.</summary>
		public void Negotiate()
		{
			lock (syncRoot)
			{
				if (transport != null)
					throw new InvalidOperationException("Session has already been negotiated.");
				ProxySocket proxySocket = socket as ProxySocket;
				if (proxySocket == null || proxySocket.Socket == null)
					throw new SshException("The SSH transport needs a connected socket.", null, SshExceptionStatus.ConnectFailure);
				algorithms = new ClientAlgorithms(parameters);
				connection = new ClientConnection(this);
				authentication = new ClientAuthentication();
				transport = new ClientTransport(this, proxySocket.Socket, algorithms, connection);
				transport.LogWriter = LogWriter;
				transport.HostKeyVerifier = new FingerprintVerifier(this);
				transport.ErrorOccurred += (sender, e) => OnBannerReceived(e);
				((Transport)transport).Initialized += (sender, e) => Signal(() => negotiated = true);
				((Transport)transport).Authenticated += (sender, e) => Signal(() => authenticated = true);
				((Transport)transport).ErrorOccurred += (sender, e) => Signal(() => { closeError = e.Data ?? new SshException("Connection closed by the server.", null, SshExceptionStatus.ConnectionClosed); state = SshState.Closed; });
				state = SshState.KeyExchange;
			}
			try
			{
				transport.Start();
			}
			catch (Exception ex)
			{
				state = SshState.Closed;
				throw Wrap(ex, "Negotiation failed.");
			}
			WaitFor(() => negotiated, "Key exchange timed out.");
			state = SshState.Ready;
		}

		/// <summary>
		/// Logs in by keyboard-interactive: the server's prompts are answered through the
		/// AuthenticationRequest event.
		/// </summary>
		public void Authenticate(string userName)
		{
			if (transport == null || !negotiated)
				throw new InvalidOperationException("Session has not been negotiated.");
			if (authenticated)
				throw new InvalidOperationException("Already authenticated.");
			this.userName = userName;
			authentication.Begin(new InteractiveAuthentication(this, userName));
			WaitFor(() => authenticated, "Authentication timed out.");
		}

		/// <summary>
		/// Logs in with a private key and/or a password; keyboard-interactive is answered with
		/// the password when the server asks for it alone (008's ClientAuthenticationHandler).
		/// </summary>
		public void Authenticate(string userName, string password, SshPrivateKey privateKey)
		{
			if (transport == null || !negotiated)
				throw new InvalidOperationException("Session has not been negotiated.");
			if (authenticated)
				throw new InvalidOperationException("Already authenticated.");
			this.userName = userName;
			authentication.Begin(new ClientAuthenticationHandler(transport, connection.ServiceName, new Credentials(userName, password, privateKey)));
			WaitFor(() => authenticated, "Authentication timed out.");
		}

		/// <summary>GSSAPI (Kerberos) login: no GSSAPI provider exists on this platform.</summary>
		public void Authenticate(SshGssApiCredentials credentials)
		{
			if (credentials == null)
				throw new ArgumentNullException("credentials");
			throw new SshException("GSSAPI authentication is not supported on this platform.", new PlatformNotSupportedException(), SshExceptionStatus.OperationFailure);
		}

		private void Signal(Action change)
		{
			lock (syncRoot)
			{
				change();
				changed.Set();
			}
		}

		private void WaitFor(Func<bool> done, string timeoutMessage)
		{
			DateTime end = DateTime.UtcNow.AddMilliseconds(timeout > 0 ? timeout : int.MaxValue / 2);
			while (true)
			{
				lock (syncRoot)
				{
					if (done())
						return;
					if (closeError != null)
						throw Wrap(closeError, closeError.Message);
					changed.Reset();
				}
				TimeSpan left = end - DateTime.UtcNow;
				if (left <= TimeSpan.Zero || !changed.WaitOne(left))
				{
					Close();
					throw new SshException(timeoutMessage, null, SshExceptionStatus.Timeout);
				}
			}
		}

		private static SshException Wrap(Exception ex, string message)
		{
			SshException sshException = ex as SshException;
			if (sshException != null)
				return new SshException(sshException.Message, sshException, sshException.Status);
			AlsaVia.Net.Protocols.Ssh.SshException transportException = ex as AlsaVia.Net.Protocols.Ssh.SshException;
			if (transportException != null)
				return new SshException(transportException.Message, ex, SshExceptionStatus.ProtocolError) { RemoteSide = transportException.IsRemote };
			return new SshException(message, ex, ex is System.Net.Sockets.SocketException ? SshExceptionStatus.SocketError : SshExceptionStatus.UnclassifiableError);
		}

		internal void CheckReady()
		{
			if (state != SshState.Ready || connection == null)
				throw new SshException(closeError != null ? closeError.Message : "Session is not connected.", closeError, SshExceptionStatus.ConnectionClosed);
			if (!authenticated)
				throw new InvalidOperationException("Not authenticated.");
		}

		/// <summary>Waits for a reply event with the session's timeout; fails if the session closes.</summary>
		internal void Wait(ManualResetEvent reply)
		{
			int index = WaitHandle.WaitAny(new WaitHandle[] { reply, changed }, timeout > 0 ? timeout : -1);
			while (index == 1 && closeError == null)
			{
				changed.Reset();
				index = WaitHandle.WaitAny(new WaitHandle[] { reply, changed }, timeout > 0 ? timeout : -1);
			}
			if (index == WaitHandle.WaitTimeout)
				throw new SshException("Timed out while waiting for the server's reply.", null, SshExceptionStatus.Timeout);
			if (index != 0 && !reply.WaitOne(0))
				throw Wrap(closeError, closeError.Message);
		}

		#endregion

		#region Channels

		public SshSecureChannel OpenSession()
		{
			return OpenChannel(SshSecureChannelType.Session, SshSecureChannel.DefaultWindowSize);
		}

		public SshSecureChannel OpenChannel(SshSecureChannelType type, int windowSize)
		{
			return OpenChannel(type, windowSize, SshSecureChannel.DefaultPacketSize);
		}

		public SshSecureChannel OpenChannel(SshSecureChannelType type, int windowSize, int maxPacketSize)
		{
			if (type != SshSecureChannelType.Session)
				throw new ArgumentException("Only session channels are opened here.", "type");
			CheckReady();
			return connection.Open(new SshSecureChannel(this, connection, type, windowSize, maxPacketSize), "session", null, 0, null, 0);
		}

		/// <summary>Opens a "direct-tcpip" channel: the server connects to host:port for us.</summary>
		public SshSecureChannel OpenTcpIpTunnel(string host, int port)
		{
			if (host == null)
				throw new ArgumentNullException("host");
			CheckReady();
			IPEndPoint local = socket.LocalEndPoint as IPEndPoint;
			return connection.Open(new SshSecureChannel(this, connection, SshSecureChannelType.DirectTcpIp, SshSecureChannel.DefaultWindowSize, SshSecureChannel.DefaultPacketSize),
				"direct-tcpip", host, port, local == null ? "127.0.0.1" : local.Address.ToString(), local == null ? 0 : local.Port);
		}

		/// <summary>
		/// Asks the server to listen on address:port ("tcpip-forward"); its connections arrive
		/// through the ForwardingRequest event. Port 0 lets the server choose.
		/// </summary>
		public SshForwardingHandle StartTcpIpForward(string address, int port)
		{
			if (address == null)
				throw new ArgumentNullException("address");
			CheckReady();
			ByteBuffer reply = connection.GlobalRequest("tcpip-forward", address, port);
			if (reply == null)
				throw new SshException(string.Format("Server refused to forward {0}:{1}.", address, port), null, SshExceptionStatus.OperationFailure);
			SshForwardingHandle handle = new SshForwardingHandle();
			handle.Address = address;
			handle.Port = port == 0 && reply.Length - reply.Position >= 4 ? (int)reply.ReadUInt32() : port;
			connection.AddForwarding(handle);
			return handle;
		}

		public void StopTcpIpForward(SshForwardingHandle handle)
		{
			if (handle == null)
				throw new ArgumentNullException("handle");
			CheckReady();
			connection.RemoveForwarding(handle);
			connection.GlobalRequest("cancel-tcpip-forward", handle.Address, handle.Port);
		}

		/// <summary>Sends an SSH_MSG_IGNORE packet so that idle connections stay open.</summary>
		public void KeepAlive()
		{
			CheckReady();
			transport.SendPacket(new OptionalDataPacket(System.Security.Cryptography.RandomNumberGenerator.GetBytes(4)));
		}

		#endregion

		#region Shutdown

		public void Disconnect()
		{
			ClientTransport current = transport;
			if (current != null && state != SshState.Closed)
				current.Stop();
			Close();
		}

		public void Close()
		{
			lock (syncRoot)
			{
				if (closeError == null)
					closeError = new SshException("Session was closed.", null, SshExceptionStatus.ConnectionClosed);
				state = SshState.Closed;
				changed.Set();
			}
			try
			{
				socket.Close();
			}
			catch (ObjectDisposedException)
			{
			}
			if (connection != null)
				connection.CloseAll();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				Close();
		}

		#endregion

		/// <summary>008's client transport with the host key checked through FingerprintCheck.</summary>
		private sealed class ClientTransport : SshClientTransport
		{
			public ClientTransport(SshSession owner, System.Net.Sockets.Socket socket, ClientAlgorithms algorithms, ClientConnection connection)
				: base(socket, typeof(SshSession), 0, 0, algorithms, connection, new Credentials(null, null, null))
			{
				this.owner = owner;
			}

			private readonly SshSession owner;

			internal override SshAuthenticationHandler CreateAuthenticator()
			{
				return owner.authentication;
			}
		}

		private sealed class FingerprintVerifier : HostKeyVerifier
		{
			private readonly SshSession owner;

			public FingerprintVerifier(SshSession owner)
			{
				this.owner = owner;
			}

			public override bool VerifyHostKey(SshPublicKey publicKey)
			{
				owner.hostKey = publicKey;
				SshFingerprintEventArgs e = new SshFingerprintEventArgs(publicKey);
				owner.OnFingerprintCheck(e);
				return e.Accept;
			}
		}

		/// <summary>
		/// The transport starts authentication as soon as the first key exchange ends; this
		/// handler holds it until Authenticate gives the credentials, then runs 008's client
		/// authentication.
		/// </summary>
		private sealed class ClientAuthentication : SshAuthenticationHandler
		{
			private SshAuthenticationHandler inner;

			public void Begin(SshAuthenticationHandler handler)
			{
				inner = handler;
				handler.Start();
			}

			public override bool ProcessPacket(MessageType messageType, ByteBuffer buffer)
			{
				if (inner == null)
					throw new AlsaVia.Net.Protocols.Ssh.SshException(true, DisconnectReason.ProtocolError, "Unexpected packet received.");
				return inner.ProcessPacket(messageType, buffer);
			}

			public override SshService CreateService()
			{
				return inner.CreateService();
			}
		}

		/// <summary>
		/// Keyboard-interactive login (RFC 4256): each SSH_MSG_USERAUTH_INFO_REQUEST is shown to
		/// OnAuthenticationRequest and its answers sent back; prompts left unanswered (Ignore)
		/// end the login.
		/// </summary>
		private sealed class InteractiveAuthentication : SshAuthenticationHandler
		{
			private const int ServiceAccept = 6, Failure = 51, Success = 52, Banner = 53, InfoRequest = 60;
			private readonly SshSession owner;
			private readonly string user;

			public InteractiveAuthentication(SshSession owner, string user)
			{
				this.owner = owner;
				this.user = user;
			}

			public override string UserName { get { return user; } }

			private void Send(int type, Action<ByteBuffer> body)
			{
				owner.transport.SendPacket(new ClientConnection.Message(type, body));
			}

			public override void Start()
			{
				Send(5, b => b.WriteString("ssh-userauth"));
			}

			public override bool ProcessPacket(MessageType messageType, ByteBuffer buffer)
			{
				switch ((int)messageType)
				{
					case ServiceAccept:
						Send(50, b =>
						{
							b.WriteString(user ?? "");
							b.WriteString(owner.connection.ServiceName);
							b.WriteString("keyboard-interactive");
							b.WriteString("");
							b.WriteString("");
						});
						return true;
					case InfoRequest:
					{
						string name = buffer.ReadString(), instruction = buffer.ReadString();
						buffer.ReadString();
						SshAuthnRequestInfo[] requests = new SshAuthnRequestInfo[buffer.ReadUInt32()];
						for (int i = 0; i < requests.Length; i++)
						{
							string prompt = buffer.ReadString();
							requests[i] = new SshAuthnRequestInfo(prompt, !buffer.ReadBoolean());
						}
						SshAuthnRequestEventArgs e = new SshAuthnRequestEventArgs(name, instruction, requests);
						owner.OnAuthenticationRequest(e);
						if (e.Ignored)
							throw new AlsaVia.Net.Protocols.Ssh.SshException(true, DisconnectReason.AuthCancelledByUser, "Authentication failed, the prompts were not answered.");
						Send(61, b =>
						{
							b.WriteUInt32((uint)requests.Length);
							foreach (SshAuthnRequestInfo request in requests)
								b.WriteString(request.Response ?? "");
						});
						return true;
					}
					case Banner:
						owner.OnBannerReceived(new SshMessageEventArgs(buffer.ReadString()));
						return true;
					case Failure:
						throw new AlsaVia.Net.Protocols.Ssh.SshException(true, DisconnectReason.AuthCancelledByUser, "Authentication failed, invalid credentials.");
					case Success:
						return false;
				}
				throw new AlsaVia.Net.Protocols.Ssh.SshException(true, DisconnectReason.ProtocolError, "Unexpected packet received.");
			}

			public override SshService CreateService()
			{
				return owner.transport.AcceptService(owner.connection.ServiceName);
			}
		}

		/// <summary>What ClientAuthenticationHandler asks for: user name, password, key.</summary>
		private sealed class Credentials : ISshKeyProvider
		{
			private readonly string userName, password;
			private readonly SshPrivateKey key;

			public Credentials(string userName, string password, SshPrivateKey key)
			{
				this.userName = userName;
				this.password = password;
				this.key = key;
			}

			public string KeyPath { get { return userName; } }
			public string GetFingerprint() { return password; }
			public SshPrivateKey LoadKey() { return key; }
		}

		/// <summary>
		/// The client's algorithm offer from SshParameters, in preference order, kept to what
		/// 008's client exchange handles (ssh-rsa/ssh-dss host keys, no compression).
		/// </summary>
		private sealed class ClientAlgorithms : ISshAlgorithmRegistry
		{
			private readonly SshParameters parameters;
			private string cipher, mac;

			public ClientAlgorithms(SshParameters parameters)
			{
				this.parameters = parameters;
			}

			private static void Add(List<string> list, Enum enabled, Enum flag, params string[] names)
			{
				if ((Convert.ToInt64(enabled) & Convert.ToInt64(flag)) != 0)
					list.AddRange(names);
			}

			public string Description { get { return cipher + "/" + mac; } }

			private static string[] Keep(string[] offer, string[] supported)
			{
				return Array.FindAll(offer, name => Array.IndexOf(supported, name) >= 0);
			}

			public string[] GetKexAlgorithms()
			{
				List<string> list = new List<string>();
				SshKeyExchangeAlgorithm kex = parameters.KeyExchangeAlgorithms;
				Add(list, kex, SshKeyExchangeAlgorithm.DiffieHellmanGroupExchangeSHA256, "diffie-hellman-group-exchange-sha256");
				Add(list, kex, SshKeyExchangeAlgorithm.DiffieHellmanGroupExchangeSHA1, "diffie-hellman-group-exchange-sha1");
				Add(list, kex, SshKeyExchangeAlgorithm.DiffieHellmanGroup14SHA1, "diffie-hellman-group14-sha1");
				Add(list, kex, SshKeyExchangeAlgorithm.DiffieHellmanGroup1SHA1, "diffie-hellman-group1-sha1");
				return list.ToArray();
			}

			// 008's registry returns the host key names from GetCipherNames and the ciphers from
			// GetHostKeyAlgorithms (KexInitPacket takes them in that order).
			public string[] GetCipherNames()
			{
				List<string> list = new List<string>();
				Add(list, parameters.HostKeyAlgorithms, SshHostKeyAlgorithm.RSA, "ssh-rsa");
				Add(list, parameters.HostKeyAlgorithms, SshHostKeyAlgorithm.DSS, "ssh-dss");
				return list.ToArray();
			}

			public string[] GetHostKeyAlgorithms()
			{
				List<string> list = new List<string>();
				SshEncryptionAlgorithm algorithms = parameters.EncryptionAlgorithms;
				if ((parameters.EncryptionModes & SshEncryptionMode.CTR) != 0)
				{
					Add(list, algorithms, SshEncryptionAlgorithm.AES, "aes256-ctr", "aes192-ctr", "aes128-ctr");
					Add(list, algorithms, SshEncryptionAlgorithm.TripleDES, "3des-ctr");
				}
				if ((parameters.EncryptionModes & SshEncryptionMode.CBC) != 0)
				{
					Add(list, algorithms, SshEncryptionAlgorithm.AES, "aes256-cbc", "aes192-cbc", "aes128-cbc");
					Add(list, algorithms, SshEncryptionAlgorithm.TripleDES, "3des-cbc");
					Add(list, algorithms, SshEncryptionAlgorithm.Blowfish, "blowfish-cbc");
				}
				return list.ToArray();
			}

			public string[] GetMacNames()
			{
				List<string> list = new List<string>();
				SshMacAlgorithm macs = parameters.MacAlgorithms;
				Add(list, macs, SshMacAlgorithm.SHA256, "hmac-sha2-256");
				Add(list, macs, SshMacAlgorithm.SHA512, "hmac-sha2-512");
				Add(list, macs, SshMacAlgorithm.SHA1, "hmac-sha1");
				Add(list, macs, SshMacAlgorithm.MD5, "hmac-md5");
				return list.ToArray();
			}

			public string[] GetCompressionNames() { return new string[] { "none" }; }

			public HashingAlgorithm GetHashAlgorithm(string name)
			{
				switch (name)
				{
					case "diffie-hellman-group1-sha1":
					case "diffie-hellman-group14-sha1":
					case "diffie-hellman-group-exchange-sha1":
						return new HashingAlgorithm(HashingAlgorithmId.Sha1);
					case "diffie-hellman-group-exchange-sha256":
						return new HashingAlgorithm(HashingAlgorithmId.Sha256);
				}
				return null;
			}

			public CipherAlgorithm CreateCipher(string name, bool encrypt)
			{
				if (name == null)
					return null;
				if (encrypt)
					cipher = name;
				return new CipherAlgorithm(name, encrypt);
			}

			public HashingAlgorithm GetMac(string name, out int keyLength)
			{
				HashingAlgorithmId id;
				switch (name)
				{
					case "hmac-sha1": id = HashingAlgorithmId.Sha1; keyLength = 20; break;
					case "hmac-md5": id = HashingAlgorithmId.Md5; keyLength = 16; break;
					case "hmac-sha2-256": id = HashingAlgorithmId.Sha256; keyLength = 32; break;
					case "hmac-sha2-512": id = HashingAlgorithmId.Sha512; keyLength = 64; break;
					default: keyLength = 0; return null;
				}
				mac = name;
				return new HashingAlgorithm(id) { KeyMode = HashingAlgorithmKeyMode.Hmac };
			}

			public ISshRequestHandler CreateCompression(string name, bool compress)
			{
				return null;
			}

			public bool TryGetDhParameters(int keySize, out DiffieHellmanParameters parameters)
			{
				parameters = default(DiffieHellmanParameters);
				return false;
			}

			public int[] GetKeySizes() { return new int[0]; }

			public SshPrivateKey LoadPrivateKey(string name, out SignatureHashAlgorithm hashAlgorithm)
			{
				hashAlgorithm = SignatureHashAlgorithm.Sha1;
				return null;
			}
		}
	}
}
