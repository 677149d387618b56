namespace AlsaVia.Net
{
	using AlsaVia.FileSystem;

	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using System.Text;
	using System.Threading.Tasks;
	using System.Security.Cryptography.X509Certificates;

	/// <summary>
	/// A <see cref="NetConnection"/> based file transfer client. Can be used for both SSH and FTP (SSL) clients.
	/// </summary>
	public class FileTransferClient : NetConnection, IDisposable, IFtpClient
	{

		/// <summary>
		/// Base constructor
		/// </summary>
		public FileTransferClient()
		{
			// The settings object is built with this client as its owner before any other setup,
			// because line 35 writes through it and the Inner setter later links it to the
			// protocol's own settings.
			this.settings = new FileTransferSettings(this);
			this.encoding = CharMap.Default;
			this.transferType = AlsaVia.FileSystem.TransferType.Binary;
			this.ftpTransferMode = FtpTransferMode.Stream;
			// This is the starting value held for Timeout. It is copied to each new inner client
			// when Inner is assigned, so a value set before connecting still takes effect.
			this.timeout = 60000;
			// Passive mode is on by default. It matters only for FTP and is pushed to the Ftp
			// instance when Inner is set.
			this.passiveMode = true;
			// This must come after line 29, since the flag lives in the settings object. The Inner
			// setter reads it back when an Ftp instance is attached.
			this.settings.FtpSecureTransfers = true;
			// A plain NetProxy is the default. For FTP it is turned into an FtpProxy at connect
			// time by CreateFtpProxy, and for SFTP it is passed on as it is.
			this.proxy = new NetProxy();
		}

		/// <summary>
		/// This disposes the current protocol client and clears it through the Inner setter rather
		/// than the field. Going through the setter detaches every caller handler from the old
		/// instance before it is dropped. The null check makes repeated calls, including a Dispose
		/// after a failed connect, do nothing.
		/// </summary>
		private void ReleaseInner()
		{
			if (this.inner != null)
			{
				((IDisposable)this.inner).Dispose();
				// Setting the property and not the field is what unhooks the event handlers.
				// Assigning the field alone would leave the disposed instance holding the caller's
				// delegates.
				this.Inner = null;
			}
		}

		/// <summary>
		/// This is the continuation for ConnectAsync without a port. It runs whether the task
		/// succeeds or faults, because it is registered without NotOnFaulted. On success it copies
		/// the host and port into the base class. On a fault it releases the inner client, so
		/// EnsureNotConnected lets the next connect attempt through.
		/// </summary>
		private void OnConnectCompleted(Task O)
		{
			if (!O.IsFaulted)
			{
				// The inner client is the source of the resolved host and port, and the base
				// values are kept in step here.
				this.ServerName = this.Inner.ServerName;
				this.ServerPort = this.Inner.ServerPort;
			}
			else
			{
				// Without this, a failed connect would leave inner set, and every later Connect
				// would throw "Client is already connected."
				this.ReleaseInner();
			}
		}

		/// <summary>
		/// This runs only after a GSSAPI login succeeds, because of the NotOnFaulted and
		/// NotOnCanceled flags at registration. The user name is taken from the inner client, since
		/// the credentials object carries it there.
		/// </summary>
		private void OnGssApiLoginCompleted(Task O)
		{
			this.UserName = this.Inner.UserName;
		}

		/// <summary>
		/// This mirrors OnConnectCompleted for the overloads that take a port, with the same
		/// release on fault.
		/// </summary>
		private void OnConnectWithPortCompleted(Task O)
		{
			if (!O.IsFaulted)
			{
				this.ServerName = this.Inner.ServerName;
				this.ServerPort = this.Inner.ServerPort;
			}
			else
			{
				this.ReleaseInner();
			}
		}

		/// <summary>
		/// This runs only after a successful password login, and it copies the name the inner
		/// client settled on.
		/// </summary>
		private void OnLoginCompleted(Task O)
		{
			this.UserName = this.Inner.UserName;
		}

		/// <summary>
		/// This runs only after a successful FTP account login.
		/// </summary>
		private void OnAccountLoginCompleted(Task O)
		{
			this.UserName = this.Inner.UserName;
		}

		/// <summary>
		/// This runs only after a successful SSH private key login, with or without a password.
		/// </summary>
		private void OnPrivateKeyLoginCompleted(Task O)
		{
			this.UserName = this.Inner.UserName;
		}

		/// <summary>
		/// This maps the FTP flavours to their TLS mode: plain FTP uses none, FtpExs uses explicit
		/// and FtpImplicit uses implicit. Sftp and any other value fall through to None, and the
		/// SFTP paths never call this.
		/// </summary>
		private SslMode GetSslMode(TransferProtocol protocol)
		{
			switch (protocol)
			{
				case TransferProtocol.Ftp:
					{
						return SslMode.None;
					}
				case TransferProtocol.FtpSslExplicit:
					{
						return SslMode.Explicit;
					}
				case TransferProtocol.FtpSslImplicit:
					{
						return SslMode.Implicit;
					}
			}
			return SslMode.None;
		}

		/// <summary>
		/// FTP needs an FtpProxy. If the caller already supplied one, that same instance is used.
		/// Otherwise a new FtpProxy is filled field by field from the current proxy. Because it is
		/// a copy made at connect time, changes to Proxy after connecting do not reach the FTP
		/// connection.
		/// </summary>
		private FtpProxy CreateFtpProxy()
		{
			// Reusing the caller's FtpProxy keeps any FTP-specific proxy settings that the field
			// copy below would not carry.
			if (this.proxy is FtpProxy)
			{
				return (FtpProxy)this.proxy;
			}
			// Only the members listed below are carried over. A NetProxy subclass with extra state
			// loses that state in the copy.
			FtpProxy ftpProxy = new FtpProxy();
			ftpProxy.AuthenticationMethod = (FtpProxyAuthentication)this.proxy.AuthenticationMethod;
			ftpProxy.BypassList = this.proxy.BypassList;
			ftpProxy.BypassProxyOnLocal = this.proxy.BypassProxyOnLocal;
			ftpProxy.Credentials = this.proxy.Credentials;
			ftpProxy.Domain = this.proxy.Domain;
			ftpProxy.Encoding = this.proxy.Encoding;
			ftpProxy.Host = this.proxy.Host;
			ftpProxy.LocalPortRange = this.proxy.LocalPortRange;
			ftpProxy.LogWriter = this.proxy.LogWriter;
			ftpProxy.Password = this.proxy.Password;
			ftpProxy.Port = this.proxy.Port;
			ftpProxy.ProxyType = (FtpProxyType)this.proxy.ProxyType;
			ftpProxy.SendRetryTimeout = this.proxy.SendRetryTimeout;
			ftpProxy.UserName = this.proxy.UserName;
			return ftpProxy;
		}

		/// <summary>
		/// "Connected" here means an inner instance exists, not that its socket is open. An
		/// instance that lost its link but was never released still blocks a new Connect.
		/// </summary>
		private void EnsureNotConnected()
		{
			if (this.inner != null)
			{
				// This is thrown before any new inner client is created, so the live instance and
				// its handlers are left untouched.
				throw new InvalidOperationException("Client is already connected.");
			}
		}

		/// <summary>
		/// This is the guard for every forwarded operation. It only checks that an inner instance
		/// exists. Checks for being connected or logged in, and the errors for them, come from the
		/// inner client.
		/// </summary>
		private void EnsureInner()
		{
			if (this.inner == null)
			{
				throw new InvalidOperationException("Inner instance is not set.");
			}
		}

		/// <summary>
		/// This wraps the inner client's settings. It is created once per FileTransferClient and
		/// relinked to each new inner instance.
		/// </summary>
		private FileTransferSettings settings;

		private bool passiveMode;

		private FtpTransferMode ftpTransferMode;

		private NetProxy proxy;

		/// <summary>
		/// When this is null, connects use the proxy. When it is set, the proxy is not assigned and
		/// the factory is handed to the inner client instead.
		/// </summary>
		private ISocketFactory socketFactory;

		/// <summary>
		/// Handlers are kept here as well as on the live inner client, so they can be attached
		/// again to the next instance the Inner setter installs.
		/// </summary>
		private EventHandler<SslCertificateValidationEventArgs> validatingCertificateHandler;

		/// <summary>
		/// This handler is kept as one multicast delegate. SFTP subscribes through a wrapper of its
		/// Invoke, so its add, remove and the Inner setter must always unhook the wrapper of the
		/// current value before the field changes.
		/// </summary>
		private EventHandler<SshFingerprintEventArgs> fingerprintCheckHandler;

		/// <summary>
		/// There is only one live protocol client at a time, either an Ftp or an Sftp, created by
		/// Connect or ConnectAsync. Its presence alone counts as connected for EnsureNotConnected
		/// and EnsureInner.
		/// </summary>
		private IFtpClient inner;

		private Encoding encoding;

		/// <summary>
		/// The limits below are cached so that values set before connecting are applied when Inner
		/// is assigned.
		/// </summary>
		private int maxDownloadSpeed;

		private int maxUploadSpeed;

		private int timeout;

		private AlsaVia.FileSystem.TransferType transferType;

		/// <summary>
		/// These handler fields let caller subscriptions survive from one inner instance to the
		/// next. The Inner setter removes them from the old instance and adds them to the new one.
		/// </summary>
		private EventHandler<FileTransferIssueEventArgs> fileTransferIssueHandler;

		private EventHandler<DirectoryTraversingEventArgs> traversingHandler;

		private EventHandler<FileTransferProgressEventArgs> transferProgressChangedHandler;

		private EventHandler<DeleteProgressChangedEventArgs> deleteProgressChangedHandler;

		private EventHandler<ListRemoteItemEventArgs> listItemReceivedHandler;

		/// <summary>
		/// Occures when SSL/TLS certificate of the server is validated.
		/// </summary>
		/// <remarks>
		/// Applies to FTP based connections.
		/// </remarks>
		public event EventHandler<SslCertificateValidationEventArgs> ValidatingCertificate
		{
			// A null handler is ignored. Otherwise the handler is recorded for later connections
			// and, if an Ftp instance is live, attached to it at once. An SFTP inner client never
			// receives it.
			add
			{
				if (value != null)
				{
					this.validatingCertificateHandler += value;
					Ftp ftp = this.inner as Ftp;
					if (ftp != null)
					{
						ftp.ValidatingCertificate += value;
					}
				}
			}
			// This removes the handler from the record and from a live Ftp instance. Removing a
			// handler that was never added leaves both unchanged.
			remove
			{
				if (value != null)
				{
					this.validatingCertificateHandler -= value;
					Ftp ftp = this.inner as Ftp;
					if (ftp != null)
					{
						ftp.ValidatingCertificate -= value;
					}
				}
			}
		}

		/// <summary>
		/// Occures when SSH server's public key needs be validated.
		/// </summary>
		public event EventHandler<SshFingerprintEventArgs> FingerprintCheck
		{
			// Adding works in three steps: unhook the wrapper of the current multicast value,
			// combine, then hook a wrapper of the new value. Doing it in any other order would
			// leave an old wrapper on the Sftp instance, and that wrapper would still call
			// handlers the caller later removes.
			add
			{
				Sftp sftp = this.inner as Sftp;
				if (sftp != null && this.fingerprintCheckHandler != null)
				{
					// A delegate built from Invoke compares equal only to one built from the same
					// multicast instance. That is why this runs before the field is reassigned on
					// the next line.
					sftp.FingerprintCheck -= new SshFingerprintEventHandler(this.fingerprintCheckHandler.Invoke);
				}
				// Adding null is allowed and leaves the field as it was. The wrapper is still
				// removed and added back, which has no net effect.
				this.fingerprintCheckHandler += value;
				// If the last handler was removed, the field is null and no wrapper is hooked.
				// That leaves the Sftp instance with no fingerprint subscriber from this client.
				if (sftp != null && this.fingerprintCheckHandler != null)
				{
					sftp.FingerprintCheck += new SshFingerprintEventHandler(this.fingerprintCheckHandler.Invoke);
				}
			}
			// This works in the same three steps as add, so the Sftp instance always holds exactly
			// one wrapper, around the current combined handler, or none.
			remove
			{
				Sftp sftp = this.inner as Sftp;
				if (sftp != null && this.fingerprintCheckHandler != null)
				{
					sftp.FingerprintCheck -= new SshFingerprintEventHandler(this.fingerprintCheckHandler.Invoke);
				}
				// Removing a handler that was never added leaves the field unchanged. The wrapper
				// is then added back as it was.
				this.fingerprintCheckHandler -= value;
				if (sftp != null && this.fingerprintCheckHandler != null)
				{
					sftp.FingerprintCheck += new SshFingerprintEventHandler(this.fingerprintCheckHandler.Invoke);
				}
			}
		}

		/// <summary>
		/// Inner socket type
		/// </summary>
		public IFtpClient Inner
		{
			// This returns null before the first connect, after Dispose and after a failed
			// connect.
			get
			{
				return this.inner;
			}
			// This is the only place where caller handlers and cached settings move between inner
			// instances. Detach from the old instance first, then attach to the new one. Reversing
			// that order would leave the old instance raising events into caller code.
			private set
			{
				// Each handler is removed from the old instance. Removing a null delegate has no
				// effect, so handlers that were never set need no check.
				if (this.inner != null)
				{
					this.inner.DeleteProgressChanged -= this.deleteProgressChangedHandler;
					this.inner.ListItemReceived -= this.listItemReceivedHandler;
					this.inner.FileTransferIssue -= this.fileTransferIssueHandler;
					this.inner.TransferProgressChanged -= this.transferProgressChangedHandler;
					this.inner.Traversing -= this.traversingHandler;
					Ftp ftp = this.inner as Ftp;
					if (ftp != null)
					{
						ftp.ValidatingCertificate -= this.validatingCertificateHandler;
					}
					Sftp sftp = this.inner as Sftp;
					if (sftp != null && this.fingerprintCheckHandler != null)
					{
						// This wrapper equals the one added earlier only while
						// fingerprintCheckHandler still holds the same multicast value, which the
						// event accessors guarantee by rehooking on every change.
						sftp.FingerprintCheck -= new SshFingerprintEventHandler(this.fingerprintCheckHandler.Invoke);
					}
				}
				// From here on, the cached values and handlers are pushed to the new instance. A
				// null value ends with the field cleared and nothing attached.
				this.inner = value;
				if (this.inner != null)
				{
					// The settings wrapper now reads and writes the new protocol's settings.
					// Values kept only on the previous inner settings are not carried over.
					this.settings.InnerSettings = this.inner.Settings;
					// Every value below was cached by a property setter. It is replayed here so
					// that configuring the client before Connect has the same effect as
					// configuring it after.
					this.inner.LogWriter = this.LogWriter;
					this.inner.Encoding = this.encoding;
					this.inner.MaxDownloadSpeed = this.maxDownloadSpeed;
					this.inner.MaxUploadSpeed = this.maxUploadSpeed;
					this.inner.Timeout = this.timeout;
					this.inner.TransferType = this.transferType;
					this.inner.DeleteProgressChanged += this.deleteProgressChangedHandler;
					this.inner.ListItemReceived += this.listItemReceivedHandler;
					this.inner.FileTransferIssue += this.fileTransferIssueHandler;
					this.inner.TransferProgressChanged += this.transferProgressChangedHandler;
					this.inner.Traversing += this.traversingHandler;
					// These are FTP-only options. The Ftp instance has to receive them before its
					// Connect runs, which is why Connect assigns Inner before it connects.
					Ftp ftp2 = this.inner as Ftp;
					if (ftp2 != null)
					{
						ftp2.TransferMode = this.ftpTransferMode;
						ftp2.Passive = this.passiveMode;
						ftp2.SecureTransfers = this.settings.FtpSecureTransfers;
						// The certificate handler must be attached before the TLS handshake inside
						// Connect, or the validation callback would miss the handshake.
						ftp2.ValidatingCertificate += this.validatingCertificateHandler;
						// This hands on the caller's factory, which can be null. When it is not
						// null, Connect does not assign a proxy.
						ftp2.SetSocketFactory(this.socketFactory);
					}
					Sftp sftp2 = this.inner as Sftp;
					if (sftp2 != null)
					{
						// The wrapper is hooked only when a handler exists. The remove path above
						// uses the same test, so the two stay balanced.
						if (this.fingerprintCheckHandler != null)
						{
							sftp2.FingerprintCheck += new SshFingerprintEventHandler(this.fingerprintCheckHandler.Invoke);
						}
						// SFTP receives the same socket factory as FTP.
						sftp2.SetSocketFactory(this.socketFactory);
					}
				}
			}
		}

		/// <summary>
		/// The logger is stored on the base and also passed to the live inner client. The Inner
		/// setter copies it to every new instance as well.
		/// </summary>
		public override IVerboseLogger LogWriter
		{
			get
			{
				return base.LogWriter;
			}
			set
			{
				base.LogWriter = value;
				if (this.inner != null)
				{
					this.inner.LogWriter = value;
				}
			}
		}

		/// <summary>
		/// Username
		/// </summary>
		public override string UserName
		{
			// The user name is read from the inner client and not from the base. Before a connect,
			// and after a release, this returns null whatever was stored on the base.
			get
			{
				if (this.inner == null)
				{
					return null;
				}
				return this.inner.UserName;
			}
			// Writes go to the base only. The getter above never reads them, so the value lives on
			// the inner client.
			protected set
			{
				base.UserName = value;
			}
		}

		/// <summary>
		/// Host name to connect
		/// </summary>
		public override string ServerName
		{
			// This follows the inner client. It is null when no inner client exists, even though
			// Connect also copies the name into the base.
			get
			{
				if (this.inner == null)
				{
					return null;
				}
				return this.inner.ServerName;
			}
			protected set
			{
				base.ServerName = value;
			}
		}

		/// <summary>
		/// Port to connect
		/// </summary>
		public override int ServerPort
		{
			// This is 0 when no inner client exists, which is outside the 1 to 65535 range that
			// Connect accepts, so it cannot be mistaken for a real port.
			get
			{
				if (this.inner == null)
				{
					return 0;
				}
				return this.inner.ServerPort;
			}
			protected set
			{
				base.ServerPort = value;
			}
		}

		/// <summary>
		/// True if client is connected to server
		/// </summary>
		public override bool IsConnected
		{
			// With no inner client the answer is false without contacting anything. Otherwise the
			// inner client's own connection state is returned.
			get
			{
				if (this.inner == null)
				{
					return false;
				}
				return this.inner.IsConnected;
			}
		}

		/// <summary>
		/// True if client logged in
		/// </summary>
		public override bool IsAuthenticated
		{
			// This is false until a login on the inner client succeeds, and false again once the
			// inner client is gone.
			get
			{
				if (this.inner == null)
				{
					return false;
				}
				return this.inner.IsAuthenticated;
			}
		}

		/// <summary>
		/// The explicit interface member returns the wrapper, not the inner settings, so callers
		/// that go through IFtpClient also see the same values that survive reconnects.
		/// </summary>
		IFtpClientSettings IFtpClient.Settings
		{
			get
			{
				return this.settings;
			}
		}

		/// <summary>
		/// Transfer settings
		/// </summary>
		public FileTransferSettings Settings
		{
			get
			{
				return this.settings;
			}
		}

		/// <summary>
		/// Gets local endpoint of the current connection.
		/// </summary>
		/// <exception cref="InvalidOperationException">Client is not connected.</exception>
		public EndPoint LocalEndPoint
		{
			// This throws instead of returning null when there is no inner client. Any inner
			// client that is not an Ftp is treated as an Sftp, because Connect only ever creates
			// those two.
			get
			{
				if (this.inner == null)
				{
					throw new InvalidOperationException("Not connected to the server.");
				}
				Ftp ftp = this.inner as Ftp;
				if (ftp != null)
				{
					return ftp.LocalEndPoint;
				}
				return ((Sftp)this.inner).LocalEndPoint;
			}
		}

		/// <summary>
		/// Gets remote endpoint of the current connection.
		/// </summary>
		/// <exception cref="InvalidOperationException">Client is not connected.</exception>
		public EndPoint RemoteEndPoint
		{
			// This follows the same rules as LocalEndPoint: it throws when not connected and casts
			// to Sftp for anything that is not an Ftp.
			get
			{
				if (this.inner == null)
				{
					throw new InvalidOperationException("Not connected to the server.");
				}
				Ftp ftp = this.inner as Ftp;
				if (ftp != null)
				{
					return ftp.RemoteEndPoint;
				}
				return ((Sftp)this.inner).RemoteEndPoint;
			}
		}

		/// <summary>
		/// Set to true if current connection is over SSL; Regardless of secure transfers settings.
		/// </summary>
		public bool IsSecured
		{
			// For FTP this reports whether the control link is actually over TLS. Any inner client
			// that is not an Ftp gives true, so an SFTP session always reports secured. With no
			// inner client it throws.
			get
			{
				if (this.inner == null)
				{
					throw new InvalidOperationException("Not connected to the server.");
				}
				Ftp ftp = this.inner as Ftp;
				return !(ftp != null) || ftp.IsSecured;
			}
		}

		/// <summary>
		/// Gets public key fingerprint of the SSH server, or the certificate thumbprint of the FTP server. Returns null if no certificate is available.
		/// </summary>
		public string Fingerprint
		{
			// For SFTP this returns the host key fingerprint. For FTP it returns the thumbprint of
			// the leaf server certificate, or null when there is no TLS socket, no certificate or
			// no leaf, as on plain FTP.
			get
			{
				if (this.inner == null)
				{
					throw new InvalidOperationException("Not connected to the server.");
				}
				Sftp sftp = this.inner as Sftp;
				if (sftp != null)
				{
					return sftp.Fingerprint;
				}
				Ftp ftp = this.inner as Ftp;
				// Each link in the chain is checked in turn, because a plain FTP connection has no
				// TLS socket at all.
				if (ftp.TlsSocket != null && ftp.TlsSocket.ServerCertificate != null && ftp.TlsSocket.ServerCertificate.LeafCertificate != null)
				{
					return ftp.TlsSocket.ServerCertificate.LeafCertificate.Thumbprint;
				}
				return null;
			}
		}

		/// <summary>
		/// Net proxy
		/// </summary>
		public NetProxy Proxy
		{
			get
			{
				return this.proxy;
			}
			// Null is rejected so that CreateFtpProxy and the SFTP connect path can read proxy
			// members without checks. A new proxy takes effect only at the next connect, and only
			// when no socket factory is set.
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value", "Cannot set null proxy.");
				}
				this.proxy = value;
			}
		}

		/// <summary>
		/// True if FTP operations must use passive mode
		/// </summary>
		[Obsolete("Please use FtpPassiveMode instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public bool Passive
		{
			// This is a kept-for-compatibility alias, and it writes through FtpPassiveMode so both
			// names share one stored value.
			get
			{
				return this.FtpPassiveMode;
			}
			set
			{
				this.FtpPassiveMode = value;
			}
		}

		/// <summary>
		/// True if FTP operations must use passive mode
		/// </summary>
		public bool FtpPassiveMode
		{
			get
			{
				return this.passiveMode;
			}
			// The value is cached for future connects and applied to a live Ftp instance at once.
			// For SFTP it is only stored.
			set
			{
				this.passiveMode = value;
				if (this.inner is Ftp)
				{
					((Ftp)this.inner).Passive = value;
				}
			}
		}

		/// <summary>
		/// FTP transfer mode
		/// </summary>
		[Obsolete("Please use FtpTransferMode instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public FtpTransferMode TransferMode
		{
			// This is an alias of FtpTransferMode, kept so old callers keep working.
			get
			{
				return this.FtpTransferMode;
			}
			set
			{
				this.FtpTransferMode = value;
			}
		}

		/// <summary>
		/// Reads prefer the live Ftp instance's mode, so a change made inside the FTP client shows
		/// here. Without an Ftp instance, the cached value is returned.
		/// </summary>
		public FtpTransferMode FtpTransferMode
		{
			get
			{
				if (this.inner is Ftp)
				{
					return ((Ftp)this.inner).TransferMode;
				}
				return this.ftpTransferMode;
			}
			// Writes go to the cache and to a live Ftp instance, and the cache is applied to any
			// later Ftp by the Inner setter.
			set
			{
				this.ftpTransferMode = value;
				if (this.inner is Ftp)
				{
					((Ftp)this.inner).TransferMode = value;
				}
			}
		}

		/// <summary>
		/// True if transfers must be encrypted when connection is set to FTPEXS/FTPIMPL mode
		/// </summary>
		[Obsolete("Please use Settings.FtpSecureTransfers instead.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool SecureTransfers
		{
			// This is an alias of Settings.FtpSecureTransfers. The value reaches an Ftp instance
			// only when Inner is assigned, not when it is set.
			get
			{
				return this.settings.FtpSecureTransfers;
			}
			set
			{
				this.settings.FtpSecureTransfers = value;
			}
		}

		/// <summary>
		/// Gets true if client is busy with the command.
		/// </summary>
		public bool IsBusy
		{
			// Busy state exists only for FTP. SFTP and the disconnected state always report false.
			get
			{
				if (this.inner == null)
				{
					return false;
				}
				return this.inner is Ftp && ((Ftp)this.inner).IsBusy;
			}
		}

		/// <summary>
		/// Obtains SSH session.
		/// </summary>
		/// <remarks>
		/// Returns null if connection is not set to SFTP protocol.
		/// </remarks>
		[Obsolete("Please use SshSession instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public SshSession Session
		{
			// This is an alias of SshSession, with the same throwing and null rules.
			get
			{
				return this.SshSession;
			}
		}

		/// <summary>
		/// Obtains SSH session.
		/// </summary>
		/// <remarks>
		/// Returns null if connection is not set to SFTP protocol.
		/// </remarks>
		public SshSession SshSession
		{
			// This throws when there is no inner client and returns null for FTP, so a null result
			// means "connected, but not SFTP".
			get
			{
				if (this.inner == null)
				{
					throw new InvalidOperationException("Not connected to the server.");
				}
				if (this.inner is Sftp)
				{
					return ((Sftp)this.inner).Session;
				}
				return null;
			}
		}

		/// <summary>
		/// Disposing resources
		/// </summary>
		public void Dispose()
		{
			// Dispose only releases the inner client. The same object can be connected again
			// afterwards, because EnsureNotConnected passes once inner is null.
			this.ReleaseInner();
		}

		/// <summary>
		/// Connects to the server using the specified protocol.
		/// </summary>
		/// <param name="serverName">Hostname to connect. Must not be null nor empty.</param>
		/// <param name="transferMode">File transfer protocol</param>
		/// <exception cref="InvalidOperationException">Client is already connected</exception>
		/// <exception cref="ArgumentNullException"><paramref name="serverName"/> is null</exception>
		/// <exception cref="ArgumentException">ServerName cannot be empty</exception>
		public void Connect(string serverName, TransferProtocol transferMode)
		{
			// The host checks run before EnsureNotConnected, so a bad argument is reported even
			// when the client is already connected.
			if (serverName == null)
			{
				throw new ArgumentNullException("serverName", "Hostname cannot be null.");
			}
			if (serverName.Length == 0)
			{
				throw new ArgumentException("Hostname cannot be empty.", "serverName");
			}
			// This is checked before any new inner client is made, so a second Connect cannot
			// replace, and orphan, the live instance.
			this.EnsureNotConnected();
			try
			{
				switch (transferMode)
				{
					case TransferProtocol.Ftp:
					case TransferProtocol.FtpSslExplicit:
					case TransferProtocol.FtpSslImplicit:
						{
							// Assigning through Inner, before connecting, pushes cached options,
							// handlers and the socket factory onto the instance before its
							// handshake starts.
							this.Inner = new Ftp();
							Ftp ftp = (Ftp)this.inner;
							// A socket factory replaces the proxy. The two are never both given to
							// the inner client by this method.
							if (this.socketFactory == null)
							{
								ftp.Proxy = this.CreateFtpProxy();
							}
							// The protocol enum selects plain, explicit TLS or implicit TLS on the
							// same Ftp type.
							SslMode sslMode = this.GetSslMode(transferMode);
							ftp.Connect(serverName, sslMode);
							break;
						}
					case TransferProtocol.Sftp:
						{
							// SFTP takes the caller's proxy as it is, with no FtpProxy conversion.
							this.Inner = new Sftp();
							Sftp sftp = (Sftp)this.inner;
							if (this.socketFactory == null)
							{
								sftp.Proxy = this.proxy;
							}
							sftp.Connect(serverName);
							break;
						}
				}
				// The resolved host and port are copied into the base. Public reads still go to
				// the inner client.
				this.ServerName = this.inner.ServerName;
				this.ServerPort = this.inner.ServerPort;
			}
			catch
			{
				// Any failure, including an unknown protocol that leaves inner null, ends with no
				// inner client, so the next Connect is not blocked. The bare throw keeps the
				// original exception and stack.
				this.ReleaseInner();
				throw;
			}
		}

		/// <summary>
		/// Connects to the server at the specified port using the specified protocol.
		/// </summary>
		/// <param name="serverName">Hostname to connect. Must not be null nor empty.</param>
		/// <param name="serverPort">Port to connect</param>
		/// <param name="transferMode">File transfer protocol</param>
		/// <exception cref="InvalidOperationException">Client is already connected</exception>
		/// <exception cref="ArgumentNullException"><paramref name="serverName"/> is null</exception>
		/// <exception cref="ArgumentException">ServerName cannot be empty</exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="serverPort"/> is out of range</exception>
		public void Connect(string serverName, int serverPort, TransferProtocol transferMode)
		{
			if (serverName == null)
			{
				throw new ArgumentNullException("serverName", "Hostname cannot be null.");
			}
			if (serverName.Length == 0)
			{
				throw new ArgumentException("Hostname cannot be empty.", "serverName");
			}
			// The valid ports are 1 to 65535. Port 0 and negative values are rejected before
			// anything is created.
			if (serverPort < 1 || serverPort > 65535)
			{
				throw new ArgumentOutOfRangeException("serverPort", serverPort, "Port is out of range of valid values.");
			}
			// This is the same ordering as the overload without a port: arguments first, then the
			// connected check, then creating the instance.
			this.EnsureNotConnected();
			try
			{
				switch (transferMode)
				{
					case TransferProtocol.Ftp:
					case TransferProtocol.FtpSslExplicit:
					case TransferProtocol.FtpSslImplicit:
						{
							this.Inner = new Ftp();
							Ftp ftp = (Ftp)this.inner;
							if (this.socketFactory == null)
							{
								ftp.Proxy = this.CreateFtpProxy();
							}
							SslMode sslMode = this.GetSslMode(transferMode);
							// The explicit port is passed through, and the TLS mode still comes
							// from the protocol.
							ftp.Connect(serverName, serverPort, sslMode);
							break;
						}
					case TransferProtocol.Sftp:
						{
							this.Inner = new Sftp();
							Sftp sftp = (Sftp)this.inner;
							if (this.socketFactory == null)
							{
								sftp.Proxy = this.proxy;
							}
							// SFTP uses the caller's port here, whereas the async overload without
							// a port fixes 22.
							sftp.Connect(serverName, serverPort);
							break;
						}
				}
				this.ServerName = this.inner.ServerName;
				this.ServerPort = this.inner.ServerPort;
			}
			catch
			{
				// This behaves as in the other Connect: release, then rethrow the original
				// exception.
				this.ReleaseInner();
				throw;
			}
		}

		/// <summary>
		/// Disconnects from host
		/// </summary>
		public void Disconnect()
		{
			// Calling this with no inner client does nothing.
			if (this.inner != null)
			{
				this.inner.Disconnect();
				// This assigns the field rather than Inner, so the setter's handler detaching and
				// the disposal in ReleaseInner do not run here. A new Connect is still allowed
				// because inner is null.
				this.inner = null;
			}
		}

		/// <summary>
		/// Performs login operation
		/// </summary>
		/// <param name="userName">UserName</param>
		/// <param name="password">Password</param>
		/// <exception cref="InvalidOperationException">Client is not connected.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="password"/> is null.</exception>
		/// <exception cref="AuthenticationFailedException">Invalid credentials or login is not allowed.</exception>
		public void Login(string userName, string password)
		{
			this.EnsureInner();
			// A null password is refused only on this overload. The private key overloads pass
			// null on purpose.
			if (password == null)
			{
				throw new ArgumentNullException("password");
			}
			this.inner.Login(userName, password);
			// The user name is read back from the inner client after the login, so it reflects the
			// name the protocol actually used.
			this.UserName = this.Inner.UserName;
		}

		/// <summary>
		/// Performs login operation
		/// </summary>
		/// <param name="userName">UserName</param>
		/// <param name="password">Password</param>
		/// <param name="account">Account</param>
		/// <exception cref="InvalidOperationException">Client is not connected.</exception>
		/// <exception cref="AuthenticationFailedException">Invalid credentials or login is not allowed.</exception>
		public void Login(string userName, string password, string account)
		{
			this.EnsureInner();
			// Accounts are an FTP login concept, so SFTP is refused before anything is sent.
			if (this.inner is Sftp)
			{
				throw new InvalidOperationException("Could not use account with SFTP protocol. Please use Ssh Private Key instead.");
			}
			((Ftp)this.inner).Login(userName, password, account);
			this.UserName = this.Inner.UserName;
		}

		/// <summary>
		/// This is the SSH key login, and it accepts an optional password, which may be null. Any
		/// inner client that is not an Ftp is cast to Sftp.
		/// </summary>
		public void Login(string userName, string password, SshPrivateKey privateKey)
		{
			this.EnsureInner();
			// Key logins are SFTP-only. An Ftp instance is refused before any cast.
			if (this.inner is Ftp)
			{
				throw new InvalidOperationException("Cannot use Ssh Private Key with FTP protocol.");
			}
			((Sftp)this.inner).Login(userName, password, privateKey);
			this.UserName = this.Inner.UserName;
		}

		/// <summary>
		/// Performs login operation
		/// </summary>
		/// <param name="userName">UserName</param>
		/// <param name="privateKey">Ssh Private Key</param>
		/// <exception cref="InvalidOperationException">Client is not connected.</exception>
		/// <exception cref="AuthenticationFailedException">Invalid credentials or login is not allowed.</exception>
		public void Login(string userName, SshPrivateKey privateKey)
		{
			// A null password means key-only authentication. It skips the null check of the
			// password overload because it goes through the key path.
			this.Login(userName, null, privateKey);
		}

		/// <summary>
		/// This is the GSSAPI login, available only on SFTP. The user name is taken from the inner
		/// client afterwards.
		/// </summary>
		public void Login(SshGssApiCredentials credentials)
		{
			this.EnsureInner();
			if (this.inner is Ftp)
			{
				throw new InvalidOperationException("Cannot use Ssh GssApi Credentials with FTP protocol.");
			}
			((Sftp)this.inner).Login(credentials);
			this.UserName = this.Inner.UserName;
		}

		/// <summary>
		/// Connects to server using the specified protocol asynchronously.
		/// </summary>
		/// <param name="serverName">Server name</param>
		/// <param name="transferMode">File transfer protocol</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="InvalidOperationException">Client is already connected.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="serverName"/> is null</exception>
		/// <exception cref="ArgumentException">ServerName cannot be empty</exception>
		/// <exception cref="SocketException">Socket exception on connect</exception>
		/// <exception cref="SslSocketException">SSL operation failed</exception>
		public Task ConnectAsync(string serverName, TransferProtocol transferMode, object state = null)
		{
			// The checks match the synchronous Connect. They throw at once rather than through the
			// returned task.
			if (serverName == null)
			{
				throw new ArgumentNullException("serverName", "Hostname cannot be null.");
			}
			if (serverName.Length == 0)
			{
				throw new ArgumentException("Hostname cannot be empty.", "serverName");
			}
			// This rejects a second connect while one is live or still pending, because inner is
			// set before the task is returned.
			this.EnsureNotConnected();
			Task task = null;
			switch (transferMode)
			{
				case TransferProtocol.Ftp:
				case TransferProtocol.FtpSslExplicit:
				case TransferProtocol.FtpSslImplicit:
					{
						this.Inner = new Ftp();
						Ftp ftp = (Ftp)this.inner;
						if (this.socketFactory == null)
						{
							ftp.Proxy = this.CreateFtpProxy();
						}
						SslMode sslMode = this.GetSslMode(transferMode);
						// The returned task is the Ftp instance's own task. Completion bookkeeping
						// is attached separately below.
						task = ftp.ConnectAsync(serverName, sslMode, state);
						break;
					}
				case TransferProtocol.Sftp:
					{
						this.Inner = new Sftp();
						Sftp sftp = (Sftp)this.inner;
						if (this.socketFactory == null)
						{
							sftp.Proxy = this.proxy;
						}
						// Without a port, SFTP connects to port 22, the usual SSH port.
						task = sftp.ConnectAsync(serverName, 22, state);
						break;
					}
			}
			// The continuation runs even when the task faults, so a failed connect releases the
			// inner client. The caller still receives the original task and sees its exception.
			task.ContinueWith(new Action<Task>(this.OnConnectCompleted), TaskContinuationOptions.ExecuteSynchronously);
			return task;
		}

		/// <summary>
		/// Connects to server at the specified port using the specified protocol asynchronously.
		/// </summary>
		/// <param name="serverName">ServerName name</param>
		/// <param name="serverPort">Port to connect</param>
		/// <param name="transferMode">File transfer protocol</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="InvalidOperationException">Client is already connected.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="serverName"/> is null</exception>
		/// <exception cref="ArgumentException">ServerName cannot be empty</exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="serverPort"/> is out of range</exception>
		/// <exception cref="SocketException">Socket exception on connect</exception>
		/// <exception cref="SslSocketException">SSL operation failed</exception>
		public Task ConnectAsync(string serverName, int serverPort, TransferProtocol transferMode, object state = null)
		{
			// This follows the same argument order as the synchronous Connect with a port: host,
			// then port range, then the connected check.
			if (serverName == null)
			{
				throw new ArgumentNullException("serverName", "Hostname cannot be null.");
			}
			if (serverName.Length == 0)
			{
				throw new ArgumentException("Hostname cannot be empty.", "serverName");
			}
			Task task;
			if (serverPort < 1 || serverPort > 65535)
			{
				throw new ArgumentOutOfRangeException("serverPort", serverPort, "Port is out of range of valid values.");
			}
			this.EnsureNotConnected();
			task = null;
			switch (transferMode)
			{
				case TransferProtocol.Ftp:
				case TransferProtocol.FtpSslExplicit:
				case TransferProtocol.FtpSslImplicit:
					{
						this.Inner = new Ftp();
						Ftp ftp = (Ftp)this.inner;
						if (this.socketFactory == null)
						{
							ftp.Proxy = this.CreateFtpProxy();
						}
						SslMode sslMode = this.GetSslMode(transferMode);
						task = ftp.ConnectAsync(serverName, serverPort, sslMode, state);
						break;
					}
				case TransferProtocol.Sftp:
					{
						this.Inner = new Sftp();
						Sftp sftp = (Sftp)this.inner;
						if (this.socketFactory == null)
						{
							sftp.Proxy = this.proxy;
						}
						// The caller's port is passed to SFTP here, unlike the overload without a
						// port.
						task = sftp.ConnectAsync(serverName, serverPort, state);
						break;
					}
			}
			// This uses the same fault handling as ConnectAsync without a port: release the inner
			// client on failure, and copy the host and port on success.
			task.ContinueWith(new Action<Task>(this.OnConnectWithPortCompleted), TaskContinuationOptions.ExecuteSynchronously);
			return task;
		}

		/// <summary>
		/// Login asynchronously
		/// </summary>
		/// <param name="userName">UserName</param>
		/// <param name="password">Password</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="ArgumentNullException"><paramref name="password"/> is null</exception>
		/// <exception cref="InvalidOperationException">Inner instance is not created. May not call <see cref="ConnectAsync"/> since <see cref="LoginAsync"/> returns statys operation status.</exception>
		/// <exception cref="SocketException">Socket exception on login</exception>
		/// <exception cref="SslSocketException">SSL operation failed</exception>
		/// <exception cref="AuthenticationFailedException">Invalid credentials or login is not allowed.</exception>
		public Task LoginAsync(string userName, string password, object state = null)
		{
			// The inner client must exist, but the login itself is not checked for completion of a
			// pending ConnectAsync. Calling this before the connect task finishes is up to the
			// inner client to handle.
			this.EnsureInner();
			if (password == null)
			{
				throw new ArgumentNullException("password");
			}
			Task task = this.inner.LoginAsync(userName, password, state);
			// The user name is copied only after a successful login. A faulted or canceled login
			// leaves the previous value.
			task.ContinueWith(new Action<Task>(this.OnLoginCompleted), TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
			return task;
		}

		public Task LoginAsync(string userName, string password, string account, object state = null)
		{
			this.EnsureInner();
			// Accounts are FTP-only, and SFTP is refused synchronously rather than through the
			// task.
			if (this.inner is Sftp)
			{
				throw new InvalidOperationException("Could not use account with SFTP protocol. Please use Ssh Private Key instead.");
			}
			Task task = ((Ftp)this.inner).LoginAsync(userName, password, account, state);
			task.ContinueWith(new Action<Task>(this.OnAccountLoginCompleted), TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
			return task;
		}

		/// <summary>
		/// This is the async SSH key login. FTP is refused synchronously, and the password may be
		/// null.
		/// </summary>
		public Task LoginAsync(string userName, string password, SshPrivateKey privateKey, object state = null)
		{
			this.EnsureInner();
			if (this.inner is Ftp)
			{
				throw new InvalidOperationException("Cannot use Ssh Private Key with FTP protocol.");
			}
			Task task = ((Sftp)this.inner).LoginAsync(userName, password, privateKey, state);
			task.ContinueWith(new Action<Task>(this.OnPrivateKeyLoginCompleted), TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
			return task;
		}

		/// <summary>
		/// A null password means key-only authentication, as in the synchronous Login.
		/// </summary>
		public Task LoginAsync(string userName, SshPrivateKey privateKey, object state = null)
		{
			return this.LoginAsync(userName, null, privateKey, state);
		}

		/// <summary>
		/// Login asynchronously
		/// </summary>
		/// <param name="credentials">Ssh GssApi credentials</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="InvalidOperationException">Inner instance is not created. May not call <see cref="ConnectAsync"/> since <see cref="LoginAsync"/> returns statys operation status.</exception>
		/// <exception cref="SocketException">Socket exception on login</exception>
		/// <exception cref="SslSocketException">SSL operation failed</exception>
		/// <exception cref="AuthenticationFailedException">Invalid credentials or login is not allowed.</exception>
		public Task LoginAsync(SshGssApiCredentials credentials, object state = null)
		{
			// GSSAPI is SFTP-only, and FTP is refused before a task is created.
			this.EnsureInner();
			if (this.inner is Ftp)
			{
				throw new InvalidOperationException("Cannot use Ssh GssApi Credentials with FTP protocol.");
			}
			Task task = ((Sftp)this.inner).LoginAsync(credentials, state);
			task.ContinueWith(new Action<Task>(this.OnGssApiLoginCompleted), TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
			return task;
		}

		/// <summary>
		/// Assigns <see cref="ISocketFactory"/> instance to using in all remote operations.
		/// </summary>
		/// <param name="factory"><see cref="ISocketFactory"/> instance.</param>
		public void SetSocketFactory(ISocketFactory factory)
		{
			// The factory is read only when Inner is assigned and at connect time. Setting it
			// after Connect does not affect the live inner client. A null value restores proxy use
			// at the next connect.
			this.socketFactory = factory;
		}

		/// <summary>
		/// Character encoding used to sent and receive information
		/// </summary>
		public Encoding Encoding
		{
			get
			{
				return this.encoding;
			}
			set
			{
				// The encoding is cached and also forwarded to the live inner client. The Inner
				// setter copies it to future instances.
				this.encoding = value;
				if (this.inner != null)
				{
					this.inner.Encoding = value;
				}
			}
		}

		/// <summary>
		/// Maximum speed of downloading in kb/s. Set to 0 in order to have unlimited speed.
		/// </summary>
		public int MaxDownloadSpeed
		{
			get
			{
				return this.maxDownloadSpeed;
			}
			set
			{
				// The value is passed through as given. Per the member docs, 0 means unlimited,
				// and it is forwarded to the live inner client.
				this.maxDownloadSpeed = value;
				if (this.inner != null)
				{
					this.inner.MaxDownloadSpeed = value;
				}
			}
		}

		/// <summary>
		/// Maximum speed of uploading in kb/s. Set to 0 in order to have unlimited speed.
		/// </summary>
		public int MaxUploadSpeed
		{
			get
			{
				return this.maxUploadSpeed;
			}
			set
			{
				// This matches MaxDownloadSpeed: it is cached, forwarded, and 0 means unlimited.
				this.maxUploadSpeed = value;
				if (this.inner != null)
				{
					this.inner.MaxUploadSpeed = value;
				}
			}
		}

		/// <summary>
		/// Timeout used for operations
		/// </summary>
		public int Timeout
		{
			get
			{
				return this.timeout;
			}
			set
			{
				// The timeout is forwarded unchanged, and its meaning and units are those of the
				// inner client.
				this.timeout = value;
				if (this.inner != null)
				{
					this.inner.Timeout = value;
				}
			}
		}

		/// <summary>
		/// Type of the data to transfer
		/// </summary>
		public AlsaVia.FileSystem.TransferType TransferType
		{
			get
			{
				return this.transferType;
			}
			set
			{
				// The transfer type is cached and forwarded. The default set in the constructor is
				// Binary.
				this.transferType = value;
				if (this.inner != null)
				{
					this.inner.TransferType = value;
				}
			}
		}

		/// <summary>
		/// Occurs in case of transfer error
		/// </summary>
		event EventHandler<FileTransferIssueEventArgs> IFtpClient.FileTransferIssue
		{
			// This is an explicit interface event. Handlers are kept for future inner instances
			// and added to the live one now, so they fire on both protocols.
			add
			{
				this.fileTransferIssueHandler += value;
				if (this.inner != null)
				{
					this.inner.FileTransferIssue += value;
				}
			}
			remove
			{
				this.fileTransferIssueHandler -= value;
				if (this.inner != null)
				{
					this.inner.FileTransferIssue -= value;
				}
			}
		}

		/// <summary>
		/// Occurs when the object is traversing through the hierarchy.
		/// </summary>
		/// <remarks>
		/// This event is called for every sub-directroy and sub-files if required. To change the behavior set <see cref="DirectoryTraversingEventArgs.Skip"/> property.
		/// </remarks>
		public event EventHandler<DirectoryTraversingEventArgs> Traversing
		{
			// Traversing handlers are kept across reconnects and added to the live inner client
			// now.
			add
			{
				this.traversingHandler += value;
				if (this.inner != null)
				{
					this.inner.Traversing += value;
				}
			}
			remove
			{
				this.traversingHandler -= value;
				if (this.inner != null)
				{
					this.inner.Traversing -= value;
				}
			}
		}

		/// <summary>
		/// Occurs when the transfer is in progress or has completed.
		/// </summary>
		public event EventHandler<FileTransferProgressEventArgs> TransferProgressChanged
		{
			// Progress handlers are kept across reconnects and added to the live inner client now.
			add
			{
				this.transferProgressChangedHandler += value;
				if (this.inner != null)
				{
					this.inner.TransferProgressChanged += value;
				}
			}
			remove
			{
				this.transferProgressChangedHandler -= value;
				if (this.inner != null)
				{
					this.inner.TransferProgressChanged -= value;
				}
			}
		}

		/// <summary>
		/// Occurs when a remote file or directory is deleted.
		/// </summary>
		public event EventHandler<DeleteProgressChangedEventArgs> DeleteProgressChanged
		{
			// Delete progress handlers are kept across reconnects and added to the live inner
			// client now.
			add
			{
				this.deleteProgressChangedHandler += value;
				if (this.inner != null)
				{
					this.inner.DeleteProgressChanged += value;
				}
			}
			remove
			{
				this.deleteProgressChangedHandler -= value;
				if (this.inner != null)
				{
					this.inner.DeleteProgressChanged -= value;
				}
			}
		}

		/// <remarks>This event handler is most suitable for overriding sorting or filtering delegates.</remarks>/// 
		public event EventHandler<ListRemoteItemEventArgs> ListItemReceived
		{
			// List item handlers are kept across reconnects and added to the live inner client
			// now.
			add
			{
				this.listItemReceivedHandler += value;
				if (this.inner != null)
				{
					this.inner.ListItemReceived += value;
				}
			}
			remove
			{
				this.listItemReceivedHandler -= value;
				if (this.inner != null)
				{
					this.inner.ListItemReceived -= value;
				}
			}
		}

		/// <summary>
		/// Asynchronously changes the datetime of the specified file.
		/// </summary>
		/// <param name="remotePath">Remote path</param>
		/// <param name="newDateTime">New datetime</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="FileNotFoundException">Remote file not found</exception>
		/// <exception cref="IOException">Remote path is an directory and not file</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Task SetFileDateTimeAsync(string remotePath, DateTime newDateTime, object state = null)
		{
			// This forwarder and the ones that follow only require an inner client. Every other
			// condition, and the exceptions listed, come from the Ftp or Sftp implementation.
			this.EnsureInner();
			return this.inner.SetFileDateTimeAsync(remotePath, newDateTime, state);
		}

		/// <summary>
		/// Asynchronously deletes remote file
		/// </summary>
		/// <param name="remotePath">Path of remote file</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="FileNotFoundException">Remote file not found</exception>
		/// <exception cref="IOException">Remote path is an directory and not file.</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Task DeleteFileAsync(string remotePath, object state = null)
		{
			this.EnsureInner();
			return this.inner.DeleteFileAsync(remotePath, state);
		}

		/// <summary>
		/// Asynchronously deletes remote file or directory.
		/// </summary>
		/// <param name="remotePath">Remote path</param>
		/// <param name="traversalMode">Traversal type that may be used in case <paramref name="remotePath"/> is a directory.</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="FileNotFoundException">Remote file or directory not found</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <remarks>
		/// In case of shallow traversal and directory contains sub-directories, the exception that would be raised is NetException: Failed to delete remote directory.
		/// </remarks>
		public Task DeleteAsync(string remotePath, SearchMode traversalMode, object state = null)
		{
			this.EnsureInner();
			return this.inner.DeleteAsync(remotePath, traversalMode, state);
		}

		/// <summary>
		/// Asynchronously deletes files and directories specified in <paramref name="set"/>.
		/// </summary>
		/// <param name="set">Set of remote files and directories to delete</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="FileNotFoundException">Remote files and/or directories not found</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <remarks>
		/// <para>
		/// Application may not call <see cref="DeleteAsync(string, SearchMode, object)"/> multidimentional times without having that call completed first. Meaning that user should await's or <see langword="ContinueWith"/>'d awaiting a pending task to start a new one.
		/// </para>
		/// </remarks>
		public Task DeleteAsync(TransferFileList set, object state = null)
		{
			this.EnsureInner();
			return this.inner.DeleteAsync(set, state);
		}

		/// <summary>
		/// Asynchronously checks if directory on remote path exists.
		/// </summary>
		/// <param name="remotePath">Directory</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <exception cref="IOException">Directory on remote path does not exist</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		public Task<bool> DirectoryExistsAsync(string remotePath, object state = null)
		{
			this.EnsureInner();
			return this.inner.DirectoryExistsAsync(remotePath, state);
		}

		/// <summary>
		/// Asynchronously checks if file on remote path exists.
		/// </summary>
		/// <param name="remotePath">File path</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <exception cref="FileNotFoundException">File on remote path does not exist</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		public Task<bool> FileExistsAsync(string remotePath, object state = null)
		{
			this.EnsureInner();
			return this.inner.FileExistsAsync(remotePath, state);
		}

		/// <summary>
		/// Asynchronously gets the value of the current directory.
		/// </summary>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		public Task<string> GetCurrentDirectoryAsync(object state = null)
		{
			this.EnsureInner();
			return this.inner.GetCurrentDirectoryAsync(state);
		}

		/// <summary>
		/// Asynchronously gets the datetime of the specified file.
		/// </summary>
		/// <param name="remotePath">Remote path</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="FileNotFoundException">Remote file not found</exception>
		/// <exception cref="IOException">Remote path is an directory and not file</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Task<DateTime> GetFileDateTimeAsync(string remotePath, object state = null)
		{
			this.EnsureInner();
			return this.inner.GetFileDateTimeAsync(remotePath, state);
		}

		/// <summary>
		/// Asynchronously gets the length of the specified file on remote host.
		/// </summary>
		/// <param name="remotePath">Remote path</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="FileNotFoundException">Remote file not found</exception>
		/// <exception cref="IOException">Remote path is an directory and not file</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Task<long> GetFileLengthAsync(string remotePath, object state = null)
		{
			this.EnsureInner();
			return this.inner.GetFileLengthAsync(remotePath, state);
		}

		/// <summary>
		/// Asynchronously gets information about the remote file or directory.
		/// </summary>
		/// <param name="remotePath">Remote path</param>
		/// <param name="failIfNotFound">Value indicates whether exception should be thrown when the remote file or directory does not exist.</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="FileNotFoundException">Remote file not found and <paramref name="failIfNotFound"/> flag is set.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="remotePath"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="remotePath"/> is empty</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <remarks>
		/// If remote file or directory is not found the method returns new instance of FileItem class with <see cref="AlsaVia.FileSystem.FileItem.IsEmpty"/> flag set to true.
		/// </remarks>
		public Task<FileItem> GetInfoAsync(string remotePath, bool failIfNotFound, object state = null)
		{
			this.EnsureInner();
			return this.inner.GetInfoAsync(remotePath, failIfNotFound, state);
		}

		/// <summary>
		/// Asynchronously gets stream to download remote file.
		/// </summary>
		/// <param name="remotePath">Remote path</param>
		/// <param name="origin">Initial position</param>
		/// <param name="offset">The point to start transfer to</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="ArgumentOutOfRangeException">Offset is out of range</exception>
		/// <exception cref="ArgumentNuillException"><paramref name="remotePath"/> is null</exception>
		/// <exception cref="ArgumentException">Remote path is empty</exception>
		/// <exception cref="FileNotFoundException">Remote file not found</exception>
		/// <exception cref="IOException"><paramref name="remotePath"/> is an directory and not file; Cannot resume file transfer due to offset</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Task<Stream> GetDownloadStreamAsync(string remotePath, SeekOrigin origin, long offset, object state = null)
		{
			this.EnsureInner();
			return this.inner.GetDownloadStreamAsync(remotePath, origin, offset, state);
		}

		/// <summary>
		/// Asynchronously gets stream to upload the remote file.
		/// </summary>
		/// <param name="remotePath">Remote path</param>
		/// <param name="origin">Initial position</param>
		/// <param name="offset">The point to start transfer to</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="ArgumentOutOfRangeException">Offset is out of range</exception>
		/// <exception cref="ArgumentNuillException"><paramref name="remotePath"/> is null</exception>
		/// <exception cref="ArgumentException">Remote path is empty</exception>
		/// <exception cref="FileNotFoundException">Remote file not found</exception>
		/// <exception cref="IOException"><paramref name="remotePath"/> is an directory and not file; Cannot resume file transfer due to offset</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Task<Stream> GetUploadStreamAsync(string remotePath, SeekOrigin origin, long offset, object state = null)
		{
			this.EnsureInner();
			return this.inner.GetUploadStreamAsync(remotePath, origin, offset, state);
		}

		/// <summary>
		/// Asynchronously downloads a whole file from the remote host and writes it to the specified output <see cref="Stream"/>.
		/// </summary>
		/// <param name="remotePath">The path to the file on the remote host.</param>
		/// <param name="outputStream">A stream to which the contents of the file will be written.</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="FileNotFoundException">Remote file not found</exception>
		/// <exception cref="IOException"><paramref name="remotePath"/> refers to a directory; Transfer was aborted</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Task<long> GetFileAsync(string remotePath, Stream outputStream, object state = null)
		{
			this.EnsureInner();
			return this.inner.GetFileAsync(remotePath, outputStream, state);
		}

		/// <summary>
		/// Asynchronously downloads a whole file from the remote host and writes it to the specified output <see cref="Stream"/>.
		/// </summary>
		/// <param name="remotePath">The path to the file on the remote host.</param>
		/// <param name="outputStream">A stream to which the contents of the file will be written.</param>
		/// <param name="remoteOffset">The starting point within the remote file where the download should start.</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="ArgumentOutOfRangeException">Offset is out of range</exception>
		/// <exception cref="FileNotFoundException">Remote file not found</exception>
		/// <exception cref="IOException"><paramref name="remotePath"/> refers to a directory; Transfer was aborted; Failed to set the file pointer for resumed uploads</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Task<long> GetFileAsync(string remotePath, Stream outputStream, long remoteOffset, object state = null)
		{
			this.EnsureInner();
			return this.inner.GetFileAsync(remotePath, outputStream, remoteOffset, state);
		}

		/// <summary>
		/// Asynchronously downloads a whole file from the remote host and writes it to the specified local path.
		/// </summary>
		/// <param name="remotePath">The path to the file on the remote host.</param>
		/// <param name="localPath">The path where the file should be written to on the local host.</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="FileNotFoundException">Remote file not found</exception>
		/// <exception cref="IOException"><paramref name="remotePath"/> refers to a directory; Transfer was aborted</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <remarks>
		/// <para>
		/// If file is already exists on local folder it is being overwritten. DirectoryNotFoundException is thrown if local directory does not exist.
		/// </para>
		/// </remarks>
		public Task<long> GetFileAsync(string remotePath, string localPath, object state = null)
		{
			this.EnsureInner();
			return this.inner.GetFileAsync(remotePath, localPath, state);
		}

		/// <summary>
		/// Asynchronously downloads a whole file from the remote host and writes it to the specified output <see cref="Stream"/>.
		/// </summary>
		/// <param name="remotePath">The path to the file on the remote host.</param>
		/// <param name="localPath">The path where the file should be written to on the local host.</param>
		/// <param name="remoteOffset">The starting point within the remote file where the download should start.</param>
		/// <param name="localOffset">The starting point within the local file where the download should start.</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="FileNotFoundException">Remote file not found</exception>
		/// <exception cref="IOException"><paramref name="remotePath"/> refers to a directory; Transfer was aborted</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="ArgumentOutOfRangeException">Either <paramref name="remoteOffset"/> or <paramref name="localOffset"/> are out of range.</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <remarks>
		/// <para>
		/// If file is already exists on local folder it is being overwritten. DirectoryNotFoundException is thrown if local directory does not exist.
		/// </para>
		/// </remarks>
		public Task<long> GetFileAsync(string remotePath, string localPath, long remoteOffset, long localOffset, object state = null)
		{
			this.EnsureInner();
			return this.inner.GetFileAsync(remotePath, localPath, remoteOffset, localOffset, state);
		}

		/// <summary>
		/// Asynchronously uploads a whole file from the local specified input <see cref="Stream"/> to the remote host.
		/// </summary>
		/// <param name="sourceStream">A stream from which the contents of the file will be written.</param>
		/// <param name="remotePath">The path to the file where the source data will be written on the remote host.</param>
		/// <remarks>
		/// <para>
		/// This method resumes downloading if file exists and size is smaller than length of the source stream.
		/// </para>
		/// <para>
		/// Please use stream stream of <see cref="AlsaVia.SecureCom.SafeStream"/> class to be able to disconnect in the middle of the transfer operation without having to recreate the stream backing to <paramref name="sourceStream"/>.
		/// </para>
		/// </remarks>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="ArgumentNullException"><paramref name="sourceStream"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="sourceStream"/> does not support reading</exception>
		/// <exception cref="ArgumentOutOfRangeException">Offset is out of range</exception>
		/// <exception cref="FileNotFoundException">Remote file or directory not found</exception>
		/// <exception cref="IOException"><paramref name="remotePath"/> refers to a directory; Transfer was aborted; Failed to set the file pointer for resumed uploads</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Task<long> PutFileAsync(Stream sourceStream, string remotePath, object state = null)
		{
			this.EnsureInner();
			return this.inner.PutFileAsync(sourceStream, remotePath, state);
		}

		/// <summary>
		/// Asynchronously uploads a whole file from the local specified input <see cref="Stream"/> to the remote host.
		/// </summary>
		/// <param name="sourceStream">A stream from which the contents of the file will be written.</param>
		/// <param name="remotePath">The path to the file where the source data will be written on the remote host.</param>
		/// <param name="remoteOffset">The starting point within the remote file where the upload should start.</param>
		/// <remarks>
		/// <para>
		/// Please use stream stream of <see cref="AlsaVia.SecureCom.SafeStream"/> class to be able to disconnect in the middle of the transfer operation without having to recreate the stream backing to <paramref name="sourceStream"/>.
		/// </para>
		/// </remarks>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="ArgumentNullException"><paramref name="sourceStream"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="sourceStream"/> does not support reading</exception>
		/// <exception cref="ArgumentOutOfRangeException">Respective offset is out of range</exception>
		/// <exception cref="FileNotFoundException">Remote file or directory not found</exception>
		/// <exception cref="IOException"><paramref name="remotePath"/> refers to a directory; Transfer was aborted</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Task<long> PutFileAsync(Stream sourceStream, string remotePath, long remoteOffset, long length, object state = null)
		{
			this.EnsureInner();
			return this.inner.PutFileAsync(sourceStream, remotePath, remoteOffset, length, state);
		}

		/// <summary>
		/// Asynchronously uploads a whole file from the local host to the remote host.
		/// </summary>
		/// <param name="localPath">The path to the file the contents of the file will be read from on the local host.</param>
		/// <param name="remotePath">The path to the file where the source data will be written on the remote host.</param>
		/// <remarks>
		/// <para>
		/// This method resumes downloading if file exists and size is smaller than length of the source stream.
		/// </para>
		/// <para>
		/// Please use stream stream of <see cref="AlsaVia.SecureCom.SafeStream"/> class to be able to disconnect in the middle of the transfer operation without having to recreate the stream backing to <paramref name="localPath"/>.
		/// </para>
		/// </remarks>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="ArgumentNullException"><paramref name="localPath"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="localPath"/> is empty</exception>
		/// <exception cref="FileNotFoundException">Local file not found</exception>
		/// <exception cref="FileNotFoundException">Remote file or directory not found</exception>
		/// <exception cref="IOException"><paramref name="remotePath"/> refers to a directory; Transfer was aborted; Failed to set the file pointer for resumed uploads</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Task<long> PutFileAsync(string localPath, string remotePath, object state = null)
		{
			this.EnsureInner();
			return this.inner.PutFileAsync(localPath, remotePath, state);
		}

		/// <summary>
		/// Asynchronously uploads a whole file from the local host to the remote host.
		/// </summary>
		/// <param name="localPath">The path to the file the contents of the file will be read from on the local host.</param>
		/// <param name="remotePath">The path to the file where the source data will be written on the remote host.</param>
		/// <param name="localOffset">The starting point within the local file where the upload should start.</param>
		/// <param name="remoteOffset">The starting point within the remote file where the upload should start.</param>
		/// <remarks>
		/// <para>
		/// Please use stream stream of <see cref="AlsaVia.SecureCom.SafeStream"/> class to be able to disconnect in the middle of the transfer operation without having to recreate the stream backing to <paramref name="localPath"/>.
		/// </para>
		/// </remarks>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="ArgumentNullException"><paramref name="localPath"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="localPath"/> is empty</exception>
		/// <exception cref="ArgumentOutOfRangeException">Respective offset is out of range</exception>
		/// <exception cref="FileNotFoundException">Local file not found</exception>
		/// <exception cref="FileNotFoundException">Remote file or directory not found</exception>
		/// <exception cref="IOException"><paramref name="remotePath"/> refers to a directory; Transfer was aborted</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Task<long> PutFileAsync(string localPath, string remotePath, long localOffset, long remoteOffset, long length, object state = null)
		{
			this.EnsureInner();
			return this.inner.PutFileAsync(localPath, remotePath, localOffset, remoteOffset, length, state);
		}

		/// <summary>
		/// Asynchronously downloads a remote file or directory files to a local path.
		/// </summary>
		/// <param name="remotePath">Remote path</param>
		/// <param name="localDirectoryPath">Local target</param>
		/// <param name="traversalMode">Value that determines how this operation behaves when <paramref name="remotePath"/> is a directory</param>
		/// <param name="transferMethod">Value that determines transfer method</param>
		/// <param name="existingFileMode">Value that determines the behavior when a local file with the same name already exists</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <remarks>This member throws exceptions if any exceptions has been thrown during transfer. It does not rely on information about failed transfers specified in <see cref="FileTransferProgressEventArgs.ErrorCode"/> proeprty.</remarks>
		/// <exception cref="ArgumentNullException"><paramref name="remotePath"/> is null</exception>
		/// <exception cref="ArgumentNullException"><paramref name="localDirectoryPath"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="remotePath"/> is empty</exception>
		/// <exception cref="ArgumentException"><paramref name="localDirectoryPath"/> is empty</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Task DownloadAsync(string remotePath, string localDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode, object state = null)
		{
			this.EnsureInner();
			return this.inner.DownloadAsync(remotePath, localDirectoryPath, traversalMode, transferMethod, existingFileMode, state);
		}

		/// <summary>
		/// Asynchronously downloads a set of remote files and directories to a local host.
		/// </summary>
		/// <param name="set">Set of remote files and/or directories to download</param>
		/// <param name="localDirectoryPath">Local target directory path</param>
		/// <param name="transferMethod">Value that determines transfer method</param>
		/// <param name="existingFileMode">Value that determines the behavior when a local file with the same name already exists</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="ArgumentNullException"><paramref name="localDirectoryPath"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="localDirectoryPath"/> is empty</exception>
		/// <exception cref="ArgumentNullException"><c>Root</c> property of <paramref name="set"/> is null</exception>
		/// <exception cref="ArgumentNullException">One (or more) of the item's <c>RemotePath</c> or/and <c>LocalPath</c> property in <paramref name="set"/> is null</exception>
		/// <exception cref="ArgumentException"><c>Root</c> property of <paramref name="set"/> is empty</exception>
		/// <exception cref="ArgumentException">One (or more) of the item's <c>RemotePath</c> or/and <c>LocalPath</c> property in <paramref name="set"/> is empty</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <remarks>This member throws exceptions if any exceptions has been thrown during transfer. It does not rely on information about failed transfers specified in <see cref="FileTransferProgressEventArgs.ErrorCode"/> proeprty.</remarks>
		public Task DownloadAsync(TransferFileList set, string localDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode, object state = null)
		{
			this.EnsureInner();
			return this.inner.DownloadAsync(set, localDirectoryPath, transferMethod, existingFileMode, state);
		}

		/// <summary>
		/// Asynchronously uploads local file or directory file to a remote directory path.
		/// </summary>
		/// <param name="localPath">Local path</param>
		/// <param name="remoteDirectoryPath">Remote direcotyr</param>
		/// <param name="traversalMode">Value that determines how this operation behaves when <paramref name="localPath"/> is a directory</param>
		/// <param name="transferMethod">Value that determines transfer method</param>
		/// <param name="existingFileMode">Value that determines the behavior when a file with the same name already exists</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="ArgumentNullException"><paramref name="localPath"/> is null</exception>
		/// <exception cref="ArgumentNullException"><paramref name="remoteDirectoryPath"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="localPath"/> is empty</exception>
		/// <exception cref="ArgumentException"><paramref name="remoteDirectoryPath"/> is empty</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <remarks>This member throws exceptions if any exceptions has been thrown during transfer. It does not rely on information about failed transfers specified in <see cref="FileTransferProgressEventArgs.ErrorCode"/> proeprty.</remarks>
		public Task UploadAsync(string localPath, string remoteDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode, object state = null)
		{
			this.EnsureInner();
			return this.inner.UploadAsync(localPath, remoteDirectoryPath, traversalMode, transferMethod, existingFileMode, state);
		}

		/// <summary>
		/// Asynchronously uploads of the specified files and directories to the remote directory path.
		/// </summary>
		/// <param name="set">Set of the local files or directories to upload</param>
		/// <param name="remoteDirectoryPath">Path to remote direcotry</param>
		/// <param name="transferMethod">Value that determines transfer method</param>
		/// <param name="existingFileMode">Value that determines the behavior when a file with the same name already exists</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="ArgumentNullException"><paramref name="remoteDirectoryPath"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="remoteDirectoryPath"/> is empty</exception>
		/// <exception cref="ArgumentNullException"><c>Root</c> property of <paramref name="set"/> is null</exception>
		/// <exception cref="ArgumentNullException">One (or more) of the item's <c>RemotePath</c> or/and <c>LocalPath</c> property in <paramref name="set"/> is null</exception>
		/// <exception cref="ArgumentException"><c>Root</c> property of <paramref name="set"/> is empty</exception>
		/// <exception cref="ArgumentException">One (or more) of the item's <c>RemotePath</c> or/and <c>LocalPath</c> property in <paramref name="set"/> is empty</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <remarks>This member throws exceptions if any exceptions has been thrown during transfer. It does not rely on information about failed transfers specified in <see cref="FileTransferProgressEventArgs.ErrorCode"/> proeprty.</remarks>
		public Task UploadAsync(TransferFileList set, string remoteDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode, object state = null)
		{
			this.EnsureInner();
			return this.inner.UploadAsync(set, remoteDirectoryPath, transferMethod, existingFileMode, state);
		}

		/// <summary>
		/// Asynchronously obtains listing of file or directory items from remote directory.
		/// </summary>
		/// <param name="remotePath">Remote path</param>
		/// <param name="traversalMode">Traversal mode</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance which holds returned result as <see cref="FileItemCollection"/></returns>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Task<FileItemCollection> GetItemsAsync(string remotePath, SearchMode traversalMode, object state = null)
		{
			this.EnsureInner();
			return this.inner.GetItemsAsync(remotePath, traversalMode, state);
		}

		/// <summary>
		/// Asynchronously obtains listing of file or directory items from remote set of remote files and directories.
		/// </summary>
		/// <param name="set">Set of remote files and directories to obtain listing of</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance which holds returned result as <see cref="FileItemCollection"/></returns>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Task<FileItemCollection> GetItemsAsync(TransferFileList set, object state = null)
		{
			this.EnsureInner();
			return this.inner.GetItemsAsync(set, state);
		}

		/// <summary>
		/// Asynchronously obtains listing of all items in the current working remote directory including the size and last write time of each item, it's UNIX or Windows permissions and type.
		/// </summary>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance which holds returned result as <see cref="FileItemCollection"/></returns>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Task<FileItemCollection> GetListAsync(object state = null)
		{
			this.EnsureInner();
			return this.inner.GetListAsync(state);
		}

		/// <summary>
		/// Asynchronously retrieves a list of the names of the files in a specified directory on the remote host.
		/// </summary>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance which holds returned result as array of <see langword="string"/></returns>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Task<string[]> GetNameListAsync(object state = null)
		{
			this.EnsureInner();
			return this.inner.GetNameListAsync(state);
		}

		/// <summary>
		/// Asynchronously obtains raw list of remote directory path.
		/// </summary>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance which holds returned result as array of <see langword="string"/></returns>
		/// <remarks>
		/// <para>
		/// Please note that the format of the response from the server vary based on the type of remote server the connection is established to. To parse each line into useful information please use lightweight <see cref="FileParser"/> class.
		/// </para>
		/// <para>
		/// In case of multi-line response the seperate string in array does not always refer to a file or a directory.
		/// </para>
		/// </remarks>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Task<string[]> GetRawListAsync(object state = null)
		{
			this.EnsureInner();
			return this.inner.GetRawListAsync(state);
		}

		/// <summary>
		/// Asynchronously obtains listing of all items in the remote directory at specified path including the size and last write time of each item, it's UNIX or Windows permissions and type.
		/// </summary>
		/// <param name="arguments">Arguments to pass in a command</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance which holds returned result as <see cref="FileItemCollection"/></returns>
		/// <remarks>
		/// Please note that value of the <see cref="FileItem.RemoteFilePath"/> property of all items retrived by this member refer to full remote path.
		/// </remarks>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Task<FileItemCollection> GetListAsync(string arguments, object state = null)
		{
			this.EnsureInner();
			return this.inner.GetListAsync(arguments, state);
		}

		/// <summary>
		/// Asynchronously retrieves a list of the names of the files in a specified directory on the remote host.
		/// </summary>
		/// <param name="arguments">Arguments to pass in a command</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance which holds returned result as array of <see langword="string"/></returns>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Task<string[]> GetNameListAsync(string arguments, object state = null)
		{
			this.EnsureInner();
			return this.inner.GetNameListAsync(arguments, state);
		}

		/// <summary>
		/// Asynchronously obtains raw list of remote directory at specified path.
		/// </summary>
		/// <param name="arguments">Arguments to pass in a command</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance which holds returned result as array of <see langword="string"/></returns>
		/// <remarks>
		/// <para>
		/// Please note that the format of the response from the server vary based on the type of remote server the connection is established to. To parse each line into useful information please use lightweight <see cref="FileParser"/> class.
		/// </para>
		/// <para>
		/// In case of multi-line response the seperate string in array does not always refer to a file or a directory.
		/// </para>
		/// </remarks>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Task<string[]> GetRawListAsync(string arguments, object state = null)
		{
			this.EnsureInner();
			return this.inner.GetRawListAsync(arguments, state);
		}

		/// <summary>
		/// Verifies the status of the connection, sends feedback to the remote host to keep the connection alive and prevent timeout.
		/// </summary>
		public void CheckConnectionState()
		{
			// This throws when there is no inner client. Otherwise the check is left entirely to
			// the protocol.
			this.EnsureInner();
			this.inner.CheckConnectionState();
		}

		/// <summary>
		/// Keeps the session alive by performing no operation and receiving a pong reply.
		/// </summary>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public void KeepAlive()
		{
			this.EnsureInner();
			this.inner.KeepAlive();
		}

		/// <summary>
		/// Aborts any ongoning transfer between remote host and closes data channel.
		/// </summary>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <remarks>
		/// There is no guarentee that this abort will work with every FTP server, especially those do not implement the standards properly.
		/// </remarks>
		public void Abort()
		{
			this.EnsureInner();
			// This forwards to the protocol's abort. How a pending transfer ends is decided by the
			// inner client.
			this.inner.Abort();
		}

		/// <summary>
		/// Creates new directory on remote host.
		/// </summary>
		/// <param name="remotePath">Directory path relative to current</param>
		/// <returns>Absolute path to created directory</returns>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public string CreateDirectory(string remotePath)
		{
			this.EnsureInner();
			return this.inner.CreateDirectory(remotePath);
		}

		/// <summary>
		/// Changes the current shell directory for the current client instance.
		/// </summary>
		/// <param name="remotePath">The directory path</param>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <exception cref="IOException">Directory not exists</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		public void ChangeDirectory(string remotePath)
		{
			this.EnsureInner();
			this.inner.ChangeDirectory(remotePath);
		}

		/// <summary>
		/// Removes an existing remote directory.
		/// </summary>
		/// <param name="remotePath">Directory</param>
		/// <remarks>
		/// All files in directory must be deleted.
		/// </remarks>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		public void RemoveDirectory(string remotePath)
		{
			this.EnsureInner();
			this.inner.RemoveDirectory(remotePath);
		}

		/// <summary>
		/// Renames an existing remote file or directory to the specified value.
		/// </summary>
		/// <param name="fromPath">Location of an existing object to be renamed</param>
		/// <param name="toPath">New name of existing object</param>
		/// <exception cref="FileNotFoundException">File or directory not found</exception>
		/// <exception cref="NetException">Generic server issue, usually caused by security software or lack of permission</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		public void Rename(string fromPath, string toPath)
		{
			this.EnsureInner();
			this.inner.Rename(fromPath, toPath);
		}

		/// <summary>
		/// Changes the datetime of the specified file.
		/// </summary>
		/// <param name="remotePath">Remote path</param>
		/// <param name="newDateTime">New datetime</param>
		/// <exception cref="FileNotFoundException">Remote file not found</exception>
		/// <exception cref="IOException">Remote path is an directory and not file.</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public void SetFileDateTime(string remotePath, DateTime newDateTime)
		{
			this.EnsureInner();
			this.inner.SetFileDateTime(remotePath, newDateTime);
		}

		/// <summary>
		/// Deletes the specified file on the remote host.
		/// </summary>
		/// <param name="remotePath">Remote path</param>
		/// <exception cref="FileNotFoundException">Remote file not found</exception>
		/// <exception cref="IOException">Remote path is an directory and not file.</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public void DeleteFile(string remotePath)
		{
			this.EnsureInner();
			this.inner.DeleteFile(remotePath);
		}

		/// <summary>
		/// Deletes a file or empty/non-empty directory on the remote host.
		/// </summary>
		/// <param name="remotePath">Remote path</param>
		/// <param name="traversalMode">Traversal type that may be used in case <paramref name="remotePath"/> is a directory.</param>
		/// <exception cref="FileNotFoundException">Remote file or directory not found</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <remarks>
		/// In case of shallow traversal and directory contains sub-directories, the exception that would be raised is NetException: Failed to delete remote directory.
		/// </remarks>
		public void Delete(string remotePath, SearchMode traversalMode)
		{
			this.EnsureInner();
			this.inner.Delete(remotePath, traversalMode);
		}

		/// <summary>
		/// Deletes files ans directories specified in <paramref name="set"/>.
		/// </summary>
		/// <param name="set">Set of remote files and directories to delete</param>
		/// <exception cref="FileNotFoundException">Remote files and/or directories not found</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <remarks>
		/// <para>
		/// Application may not call <see cref="Delete(string,SearchMode)"/> multidimentional times without having that call completed first. Meaning that user should await's or <see langword="ContinueWith"/>'d awaiting a pending task to start a new one.
		/// </para>
		/// </remarks>
		public void Delete(TransferFileList set)
		{
			this.EnsureInner();
			this.inner.Delete(set);
		}

		/// <summary>
		/// Checks if directory on remote path exists.
		/// </summary>
		/// <param name="remotePath">Directory</param>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <exception cref="IOException">Directory on remote path does not exist</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		public bool DirectoryExists(string remotePath)
		{
			this.EnsureInner();
			return this.inner.DirectoryExists(remotePath);
		}

		/// <summary>
		/// Checks if file on remote path exists.
		/// </summary>
		/// <param name="remotePath">File path</param>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <exception cref="FileNotFoundException">File on remote path does not exist</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		public bool FileExists(string remotePath)
		{
			this.EnsureInner();
			return this.inner.FileExists(remotePath);
		}

		/// <summary>
		/// Gets the value of the current directory.
		/// </summary>
		/// <returns>The current directory</returns>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public string GetCurrentDirectory()
		{
			this.EnsureInner();
			return this.inner.GetCurrentDirectory();
		}

		/// <summary>
		/// Gets the datetime of the specified file.
		/// </summary>
		/// <param name="remotePath">Remote path</param>
		/// <exception cref="FileNotFoundException">Remote file not found</exception>
		/// <exception cref="IOException">Remote path is an directory and not file</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public DateTime GetFileDateTime(string remotePath)
		{
			this.EnsureInner();
			return this.inner.GetFileDateTime(remotePath);
		}

		/// <summary>
		/// Gets the length of the specified file on remote host.
		/// </summary>
		/// <param name="remotePath">Remote path</param>
		/// <exception cref="FileNotFoundException">Remote file not found</exception>
		/// <exception cref="IOException">Remote path is an directory and not file</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public long GetFileLength(string remotePath)
		{
			this.EnsureInner();
			return this.inner.GetFileLength(remotePath);
		}

		/// <summary>
		/// Gets information about the remote file or directory.
		/// </summary>
		/// <param name="remotePath">Remote path</param>
		/// <param name="failIfNotFound">Value indicates whether exception should be thrown when the remote file or directory does not exist.</param>
		/// <exception cref="FileNotFoundException">Remote file not found and <paramref name="failIfNotFound"/> flag is set.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="remotePath"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="remotePath"/> is empty</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <returns><see cref="FileItem"/> instance</returns>
		/// <remarks>
		/// If remote file or directory is not found the method returns new instance of FileItem class with <see cref="AlsaVia.FileSystem.FileItem.IsEmpty"/> flag set to true.
		/// </remarks>
		public FileItem GetInfo(string remotePath, bool failIfNotFound)
		{
			this.EnsureInner();
			return this.inner.GetInfo(remotePath, failIfNotFound);
		}

		/// <summary>
		/// Gets stream to download remote file.
		/// </summary>
		/// <param name="remotePath">Remote path</param>
		/// <exception cref="ArgumentOutOfRangeException">Offset is out of range</exception>
		/// <exception cref="ArgumentNuillException"><paramref name="remotePath"/> is null</exception>
		/// <exception cref="ArgumentException">Remote path is empty</exception>
		/// <exception cref="FileNotFoundException">Remote file not found</exception>
		/// <exception cref="IOException"><paramref name="remotePath"/> is an directory and not file; Cannot resume file transfer due to offset</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Stream GetDownloadStream(string remotePath)
		{
			this.EnsureInner();
			return this.inner.GetDownloadStream(remotePath);
		}

		/// <summary>
		/// Gets stream to download remote file.
		/// </summary>
		/// <param name="remotePath">Remote path</param>
		/// <param name="origin">Initial position</param>
		/// <param name="offset">The point to start transfer to</param>
		/// <exception cref="ArgumentOutOfRangeException">Offset is out of range</exception>
		/// <exception cref="ArgumentNuillException"><paramref name="remotePath"/> is null</exception>
		/// <exception cref="ArgumentException">Remote path is empty</exception>
		/// <exception cref="FileNotFoundException">Remote file not found</exception>
		/// <exception cref="IOException"><paramref name="remotePath"/> is an directory and not file; Cannot resume file transfer due to offset</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Stream GetDownloadStream(string remotePath, SeekOrigin origin, long offset)
		{
			this.EnsureInner();
			return this.inner.GetDownloadStream(remotePath, origin, offset);
		}

		/// <summary>
		/// Gets stream to upload the remote file.
		/// </summary>
		/// <param name="remotePath">Remote path</param>
		/// <exception cref="ArgumentOutOfRangeException">Offset is out of range</exception>
		/// <exception cref="ArgumentNuillException"><paramref name="remotePath"/> is null</exception>
		/// <exception cref="ArgumentException">Remote path is empty</exception>
		/// <exception cref="FileNotFoundException">Remote file not found</exception>
		/// <exception cref="IOException"><paramref name="remotePath"/> is an directory and not file; Cannot resume file transfer due to offset</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Stream GetUploadStream(string remotePath)
		{
			this.EnsureInner();
			return this.inner.GetUploadStream(remotePath);
		}

		/// <summary>
		/// Gets stream to upload the remote file.
		/// </summary>
		/// <param name="remotePath">Remote path</param>
		/// <param name="origin">Initial position</param>
		/// <param name="offset">The point to start transfer to</param>
		/// <exception cref="ArgumentOutOfRangeException">Offset is out of range</exception>
		/// <exception cref="ArgumentNuillException"><paramref name="remotePath"/> is null</exception>
		/// <exception cref="ArgumentException">Remote path is empty</exception>
		/// <exception cref="FileNotFoundException">Remote file not found</exception>
		/// <exception cref="IOException"><paramref name="remotePath"/> is an directory and not file; Cannot resume file transfer due to offset</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Stream GetUploadStream(string remotePath, SeekOrigin origin, long offset)
		{
			this.EnsureInner();
			return this.inner.GetUploadStream(remotePath, origin, offset);
		}

		/// <summary>
		/// Downloads a whole file from the remote host and writes it to the specified output <see cref="Stream"/>.
		/// </summary>
		/// <param name="remotePath">The path to the file on the remote host.</param>
		/// <param name="outputStream">A stream to which the contents of the file will be written.</param>
		/// <returns>The number of the bytes written</returns>
		/// <exception cref="FileNotFoundException">Remote file not found</exception>
		/// <exception cref="IOException"><paramref name="remotePath"/> refers to a directory; Transfer was aborted</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public long GetFile(string remotePath, Stream outputStream)
		{
			this.EnsureInner();
			return this.inner.GetFile(remotePath, outputStream);
		}

		/// <summary>
		/// Gets a whole file from the remote host and writes it to the specified local path.
		/// </summary>
		/// <param name="remotePath">The path to the file on the remote host.</param>
		/// <param name="localPath">The path where the file should be written to on the local host.</param>
		/// <returns>The number of the bytes written</returns>
		/// <exception cref="FileNotFoundException">Remote file not found</exception>
		/// <exception cref="IOException"><paramref name="remotePath"/> refers to a directory; Transfer was aborted</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <remarks>
		/// <para>
		/// If file is already exists on local folder it is being overwritten. DirectoryNotFoundException is thrown if local directory does not exist.
		/// </para>
		/// </remarks>
		public long GetFile(string remotePath, string localPath)
		{
			this.EnsureInner();
			return this.inner.GetFile(remotePath, localPath);
		}

		/// <summary>
		/// Downloads a whole file from the remote host and writes it to the specified output <see cref="Stream"/>.
		/// </summary>
		/// <param name="remotePath">The path to the file on the remote host.</param>
		/// <param name="outputStream">A stream to which the contents of the file will be written.</param>
		/// <param name="remoteOffset">The starting point within the remote file where the download should start.</param>
		/// <returns>The number of the bytes written</returns>
		/// <exception cref="ArgumentOutOfRangeException">Offset is out of range</exception>
		/// <exception cref="FileNotFoundException">Remote file not found</exception>
		/// <exception cref="IOException"><paramref name="remotePath"/> refers to a directory; Transfer was aborted; Failed to set the file pointer for resumed uploads</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public long GetFile(string remotePath, Stream outputStream, long remoteOffset)
		{
			this.EnsureInner();
			return this.inner.GetFile(remotePath, outputStream, remoteOffset);
		}

		/// <summary>
		/// Downloads a whole file from the remote host and writes it to the specified output <see cref="Stream"/>.
		/// </summary>
		/// <param name="remotePath">The path to the file on the remote host.</param>
		/// <param name="localPath">The path where the file should be written to on the local host.</param>
		/// <param name="remoteOffset">The starting point within the remote file where the download should start.</param>
		/// <param name="localOffset">The starting point within the local file where the download should start.</param>
		/// <returns>The number of the bytes written</returns>
		/// <exception cref="FileNotFoundException">Remote file not found</exception>
		/// <exception cref="IOException"><paramref name="remotePath"/> refers to a directory; Transfer was aborted</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="ArgumentOutOfRangeException">Either <paramref name="remoteOffset"/> or <paramref name="localOffset"/> are out of range.</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <remarks>
		/// <para>
		/// If file is already exists on local folder it is being overwritten. DirectoryNotFoundException is thrown if local directory does not exist.
		/// </para>
		/// </remarks>
		public long GetFile(string remotePath, string localPath, long remoteOffset, long localOffset)
		{
			this.EnsureInner();
			return this.inner.GetFile(remotePath, localPath, remoteOffset, localOffset);
		}

		/// <summary>
		/// Uploads a whole file from the local specified input <see cref="Stream"/> to the remote host.
		/// </summary>
		/// <param name="sourceStream">A stream from which the contents of the file will be written.</param>
		/// <param name="remotePath">The path to the file where the source data will be written on the remote host.</param>
		/// <returns>The number of the bytes read</returns>
		/// <remarks>
		/// <para>
		/// This method resumes downloading if file exists and size is smaller than length of the source stream.
		/// </para>
		/// <para>
		/// Please use stream stream of <see cref="AlsaVia.SecureCom.SafeStream"/> class to be able to disconnect in the middle of the transfer operation without having to recreate the stream backing to <paramref name="sourceStream"/>.
		/// </para>
		/// </remarks>
		/// <exception cref="ArgumentNullException"><paramref name="sourceStream"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="sourceStream"/> does not support reading</exception>
		/// <exception cref="ArgumentOutOfRangeException">Offset is out of range</exception>
		/// <exception cref="FileNotFoundException">Remote file or directory not found</exception>
		/// <exception cref="IOException"><paramref name="remotePath"/> refers to a directory; Transfer was aborted; Failed to set the file pointer for resumed uploads</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public long PutFile(Stream sourceStream, string remotePath)
		{
			this.EnsureInner();
			return this.inner.PutFile(sourceStream, remotePath);
		}

		/// <summary>
		/// Uploads a whole file from the local host to the remote host.
		/// </summary>
		/// <param name="localPath">The path to the file the contents of the file will be read from on the local host.</param>
		/// <param name="remotePath">The path to the file where the source data will be written on the remote host.</param>
		/// <remarks>
		/// <para>
		/// This method resumes downloading if file exists and size is smaller than length of the source stream.
		/// </para>
		/// <para>
		/// Please use stream stream of <see cref="AlsaVia.SecureCom.SafeStream"/> class to be able to disconnect in the middle of the transfer operation without having to recreate the stream backing to <paramref name="localPath"/>.
		/// </para>
		/// </remarks>
		/// <returns>The number of the bytes read</returns>
		/// <exception cref="ArgumentNullException"><paramref name="localPath"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="localPath"/> is empty</exception>
		/// <exception cref="FileNotFoundException">Local file not found</exception>
		/// <exception cref="FileNotFoundException">Remote file or directory not found</exception>
		/// <exception cref="IOException"><paramref name="remotePath"/> refers to a directory; Transfer was aborted; Failed to set the file pointer for resumed uploads</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public long PutFile(string localPath, string remotePath)
		{
			this.EnsureInner();
			return this.inner.PutFile(localPath, remotePath);
		}

		/// <summary>
		/// Uploads a whole file from the local specified input <see cref="Stream"/> to the remote host.
		/// </summary>
		/// <param name="sourceStream">A stream from which the contents of the file will be written.</param>
		/// <param name="remotePath">The path to the file where the source data will be written on the remote host.</param>
		/// <param name="remoteOffset">The starting point within the remote file where the upload should start.</param>
		/// <param name="length">Number of bytes to upload in the source stream</param>
		/// <remarks>
		/// <para>
		/// Please use stream stream of <see cref="AlsaVia.SecureCom.SafeStream"/> class to be able to disconnect in the middle of the transfer operation without having to recreate the stream backing to <paramref name="sourceStream"/>.
		/// </para>
		/// </remarks>
		/// <returns>The number of the bytes read</returns>
		/// <exception cref="ArgumentNullException"><paramref name="sourceStream"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="sourceStream"/> does not support reading</exception>
		/// <exception cref="ArgumentOutOfRangeException">Offset is out of range</exception>
		/// <exception cref="FileNotFoundException">Remote file or directory not found</exception>
		/// <exception cref="IOException"><paramref name="remotePath"/> refers to a directory; Transfer was aborted</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public long PutFile(Stream sourceStream, string remotePath, long remoteOffset, long length)
		{
			this.EnsureInner();
			return this.inner.PutFile(sourceStream, remotePath, remoteOffset, length);
		}

		/// <summary>
		/// Uploads a whole file from the local host to the remote host.
		/// </summary>
		/// <param name="localPath">The path to the file the contents of the file will be read from on the local host.</param>
		/// <param name="remotePath">The path to the file where the source data will be written on the remote host.</param>
		/// <param name="remoteOffset">The starting point within the remote file where the upload should start.</param>
		/// <param name="localOffset">The starting point within the local file where the upload should start.</param>
		/// <remarks>
		/// <para>
		/// Please use stream stream of <see cref="AlsaVia.SecureCom.SafeStream"/> class to be able to disconnect in the middle of the transfer operation without having to recreate the stream backing to <paramref name="localPath"/>.
		/// </para>
		/// </remarks>
		/// <returns>The number of the bytes read</returns>
		/// <exception cref="ArgumentNullException"><paramref name="localPath"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="localPath"/> is empty</exception>
		/// <exception cref="ArgumentOutOfRangeException">Respective offset is out of range</exception>
		/// <exception cref="FileNotFoundException">Local file not found</exception>
		/// <exception cref="FileNotFoundException">Remote file or directory not found</exception>
		/// <exception cref="IOException"><paramref name="remotePath"/> refers to a directory; Transfer was aborted</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public long PutFile(string localPath, string remotePath, long localOffset, long remoteOffset, long length)
		{
			this.EnsureInner();
			return this.inner.PutFile(localPath, remotePath, localOffset, remoteOffset, length);
		}

		/// <summary>
		/// Downloads a remote file or directory files to a local path.
		/// </summary>
		/// <param name="remotePath">Remote path</param>
		/// <param name="localDirectoryPath">Local target</param>
		/// <remarks>This member throws exceptions if any exceptions has been thrown during transfer. It does not rely on information about failed transfers specified in <see cref="FileTransferProgressEventArgs.ErrorCode"/> proeprty.</remarks>
		/// <exception cref="ArgumentNullException"><paramref name="remotePath"/> is null</exception>
		/// <exception cref="ArgumentNullException"><paramref name="localDirectoryPath"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="remotePath"/> is empty</exception>
		/// <exception cref="ArgumentException"><paramref name="localDirectoryPath"/> is empty</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public void Download(string remotePath, string localDirectoryPath)
		{
			this.EnsureInner();
			this.inner.Download(remotePath, localDirectoryPath);
		}

		/// <summary>
		/// Downloads a remote file or directory files to a local path.
		/// </summary>
		/// <param name="remotePath">Remote path</param>
		/// <param name="localDirectoryPath">Local target</param>
		/// <param name="traversalMode">Value that determines how this operation behaves when <paramref name="remotePath"/> is a directory</param>
		/// <remarks>This member throws exceptions if any exceptions has been thrown during transfer. It does not rely on information about failed transfers specified in <see cref="FileTransferProgressEventArgs.ErrorCode"/> proeprty.</remarks>
		/// <exception cref="ArgumentNullException"><paramref name="remotePath"/> is null</exception>
		/// <exception cref="ArgumentNullException"><paramref name="localDirectoryPath"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="remotePath"/> is empty</exception>
		/// <exception cref="ArgumentException"><paramref name="localDirectoryPath"/> is empty</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public void Download(string remotePath, string localDirectoryPath, SearchMode traversalMode)
		{
			this.EnsureInner();
			this.inner.Download(remotePath, localDirectoryPath, traversalMode);
		}

		/// <summary>
		/// Downloads a remote file or directory files to a local path.
		/// </summary>
		/// <param name="remotePath">Remote path</param>
		/// <param name="localDirectoryPath">Local target</param>
		/// <param name="traversalMode">Value that determines how this operation behaves when <paramref name="remotePath"/> is a directory</param>
		/// <param name="transferMethod">Value that determines transfer method</param>
		/// <param name="existingFileMode">Value that determines the behavior when a local file with the same name already exists</param>
		/// <remarks>This member throws exceptions if any exceptions has been thrown during transfer. It does not rely on information about failed transfers specified in <see cref="FileTransferProgressEventArgs.ErrorCode"/> proeprty.</remarks>
		/// <exception cref="ArgumentNullException"><paramref name="remotePath"/> is null</exception>
		/// <exception cref="ArgumentNullException"><paramref name="localDirectoryPath"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="remotePath"/> is empty</exception>
		/// <exception cref="ArgumentException"><paramref name="localDirectoryPath"/> is empty</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public void Download(string remotePath, string localDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode)
		{
			this.EnsureInner();
			this.inner.Download(remotePath, localDirectoryPath, traversalMode, transferMethod, existingFileMode);
		}

		/// <summary>
		/// Downloads a remote file or directory files to a local host.
		/// </summary>
		/// <param name="set">Set of remote files and/or directories to download</param>
		/// <param name="localDirectoryPath">Local target directory path</param>
		/// <exception cref="ArgumentNullException"><paramref name="localDirectoryPath"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="localDirectoryPath"/> is empty</exception>
		/// <exception cref="ArgumentNullException"><c>Root</c> property of <paramref name="set"/> is null</exception>
		/// <exception cref="ArgumentNullException">One (or more) of the item's <c>RemotePath</c> or/and <c>LocalPath</c> property in <paramref name="set"/> is null</exception>
		/// <exception cref="ArgumentException"><c>Root</c> property of <paramref name="set"/> is empty</exception>
		/// <exception cref="ArgumentException">One (or more) of the item's <c>RemotePath</c> or/and <c>LocalPath</c> property in <paramref name="set"/> is empty</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <remarks>This member throws exceptions if any exceptions has been thrown during transfer. It does not rely on information about failed transfers specified in <see cref="FileTransferProgressEventArgs.ErrorCode"/> proeprty.</remarks>
		public void Download(TransferFileList set, string localDirectoryPath)
		{
			this.EnsureInner();
			this.inner.Download(set, localDirectoryPath);
		}

		/// <summary>
		/// Downloads a remote file or directory files to a local host.
		/// </summary>
		/// <param name="set">Set of remote files and/or directories to download</param>
		/// <param name="localDirectoryPath">Local target directory path</param>
		/// <param name="transferMethod">Value that determines transfer method</param>
		/// <param name="existingFileMode">Value that determines the behavior when a local file with the same name already exists</param>
		/// <exception cref="ArgumentNullException"><paramref name="localDirectoryPath"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="localDirectoryPath"/> is empty</exception>
		/// <exception cref="ArgumentNullException"><c>Root</c> property of <paramref name="set"/> is null</exception>
		/// <exception cref="ArgumentNullException">One (or more) of the item's <c>RemotePath</c> or/and <c>LocalPath</c> property in <paramref name="set"/> is null</exception>
		/// <exception cref="ArgumentException"><c>Root</c> property of <paramref name="set"/> is empty</exception>
		/// <exception cref="ArgumentException">One (or more) of the item's <c>RemotePath</c> or/and <c>LocalPath</c> property in <paramref name="set"/> is empty</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <remarks>This member throws exceptions if any exceptions has been thrown during transfer. It does not rely on information about failed transfers specified in <see cref="FileTransferProgressEventArgs.ErrorCode"/> proeprty.</remarks>
		public void Download(TransferFileList set, string localDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode)
		{
			this.EnsureInner();
			this.inner.Download(set, localDirectoryPath, transferMethod, existingFileMode);
		}

		/// <summary>
		/// Uploads local file or directory file to a remote directory path.
		/// </summary>
		/// <param name="localPath">Local path</param>
		/// <param name="remoteDirectoryPath">Remote direcotyr</param>
		/// <exception cref="ArgumentNullException"><paramref name="localPath"/> is null</exception>
		/// <exception cref="ArgumentNullException"><paramref name="remoteDirectoryPath"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="localPath"/> is empty</exception>
		/// <exception cref="ArgumentException"><paramref name="remoteDirectoryPath"/> is empty</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <remarks>This member throws exceptions if any exceptions has been thrown during transfer. It does not rely on information about failed transfers specified in <see cref="FileTransferProgressEventArgs.ErrorCode"/> proeprty.</remarks>
		public void Upload(string localPath, string remoteDirectoryPath)
		{
			this.EnsureInner();
			this.inner.Upload(localPath, remoteDirectoryPath);
		}

		/// <summary>
		/// Uploads local file or directory file to a remote directory path.
		/// </summary>
		/// <param name="localPath">Local path</param>
		/// <param name="remoteDirectoryPath">Remote direcotyr</param>
		/// <param name="traversalMode">Value that determines how this operation behaves when <paramref name="localPath"/> is a directory</param>
		/// <exception cref="ArgumentNullException"><paramref name="localPath"/> is null</exception>
		/// <exception cref="ArgumentNullException"><paramref name="remoteDirectoryPath"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="localPath"/> is empty</exception>
		/// <exception cref="ArgumentException"><paramref name="remoteDirectoryPath"/> is empty</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <remarks>This member throws exceptions if any exceptions has been thrown during transfer. It does not rely on information about failed transfers specified in <see cref="FileTransferProgressEventArgs.ErrorCode"/> proeprty.</remarks>
		public void Upload(string localPath, string remoteDirectoryPath, SearchMode traversalMode)
		{
			this.EnsureInner();
			this.inner.Upload(localPath, remoteDirectoryPath, traversalMode);
		}

		/// <summary>
		/// Uploads local file or directory file to a remote directory path.
		/// </summary>
		/// <param name="localPath">Local path</param>
		/// <param name="remoteDirectoryPath">Remote direcotyr</param>
		/// <param name="traversalMode">Value that determines how this operation behaves when <paramref name="localPath"/> is a directory</param>
		/// <param name="transferMethod">Value that determines transfer method</param>
		/// <param name="existingFileMode">Value that determines the behavior when a file with the same name already exists</param>
		/// <exception cref="ArgumentNullException"><paramref name="localPath"/> is null</exception>
		/// <exception cref="ArgumentNullException"><paramref name="remoteDirectoryPath"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="localPath"/> is empty</exception>
		/// <exception cref="ArgumentException"><paramref name="remoteDirectoryPath"/> is empty</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <remarks>This member throws exceptions if any exceptions has been thrown during transfer. It does not rely on information about failed transfers specified in <see cref="FileTransferProgressEventArgs.ErrorCode"/> proeprty.</remarks>
		public void Upload(string localPath, string remoteDirectoryPath, SearchMode traversalMode, FileCopyType transferMethod, OverwriteMode existingFileMode)
		{
			this.EnsureInner();
			this.inner.Upload(localPath, remoteDirectoryPath, traversalMode, transferMethod, existingFileMode);
		}

		/// <summary>
		/// Uploads of the specified files and directories to the remote directory path.
		/// </summary>
		/// <param name="set">Set of the local files or directories to upload</param>
		/// <param name="remoteDirectoryPath">Path to remote direcotry</param>
		/// <exception cref="ArgumentNullException"><paramref name="remoteDirectoryPath"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="remoteDirectoryPath"/> is empty</exception>
		/// <exception cref="ArgumentNullException"><c>Root</c> property of <paramref name="set"/> is null</exception>
		/// <exception cref="ArgumentNullException">One (or more) of the item's <c>RemotePath</c> or/and <c>LocalPath</c> property in <paramref name="set"/> is null</exception>
		/// <exception cref="ArgumentException"><c>Root</c> property of <paramref name="set"/> is empty</exception>
		/// <exception cref="ArgumentException">One (or more) of the item's <c>RemotePath</c> or/and <c>LocalPath</c> property in <paramref name="set"/> is empty</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <remarks>This member throws exceptions if any exceptions has been thrown during transfer. It does not rely on information about failed transfers specified in <see cref="FileTransferProgressEventArgs.ErrorCode"/> proeprty.</remarks>
		public void Upload(TransferFileList set, string remoteDirectoryPath)
		{
			this.EnsureInner();
			this.inner.Upload(set, remoteDirectoryPath);
		}

		/// <summary>
		/// Uploads of the specified files and directories to the remote directory path.
		/// </summary>
		/// <param name="set">Set of the local files or directories to upload</param>
		/// <param name="remoteDirectoryPath">Path to remote direcotry</param>
		/// <param name="transferMethod">Value that determines transfer method</param>
		/// <param name="existingFileMode">Value that determines the behavior when a file with the same name already exists</param>
		/// <exception cref="ArgumentNullException"><paramref name="remoteDirectoryPath"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="remoteDirectoryPath"/> is empty</exception>
		/// <exception cref="ArgumentNullException"><c>Root</c> property of <paramref name="set"/> is null</exception>
		/// <exception cref="ArgumentNullException">One (or more) of the item's <c>RemotePath</c> or/and <c>LocalPath</c> property in <paramref name="set"/> is null</exception>
		/// <exception cref="ArgumentException"><c>Root</c> property of <paramref name="set"/> is empty</exception>
		/// <exception cref="ArgumentException">One (or more) of the item's <c>RemotePath</c> or/and <c>LocalPath</c> property in <paramref name="set"/> is empty</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <remarks>This member throws exceptions if any exceptions has been thrown during transfer. It does not rely on information about failed transfers specified in <see cref="FileTransferProgressEventArgs.ErrorCode"/> proeprty.</remarks>
		public void Upload(TransferFileList set, string remoteDirectoryPath, FileCopyType transferMethod, OverwriteMode existingFileMode)
		{
			this.EnsureInner();
			this.inner.Upload(set, remoteDirectoryPath, transferMethod, existingFileMode);
		}

		/// <summary>
		/// Obtains listing of all items in the current working remote directory including the size and last write time of each item, it's UNIX or Windows permissions and type.
		/// </summary>
		/// <returns>The list of items</returns>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public FileItemCollection GetList()
		{
			this.EnsureInner();
			return this.inner.GetList();
		}

		/// <summary>
		/// Obtains listing of all items in the remote directory at specified path including the size and last write time of each item, it's UNIX or Windows permissions and type.
		/// </summary>
		/// <param name="arguments">Arguments to pass in a command</param>
		/// <returns>The list of items</returns>
		/// <remarks>
		/// Please note that value of the <see cref="FileItem.RemoteFilePath"/> property of all items retrived by this member refer to full remote path.
		/// </remarks>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public FileItemCollection GetList(string arguments)
		{
			this.EnsureInner();
			return this.inner.GetList(arguments);
		}

		/// <summary>
		/// Obtains listing of file or directory items from remote directory.
		/// </summary>
		/// <param name="remotePath">Remote path</param>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public FileItemCollection GetItems(string remotePath)
		{
			this.EnsureInner();
			return this.inner.GetItems(remotePath);
		}

		/// <summary>
		/// Obtains listing of file or directory items from remote directory.
		/// </summary>
		/// <param name="remotePath">Remote path</param>
		/// <param name="traversalMode">Traversal mode</param>
		/// <exception cref="ArgumentNullException"><paramref name="remotePath"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="remotePath"/> is empty</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public FileItemCollection GetItems(string remotePath, SearchMode traversalMode)
		{
			this.EnsureInner();
			return this.inner.GetItems(remotePath, traversalMode);
		}

		/// <summary>
		/// Obtains listing of file or directory items from remote set of remote files and directories.
		/// </summary>
		/// <param name="set">Set of remote files and directories to obtain listing of</param>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public FileItemCollection GetItems(TransferFileList set)
		{
			this.EnsureInner();
			return this.inner.GetItems(set);
		}

		/// <summary>
		/// Retrieves a list of the names of the files and directories in a specified directory on the remote host.
		/// </summary>
		/// <returns>The list of files</returns>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public string[] GetNameList()
		{
			this.EnsureInner();
			return this.inner.GetNameList();
		}

		/// <summary>
		/// Retrieves a list of the names of the files and in a specified directory on the remote host.
		/// </summary>
		/// <param name="arguments">Arguments to pass in a command</param>
		/// <returns>The list of files</returns>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public string[] GetNameList(string arguments)
		{
			this.EnsureInner();
			return this.inner.GetNameList(arguments);
		}

		/// <summary>
		/// Obtains raw list of remote directory.
		/// </summary>
		/// <returns>Returns list of files</returns>
		/// <remarks>
		/// <para>
		/// Please note that the format of the response from the server vary based on the type of remote server the connection is established to. To parse each line into useful information please use lightweight <see cref="FileParser"/> class.
		/// </para>
		/// <para>
		/// In case of multi-line response the seperate string in array does not always refer to a file or a directory.
		/// </para>
		/// </remarks>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public string[] GetRawList()
		{
			this.EnsureInner();
			return this.inner.GetRawList();
		}

		/// <summary>
		/// Obtains raw list of remote directory at specified path.
		/// </summary>
		/// <param name="arguments">Arguments to pass in a command</param>
		/// <returns>Returns list of files</returns>
		/// <remarks>
		/// <para>
		/// Please note that the format of the response from the server vary based on the type of remote server the connection is established to. To parse each line into useful information please use lightweight <see cref="FileParser"/> class.
		/// </para>
		/// <para>
		/// In case of multi-line response the seperate string in array does not always refer to a file or a directory.
		/// </para>
		/// </remarks>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public string[] GetRawList(string arguments)
		{
			this.EnsureInner();
			return this.inner.GetRawList(arguments);
		}

		/// <summary>
		/// Asynchronously keeps the session alive by performing no operation and receiving a pong reply.
		/// </summary>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Task KeepAliveAsync(object state = null)
		{
			this.EnsureInner();
			return this.inner.KeepAliveAsync(state);
		}

		/// <summary>
		/// Asynchronously disconnects from host without logging out.
		/// </summary>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Task DisconnectAsync(object state = null)
		{
			this.EnsureInner();
			// This ends the inner connection but keeps the inner instance. EnsureNotConnected will
			// still refuse a new Connect until the instance is released or Disconnect clears it.
			return this.inner.DisconnectAsync(state);
		}

		/// <summary>
		/// Asynchronously creates new directory on remote host.
		/// </summary>
		/// <param name="remotePath">Directory path relative to current</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance which holds absolute path to created directory</returns>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		public Task<string> CreateDirectoryAsync(string remotePath, object state = null)
		{
			this.EnsureInner();
			return this.inner.CreateDirectoryAsync(remotePath, state);
		}

		/// <summary>
		/// Asynchronously changes the current shell directory for the current client instance.
		/// </summary>
		/// <param name="remotePath">The directory path</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <exception cref="IOException">Directory not exists</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		public Task ChangeDirectoryAsync(string remotePath, object state = null)
		{
			this.EnsureInner();
			return this.inner.ChangeDirectoryAsync(remotePath, state);
		}

		/// <summary>
		/// Asynchronously removes an existing remote directory.
		/// </summary>
		/// <param name="remotePath">Directory</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <remarks>
		/// All files in directory must be deleted.
		/// </remarks>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		public Task RemoveDirectoryAsync(string remotePath, object state = null)
		{
			this.EnsureInner();
			return this.inner.RemoveDirectoryAsync(remotePath, state);
		}

		/// <summary>
		/// Asynchronously renames an existing remote file or directory to the specified value.
		/// </summary>
		/// <param name="fromPath">Location of an existing object to be renamed</param>
		/// <param name="toPath">New name of existing object</param>
		/// <param name="state">User state</param>
		/// <returns><see cref="Task"/> instance</returns>
		/// <exception cref="FileNotFoundException">File or directory not found</exception>
		/// <exception cref="NetException">Generic server issue, usually caused by security software or lack of permission</exception>
		/// <exception cref="InvalidOperationException">Client is not connected or has not be authenticated.</exception>
		/// <exception cref="SocketException">Connection failure due to socket error</exception>
		/// <exception cref="SslSocketException">Connection failure due to SSL error</exception>
		public Task RenameAsync(string fromPath, string toPath, object state = null)
		{
			this.EnsureInner();
			return this.inner.RenameAsync(fromPath, toPath, state);
		}
	}
}
