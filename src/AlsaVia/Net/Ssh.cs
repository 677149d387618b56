/*
 * Wraps one SshSession in a client that connects over a socket from a pluggable factory,
 * authenticates, and then opens command channels, shells, scripting sessions, virtual terminals
 * and local or remote port-forwarding tunnels over that session. Each public operation checks its
 * arguments in a thin overload and hands off to a private Core method. The Begin/End and Async
 * variants pack the same arguments into an object array and reach the same Core methods through
 * BeginOperation, AsyncCall and the InvokeOperation switch. The session, the connecting and
 * authenticated flags and the tunnel and proxy lists are shared state guarded by syncRoot, and
 * Clear resets them after disconnect, failure or finalization. The nested SessionWrapper routes
 * the session's banner, fingerprint and authentication callbacks to this object's events. Callers
 * must go Connect or Bind, then Login, then channel or tunnel operations, and each step checks
 * that the earlier ones happened.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlsaVia.Threading;
using AlsaVia.TerminalEmulation;

namespace AlsaVia.Net
{
	/// <summary>
	/// Encapsulates an SSH client.
	/// </summary>
	public class Ssh : NetConnection, IDisposable, TerminalEmulation.IShellChannelFactory
	{
		#region Fields

		/// <summary>
		/// TCP port number assigned for the service by the Internet Assigned Numbers Authority, <see cref="System.Int32"/>.
		/// </summary>
		public const int DefaultPort = 22;
		/// <summary>
		/// Used as the object name in ObjectDisposedException, in the connect log entry and as the
		/// prefix of ToString.
		/// </summary>
		internal const string ProtocolName = "Ssh";

		/// <summary>
		/// Width of virtual terminal requested from server.
		/// </summary>
		private const int ColumnCount = 80;
		/// <summary>
		/// Height of virtual terminal requested from server.
		/// </summary>
		private const int RowCount = 25;

		/// <summary>
		/// Native Winsock error code for would-block; GetLastError treats it as proof that a
		/// zero-byte non-blocking send reached a live socket.
		/// </summary>
		private const int WsaWouldBlock = 10035;
		/// <summary>
		/// Native Winsock error code for connection reset; GetLastError builds a SocketException
		/// with it when a non-proxy socket no longer reports Connected.
		/// </summary>
		private const int WsaConnectionReset = 10054;

		/// <summary>
		/// Never null after construction, because the Settings setter rejects null. BuildOptions is
		/// called again on connect, login and each channel open, so changes made between calls take
		/// effect on the next one.
		/// </summary>
		private SshSettings sshSettings;
		/// <summary>
		/// When null, Connect2 builds a fresh NetProxy for that one connect without storing it; the
		/// Proxy getter stores one lazily, and SetSocketFactory may put back null.
		/// </summary>
		private ISocketFactory socketFactory;
		/// <summary>
		/// Set first in Dispose, so operations still running on other threads can turn their
		/// failures into a disposal error in HandleApplicationException.
		/// </summary>
		private bool disposed;
		/// <summary>
		/// Claimed under syncRoot at the start of Connect2 and released in its finally block, so a
		/// second concurrent Connect fails fast and Bind refuses while a connect is in progress.
		/// </summary>
		private bool connecting;
		/// <summary>
		/// Becomes true after a successful Login or Bind; CheckAuthenticated gates every channel
		/// and tunnel operation on it, and Clear resets it.
		/// </summary>
		private bool authenticated;
		/// <summary>
		/// Non-null means connected, which is all IsConnected checks. Holds either a SessionWrapper
		/// created by Connect2 or an external session handed to Bind.
		/// </summary>
		private SshSession session;
		/// <summary>
		/// True only for sessions Connect2 created. Cleanup disconnects and disposes the session
		/// only when this is set, so a session given to Bind stays open after Disconnect or
		/// Dispose.
		/// </summary>
		private bool ownsSession;
		/// <summary>
		/// Tells whether OnForwardingRequest is subscribed to the session's ForwardingRequest
		/// event; StartIncomingTunnelCore refuses to start a remote tunnel when this is false.
		/// </summary>
		private bool forwardingRequestHandlerRegistered;
		/// <summary>
		/// Every tunnel passed to RegisterTunnel; CloseChildObjects closes them all on teardown.
		/// </summary>
		private List<SshTunnel> tunnels;
		/// <summary>
		/// Subset of tunnels registered with bound set to true; emptied together with tunnels.
		/// </summary>
		private List<SshTunnel> boundTunnels;
		/// <summary>
		/// Channel proxies from RegisterForwardedPort; CloseChildObjects closes their sockets on
		/// teardown.
		/// </summary>
		private List<SshChannelProxy> services;
		/// <summary>
		/// Backing field for BannerReceived, replaced atomically by the lock-free add and remove
		/// accessors.
		/// </summary>
		private SshMessageEventHandler sshMessageEventHandler;
		private SshFingerprintEventHandler sshFingerprintEventHandler;
		private SshAuthnRequestEventHandler sshAuthenticationRequestEventHandler;
		/// <summary>
		/// Copied into the session at connect and into every shell created; the Encoding setter
		/// also pushes changes to a live session.
		/// </summary>
		private Encoding encoding = CharMap.Default;
		/// <summary>
		/// Milliseconds, default 60000; the Timeout setter stores -1 for no timeout and never a
		/// value between 1 and 999.
		/// </summary>
		private int timeout = 60000;
		/// <summary>
		/// Guards session, flags and lists; Monitor is re-entrant, so methods that already hold it,
		/// such as DisconnectCore, can call Cleanup and Clear, which take it again.
		/// </summary>
		private readonly object syncRoot = new object();

		#endregion Fields

		/// <summary>
		/// Initializes a new instance of the <see cref="Ssh"/> class.
		/// </summary>
		public Ssh()
		{
			TimeoutRunner.CheckPlatformSupport();
			// Clear creates the three lists; without it CloseChildObjects and RegisterTunnel would
			// dereference null lists.
			this.Clear();
			this.sshSettings = new SshSettings();
		}

		#region Events

		/// <summary>
		/// Occurs when SSH server sends a welcome message.
		/// </summary>
		public event SshMessageEventHandler BannerReceived
		{
			// Lock-free subscription: reads the current delegate, builds a combined one and
			// installs it with CompareExchange only if the field still holds the value read. If
			// another thread changed it meanwhile, CompareExchange returns that newer value and
			// the loop retries with it, so no concurrent subscription is lost. Example: two
			// threads both read null and build A and B; one installs A, the other sees A returned
			// instead of null and retries, installing A+B.
			add
			{
				SshMessageEventHandler current = this.sshMessageEventHandler;
				SshMessageEventHandler comparand;
				do
				{
					comparand = current;
					SshMessageEventHandler updated = (SshMessageEventHandler)Delegate.Combine(comparand, value);
					current = Interlocked.CompareExchange<SshMessageEventHandler>(ref this.sshMessageEventHandler, updated, comparand);
				}
				while (current != comparand);
			}
			// Same compare-and-swap retry as add, but with Delegate.Remove; removing a handler
			// that was never subscribed leaves the list unchanged.
			remove
			{
				SshMessageEventHandler current = this.sshMessageEventHandler;
				SshMessageEventHandler comparand;
				do
				{
					comparand = current;
					SshMessageEventHandler updated = (SshMessageEventHandler)Delegate.Remove(comparand, value);
					current = Interlocked.CompareExchange<SshMessageEventHandler>(ref this.sshMessageEventHandler, updated, comparand);
				}
				while (current != comparand);
			}
		}

		/// <summary>
		/// Occurs during the initial stage of connection establishment when the client needs to verify the identity of the remote party.
		/// </summary>
		public event SshFingerprintEventHandler FingerprintCheck
		{
			// Same lock-free compare-and-swap loop as BannerReceived, applied to the fingerprint
			// handler field.
			add
			{
				SshFingerprintEventHandler current = this.sshFingerprintEventHandler;
				SshFingerprintEventHandler comparand;
				do
				{
					comparand = current;
					SshFingerprintEventHandler updated = (SshFingerprintEventHandler)Delegate.Combine(comparand, value);
					current = Interlocked.CompareExchange<SshFingerprintEventHandler>(ref this.sshFingerprintEventHandler, updated, comparand);
				}
				while (current != comparand);
			}
			// Lock-free removal, retried until no other thread changed the field in between.
			remove
			{
				SshFingerprintEventHandler current = this.sshFingerprintEventHandler;
				SshFingerprintEventHandler comparand;
				do
				{
					comparand = current;
					SshFingerprintEventHandler updated = (SshFingerprintEventHandler)Delegate.Remove(comparand, value);
					current = Interlocked.CompareExchange<SshFingerprintEventHandler>(ref this.sshFingerprintEventHandler, updated, comparand);
				}
				while (current != comparand);
			}
		}

		/// <summary>
		/// Occurs during a user authentication request from the client to server.
		/// </summary>
		public event SshAuthnRequestEventHandler AuthenticationRequest
		{
			// Same lock-free compare-and-swap loop, applied to the authentication handler; Login
			// and LoginAsync without credentials read this field to require a subscriber.
			add
			{
				SshAuthnRequestEventHandler current = this.sshAuthenticationRequestEventHandler;
				SshAuthnRequestEventHandler comparand;
				do
				{
					comparand = current;
					SshAuthnRequestEventHandler updated = (SshAuthnRequestEventHandler)Delegate.Combine(comparand, value);
					current = Interlocked.CompareExchange<SshAuthnRequestEventHandler>(ref this.sshAuthenticationRequestEventHandler, updated, comparand);
				}
				while (current != comparand);
			}
			// Lock-free removal, retried until no other thread changed the field in between.
			remove
			{
				SshAuthnRequestEventHandler current = this.sshAuthenticationRequestEventHandler;
				SshAuthnRequestEventHandler comparand;
				do
				{
					comparand = current;
					SshAuthnRequestEventHandler updated = (SshAuthnRequestEventHandler)Delegate.Remove(comparand, value);
					current = Interlocked.CompareExchange<SshAuthnRequestEventHandler>(ref this.sshAuthenticationRequestEventHandler, updated, comparand);
				}
				while (current != comparand);
			}
		}

		/// <summary>
		/// Fire-and-forget raising: when the token carries a worker and the settings do not ask for
		/// events on the current thread, the handler is posted to the worker and this returns at
		/// once; otherwise the handler runs inline. Used for banners, where the session needs
		/// nothing back.
		/// </summary>
		private void RaiseEvent<T>(EventArgsHandler<T> raiseEventHandler, T e, ConnectionToken async) where T : EventArgs
		{
			if (async != null && async.Worker != null && !this.sshSettings.RaiseEventsFromCurrentThread)
			{
				async.Worker.PostEvent(raiseEventHandler, e);
				return;
			}
			raiseEventHandler(e);
		}

		/// <summary>
		/// Blocking raising: like RaiseEvent, but PostEventAndWait returns only after the handler
		/// has run. Needed for fingerprint and authentication events, because the session reads the
		/// answer the handler writes into the event arguments right after this returns.
		/// </summary>
		private void RaiseEventWait<T>(EventArgsHandler<T> raiseEventHandler, T e, ConnectionToken async) where T : EventArgs
		{
			if (async != null && async.Worker != null && !this.sshSettings.RaiseEventsFromCurrentThread)
			{
				async.Worker.PostEventAndWait(raiseEventHandler, e);
				return;
			}
			raiseEventHandler(e);
		}

		private bool HasFingerprintEventHandler { get { return this.sshFingerprintEventHandler != null; } }

		/// <summary>
		/// Copies the field into a local before the null check, so a concurrent removal of the last
		/// handler cannot make the call hit null.
		/// </summary>
		private void OnBannerReceived(SshMessageEventArgs e)
		{
			SshMessageEventHandler current = this.sshMessageEventHandler;
			if (current != null)
			{
				current(this, e);
			}
		}

		/// <summary>
		/// With no subscriber the host key is accepted by setting Accept to true; with one, the
		/// subscriber alone decides.
		/// </summary>
		private void OnFingerprintCheck(SshFingerprintEventArgs e)
		{
			SshFingerprintEventHandler current = this.sshFingerprintEventHandler;
			if (current != null)
			{
				current(this, e);
				return;
			}
			e.Accept = true;
		}

		/// <summary>
		/// Same copy-then-invoke pattern; with no subscriber nothing changes in the event
		/// arguments.
		/// </summary>
		private void OnAuthenticationRequest(SshAuthnRequestEventArgs e)
		{
			var h = this.sshAuthenticationRequestEventHandler;
			if (h != null)
			{
				h(this, e);
			}
		}

		#endregion Events

		/// <summary>
		/// Writes only when a logger is set and its Level is at or below the entry's level, tagging
		/// the entry with this type and InstanceId.
		/// </summary>
		internal void LogBytes(LogLevel level, string entryKind, string entry, byte[] buffer, int startIndex, int length)
		{
			IVerboseLogger logWriter = this.LogWriter;
			if (logWriter != null)
			{
				if (logWriter.Level <= level)
				{
					logWriter.Write(level, this.GetType(), this.InstanceId, entryKind, entry, buffer, startIndex, length);
				}
			}
		}

		/// <summary>
		/// Formats with string.Format only when parameters are given, so entries such as exception
		/// text passed without parameters are written verbatim even when they contain braces.
		/// </summary>
		internal void LogMessage(LogLevel level, string entryKind, string entry, params object[] param)
		{
			IVerboseLogger logWriter = this.LogWriter;
			// Returns before any formatting work when logging is off.
			if (logWriter == null)
				return;
			// Example: a logger at Information level writes Information and Error entries; a
			// logger at Error level drops Information entries.
			if (logWriter.Level <= level)
			{
				string message;
				if (param != null && param.Length > 0)
				{
					message = string.Format(entry, param);
				}
				else
				{
					message = entry;
				}
				logWriter.Write(level, this.GetType(), this.InstanceId, entryKind, message);
			}
		}

		/// <exception cref="SshException"/>
		private void ValidateEnvironment()
		{
			// Turns both a false result and a LicensingException from license setup into
			// SshException, so callers of connect and bind see one exception type. Runs before any
			// socket is created.
			try
			{
				if (!LicenseValidator.SetLicenseKeyFromAssembly())
				{
					throw new SshException(ArgumentErrorFactory.GetComponentMessage("Terminal Emulation"));
				}
			}
			catch (LicensingException ex)
			{
				// Keeps the licensing exception as the inner exception so its details survive.
				throw new SshException(ex.Message, ex);
			}
		}

		/// <exception cref="ObjectDisposedException"/>
		private void CheckDisposed()
		{
			// Checked first by CheckManipulate and CheckAuthenticated, so a disposed client
			// reports ObjectDisposedException rather than a connection-state error.
			if (this.disposed)
			{
				throw new ObjectDisposedException(Ssh.ProtocolName);
			}
		}

		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ObjectDisposedException"/>
		private void CheckManipulate()
		{
			CheckDisposed();
			// Only session presence is checked here; authentication is CheckAuthenticated's job.
			if (this.session == null)
			{
				throw new InvalidOperationException("Not connected to the server.");
			}
		}

		/// <exception cref="InvalidOperationException"/>
		/// <exception cref="ObjectDisposedException"/>
		private void CheckAuthenticated()
		{
			// Order: disposed, then connected, then authenticated, so the first missing
			// precondition decides which exception the caller sees.
			CheckManipulate();
			if (!this.authenticated)
			{
				throw new InvalidOperationException("Not authenticated to the server.");
			}
		}

		/// <summary>
		/// Gets a value that indicates whether this instance is disposed.
		/// </summary>
		public bool IsDisposed { get { return this.disposed; } }

		/// <summary>
		/// Gets a value that indicates whether this instance is connected to a server.
		/// </summary>
		public override bool IsConnected { get { return this.session != null; } }

		/// <summary>
		/// Gets a value that indicates whether this instance is authenticated to a server.
		/// </summary>
		public override bool IsAuthenticated { get { return this.authenticated; } }

		internal bool IsReady
		{
			get
			{
				// Reads the three conditions under one lock so a concurrent Cleanup cannot null
				// session between the checks.
				lock (this.syncRoot)
				{
					return this.authenticated && this.session != null && this.session.State == SshState.Ready;
				}
			}
		}

		/// <summary>
		/// Releases all unmanaged and managed resources used by this instance.
		/// </summary>
		public void Dispose()
		{
			// Managed disposal, after which the finalizer is suppressed because Cleanup has
			// already released the session.
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases the unmanaged resources used by this instance and optionally releases managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected virtual void Dispose(bool disposing)
		{
			// Set before cleanup so operations racing with disposal see it in
			// HandleApplicationException.
			this.disposed = true;
			if (disposing)
			{
				// Managed path: closes tunnels and proxies and disposes an owned session without
				// first sending a disconnect, because closeProxy is false.
				this.Cleanup(false);
			}
			else
			{
				// Finalizer path: only resets fields, leaving other managed objects alone because
				// they may already have been finalized.
				this.Clear();
			}
		}

		private void Cleanup(bool closeProxy)
		{
			// Child tunnels and proxies are closed first while the session is still alive;
			// closeProxy is true only from DisconnectCore and is passed on to each tunnel.
			this.CloseChildObjects(closeProxy);
			// A session supplied to Bind is not owned, so it is neither disconnected nor disposed
			// here; only this object's own state is reset.
			if (ownsSession)
			{
				try
				{
					SshSession sshSession;
					sshSession = session;
					if(sshSession != null)
					{
						// A graceful Disconnect is sent only on explicit disconnect; Dispose and
						// error paths go straight to disposing the session.
						if (closeProxy)
						{
							sshSession.Disconnect();
						}
						sshSession.Dispose();
					}
				}
				catch (Exception ex)
				{
					// Errors while shutting down are logged and swallowed so Clear below still
					// runs and the client always ends up in the disconnected state.
					this.LogMessage(LogLevel.Error, "Info", "Error while shutting down the SSH session: {0}", ex);
				}
			}
			// Resets session, flags and lists so IsConnected becomes false and a new Connect can
			// start.
			this.Clear();
		}

		/// <exception cref="SshException"/>
		private Exception HandleProxySocketException(ProxySocketException e)
		{
			// Logs and, if the object was disposed meanwhile, throws a disposal SshException
			// instead. Unlike the socket handler this does not call Cleanup; in Connect2 the
			// finally block disposes the half-built socket or session.
			this.HandleApplicationException(e);
			// Maps the proxy status: NameResolutionFailure and ProxyNameResolutionFailure keep
			// their meaning, and every other status becomes ConnectFailure. The exception is
			// returned, not thrown, so callers write throw at the call site.
			return new SshException(e.Message, e, e.Status == ProxySocketExceptionStatus.NameResolutionFailure ? SshExceptionStatus.NameResolutionFailure : (e.Status == ProxySocketExceptionStatus.ProxyNameResolutionFailure ? SshExceptionStatus.ProxyNameResolutionFailure : SshExceptionStatus.ConnectFailure));
		}

		/// <exception cref="SshException"/>
		private Exception HandleSocketException(SocketException e)
		{
			// Logs first and honours disposal, as every error path does.
			this.HandleApplicationException(e);
			// A socket error means the session transport is unusable, so the whole connection is
			// torn down before reporting.
			this.Cleanup(false);
			// Wraps the socket error in SshException with a message from HostAddressResolver,
			// keeping the original as inner exception.
			return new SshException(HostAddressResolver.GetSocketErrorMessage(e), e);
		}

		private void HandleApplicationException(Exception e)
		{
			// Logs the full exception text, passed without parameters so LogMessage writes it
			// verbatim.
			if(this.LogWriter != null)
			{
				this.LogMessage(LogLevel.Error, "Info", e.ToString());
			}
			// When disposal happened during the operation, the real error is replaced by an
			// SshException saying so, except for ObjectDisposedException, which passes through;
			// otherwise this returns and the caller rethrows the original.
			if (this.disposed && !(e is ObjectDisposedException))
			{
				throw new SshException("Ssh object was disposed while an operation was in progress.", e);
			}
		}

		private void Clear()
		{
			// All fields are reset under one lock so readers such as IsReady never see a
			// half-cleared state.
			lock (this.syncRoot)
			{
				this.session = null;
				this.ownsSession = false;
				this.connecting = false;
				this.authenticated = false;
				this.ServerName = null;
				this.ServerPort = 0;
				this.UserName = null;
				// Fresh lists are allocated rather than emptied; CloseChildObjects has already
				// taken copies of the old contents.
				this.tunnels = new List<SshTunnel>();
				this.boundTunnels = new List<SshTunnel>();
				this.services = new List<SshChannelProxy>();
				// Leaves the flag true, the same value Connect2 sets, so StartIncomingTunnelCore's
				// check passes for the next owned session; Bind recomputes it.
				this.forwardingRequestHandlerRegistered = true;
			}
		}

		/// <summary>
		/// Finalizes an instance of the <see cref="Ssh"/> class.
		/// </summary>
		~Ssh()
		{
			// Finalizer path only resets fields; see Dispose(bool).
			this.Dispose(false);
		}

		/// <summary>
		/// Connects to the server.
		/// </summary>
		/// <param name="serverName"><see cref="System.String"/>.</param>
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public void Connect(string serverName)
		{
			// Uses port 22 and no explicit parameters, so Connect2 falls back to
			// Settings.SshParameters.
			this.ConnectInternal(serverName, Ssh.DefaultPort, null);
		}

		/// <summary>
		/// Connects to the server.
		/// </summary>
		/// <param name="serverName"><see cref="System.String"/>.</param>
		/// <param name="serverPort"><see cref="System.Int32"/>.</param>
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public void Connect(string serverName, int serverPort)
		{
			this.ConnectInternal(serverName, serverPort, null);
		}

		/// <summary>
		/// Connects to the server.
		/// </summary>
		/// <param name="serverName"><see cref="System.String"/>.</param>
		/// <param name="serverPort"><see cref="System.Int32"/>.</param>
		/// <param name="parameters"><see cref="SshParameters"/>.</param>
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[Browsable(false)]
		[DualStyle(OldStyleOnly = true)]
		[Obsolete("This overload of the Connect method is deprecated. Please use another variant and specify parameters using Settings.SshParameters instead.", false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Connect(string serverName, int serverPort, SshParameters parameters)
		{
			this.ConnectInternal(serverName, serverPort, parameters);
		}

		[DualStyle]
		internal void ConnectInternal(string serverName, int serverPort, SshParameters parameters)
		{
			// Null, blank and malformed host names are rejected before any network work.
			if (serverName == null)
			{
				throw new ArgumentNullException("serverName", "Hostname cannot be null.");
			}
			// Trimmed before the empty check, so "  " is rejected as empty and " host " connects
			// to "host".
			serverName = serverName.Trim();
			if (serverName.Length == 0)
			{
				throw new ArgumentException("Hostname cannot be empty.", "serverName");
			}
			if(!ProxySocket.IsValidHost(serverName))
			{
				throw new ArgumentException("Hostname is invalid.", "serverName");
			}
			// Valid ports are 1 through 65535; 0 is rejected.
			if (serverPort < 1 || serverPort > 65535)
			{
				throw ArgumentErrors.ArgumentOutOfRange("serverPort", serverPort, "Port is out of range of valid values.");
			}
			// License check runs only after argument checks, so argument errors are reported
			// first.
			this.ValidateEnvironment();
			// A null token marks the synchronous path, so events raised during negotiation run
			// inline on the calling thread.
			this.Connect2(serverName, serverPort, parameters, null);
		}

		private void Connect2(string serverName, int serverPort, SshParameters parameters, ConnectionToken mainAsync)
		{
			// Both locals record what was built so far, so the finally block can release a socket
			// or session that never got published.
			ISocket createdSocket = null;
			SessionWrapper createdSession = null;
			try
			{
				try
				{
					lock (this.syncRoot)
					{
						// Claiming the flag under the lock makes a second concurrent Connect fail
						// with "Already connecting" instead of racing.
						if (this.connecting)
						{
							throw new InvalidOperationException("Already connecting to the server.");
						}
						this.connecting = true;
					}
					// Checked after claiming the connecting flag, so no other Connect2 or Bind can
					// publish a session between this check and the assignment below.
					if (this.session != null)
					{
						throw new InvalidOperationException("Already connected to the server.");
					}
					// A local copy is used so a concurrent SetSocketFactory or Proxy change does
					// not affect a connect already under way; with no factory a fresh NetProxy is
					// used once and not stored.
					ISocketFactory socketFactory = this.socketFactory;
					if (socketFactory == null)
					{
						socketFactory = new NetProxy();
					}
					// An explicit parameters argument from the deprecated overload wins; otherwise
					// the current settings are used.
					if (parameters == null)
					{
						parameters = this.Settings.SshParameters;
					}
					this.LogMessage(LogLevel.Information, "Info", "Connecting to {0}:{1} using {2} {3} (trial version).", new object[] {serverName, serverPort, Ssh.ProtocolName, TimeoutRunner.GetTypeAssemblyVersion(this.GetType())});
					// Tests the field rather than the local, so the proxy line is logged only when
					// a factory was explicitly set.
					if(this.socketFactory != null)
					{
						this.LogMessage(LogLevel.Information, "Info", "Using proxy {0}.", socketFactory);
					}
					ISocket socket;
					socket = socketFactory.CreateSocket();
					// Recorded at once so the finally block can close the socket if anything later
					// throws.
					createdSocket = socket;
					// Timeout is set before Connect so the TCP connect itself is bounded.
					socket.Timeout = this.timeout;
					socket.Connect(serverName, serverPort);
					// The wrapper routes the session's callbacks back to this object's events.
					SessionWrapper sshSession = new SessionWrapper(this, socket);
					createdSession = sshSession;
					if (this.LogWriter != null)
					{
						// The session logs through a prefixed wrapper carrying this type and
						// InstanceId, so entries from both layers can be matched.
						sshSession.LogWriter = new PrefixedLogger(this.LogWriter, this.GetType(), base.InstanceId, null);
					}
					sshSession.Timeout = this.timeout;
					sshSession.Parameters = parameters;
					sshSession.Encoding = this.encoding;
					// Options are built from the settings as they stand at connect time.
					sshSession.Options = this.sshSettings.BuildOptions();
					// Runs the protocol handshake; the token, non-null only on the async path,
					// lets FingerprintCheck handlers run on the caller's worker.
					sshSession.NegotiateWithContext(mainAsync);
					// The session is published only after negotiation succeeds, so IsConnected
					// stays false during the handshake and on failure.
					this.session = sshSession;
					this.ownsSession = true;
					this.forwardingRequestHandlerRegistered = true;
					// Subscribing lets remote-forwarded connections reach the matching SshTunnel
					// through OnForwardingRequest.
					sshSession.ForwardingRequest += this.OnForwardingRequest;
					this.ServerName = serverName;
					this.ServerPort = serverPort;
					this.LogMessage(LogLevel.Information, "Info", "Server: {0}", sshSession.ServerIdentification);
					this.LogMessage(LogLevel.Information, "Info", "Fingerprint: {0}", sshSession.Fingerprint);
					this.LogMessage(LogLevel.Information, "Info", "Cipher info: {0}", sshSession.Cipher);
				}
				catch (ProxySocketException e)
				{
					throw this.HandleProxySocketException(e);
				}
				catch (SocketException e)
				{
					throw this.HandleSocketException(e);
				}
				catch (Exception e)
				{
					// Cleanup runs before the disposal check; if the client was disposed
					// meanwhile, HandleApplicationException throws a disposal SshException in
					// place of the original.
					this.Cleanup(false);
					this.HandleApplicationException(e);
					throw;
				}
			}
			finally
			{
				lock (this.syncRoot)
				{
					// Always released, success or failure, so a later Connect is not blocked.
					this.connecting = false;
				}
				// On success session equals createdSession and nothing happens. On any failure the
				// session was never published, so the half-built session is disposed, or, if none
				// was created, the socket is closed. Example: socket.Connect throws,
				// createdSession is null, and createdSocket is closed.
				if (this.session != createdSession)
				{
					try
					{
						if (createdSession != null)
						{
							createdSession.Dispose();
						}
						else if (createdSocket != null)
						{
							createdSocket.Close();
						}
					}
					catch (Exception ex)
					{
						// Shutdown errors here are logged and swallowed so they do not mask the
						// exception that caused the failure.
						this.LogMessage(LogLevel.Error, "Info", "Error while shutting down the SSH session: {0}", ex);
					}
				}
			}
		}

		/// <summary>
		/// Disconnects from the server.
		/// </summary>
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public void Disconnect()
		{
			// Has no connected check: on an idle client it simply resets state again.
			this.DisconnectCore();
		}

		private void DisconnectCore()
		{
			bool lockTaken = false;
			try
			{
				// Holds syncRoot for the whole teardown so a Login or channel open cannot
				// interleave with it.
				Monitor.Enter(this.syncRoot, ref lockTaken);
				// closeProxy is true, so owned sessions get a graceful Disconnect before Dispose
				// and tunnels close with that same flag.
				this.Cleanup(true);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
		}

		/// <exception cref="InvalidOperationException" />
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public void Login()
		{
			// Without a user name, password or key the credentials must come from the
			// AuthenticationRequest event, so a subscriber is required up front.
			if (this.sshAuthenticationRequestEventHandler == null)
			{
				throw new InvalidOperationException("AuthenticationRequest event must be registered first.");
			}
			this.LoginCore(null, null, null, null);
		}

		/// <exception cref="InvalidOperationException" />
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public void Login(string userName)
		{
			if (this.sshAuthenticationRequestEventHandler == null)
			{
				throw new InvalidOperationException("AuthenticationRequest event must be registered first.");
			}
			// The user name is passed unchecked, and may be null; the remaining credentials come
			// from the event.
			this.LoginCore(userName, null, null, null);
		}

		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public void Login(string userName, string password)
		{
			// Password login requires a non-empty user name and a non-null password; an empty
			// password is allowed.
			if (userName == null)
			{
				throw new ArgumentNullException("userName");
			}
			if (userName.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "userName");
			}
			if (password == null)
			{
				throw new ArgumentNullException("password");
			}
			// Forwards to the three-argument overload, which repeats the user-name check.
			this.Login(userName, password, (SshPrivateKey)null);
		}

		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public void Login(string userName, SshPrivateKey privateKey)
		{
			if (userName == null)
			{
				throw new ArgumentNullException("userName");
			}
			if (userName.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "userName");
			}
			if (privateKey == null)
			{
				throw new ArgumentNullException("privateKey");
			}
			// Forwards with a null password, so the three-argument overload's rule is satisfied by
			// the key alone.
			this.Login(userName, (string)null, privateKey);
		}

		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public void Login(string userName, string password, SshPrivateKey privateKey)
		{
			if (userName == null)
			{
				throw new ArgumentNullException("userName");
			}
			if (userName.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "userName");
			}
			// At least one of password and key must be given; both may be.
			if (password == null && privateKey == null)
			{
				throw new ArgumentException("Either private key or password must be specified.");
			}
			this.LoginCore(userName, password, privateKey, null);
		}

		private void LoginCore(string userName, string password, SshPrivateKey privateKey, ConnectionToken mainAsync)
		{
			bool lockTaken = false;
			try
			{
				// The lock is held for the whole authentication, so Disconnect, Bind and other
				// logins wait until it ends.
				Monitor.Enter(this.syncRoot, ref lockTaken);
				try
				{
					this.CheckManipulate();
					if (this.session == null)
					{
						throw new InvalidOperationException("Not connected to the server.");
					}
					if (this.authenticated)
					{
						throw new InvalidOperationException("Already authenticated to the server.");
					}
					// Options are rebuilt so settings changed after Connect apply to
					// authentication.
					this.session.Options = this.sshSettings.BuildOptions();
					// A session given to Bind is not a SessionWrapper and authenticates directly,
					// without the async token that routes events to a worker.
					SessionWrapper sessionWrapper = this.session as SessionWrapper;
					if(sessionWrapper == null)
					{
						// With neither password nor key the session is called with only the user
						// name and relies on AuthenticationRequest for the rest;
						// AuthenticateWithContext makes the same choice.
						if (password == null && privateKey == null)
						{
							session.Authenticate(userName);
						}
						else
						{
							session.Authenticate(userName, password, privateKey);
						}
					}
					else
					{
						sessionWrapper.AuthenticateWithContext(userName, password, privateKey, mainAsync);
					}
					// The user name is read back from the session because Login() may not have
					// supplied one.
					this.UserName = this.session.UserName;
					// Set only after authentication returns without throwing.
					this.authenticated = true;
				}
				catch (SocketException ex)
				{
					throw this.HandleSocketException(ex);
				}
				catch (SshException ex)
				{
					// When the error is not marked as remote and its ProtocolCode is "13", it is
					// rethrown with no logging and no Cleanup, so the connection stays open and
					// the caller can call Login again. Every other SshException tears down the
					// connection.
					if (!(bool)ex.Data["SshRemote"] && ex.ProtocolCode == "13")
						throw;
					this.HandleApplicationException(ex);
					this.Cleanup(false);
					throw;
				}
				catch (Exception ex)
				{
					// Any other failure tears down the connection before the disposal check and
					// rethrow.
					this.Cleanup(false);
					this.HandleApplicationException(ex);
					throw;
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
		}

		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public void Login(SshGssApiCredentials credentials)
		{
			// GSSAPI login needs a credentials object; its TargetName may be left null.
			if (credentials == null)
			{
				throw new ArgumentNullException("credentials");
			}
			this.LoginCore(credentials, null);
		}

		private void LoginCore(SshGssApiCredentials credentials, ConnectionToken mainAsync)
		{
			bool lockTaken = false;
			try
			{
				// Same locking and precondition order as the password LoginCore.
				Monitor.Enter(this.syncRoot, ref lockTaken);
				try
				{
					this.CheckManipulate();
					if (this.session == null)
					{
						throw new InvalidOperationException("Not connected to the server.");
					}
					if (this.authenticated)
					{
						throw new InvalidOperationException("Already authenticated to the server.");
					}
					// Cloned so filling in TargetName below does not change the caller's object.
					credentials = credentials.Clone();
					// A missing target name defaults to the host name given to Connect or taken
					// from the bound session; with neither, GSSAPI login cannot proceed.
					if (credentials.TargetName == null)
					{
						if (this.ServerName == null)
						{
							throw new InvalidOperationException("Target host name needs to be specified for GSSAPI authentication.");
						}
						credentials.TargetName = this.ServerName;
					}
					// Bound external sessions authenticate directly; only wrapper sessions receive
					// the async token.
					SessionWrapper sessionWrapper = this.session as SessionWrapper;
					if(sessionWrapper == null)
					{
						session.Authenticate(credentials);
					}
					else
					{
						sessionWrapper.AuthenticateGssApiWithContext(credentials, mainAsync);
					}
					this.UserName = this.session.UserName;
					this.authenticated = true;
				}
				catch (SocketException ex)
				{
					throw this.HandleSocketException(ex);
				}
				catch (SshException ex)
				{
					// Same rule as the password path: a non-remote error with ProtocolCode "13"
					// leaves the connection open; other SshExceptions tear it down.
					if (!(bool)ex.Data["SshRemote"] && ex.ProtocolCode == "13")
						throw;
					this.HandleApplicationException(ex);
					this.Cleanup(false);
					throw;
				}
				catch (Exception ex)
				{
					this.Cleanup(false);
					this.HandleApplicationException(ex);
					throw;
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
		}

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		public void Bind(SshSession session)
		{
			// Attaches an existing, already authenticated session instead of connecting. Arguments
			// are checked before the license check and the lock, so bad input fails fast.
			if(session == null)
			{
				throw new ArgumentNullException("session");
			}
			if(!session.IsAuthenticated)
			{
				throw new InvalidOperationException("Not authenticated to the server.");
			}
			ValidateEnvironment();
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.syncRoot, ref lockTaken);
				// Under the lock, refuses when disposed, connecting or already holding a session.
				this.CheckDisposed();
				if (!this.connecting && this.session == null)
				{
					// Subscribes only when the session has no ForwardingRequest handler yet. If it
					// already has one, this object stays unsubscribed and StartIncomingTunnel
					// refuses, so incoming connections keep reaching the existing handler.
					this.forwardingRequestHandlerRegistered = !session.HasForwardingRequestEventHandler;
					if(this.forwardingRequestHandlerRegistered)
					{
						session.ForwardingRequest += this.OnForwardingRequest;
					}
				}
				else
				{
					throw new InvalidOperationException("Already connected to the server.");
				}
				this.session = session;
				// Not owned, so Cleanup will leave the session open and undisposed.
				this.ownsSession = false;
				// The session was checked as authenticated above, so Login is skipped and channels
				// can be opened at once.
				this.authenticated = true;
				this.ServerName = session.ServerName;
				this.ServerPort = session.ServerPort;
				this.UserName = session.UserName;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
		}

		#region StartTunnel (outgoing)

		/// <summary>
		/// Sets up local port forwarding.
		/// </summary>
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		/// <exception cref="SocketException"/>
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public SshTunnel StartOutgoingTunnel(IPEndPoint localEndPoint, IPEndPoint targetEndPoint)
		{
			// Local forwarding from an endpoint on this machine to a target reached through the
			// server.
			if (localEndPoint == null)
			{
				throw new ArgumentNullException("localEndPoint");
			}
			if (targetEndPoint == null)
			{
				throw new ArgumentNullException("hostname");
			}
			// Target port must be 1 through 65535; the target address is passed on as text.
			if (targetEndPoint.Port <= 0 || targetEndPoint.Port > 65535)
			{
				throw ArgumentErrors.ArgumentOutOfRange("targetEndPoint", targetEndPoint, "Port is out of range of valid values.");
			}
			return this.StartOutgoingTunnelCore(localEndPoint, targetEndPoint.Address.ToString(), targetEndPoint.Port);
		}

		/// <summary>
		/// Sets up local port forwarding.
		/// </summary>
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		/// <exception cref="SocketException"/>
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public SshTunnel StartOutgoingTunnel(string localHostName, int localPort, string targetHostName, int targetPort)
		{
			IPEndPoint ipEndPoint = HostAddressResolver.TryParseEndPoint(localHostName, localPort);
			if(ipEndPoint == null)
			{
				IPHostEntry hostEntry = HostAddressResolver.GetHostEntry(localHostName);
				ipEndPoint = ProxySocket.ToEndPoint(hostEntry, localPort);
			}
			// Forwards to the overload that checks the target name and port.
			return this.StartOutgoingTunnel(ipEndPoint, targetHostName, targetPort);
		}

		/// <summary>
		/// Sets up local port forwarding.
		/// </summary>
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		/// <exception cref="SocketException"/>
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public SshTunnel StartOutgoingTunnel(IPEndPoint localEndPoint, string targetHostName, int targetPort)
		{
			if (localEndPoint == null)
			{
				throw new ArgumentNullException("localEndPoint");
			}
			if (targetHostName == null)
			{
				throw new ArgumentNullException("targetHostName");
			}
			if(targetHostName.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "targetHostName");
			}
			// Example: targetPort 0 or 70000 is rejected; 1 and 65535 are accepted.
			if (targetPort <= 0 || targetPort > 65535)
			{
				throw ArgumentErrors.ArgumentOutOfRange("targetPort", targetPort, "Port is out of range of valid values.");
			}
			return this.StartOutgoingTunnelCore(localEndPoint, targetHostName, targetPort);
		}

		private SshTunnel StartOutgoingTunnelCore(IPEndPoint localEndPoint, string targetHost, int targetPort)
		{
			try
			{
				// Tunnels need an authenticated connection; this also covers the disposed and
				// not-connected cases.
				this.CheckAuthenticated();
				// The SshTunnel constructor takes this client, the local endpoint and the target
				// and does the setup.
				return new SshTunnel(this, localEndPoint, targetHost, targetPort);
			}
			catch (SocketException ex)
			{
				// A socket error tears down the whole connection; other errors are logged and
				// rethrown unchanged.
				throw this.HandleSocketException(ex);
			}
			catch (Exception ex)
			{
				this.HandleApplicationException(ex);
				throw;
			}
		}

		#endregion StartTunnel (outgoing)

		#region StartTunnel (incoming)

		/// <summary>
		/// Starts remote port forwarding.
		/// </summary>
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		/// <exception cref="SocketException"/>
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public SshTunnel StartIncomingTunnel(IPEndPoint remoteEndPoint, IPEndPoint targetEndPoint)
		{
			// Remote forwarding: the server listens on the remote endpoint and connections are
			// relayed to the target.
			if (remoteEndPoint == null)
			{
				throw new ArgumentNullException("remoteEndPoint");
			}
			if (targetEndPoint == null)
			{
				throw new ArgumentNullException("targetEndPoint");
			}
			// Endpoint ports are used as they are; the string overloads below check port ranges
			// themselves.
			return this.StartIncomingTunnelCore(remoteEndPoint.Address.ToString(), remoteEndPoint.Port, targetEndPoint.Address.ToString(), targetEndPoint.Port);
		}

		/// <summary>
		/// Starts remote port forwarding.
		/// </summary>
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		/// <exception cref="SocketException"/>
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public SshTunnel StartIncomingTunnel(string remoteAddress, int remotePort, IPEndPoint targetEndPoint)
		{
			if (remoteAddress == null)
			{
				throw new ArgumentNullException("remoteAddress");
			}
			// Remote port 0 is accepted here, unlike the outgoing-tunnel target port, which must
			// be at least 1.
			if (remotePort < 0 || remotePort > 65535)
			{
				throw ArgumentErrors.ArgumentOutOfRange("remotePort", remotePort, "Port is out of range of valid values.");
			}
			if (targetEndPoint == null)
			{
				throw new ArgumentNullException("targetEndPoint");
			}
			return this.StartIncomingTunnelCore(remoteAddress, remotePort, targetEndPoint.Address.ToString(), targetEndPoint.Port);
		}

		/// <summary>
		/// Starts remote port forwarding.
		/// </summary>
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		/// <exception cref="SocketException"/>
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public SshTunnel StartIncomingTunnel(IPEndPoint remoteEndPoint, string targetHostName, int targetPort)
		{
			if (remoteEndPoint == null)
			{
				throw new ArgumentNullException("remoteEndPoint");
			}
			if (targetHostName == null)
			{
				throw new ArgumentNullException("targetHostName");
			}
			if (targetHostName.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "targetHostName");
			}
			// Target port 0 is accepted for incoming tunnels.
			if (targetPort < 0 || targetPort > 65535)
			{
				throw ArgumentErrors.ArgumentOutOfRange("targetPort", targetPort, "Port is out of range of valid values.");
			}
			return this.StartIncomingTunnelCore(remoteEndPoint.Address.ToString(), remoteEndPoint.Port, targetHostName, targetPort);
		}

		/// <summary>
		/// Starts remote port forwarding.
		/// </summary>
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		/// <exception cref="SocketException"/>
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public SshTunnel StartIncomingTunnel(string remoteAddress, int remotePort, string targetHostName, int targetPort)
		{
			if (remoteAddress == null)
			{
				throw new ArgumentNullException("remoteAddress");
			}
			if (remotePort < 0 || remotePort > 65535)
			{
				throw ArgumentErrors.ArgumentOutOfRange("remotePort", remotePort, "Port is out of range of valid values.");
			}
			if (targetHostName == null)
			{
				throw new ArgumentNullException("targetHostName");
			}
			if (targetHostName.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "targetHostName");
			}
			if (targetPort < 0 || targetPort > 65535)
			{
				throw ArgumentErrors.ArgumentOutOfRange("targetPort", targetPort, "Port is out of range of valid values.");
			}
			return this.StartIncomingTunnelCore(remoteAddress, remotePort, targetHostName, targetPort);
		}

		private SshTunnel StartIncomingTunnelCore(string remoteAddress, int remotePort, string targetHost, int targetPort)
		{
			try
			{
				// Requires authentication before asking the server for anything.
				this.CheckAuthenticated();
				// Refuses when Bind found a custom ForwardingRequest handler already on the
				// session, because forwarded connections would then not reach OnForwardingRequest.
				if(!this.forwardingRequestHandlerRegistered)
				{
					throw new InvalidOperationException("Unable to initialize incoming tunnel because a custom ForwardingRequest event handler has been registered.");
				}
				// Asks the server to start listening; the returned handle ties later forwarding
				// requests to this tunnel.
				SshForwardingHandle handle = this.session.StartTcpIpForward(remoteAddress, remotePort);
				// OnForwardingRequest later finds this tunnel through the handle's Tag.
				return new SshTunnel(this, handle, remoteAddress, remotePort, targetHost, targetPort);
			}
			catch (SocketException ex)
			{
				// Socket errors tear down the connection; others are logged and rethrown.
				throw this.HandleSocketException(ex);
			}
			catch (Exception ex)
			{
				this.HandleApplicationException(ex);
				throw;
			}
		}

		#endregion StartTunnel (incoming)

		private void CloseChildObjects(bool closeProxy)
		{
			SshTunnel[] closingTunnels;
			SshChannelProxy[] closingProxies;
			bool lockTaken = false;
			try
			{
				// Snapshots and empties the lists under the lock; the closing itself happens after
				// release.
				Monitor.Enter(this.syncRoot, ref lockTaken);
				closingTunnels = this.tunnels.ToArray();
				this.tunnels.Clear();
				this.boundTunnels.Clear();
				closingProxies = this.services.ToArray();
				this.services.Clear();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
			// Closing outside the lock keeps a slow close from blocking other callers of syncRoot,
			// except when reached from DisconnectCore, which still holds it. Unregister calls made
			// during closing find nothing to remove.
			foreach (SshTunnel sshTunnel in closingTunnels)
			{
				// closeProxy is true only on explicit Disconnect.
				sshTunnel.CloseTunnel(closeProxy);
			}
			foreach (SshChannelProxy channelProxy in closingProxies)
			{
				// The proxy's socket is closed and the closing is logged by connection id.
				channelProxy.CloseSocket();
				this.LogMessage(LogLevel.Information, "SSH", "Closing tunnel {0}.", channelProxy.ConnectionId);
			}
		}

		private void OnForwardingRequest(object sender, PortForwardingRequestEventArgs e)
		{
			// Requests whose handle Tag is not an SshTunnel are left untouched.
			SshTunnel sshTunnel = e.Handle.Tag as SshTunnel;
			if(sshTunnel != null)
			{
				// The tunnel handles the forwarded connection; this runs on whatever thread the
				// session raises the event on.
				sshTunnel.HandlePortForwardRequest(e);
			}
		}

		internal void RegisterTunnel(SshTunnel tunnel, bool bound)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.syncRoot, ref lockTaken);
				// Every tunnel goes into tunnels; bound ones also go into boundTunnels, and
				// teardown empties both.
				this.tunnels.Add(tunnel);
				if (bound)
				{
					this.boundTunnels.Add(tunnel);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
		}

		internal void UnregisterTunnel(SshTunnel tunnel)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.syncRoot, ref lockTaken);
				// Removing an absent tunnel is a no-op, so calling this after CloseChildObjects
				// has emptied the lists is harmless.
				this.tunnels.Remove(tunnel);
				this.boundTunnels.Remove(tunnel);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
		}

		internal void RegisterForwardedPort(SshChannelProxy service)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.syncRoot, ref lockTaken);
				// Added under the lock so CloseChildObjects sees either the full list or the list
				// before this call.
				this.services.Add(service);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
		}

		internal void UnregisterForwardedPort(SshChannelProxy service)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.syncRoot, ref lockTaken);
				// Returns early when the proxy is already gone, so a proxy removed by
				// CloseChildObjects is not logged twice; the finally block still releases the
				// lock.
				if (!this.services.Remove(service))
				{
					return;
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
			// Logged after the lock is released.
			this.LogMessage(LogLevel.Information, "SSH", "Closing tunnel {0}.", service.ConnectionId);
		}

		#region StartCommand

		/// <summary>
		/// Starts executing a command at the server.
		/// </summary>
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="SocketException"/>
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public Shell StartCommand(string command)
		{
			// The command must be non-null and non-empty.
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}
			if (command.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "command");
			}
			return this.StartCommandCore(command);
		}

		private Shell StartCommandCore(string command)
		{
			try
			{
				// Also covers the disposed and not-connected cases.
				this.CheckAuthenticated();
				// Options are rebuilt so current settings apply to the new channel.
				this.session.Options = this.sshSettings.BuildOptions();
				SshSecureChannel sshSecureChannel = this.session.OpenSession();
				// SSH extended data such as stderr is ignored, so the shell sees only standard
				// output.
				sshSecureChannel.ExtendedDataMode = SshSecureChannelExtendedDataMode.IgnoreExtended;
				// Runs the command directly, without a pseudo-terminal.
				sshSecureChannel.RequestExec(command);
				SshShell sshShell = new SshShell(this, sshSecureChannel, ShellChannelOptions.RemoteExecute);
				// Timeout and encoding are copied into the shell when it is created.
				sshShell.Timeout = this.timeout;
				sshShell.Encoding = this.encoding;
				return sshShell;
			}
			catch (SocketException ex)
			{
				// Socket errors tear down the whole connection; other errors are logged and
				// rethrown.
				throw this.HandleSocketException(ex);
			}
			catch (Exception ex)
			{
				this.HandleApplicationException(ex);
				throw;
			}
		}

		/// <summary>
		/// Executes a command and returns its output.
		/// </summary>
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="SocketException"/>
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public string RunCommand(string command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}
			if (command.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "command");
			}
			// RunCommandCore goes back through public StartCommand, so arguments are checked a
			// second time.
			return this.RunCommandCore(command);
		}

		private string RunCommandCore(string command)
		{
			Shell shell = this.StartCommand(command);
			// The result is everything ReadAll returns from the command's shell.
			return shell.ReadAll();
		}

		#endregion StartCommand

		#region StartShell

		/// <summary>
		/// Opens a shell client to the server.
		/// </summary>
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="SocketException"/>
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public Shell StartShell(ShellMode mode)
		{
			// Only Prompt and WellKnownShell are accepted; any other value, including an undefined
			// cast integer, is rejected.
			switch (mode)
			{
				case ShellMode.Prompt:
				case ShellMode.WellKnownShell:
					break;
				default:
					throw ArgumentErrors.ArgumentOutOfRange("mode", mode, "Argument is out of range of valid values.");
			}
			return StartShellCore(mode);
		}

		private Shell StartShellCore(ShellMode shellMode)
		{
			try
			{
				this.CheckAuthenticated();
				this.session.Options = this.sshSettings.BuildOptions();
				SshSecureChannel sshSecureChannel = this.session.OpenSession();
				// Every interactive shell gets the Shell and Terminal flags; the mode decides the
				// rest.
				ShellChannelOptions shellChannelOptions = ShellChannelOptions.Shell | ShellChannelOptions.Terminal;
				// Prompt mode asks for a vt100 pseudo-terminal of 80 by 25 and marks the shell as
				// waiting for a prompt.
				if(shellMode != ShellMode.WellKnownShell)
				{
					shellChannelOptions |= ShellChannelOptions.AwaitingPrompt;
					sshSecureChannel.RequestPseudoTerminal("vt100", Ssh.ColumnCount, Ssh.RowCount);
				}
				// The shell request is sent in both modes, after any pseudo-terminal request.
				sshSecureChannel.RequestShell();
				SshShell sshShell = new SshShell(this, sshSecureChannel, shellChannelOptions);
				sshShell.Timeout = this.timeout;
				sshShell.Encoding = this.encoding;
				// WellKnownShell runs InitializeShell on the created shell instead of using a
				// pseudo-terminal.
				if(shellMode == ShellMode.WellKnownShell)
				{
					sshShell.InitializeShell();
				}
				return sshShell;
			}
			catch (SocketException ex)
			{
				throw this.HandleSocketException(ex);
			}
			catch (Exception ex)
			{
				this.HandleApplicationException(ex);
				throw;
			}
		}

		#endregion StartShell

		#region StartScripting

		/// <summary>
		/// Opens scripting client to the server.
		/// </summary>
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="SocketException"/>
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public Scripting StartScripting()
		{
			// No command and no options: the terminal requests an interactive shell at 80 by 25.
			return this.StartScripting((string)null, (TerminalOptions)null, Ssh.ColumnCount, Ssh.RowCount);
		}

		/// <summary>
		/// Opens scripting client to the server.
		/// </summary>
		/// <param name="command">Command to execute at the server.</param>
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="SocketException"/>
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public Scripting StartScripting(string command)
		{
			return this.StartScripting(command, (TerminalOptions)null, Ssh.ColumnCount, Ssh.RowCount);
		}

		/// <summary>
		/// Opens scripting client to the server.
		/// </summary>
		/// <param name="options">Terminal options.</param>
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="SocketException"/>
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public Scripting StartScripting(TerminalOptions options)
		{
			// Size comes from options when set, otherwise 80 by 25; the command comes from
			// options.RemoteCommand. Example: Columns 132 and Rows unset give 132 by 25.
			int width = options == null ? 80 : (options.Columns != null ? (int)options.Columns : 80);
			int height = options == null ? 25 : (options.Rows != null ? (int)options.Rows : 25);
			string command = options == null ? null : options.RemoteCommand;
			return this.StartScripting(command, options, width, height);
		}

		/// <summary>
		/// Opens scripting client to the server.
		/// </summary>
		/// <param name="command">Command to execute at the server.</param>
		/// <param name="options">Terminal options.</param>
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="SocketException"/>
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public Scripting StartScripting(string command, TerminalOptions options)
		{
			// Here the command argument wins; StartScriptingCore overwrites any RemoteCommand in a
			// copy of options.
			int width = options == null ? 80 : (options.Columns != null ? (int)options.Columns : 80);
			int height = options == null ? 25 : (options.Rows != null ? (int)options.Rows : 25);
			return this.StartScripting(command, options, width, height);
		}

		/// <summary>
		/// Opens scripting client to the server.
		/// </summary>
		/// <param name="command">Command to execute at the server.</param>
		/// <param name="options">Terminal options.</param>
		/// <param name="columns">Terminal width.</param>
		/// <param name="rows">Terminal height.</param>
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="SocketException"/>
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public Scripting StartScripting(string command, TerminalOptions options, int columns, int rows)
		{
			// Checked on the calling thread; StartVirtualTerminalCore checks again.
			this.CheckAuthenticated();
			return this.StartScriptingCore(command, options, columns, rows);
		}

		private Scripting StartScriptingCore(string command, TerminalOptions options, int width, int height)
		{
			// Null options become defaults; otherwise a clone is used, so setting RemoteCommand
			// below never changes the caller's object.
			if (options == null)
			{
				options = new TerminalOptions();
			}
			else
			{
				options = options.Clone();
			}
			// A null command clears any RemoteCommand in the copy, which makes CreateShellChannel
			// request a shell instead of running a command.
			options.RemoteCommand = command;
			Scripting scripting = StartScriptingFromTerminal(options, width, height);
			return scripting;
		}

		private Scripting StartScriptingFromTerminal(TerminalOptions options, int width, int height)
		{
			TerminalEmulation.ITerminal terminal;
			terminal = this.StartVirtualTerminalCore(options, width, height);
			// The scripting object comes from the virtual terminal that was just bound.
			Scripting scripting = terminal.Scripting;
			return scripting;
		}

		#endregion StartScripting

		#region StartVirtualTerminal

		/// <summary>
		/// Opens virtual terminal client to the server.
		/// </summary>
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="SocketException"/>
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public VirtualTerminal StartVirtualTerminal()
		{
			// Null options with 80 by 25.
			return this.StartVirtualTerminal(null, Ssh.ColumnCount, Ssh.RowCount);
		}

		/// <summary>
		/// Opens virtual terminal client to the server.
		/// </summary>
		/// <param name="options">Terminal options.</param>
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="SocketException"/>
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public VirtualTerminal StartVirtualTerminal(TerminalOptions options)
		{
			// Size comes from options when set, otherwise 80 by 25. Example: Rows 50 and Columns
			// unset give 80 by 50.
			int width = options == null ? 80 : (options.Columns != null ? (int)options.Columns : 80);
			int height = options == null ? 25 : (options.Rows != null ? (int)options.Rows : 25);
			return this.StartVirtualTerminal(options, width, height);
		}

		/// <summary>
		/// Opens virtual terminal client to the server.
		/// </summary>
		/// <param name="options">Terminal options.</param>
		/// <param name="columns">Terminal width.</param>
		/// <param name="rows">Terminal height.</param>
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="SocketException"/>
		/// <exception cref="SshException"/>
		/// <exception cref="ObjectDisposedException"/>
		[DualStyle]
		public VirtualTerminal StartVirtualTerminal(TerminalOptions options, int columns, int rows)
		{
			this.CheckAuthenticated();
			return this.StartVirtualTerminalCore(options, columns, rows);
		}

		private VirtualTerminal StartVirtualTerminalCore(TerminalOptions options, int width, int height)
		{
			try
			{
				this.CheckAuthenticated();
				// The terminal is created with the requested size before options are applied.
				VirtualTerminal virtualTerminal = new VirtualTerminal(width, height);
				if (options != null)
				{
					// A clone is stored so later changes by the caller do not affect this
					// terminal.
					virtualTerminal.Options = options.Clone();
				}
				// Columns and Rows are overwritten with the size actually used, so options and
				// terminal agree even when the caller passed a different explicit size.
				virtualTerminal.Options.Columns = new Nullable<int>(width);
				virtualTerminal.Options.Rows = new Nullable<int>(height);
				bool completed = false;
				// If Bind throws, the finally block disposes the terminal; completed is set before
				// return so the successful terminal is kept.
				try
				{
					// Bind receives this object, which implements IShellChannelFactory.
					virtualTerminal.Bind(this);
					completed = true;
					return virtualTerminal;
				}
				finally
				{
					if (!completed)
					{
						virtualTerminal.Dispose();
					}
				}
			}
			catch (SocketException e)
			{
				// Socket errors tear down the whole connection; other errors are logged and
				// rethrown.
				throw this.HandleSocketException(e);
			}
			catch (Exception e)
			{
				this.HandleApplicationException(e);
				throw;
			}
		}

		#endregion StartVirtualTerminal

		#region IShellChannelFactory Members

		/// <summary>
		/// Explicit interface implementation that opens the channel behind a terminal. options is
		/// dereferenced without a check, so callers must supply it.
		/// </summary>
		AlsaVia.TerminalEmulation.ShellChannel AlsaVia.TerminalEmulation.IShellChannelFactory.CreateShellChannel(TerminalOptions options, int columns, int rows)
		{
			try
			{
				CheckAuthenticated();
				// Terminal channels always get a pseudo-terminal and wait for a prompt; Shell or
				// RemoteExecute is added below.
				ShellChannelOptions shellChannelOptions = ShellChannelOptions.Terminal | ShellChannelOptions.AwaitingPrompt;
				// Opens a Session-type channel, passing 32768 as the second argument.
				SshSecureChannel sshSecureChannel = session.OpenChannel(SshSecureChannelType.Session, 32768);
				// The pseudo-terminal uses the terminal name from options and the size passed in.
				sshSecureChannel.RequestPseudoTerminal(options.TerminalName, columns, rows);
				// With no RemoteCommand an interactive shell is requested; otherwise the command
				// is run inside the pseudo-terminal.
				if (options.RemoteCommand == null)
				{
					sshSecureChannel.RequestShell();
					shellChannelOptions |= ShellChannelOptions.Shell;
				}
				else
				{
					sshSecureChannel.RequestExec(options.RemoteCommand);
					shellChannelOptions |= ShellChannelOptions.RemoteExecute;
				}
				// The shell channel receives the same options object it was configured from.
				return new SshShellChannel(this, sshSecureChannel, shellChannelOptions, options);
			}
			catch (SocketException ex)
			{
				throw this.HandleSocketException(ex);
			}
			catch (Exception ex)
			{
				this.HandleApplicationException(ex);
				throw;
			}
		}

		#endregion IShellChannelFactory Members

		#region CheckConnectionState

		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ObjectDisposedException"/>
		private SocketException GetLastError()
		{
			SshSession sshSession = this.session;
			// Throws when disposed or not connected.
			this.CheckManipulate();
			ISocket socket = sshSession.Socket;
			// Proxy sockets are probed directly; any other ISocket is asked for its state below.
			ProxySocket proxySocket = socket as ProxySocket;
			if (proxySocket != null)
			{
				System.Net.Sockets.Socket innerSocket = proxySocket.Socket;
				// With no underlying socket the connection is reported as alive.
				if(innerSocket == null)
				{
					return null;
				}
				// The blocking mode is saved so it can be restored after the probe.
				bool blocking = innerSocket.Blocking;
				try
				{
					innerSocket.Blocking = false;
					// A zero-byte non-blocking send fails at once on a broken connection. Success
					// or would-block both count as alive.
					innerSocket.Send(new byte[1], 0, SocketFlags.None);
				}
				catch (SocketException ex)
				{
					// Any other error means the connection is broken: it is torn down and the
					// error returned to the caller.
					if (ex.NativeErrorCode != Ssh.WsaWouldBlock)
					{
						this.Cleanup(false);
						return ex;
					}
				}
				// Reached only when the probe found the connection alive.
				innerSocket.Blocking = blocking;
				return null;
			}
			// For other socket types a state other than Connected becomes a synthesized
			// connection-reset error.
			if (socket != null && socket.GetConnectionState() != SocketState.Connected)
			{
				return new SocketException(Ssh.WsaConnectionReset);
			}
			return null;
		}

		/// <summary>
		/// Checks whether the connection to the server is still alive.
		/// </summary>
		/// <exception cref="SshException"/>
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ObjectDisposedException"/>
		public void CheckConnectionState()
		{
			// Turns the probe's error into an SshException; a live connection returns normally.
			SocketException lastError = this.GetLastError();
			if(lastError != null)
			{
				throw new SshException(HostAddressResolver.GetSocketErrorMessage(lastError), lastError);
			}
		}

		/// <exception cref="ObjectDisposedException"/>
		public SshConnectionState GetConnectionState()
		{
			// Unlike CheckConnectionState, a missing session is reported as a state rather than
			// thrown.
			CheckDisposed();
			if(session == null)
			{
				// Not connected: failure with error code 0.
				return new SshConnectionState(false, 0);
			}
			SocketException lastError = this.GetLastError();
			if(lastError == null)
			{
				return SshConnectionState.Succeeded;
			}
			// Example: a non-proxy socket that is no longer connected reports failure with code
			// 10054.
			return new SshConnectionState(false, lastError.NativeErrorCode);
		}

		#endregion CheckConnectionState

		public override string ToString()
		{
			// Example: an instance whose InstanceId is 3 prints as Ssh(3).
			return string.Concat(Ssh.ProtocolName, "(", this.InstanceId, ")");
		}

		/// <summary>
		/// Gets or sets a proxy server.
		/// </summary>
		public NetProxy Proxy
		{
			get
			{
				lock (this.syncRoot)
				{
					// Created lazily and stored, so settings made on the returned object apply to
					// the next Connect.
					if (this.socketFactory == null)
					{
						this.socketFactory = new NetProxy();
					}
					// If SetSocketFactory installed a factory that is not a NetProxy, the cast
					// gives null.
					return this.socketFactory as NetProxy;
				}
			}
			set
			{
				// Null is rejected here; SetSocketFactory is the way to reset to the default.
				if (value == null)
					throw new ArgumentNullException("value");
				lock (this.syncRoot)
				{
					socketFactory = value;
				}
			}
		}

		/// <summary>
		/// Sets the factory used to create the socket for connecting to the server.
		/// </summary>
		/// <param name="factory"><see cref="ISocketFactory"/>.</param>
		public void SetSocketFactory(ISocketFactory factory)
		{
			// Accepts null, which returns Connect2 to a fresh NetProxy per connect.
			lock (this.syncRoot)
			{
				socketFactory = factory;
			}
		}

		/// <summary>
		/// Gets or sets the logger.
		/// </summary>
		public override IVerboseLogger LogWriter
		{
			get { return base.LogWriter; }
			set
			{
				// The new logger also goes to a live session, wrapped with this type and
				// InstanceId, or is removed from it when null.
				base.LogWriter = value;
				SshSession sshSession = this.session;
				if(sshSession != null)
				{
					if(value == null)
					{
						sshSession.LogWriter = null;
					}
					else
					{
						sshSession.LogWriter = new PrefixedLogger(value, this.GetType(), base.InstanceId, null);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the text encoding.
		/// </summary>
		public Encoding Encoding
		{
			get
			{
				return encoding;
			}
			set
			{
				// Null is rejected; assigning the same instance again is a no-op.
				if (value == null)
					throw new ArgumentNullException("value");
				if(encoding == value)
				{
					return;
				}
				encoding = value;
				// The new encoding also goes to a live session.
				SshSession sshSession = this.session;
				if(sshSession != null)
				{
					sshSession.Encoding = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the timeout in milliseconds.
		/// </summary>
		public int Timeout
		{
			get
			{
				// Stored int.MaxValue is reported as -1.
				if(timeout == int.MaxValue)
				{
					return -1;
				}
				return timeout;
			}
			set
			{
				// Values below -1 are rejected. -1 and 0 become -1, values from 1 to 999 are
				// raised to 1000, and larger values are kept. Example: 250 becomes 1000, 0 becomes
				// -1, 5000 stays 5000.
				if(value < -1)
				{
					throw ArgumentErrors.ArgumentOutOfRange("value", value, "Timeout is out of range of valid values.");
				}
				if(value < 1)
				{
					timeout = -1;
				}
				else if(value < 1000)
				{
					timeout = 1000;
				}
				else
				{
					timeout = value;
				}
				SshSession sshSession = this.session;
				// The value passed in is also handed to a live session.
				if(sshSession != null)
				{
					sshSession.Timeout = value;
				}
			}
		}

		/// <summary>
		/// Gets a fingerprint.
		/// </summary>
		/// <exception cref="InvalidOperationException" />
		public string Fingerprint
		{
			get
			{
				string ret;
				bool lockTaken = false;
				try
				{
					// Reads under the lock so a concurrent disconnect cannot null the session in
					// between.
					Monitor.Enter(this.syncRoot, ref lockTaken);
					if (this.session == null)
					{
						throw new InvalidOperationException("Not connected to the server.");
					}
					// Returns the text form of the session's fingerprint.
					ret =  this.session.Fingerprint.ToString();
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(this.syncRoot);
					}
				}
				return ret;
			}
		}

		/// <exception cref="InvalidOperationException" />
		public SshSession Session
		{
			get
			{
				SshSession ret;
				bool lockTaken = false;
				try
				{
					// Returns the live session, either owned or bound; throws when not connected.
					Monitor.Enter(this.syncRoot, ref lockTaken);
					if (this.session == null)
					{
						throw new InvalidOperationException("Not connected to the server.");
					}
					ret =  this.session;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(this.syncRoot);
					}
				}
				return ret;
			}
		}

		/// <exception cref="InvalidOperationException" />
		public EndPoint LocalEndPoint
		{
			get
			{
				EndPoint ret;
				bool lockTaken = false;
				try
				{
					// Read under the lock; throws when not connected.
					Monitor.Enter(this.syncRoot, ref lockTaken);
					if (this.session == null)
					{
						throw new InvalidOperationException("Not connected to the server.");
					}
					ret =  this.session.LocalEndPoint;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(this.syncRoot);
					}
				}
				return ret;
			}
		}

		/// <exception cref="InvalidOperationException" />
		public EndPoint RemoteEndPoint
		{
			get
			{
				EndPoint ret;
				bool lockTaken = false;
				try
				{
					// Read under the lock; throws when not connected.
					Monitor.Enter(this.syncRoot, ref lockTaken);
					if (this.session == null)
					{
						throw new InvalidOperationException("Not connected to the server.");
					}
					ret =  this.session.RemoteEndPoint;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(this.syncRoot);
					}
				}
				return ret;
			}
		}

		/// <summary>
		/// Gets or sets the settings.
		/// </summary>
		/// <exception cref="ArgumentNullException" />
		public SshSettings Settings
		{
			get { return sshSettings; }
			set
			{
				// Null is rejected; the new settings apply from the next BuildOptions call.
				if (value == null)
					throw new ArgumentNullException("value", "Value cannot be null.");
				sshSettings = value;
			}
		}

		/// <summary>
		/// Gets the version of this library.
		/// </summary>
		public static Version Version { get { return TimeoutRunner.GetTypeAssemblyVersion(typeof(Ssh)); } }

		/// <summary>
		/// Selects the Core method InvokeOperation runs; the argument arrays built by the Begin and
		/// Async methods must match the positional casts there.
		/// </summary>
		private enum AsyncOperation : int
		{
			ConnectCore = 0,
			DisconnectCore = 1,
			LoginCore = 2,
			LoginGssApi = 3,
			StartOutgoingTunnelCore = 4,
			StartIncomingTunnelCore = 5,
			StartCommandCore = 6,
			RunCommandCore = 7,
			StartShellCore = 8,
			StartScriptingCore = 9,
			StartScriptingFromTerminal = 10,
			StartVirtualTerminalCore = 11
		}

		/// <summary>
		/// Optional conversion of a raw AsyncCall result of type U into a task result of type T.
		/// </summary>
		private delegate T ResultConverter<out T, U>(U source);

		private static object InvokeOperation(object sourceInstance, Enum enumIndex, object[] paramArray)
		{
			// Casts the argument array positionally. Example: ConnectCore expects server name,
			// port, parameters and token, the order BeginConnectCore and ConnectAsyncCore build.
			// Operations with no result return null.
			Ssh ssh = (Ssh)sourceInstance;
			AsyncOperation operation = (AsyncOperation)enumIndex;
			switch (operation)
			{
				case AsyncOperation.ConnectCore:
					ssh.Connect2((string)paramArray[0], (int)paramArray[1], (SshParameters)paramArray[2], (ConnectionToken)paramArray[3]);
					return null;
				case AsyncOperation.DisconnectCore:
					ssh.DisconnectCore();
					return null;
				case AsyncOperation.LoginCore:
					ssh.LoginCore((string)paramArray[0], (string)paramArray[1], (SshPrivateKey)paramArray[2], (ConnectionToken)paramArray[3]);
					return null;
				case AsyncOperation.LoginGssApi:
					ssh.LoginCore((SshGssApiCredentials)paramArray[0], (ConnectionToken)paramArray[1]);
					return null;
				case AsyncOperation.StartOutgoingTunnelCore:
					return ssh.StartOutgoingTunnelCore((IPEndPoint)paramArray[0], (string)paramArray[1], (int)paramArray[2]);
				case AsyncOperation.StartIncomingTunnelCore:
					return ssh.StartIncomingTunnelCore((string)paramArray[0], (int)paramArray[1], (string)paramArray[2], (int)paramArray[3]);
				case AsyncOperation.StartCommandCore:
					return ssh.StartCommandCore((string)paramArray[0]);
				case AsyncOperation.RunCommandCore:
					return ssh.RunCommandCore((string)paramArray[0]);
				case AsyncOperation.StartShellCore:
					return ssh.StartShellCore((ShellMode)paramArray[0]);
				case AsyncOperation.StartScriptingCore:
					return ssh.StartScriptingCore((string)paramArray[0], (TerminalOptions)paramArray[1], (int)paramArray[2], (int)paramArray[3]);
				case AsyncOperation.StartScriptingFromTerminal:
					return ssh.StartScriptingFromTerminal((TerminalOptions)paramArray[0], (int)paramArray[1], (int)paramArray[2]);
				case AsyncOperation.StartVirtualTerminalCore:
					return ssh.StartVirtualTerminalCore((TerminalOptions)paramArray[0], (int)paramArray[1], (int)paramArray[2]);
				default:
					throw new InvalidOperationException("Invalid asynchronous method.");
			}
		}

		private static bool ShouldPropagateExceptions(object sourceInstance, AsyncOperation operation)
		{
			// Returns false for every operation, so CompleteOperation never reads Task.Exception.
			return false;
		}

		private static IAsyncResult BeginOperation(bool synchronous, Ssh ssh, AsyncOperation operation, AsyncCallback callback, object state, params object[] arguments)
		{
			// A null argument array becomes an array holding one null.
			if (arguments == null)
			{
				arguments = new object[1];
			}
			ConnectionToken token = null;
			if (ssh != null)
			{
				// Only Connect and Login pass a ConnectionToken; the first one found gets a new
				// AsyncInvoker, which RaiseEvent and RaiseEventWait use to post events. Operations
				// without a token raise events inline.
				foreach (object argument in arguments)
				{
					token = argument as ConnectionToken;
					if (token != null)
					{
						break;
					}
				}
			}
			if (token != null)
			{
				token.Worker = new AsyncInvoker();
			}
			try
			{
				// The synchronous flag is passed to AsyncCall as given: CreateTask passes true and
				// the Begin methods pass false.
				AsyncCall call = new AsyncCall(synchronous, new AsyncCall.AsyncCallTarget(InvokeOperation), ssh, operation, token, callback, state, arguments);
				call.Start();
				return call;
			}
			catch
			{
				// If starting the call throws, the worker is detached from the token before
				// rethrowing.
				if (token != null)
				{
					token.Worker = null;
				}
				throw;
			}
		}

		private static object EndOperation(IAsyncResult asyncResult, Ssh ssh, string callerName, out Exception error, params Enum[] operations)
		{
			// AsyncCall.EndInvoke matches the result against the allowed operations and caller
			// name.
			AsyncCall call = AsyncCall.EndInvoke(asyncResult, ssh, callerName, operations);
			if (ssh != null)
			{
				ConnectionToken token = call.CallerState as ConnectionToken;
				if (token != null)
				{
					// The worker is disposed and detached once the operation ends, so each
					// operation gets its own.
					token.Worker.Dispose();
					token.Worker = null;
				}
			}
			// The error is returned through the out parameter instead of thrown, so callers choose
			// how to report it.
			error = call.Error;
			return call.Result;
		}

		private static object EndOperationChecked(IAsyncResult asyncResult, Ssh ssh, string callerName, params Enum[] operations)
		{
			Exception error;
			object result = EndOperation(asyncResult, ssh, callerName, out error, operations);
			if (error != null)
			{
				// Any error, even an SshException, is wrapped in a new SshException with the same
				// message, and the original becomes its inner exception.
				throw new SshException(error.Message, error);
			}
			return result;
		}

		private static Task<T> CreateTask<T, U>(Ssh ssh, AsyncOperation operation, ResultConverter<T, U> converter, object state, params object[] arguments)
		{
			// The completion object carries everything CompleteOperation needs when AsyncCall
			// calls it back.
			AsyncCompletion<T, U> completion = new AsyncCompletion<T, U>();
			completion.owner = ssh;
			completion.operation = operation;
			completion.converter = converter;
			// The state becomes the task's AsyncState.
			completion.completionSource = new TaskCompletionSource<T>(state);
			completion.propagateExceptions = ShouldPropagateExceptions(completion.owner, completion.operation);
			// The task completes only when CompleteOperation runs from the AsyncCall callback.
			BeginOperation(true, completion.owner, completion.operation, new AsyncCallback(completion.CompleteOperation), state, arguments);
			return completion.completionSource.Task;
		}

		private static Task<T> CreateTask<T>(Ssh ssh, AsyncOperation operation, object state, params object[] arguments)
		{
			// Without a converter the raw result is cast straight to T.
			return CreateTask<T, T>(ssh, operation, null, state, arguments);
		}

		#region Connect

		/// <summary>
		/// Starts the process of initializing an asynchronous connect operation.
		/// </summary>
		/// <param name="serverName"><see cref="System.String"/>.</param>
		/// <param name="callback"><see cref="System.AsyncCallback"/>.</param>
		/// <param name="state"><see cref="System.Object"/>.</param>
		/// <returns><see cref="System.IAsyncResult"/>.</returns>
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="SshException"/>
		internal IAsyncResult BeginConnect(string serverName, AsyncCallback callback, object state)
		{
			// Default port 22, no explicit parameters.
			return this.BeginConnectCore(serverName, Ssh.DefaultPort, null, callback, state);
		}

		/// <summary>
		/// Creates a task that connects to the server.
		/// </summary>
		/// <param name="serverName"><see cref="System.String"/>.</param>
		/// <param name="state"><see cref="System.Object"/>.</param>
		/// <returns><see cref="System.Threading.Tasks.Task"/></returns>
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="SshException"/>
		public Task ConnectAsync(string serverName, object state = null)
		{
			// Default port 22; the task's result is null.
			return this.ConnectAsyncCore(serverName, Ssh.DefaultPort, null, state);
		}

		/// <summary>
		/// Starts the process of initializing an asynchronous connect operation.
		/// </summary>
		/// <param name="serverName"><see cref="System.String"/>.</param>
		/// <param name="serverPort"><see cref="System.Int32"/>.</param>
		/// <param name="callback"><see cref="System.AsyncCallback"/>.</param>
		/// <param name="state"><see cref="System.Object"/>.</param>
		/// <returns><see cref="System.IAsyncResult"/>.</returns>
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		/// <exception cref="SshException"/>
		internal IAsyncResult BeginConnectWithPort(string serverName, int serverPort, AsyncCallback callback, object state)
		{
			return this.BeginConnectCore(serverName, serverPort, null, callback, state);
		}

		/// <summary>
		/// Creates a task that connects to the server.
		/// </summary>
		/// <param name="serverName"><see cref="System.String"/>.</param>
		/// <param name="serverPort"><see cref="System.Int32"/>.</param>
		/// <param name="state"><see cref="System.Object"/>.</param>
		/// <returns><see cref="System.Threading.Tasks.Task"/></returns>
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		/// <exception cref="SshException"/>
		public Task ConnectAsync(string serverName, int serverPort, object state = null)
		{
			return this.ConnectAsyncCore(serverName, serverPort, null, state);
		}

		/// <summary>
		/// Starts the process of initializing an asynchronous connect operation.
		/// </summary>
		/// <param name="serverName"><see cref="System.String"/>.</param>
		/// <param name="serverPort"><see cref="System.Int32"/>.</param>
		/// <param name="parameters"><see cref="SshParameters"/>.</param>
		/// <param name="callback"><see cref="System.AsyncCallback"/>.</param>
		/// <param name="state"><see cref="System.Object"/>.</param>
		/// <returns><see cref="System.IAsyncResult"/>.</returns>
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		/// <exception cref="SshException"/>
		[Obsolete("This overload of the Connect method is deprecated. Please use another variant and specify parameters using Settings.SshParameters instead.", false)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal IAsyncResult BeginConnectWithParameters(string serverName, int serverPort, SshParameters parameters, AsyncCallback callback, object state)
		{
			return this.BeginConnectCore(serverName, serverPort, parameters, callback, state);
		}

		/// <summary>
		/// Ends a pending asynchronous connect operation.
		/// </summary>
		/// <param name="asyncResult"><see cref="System.IAsyncResult"/>.</param>
		/// <exception cref="SshException"/>
		internal void EndConnect(IAsyncResult asyncResult)
		{
			// Passes "Connect" as the caller name for EndInvoke's check.
			this.EndConnect(asyncResult, "Connect");
		}

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		/// <exception cref="SshException"/>
		internal IAsyncResult BeginConnectCore(string serverName, int serverPort, SshParameters parameters, AsyncCallback callback, object state)
		{
			// Same checks as ConnectInternal, run on the calling thread before anything is queued.
			if (serverName == null)
			{
				throw new ArgumentNullException("serverName", "Hostname cannot be null.");
			}
			serverName = serverName.Trim();
			if (serverName.Length == 0)
			{
				throw new ArgumentException("Hostname cannot be empty.", "serverName");
			}
			if (!ProxySocket.IsValidHost(serverName))
			{
				throw new ArgumentException("Hostname is invalid.", "serverName");
			}
			if (serverPort < 1 || serverPort > 65535)
			{
				throw ArgumentErrors.ArgumentOutOfRange("serverPort", serverPort, "Port is out of range of valid values.");
			}
			this.ValidateEnvironment();
			// A new token built from state carries the event worker for negotiation.
			return BeginOperation(false, this, AsyncOperation.ConnectCore, callback, state, new object[]
			{
				serverName,
				serverPort,
				parameters,
				new ConnectionToken(state)
			});
		}

		/// <summary>
		/// Creates a task that connects to the server.
		/// </summary>
		/// <param name="serverName"><see cref="System.String"/>.</param>
		/// <param name="serverPort"><see cref="System.Int32"/>.</param>
		/// <param name="parameters"><see cref="SshParameters"/>.</param>
		/// <param name="state"><see cref="System.Object"/>.</param>
		/// <returns><see cref="System.Threading.Tasks.Task"/></returns>
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		/// <exception cref="SshException"/>
		internal Task ConnectAsyncCore(string serverName, int serverPort, SshParameters parameters, object state = null)
		{
			if (serverName == null)
			{
				throw new ArgumentNullException("serverName", "Hostname cannot be null.");
			}
			serverName = serverName.Trim();
			if (serverName.Length == 0)
			{
				throw new ArgumentException("Hostname cannot be empty.", "serverName");
			}
			if (!ProxySocket.IsValidHost(serverName))
			{
				throw new ArgumentException("Hostname is invalid.", "serverName");
			}
			if (serverPort < 1 || serverPort > 65535)
			{
				throw ArgumentErrors.ArgumentOutOfRange("serverPort", serverPort, "Port is out of range of valid values.");
			}
			this.ValidateEnvironment();
			// Same argument layout as BeginConnectCore; the task result is null.
			return CreateTask<object>(this, AsyncOperation.ConnectCore, state, new object[]
			{
				serverName,
				serverPort,
				parameters,
				new ConnectionToken(state)
			});
		}

		/// <exception cref="SshException"/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		private void EndConnect(IAsyncResult asyncResult, string callerName)
		{
			// Any error comes back wrapped in SshException.
			EndOperationChecked(asyncResult, this, callerName, AsyncOperation.ConnectCore);
		}

		#endregion Connect

		#region Disconnect

		/// <summary>
		/// Starts the process of initializing an asynchronous disconnect operation.
		/// </summary>
		/// <param name="callback"><see cref="System.AsyncCallback"/>.</param>
		/// <param name="state"><see cref="System.Object"/>.</param>
		/// <returns><see cref="System.IAsyncResult"/>.</returns>
		internal IAsyncResult BeginDisconnect(AsyncCallback callback, object state)
		{
			// No token, so no worker is created for disconnect.
			return BeginOperation(false, this, AsyncOperation.DisconnectCore, callback, state, new object[0]);
		}

		/// <summary>
		/// Creates a task that disconnects from the server.
		/// </summary>
		/// <param name="state"><see cref="System.Object"/>.</param>
		/// <returns><see cref="System.Threading.Tasks.Task"/></returns>
		public Task DisconnectAsync(object state = null)
		{
			// Empty argument array; the task result is null.
			return CreateTask<object>(this, AsyncOperation.DisconnectCore, state, new object[0]);
		}

		/// <exception cref="SshException"/>
		internal void EndDisconnect(IAsyncResult asyncResult)
		{
			EndOperationChecked(asyncResult, this, "Disconnect", AsyncOperation.DisconnectCore);
		}

		#endregion Disconnect

		#region Login (Authenticate)

		/// <exception cref="InvalidOperationException" />
		internal IAsyncResult BeginLogin(AsyncCallback callback, object state)
		{
			// The handler check runs on the calling thread, so the caller gets
			// InvalidOperationException at once rather than through EndLogin.
			if (this.sshAuthenticationRequestEventHandler == null)
			{
				throw new InvalidOperationException("AuthenticationRequest event must be registered first.");
			}
			// User name, password and key are all null; the credentials come from the event.
			return BeginOperation(false, this, AsyncOperation.LoginCore, callback, state, new object[]
			{
				null,
				null,
				null,
				new ConnectionToken(state)
			});
		}

		/// <exception cref="InvalidOperationException" />
		public Task LoginAsync(object state = null)
		{
			if (this.sshAuthenticationRequestEventHandler == null)
			{
				throw new InvalidOperationException("AuthenticationRequest event must be registered first.");
			}
			// Same layout as BeginLogin; the token lets AuthenticationRequest handlers run on the
			// worker.
			return CreateTask<object>(this, AsyncOperation.LoginCore, state, new object[]
			{
				null,
				null,
				null,
				new ConnectionToken(state)
			});
		}

		/// <exception cref="InvalidOperationException" />
		internal IAsyncResult BeginLoginWithUser(string userName, AsyncCallback callback, object state)
		{
			if (this.sshAuthenticationRequestEventHandler == null)
			{
				throw new InvalidOperationException("AuthenticationRequest event must be registered first.");
			}
			// The user name is passed unchecked; the rest comes from the event.
			return BeginOperation(false, this, AsyncOperation.LoginCore, callback, state, new object[]
			{
				userName,
				null,
				null,
				new ConnectionToken(state)
			});
		}

		/// <exception cref="InvalidOperationException" />
		public Task LoginAsync(string userName, object state = null)
		{
			if (this.sshAuthenticationRequestEventHandler == null)
			{
				throw new InvalidOperationException("AuthenticationRequest event must be registered first.");
			}
			return CreateTask<object>(this, AsyncOperation.LoginCore, state, new object[]
			{
				userName,
				null,
				null,
				new ConnectionToken(state)
			});
		}

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		internal IAsyncResult BeginLoginWithPassword(string userName, string password, AsyncCallback callback, object state)
		{
			// Same checks as the synchronous password Login.
			if (userName == null)
			{
				throw new ArgumentNullException("userName");
			}
			if (userName.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "userName");
			}
			if (password == null)
			{
				throw new ArgumentNullException("password");
			}
			return this.BeginLoginCore(userName, password, null, callback, state);
		}

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		public Task LoginAsync(string userName, string password, object state = null)
		{
			if (userName == null)
			{
				throw new ArgumentNullException("userName");
			}
			if (userName.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "userName");
			}
			if (password == null)
			{
				throw new ArgumentNullException("password");
			}
			// Forwards to the four-argument LoginAsync, which checks again.
			return this.LoginAsync(userName, password, (SshPrivateKey)null, state);
		}

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		internal IAsyncResult BeginLoginWithKey(string userName, SshPrivateKey privateKey, AsyncCallback callback, object state)
		{
			if (userName == null)
			{
				throw new ArgumentNullException("userName");
			}
			if (userName.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "userName");
			}
			if (privateKey == null)
			{
				throw new ArgumentNullException("privateKey");
			}
			return this.BeginLoginCore(userName, null, privateKey, callback, state);
		}

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		public Task LoginAsync(string userName, SshPrivateKey privateKey, object state = null)
		{
			if (userName == null)
			{
				throw new ArgumentNullException("userName");
			}
			if (userName.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "userName");
			}
			if (privateKey == null)
			{
				throw new ArgumentNullException("privateKey");
			}
			// Forwards with a null password; the key satisfies the four-argument check.
			return this.LoginAsync(userName, (string)null, privateKey, state);
		}

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		internal IAsyncResult BeginLoginCore(string userName, string password, SshPrivateKey privateKey, AsyncCallback callback, object state)
		{
			if (userName == null)
			{
				throw new ArgumentNullException("userName");
			}
			if (userName.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "userName");
			}
			// At least one of password and key is required.
			if (password == null && privateKey == null)
			{
				throw new ArgumentException("Either private key or password must be specified.");
			}
			return BeginOperation(false, this, AsyncOperation.LoginCore, callback, state, new object[]
			{
				userName,
				password,
				privateKey,
				new ConnectionToken(state)
			});
		}

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		public Task LoginAsync(string userName, string password, SshPrivateKey privateKey, object state = null)
		{
			if (userName == null)
			{
				throw new ArgumentNullException("userName");
			}
			if (userName.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "userName");
			}
			if (password == null && privateKey == null)
			{
				throw new ArgumentException("Either private key or password must be specified.");
			}
			return CreateTask<object>(this, AsyncOperation.LoginCore, state, new object[]
			{
				userName,
				password,
				privateKey,
				new ConnectionToken(state)
			});
		}

		/// <exception cref="ArgumentNullException" />
		internal IAsyncResult BeginLoginGssApi(SshGssApiCredentials credentials, AsyncCallback callback, object state)
		{
			if (credentials == null)
			{
				throw new ArgumentNullException("credentials");
			}
			// GSSAPI uses its own operation id and a two-element argument layout.
			return BeginOperation(false, this, AsyncOperation.LoginGssApi, callback, state, new object[]
			{
				credentials,
				new ConnectionToken(state)
			});
		}

		/// <exception cref="ArgumentNullException" />
		public Task LoginAsync(SshGssApiCredentials credentials, object state = null)
		{
			if (credentials == null)
			{
				throw new ArgumentNullException("credentials");
			}
			// Same layout as BeginLoginGssApi.
			return CreateTask<object>(this, AsyncOperation.LoginGssApi, state, new object[]
			{
				credentials,
				new ConnectionToken(state)
			});
		}

		/// <exception cref="SshException"/>
		internal void EndLogin(IAsyncResult asyncResult)
		{
			// Accepts either login operation, since both Begin forms end here.
			EndOperationChecked(asyncResult, this, "Login", AsyncOperation.LoginCore, AsyncOperation.LoginGssApi);
		}

		#endregion Login (Authenticate)

		#region StartOutgoingTunnel

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		internal IAsyncResult BeginStartOutgoingTunnel(IPEndPoint localEndPoint, IPEndPoint targetEndPoint, AsyncCallback callback, object state)
		{
			if (localEndPoint == null)
			{
				throw new ArgumentNullException("localEndPoint");
			}
			if (targetEndPoint == null)
			{
				throw new ArgumentNullException("hostname");
			}
			// Same target-port range as the synchronous overload, 1 through 65535.
			if (targetEndPoint.Port <= 0 || targetEndPoint.Port > 65535)
			{
				throw ArgumentErrors.ArgumentOutOfRange("targetEndPoint", targetEndPoint, "Port is out of range of valid values.");
			}
			// The target address is converted to text to match StartOutgoingTunnelCore's
			// parameters.
			return BeginOperation(false, this, AsyncOperation.StartOutgoingTunnelCore, callback, state, new object[]
			{
				localEndPoint,
				targetEndPoint.Address.ToString(),
				targetEndPoint.Port
			});
		}

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		public Task<SshTunnel> StartOutgoingTunnelAsync(IPEndPoint localEndPoint, IPEndPoint targetEndPoint, object state = null)
		{
			if (localEndPoint == null)
			{
				throw new ArgumentNullException("localEndPoint");
			}
			if (targetEndPoint == null)
			{
				throw new ArgumentNullException("hostname");
			}
			if (targetEndPoint.Port <= 0 || targetEndPoint.Port > 65535)
			{
				throw ArgumentErrors.ArgumentOutOfRange("targetEndPoint", targetEndPoint, "Port is out of range of valid values.");
			}
			return CreateTask<SshTunnel>(this, AsyncOperation.StartOutgoingTunnelCore, state, new object[]
			{
				localEndPoint,
				targetEndPoint.Address.ToString(),
				targetEndPoint.Port
			});
		}

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		/// <exception cref="SocketException"/>
		internal IAsyncResult BeginStartOutgoingTunnelByName(string localHostName, int localPort, string targetHostName, int targetPort, AsyncCallback callback, object state)
		{
			// Address parsing and any DNS lookup run on the calling thread before the operation is
			// queued.
			IPEndPoint localEndPoint = HostAddressResolver.TryParseEndPoint(localHostName, localPort);
			if(localEndPoint == null)
			{
				IPHostEntry hostEntry = HostAddressResolver.GetHostEntry(localHostName);
				localEndPoint = ProxySocket.ToEndPoint(hostEntry, localPort);
			}
			return this.BeginStartOutgoingTunnelCore(localEndPoint, targetHostName, targetPort, callback, state);
		}

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		/// <exception cref="SocketException"/>
		public Task<SshTunnel> StartOutgoingTunnelAsync(string localHostName, int localPort, string targetHostName, int targetPort, object state = null)
		{
			// Resolution also runs on the calling thread here.
			IPEndPoint localEndPoint = HostAddressResolver.TryParseEndPoint(localHostName, localPort);
			if(localEndPoint == null)
			{
				IPHostEntry hostEntry = HostAddressResolver.GetHostEntry(localHostName);
				localEndPoint = ProxySocket.ToEndPoint(hostEntry, localPort);
			}
			return this.StartOutgoingTunnelAsync(localEndPoint, targetHostName, targetPort, state);
		}

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		internal IAsyncResult BeginStartOutgoingTunnelCore(IPEndPoint localEndPoint, string targetHostName, int targetPort, AsyncCallback callback, object state)
		{
			if (localEndPoint == null)
			{
				throw new ArgumentNullException("localEndPoint");
			}
			if(targetHostName == null)
			{
				throw new ArgumentNullException("targetHostName");
			}
			if(targetHostName.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "targetHostName");
			}
			// Target port must be 1 through 65535.
			if(targetPort <= 0 || targetPort > 65535)
			{
				throw ArgumentErrors.ArgumentOutOfRange("targetPort", targetPort, "Port is out of range of valid values.");
			}
			return BeginOperation(false, this, AsyncOperation.StartOutgoingTunnelCore, callback, state, new object[]
			{
				localEndPoint,
				targetHostName,
				targetPort
			});
		}

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		public Task<SshTunnel> StartOutgoingTunnelAsync(IPEndPoint localEndPoint, string targetHostName, int targetPort, object state = null)
		{
			if (localEndPoint == null)
			{
				throw new ArgumentNullException("localEndPoint");
			}
			if(targetHostName == null)
			{
				throw new ArgumentNullException("targetHostName");
			}
			if(targetHostName.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "targetHostName");
			}
			if(targetPort <= 0 || targetPort > 65535)
			{
				throw ArgumentErrors.ArgumentOutOfRange("targetPort", targetPort, "Port is out of range of valid values.");
			}
			return CreateTask<SshTunnel>(this, AsyncOperation.StartOutgoingTunnelCore, state, new object[]
			{
				localEndPoint,
				targetHostName,
				targetPort
			});
		}

		/// <exception cref="SshException"/>
		internal SshTunnel EndStartOutgoingTunnel(IAsyncResult asyncResult)
		{
			// The result is the SshTunnel from StartOutgoingTunnelCore.
			return (SshTunnel)EndOperationChecked(asyncResult, this, "StartOutgoingTunnel", AsyncOperation.StartOutgoingTunnelCore);
		}

		#endregion StartOutgoingTunnel

		#region StartIncomingTunnel

		/// <exception cref="ArgumentNullException" />
		internal IAsyncResult BeginStartIncomingTunnel(IPEndPoint remoteEndPoint, IPEndPoint targetEndPoint, AsyncCallback callback, object state)
		{
			if (remoteEndPoint == null)
			{
				throw new ArgumentNullException("remoteEndPoint");
			}
			if (targetEndPoint == null)
			{
				throw new ArgumentNullException("targetEndPoint");
			}
			// Endpoint addresses are converted to text; ports are passed unchecked.
			return BeginOperation(false, this, AsyncOperation.StartIncomingTunnelCore, callback, state, new object[]
			{
				remoteEndPoint.Address.ToString(),
				remoteEndPoint.Port,
				targetEndPoint.Address.ToString(),
				targetEndPoint.Port
			});
		}

		/// <exception cref="ArgumentNullException" />
		public Task<SshTunnel> StartIncomingTunnelAsync(IPEndPoint remoteEndPoint, IPEndPoint targetEndPoint, object state = null)
		{
			if (remoteEndPoint == null)
			{
				throw new ArgumentNullException("remoteEndPoint");
			}
			if (targetEndPoint == null)
			{
				throw new ArgumentNullException("targetEndPoint");
			}
			return CreateTask<SshTunnel>(this, AsyncOperation.StartIncomingTunnelCore, state, new object[]
			{
				remoteEndPoint.Address.ToString(),
				remoteEndPoint.Port,
				targetEndPoint.Address.ToString(),
				targetEndPoint.Port
			});
		}

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		internal IAsyncResult BeginStartIncomingTunnelByAddress(string remoteAddress, int remotePort, IPEndPoint targetEndPoint, AsyncCallback callback, object state)
		{
			if (remoteAddress == null)
			{
				throw new ArgumentNullException("remoteAddress");
			}
			// Remote port 0 is accepted.
			if (remotePort < 0 || remotePort > 65535)
			{
				throw ArgumentErrors.ArgumentOutOfRange("remotePort", remotePort, "Port is out of range of valid values.");
			}
			if (targetEndPoint == null)
			{
				throw new ArgumentNullException("targetEndPoint");
			}
			return BeginOperation(false, this, AsyncOperation.StartIncomingTunnelCore, callback, state, new object[]
			{
				remoteAddress,
				remotePort,
				targetEndPoint.Address.ToString(),
				targetEndPoint.Port
			});
		}

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		public Task<SshTunnel> StartIncomingTunnelAsync(string remoteAddress, int remotePort, IPEndPoint targetEndPoint, object state = null)
		{
			if (remoteAddress == null)
			{
				throw new ArgumentNullException("remoteAddress");
			}
			if (remotePort < 0 || remotePort > 65535)
			{
				throw ArgumentErrors.ArgumentOutOfRange("remotePort", remotePort, "Port is out of range of valid values.");
			}
			if (targetEndPoint == null)
			{
				throw new ArgumentNullException("targetEndPoint");
			}
			return CreateTask<SshTunnel>(this, AsyncOperation.StartIncomingTunnelCore, state, new object[]
			{
				remoteAddress,
				remotePort,
				targetEndPoint.Address.ToString(),
				targetEndPoint.Port
			});
		}

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		internal IAsyncResult BeginStartIncomingTunnelToHost(IPEndPoint remoteEndPoint, string targetHostName, int targetPort, AsyncCallback callback, object state)
		{
			if (remoteEndPoint == null)
			{
				throw new ArgumentNullException("remoteEndPoint");
			}
			if (targetHostName == null)
			{
				throw new ArgumentNullException("targetHostName");
			}
			if (targetHostName.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "targetHostName");
			}
			// Target port 0 is accepted for incoming tunnels.
			if (targetPort < 0 || targetPort > 65535)
			{
				throw ArgumentErrors.ArgumentOutOfRange("targetPort", targetPort, "Port is out of range of valid values.");
			}
			return BeginOperation(false, this, AsyncOperation.StartIncomingTunnelCore, callback, state, new object[]
			{
				remoteEndPoint.Address.ToString(),
				remoteEndPoint.Port,
				targetHostName,
				targetPort
			});
		}

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		public Task<SshTunnel> StartIncomingTunnelAsync(IPEndPoint remoteEndPoint, string targetHostName, int targetPort, object state = null)
		{
			if (remoteEndPoint == null)
			{
				throw new ArgumentNullException("remoteEndPoint");
			}
			if (targetHostName == null)
			{
				throw new ArgumentNullException("targetHostName");
			}
			if (targetHostName.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "targetHostName");
			}
			if (targetPort < 0 || targetPort > 65535)
			{
				throw ArgumentErrors.ArgumentOutOfRange("targetPort", targetPort, "Port is out of range of valid values.");
			}
			return CreateTask<SshTunnel>(this, AsyncOperation.StartIncomingTunnelCore, state, new object[]
			{
				remoteEndPoint.Address.ToString(),
				remoteEndPoint.Port,
				targetHostName,
				targetPort
			});
		}

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		internal IAsyncResult BeginStartIncomingTunnelCore(string remoteAddress, int remotePort, string targetHostName, int targetPort, AsyncCallback callback, object state)
		{
			if (remoteAddress == null)
			{
				throw new ArgumentNullException("remoteAddress");
			}
			if (remotePort < 0 || remotePort > 65535)
			{
				throw ArgumentErrors.ArgumentOutOfRange("remotePort", remotePort, "Port is out of range of valid values.");
			}
			if (targetHostName == null)
			{
				throw new ArgumentNullException("targetHostName");
			}
			if (targetHostName.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "targetHostName");
			}
			if (targetPort < 0 || targetPort > 65535)
			{
				throw ArgumentErrors.ArgumentOutOfRange("targetPort", targetPort, "Port is out of range of valid values.");
			}
			return BeginOperation(false, this, AsyncOperation.StartIncomingTunnelCore, callback, state, new object[]
			{
				remoteAddress,
				remotePort,
				targetHostName,
				targetPort
			});
		}

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		public Task<SshTunnel> StartIncomingTunnelAsync(string remoteAddress, int remotePort, string targetHostName, int targetPort, object state = null)
		{
			if (remoteAddress == null)
			{
				throw new ArgumentNullException("remoteAddress");
			}
			if (remotePort < 0 || remotePort > 65535)
			{
				throw ArgumentErrors.ArgumentOutOfRange("remotePort", remotePort, "Port is out of range of valid values.");
			}
			if (targetHostName == null)
			{
				throw new ArgumentNullException("targetHostName");
			}
			if (targetHostName.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "targetHostName");
			}
			if (targetPort < 0 || targetPort > 65535)
			{
				throw ArgumentErrors.ArgumentOutOfRange("targetPort", targetPort, "Port is out of range of valid values.");
			}
			return CreateTask<SshTunnel>(this, AsyncOperation.StartIncomingTunnelCore, state, new object[]
			{
				remoteAddress,
				remotePort,
				targetHostName,
				targetPort
			});
		}

		/// <exception cref="SshException"/>
		internal SshTunnel EndStartIncomingTunnel(IAsyncResult asyncResult)
		{
			// The result is the SshTunnel from StartIncomingTunnelCore.
			return (SshTunnel)EndOperationChecked(asyncResult, this, "StartIncomingTunnel", AsyncOperation.StartIncomingTunnelCore);
		}

		#endregion StartIncomingTunnel

		#region StartCommand

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		internal IAsyncResult BeginStartCommand(string command, AsyncCallback callback, object state)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}
			if (command.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "command");
			}
			// The command is passed as the only argument.
			return BeginOperation(false, this, AsyncOperation.StartCommandCore, callback, state, new object[]
			{
				command
			});
		}

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		public Task<Shell> StartCommandAsync(string command, object state = null)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}
			if (command.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "command");
			}
			return CreateTask<Shell>(this, AsyncOperation.StartCommandCore, state, new object[]
			{
				command
			});
		}

		/// <exception cref="SshException"/>
		internal Shell EndStartCommand(IAsyncResult asyncResult)
		{
			// The result is the SshShell from StartCommandCore, typed as Shell.
			return (Shell)EndOperationChecked(asyncResult, this, "StartCommand", AsyncOperation.StartCommandCore);
		}

		#endregion StartCommand

		#region RunCommand

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		internal IAsyncResult BeginRunCommand(string command, AsyncCallback callback, object state)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}
			if (command.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "command");
			}
			return BeginOperation(false, this, AsyncOperation.RunCommandCore, callback, state, new object[]
			{
				command
			});
		}

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentException" />
		public Task<string> RunCommandAsync(string command, object state = null)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}
			if (command.Length == 0)
			{
				throw new ArgumentException("String cannot have zero length.", "command");
			}
			return CreateTask<string>(this, AsyncOperation.RunCommandCore, state, new object[]
			{
				command
			});
		}

		/// <exception cref="SshException"/>
		internal string EndRunCommand(IAsyncResult asyncResult)
		{
			// The result is all output read from the command.
			return (string)EndOperationChecked(asyncResult, this, "RunCommand", AsyncOperation.RunCommandCore);
		}

		#endregion RunCommand

		#region StartShell

		/// <exception cref="ArgumentOutOfRangeException" />
		internal IAsyncResult BeginStartShell(ShellMode mode, AsyncCallback callback, object state)
		{
			// Same mode check as StartShell, run on the calling thread.
			switch (mode)
			{
				case ShellMode.Prompt:
				case ShellMode.WellKnownShell:
					break;
				default:
					throw ArgumentErrors.ArgumentOutOfRange("mode", mode, "Argument is out of range of valid values.");
			}
			return BeginOperation(false, this, AsyncOperation.StartShellCore, callback, state, new object[]
			{
				mode
			});
		}

		/// <exception cref="ArgumentOutOfRangeException" />
		public Task<Shell> StartShellAsync(ShellMode mode, object state = null)
		{
			switch (mode)
			{
				case ShellMode.Prompt:
				case ShellMode.WellKnownShell:
					break;
				default:
					throw ArgumentErrors.ArgumentOutOfRange("mode", mode, "Argument is out of range of valid values.");
			}
			return CreateTask<Shell>(this, AsyncOperation.StartShellCore, state, new object[]
			{
				mode
			});
		}

		/// <exception cref="SshException"/>
		internal Shell EndStartShell(IAsyncResult asyncResult)
		{
			// The result is the shell from StartShellCore.
			return (Shell)EndOperationChecked(asyncResult, this, "StartShell", AsyncOperation.StartShellCore);
		}

		#endregion StartShell

		#region StartScripting

		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ObjectDisposedException"/>
		internal IAsyncResult BeginStartScripting(AsyncCallback callback, object state)
		{
			// 80 and 25 match ColumnCount and RowCount.
			return this.BeginStartScriptingCore(null, null, 80, 25, callback, state);
		}

		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ObjectDisposedException"/>
		public Task<Scripting> StartScriptingAsync(object state = null)
		{
			return this.StartScriptingAsync((string)null, (TerminalOptions)null, 80, 25, state);
		}

		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ObjectDisposedException"/>
		internal IAsyncResult BeginStartScriptingWithCommand(string command, AsyncCallback callback, object state)
		{
			return this.BeginStartScriptingCore(command, null, 80, 25, callback, state);
		}

		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ObjectDisposedException"/>
		public Task<Scripting> StartScriptingAsync(string command, object state = null)
		{
			return this.StartScriptingAsync(command, (TerminalOptions)null, 80, 25, state);
		}

		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ObjectDisposedException"/>
		internal IAsyncResult BeginStartScriptingWithOptions(TerminalOptions options, AsyncCallback callback, object state)
		{
			// Size and command are taken from options the same way as in the synchronous overload.
			int width = (options == null) ? 80 : ((options.Columns == null) ? 80 : ((int)options.Columns));
			int height = (options == null) ? 25 : ((options.Rows == null) ? 25 : ((int)options.Rows));
			string command = (options == null) ? null : options.RemoteCommand;
			return this.BeginStartScriptingCore(command, options, width, height, callback, state);
		}

		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ObjectDisposedException"/>
		public Task<Scripting> StartScriptingAsync(TerminalOptions options, object state = null)
		{
			int width = (options == null) ? 80 : ((options.Columns == null) ? 80 : ((int)options.Columns));
			int height = (options == null) ? 25 : ((options.Rows == null) ? 25 : ((int)options.Rows));
			string command = (options == null) ? null : options.RemoteCommand;
			return this.StartScriptingAsync(command, options, width, height, state);
		}

		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ObjectDisposedException"/>
		internal IAsyncResult BeginStartScriptingWithCommandAndOptions(string command, TerminalOptions options, AsyncCallback callback, object state)
		{
			int width = (options == null) ? 80 : ((options.Columns == null) ? 80 : ((int)options.Columns));
			int height = (options == null) ? 25 : ((options.Rows == null) ? 25 : ((int)options.Rows));
			return this.BeginStartScriptingCore(command, options, width, height, callback, state);
		}

		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ObjectDisposedException"/>
		public Task<Scripting> StartScriptingAsync(string command, TerminalOptions options, object state = null)
		{
			int width = (options == null) ? 80 : ((options.Columns == null) ? 80 : ((int)options.Columns));
			int height = (options == null) ? 25 : ((options.Rows == null) ? 25 : ((int)options.Rows));
			return this.StartScriptingAsync(command, options, width, height, state);
		}

		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ObjectDisposedException"/>
		internal IAsyncResult BeginStartScriptingCore(string command, TerminalOptions options, int columns, int rows, AsyncCallback callback, object state)
		{
			// Checked on the calling thread, so a client that is not authenticated fails here
			// rather than in EndStartScripting.
			this.CheckAuthenticated();
			return BeginOperation(false, this, AsyncOperation.StartScriptingCore, callback, state, new object[]
			{
				command,
				options,
				columns,
				rows
			});
		}

		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ObjectDisposedException"/>
		public Task<Scripting> StartScriptingAsync(string command, TerminalOptions options, int columns, int rows, object state = null)
		{
			// Checked on the calling thread, so this throws directly instead of faulting the task.
			this.CheckAuthenticated();
			return CreateTask<Scripting>(this, AsyncOperation.StartScriptingCore, state, new object[]
			{
				command,
				options,
				columns,
				rows
			});
		}

		/// <exception cref="SshException"/>
		internal Scripting EndStartScripting(IAsyncResult asyncResult)
		{
			// The result is the Scripting object from the bound terminal.
			return (Scripting)EndOperationChecked(asyncResult, this, "StartScripting", AsyncOperation.StartScriptingCore);
		}

		#endregion StartScripting

		#region StartVirtualTerminal

		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ObjectDisposedException"/>
		internal IAsyncResult BeginStartVirtualTerminal(AsyncCallback callback, object state)
		{
			return this.BeginStartVirtualTerminalCore(null, 80, 25, callback, state);
		}

		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ObjectDisposedException"/>
		public Task<VirtualTerminal> StartVirtualTerminalAsync(object state = null)
		{
			return this.StartVirtualTerminalAsync((TerminalOptions)null, 80, 25, state);
		}

		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ObjectDisposedException"/>
		internal IAsyncResult BeginStartVirtualTerminalWithOptions(TerminalOptions options, AsyncCallback callback, object state)
		{
			// Size from options or 80 by 25, as in the synchronous overload.
			int width = (options == null) ? 80 : ((options.Columns == null) ? 80 : ((int)options.Columns));
			int height = (options == null) ? 25 : ((options.Rows == null) ? 25 : ((int)options.Rows));
			return this.BeginStartVirtualTerminalCore(options, width, height, callback, state);
		}

		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ObjectDisposedException"/>
		public Task<VirtualTerminal> StartVirtualTerminalAsync(TerminalOptions options, object state = null)
		{
			int width = (options == null) ? 80 : ((options.Columns == null) ? 80 : ((int)options.Columns));
			int height = (options == null) ? 25 : ((options.Rows == null) ? 25 : ((int)options.Rows));
			return this.StartVirtualTerminalAsync(options, width, height, state);
		}

		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ObjectDisposedException"/>
		internal IAsyncResult BeginStartVirtualTerminalCore(TerminalOptions options, int columns, int rows, AsyncCallback callback, object state)
		{
			// Checked before queuing, as with scripting.
			this.CheckAuthenticated();
			return BeginOperation(false, this, AsyncOperation.StartVirtualTerminalCore, callback, state, new object[]
			{
				options,
				columns,
				rows
			});
		}

		/// <exception cref="InvalidOperationException" />
		/// <exception cref="ObjectDisposedException"/>
		public Task<VirtualTerminal> StartVirtualTerminalAsync(TerminalOptions options, int columns, int rows, object state = null)
		{
			this.CheckAuthenticated();
			return CreateTask<VirtualTerminal>(this, AsyncOperation.StartVirtualTerminalCore, state, new object[]
			{
				options,
				columns,
				rows
			});
		}

		/// <exception cref="SshException"/>
		internal VirtualTerminal EndStartVirtualTerminal(IAsyncResult asyncResult)
		{
			// The result is the bound VirtualTerminal.
			return (VirtualTerminal)EndOperationChecked(asyncResult, this, "StartVirtualTerminal", AsyncOperation.StartVirtualTerminalCore);
		}

		#endregion StartVirtualTerminal

		/// <summary>
		/// Session subclass created only by Connect2. It holds a token just for the span of one
		/// Negotiate or Authenticate call, so events raised during that call can be posted to the
		/// caller's worker; outside those spans the tokens are null and events run inline.
		/// </summary>
		private class SessionWrapper : SshSession
		{
			/// <summary>
			/// Back-reference used to reach the owner's handler fields and its Raise and On
			/// methods.
			/// </summary>
			private Ssh owner;
			private ConnectionToken authenticationToken;
			private ConnectionToken negotiationToken;

			public SessionWrapper(Ssh owner, ISocket socket) : base(socket)
			{
				this.owner = owner;
			}

			public void AuthenticateWithContext(string userName, string password, SshPrivateKey privateKey, ConnectionToken token)
			{
				// Set before the base call and cleared in finally even when it throws, so a later
				// event never uses a stale worker.
				this.authenticationToken = token;
				try
				{
					// Same credential choice as LoginCore makes for bound sessions.
					if (password == null && privateKey == null)
					{
						base.Authenticate(userName);
					}
					else
					{
						base.Authenticate(userName, password, privateKey);
					}
				}
				finally
				{
					this.authenticationToken = null;
				}
			}

			public void AuthenticateGssApiWithContext(SshGssApiCredentials credentials, ConnectionToken token)
			{
				this.authenticationToken = token;
				try
				{
					base.Authenticate(credentials);
				}
				finally
				{
					this.authenticationToken = null;
				}
			}

			public void NegotiateWithContext(ConnectionToken token)
			{
				// Set for the span of the handshake so FingerprintCheck can reach the caller's
				// worker.
				this.negotiationToken = token;
				try
				{
					base.Negotiate();
				}
				finally
				{
					this.negotiationToken = null;
				}
			}

			protected override void OnBannerReceived(SshMessageEventArgs e)
			{
				// Banners go to the owner's subscribers without waiting, using the authentication
				// token, and then to the base session's own handling.
				if (this.owner.sshMessageEventHandler != null)
				{
					this.owner.RaiseEvent<SshMessageEventArgs>(new EventArgsHandler<SshMessageEventArgs>(this.owner.OnBannerReceived), e, this.authenticationToken);
				}
				base.OnBannerReceived(e);
			}

			protected override void OnFingerprintCheck(SshFingerprintEventArgs e)
			{
				// The owner's handler runs first and is waited for, then any handler on the
				// session itself; both may run.
				bool handled = false;
				if (this.owner.sshFingerprintEventHandler != null)
				{
					this.owner.RaiseEventWait<SshFingerprintEventArgs>(new EventArgsHandler<SshFingerprintEventArgs>(this.owner.OnFingerprintCheck), e, this.negotiationToken);
					handled = true;
				}
				if (base.HasFingerprintEventHandler)
				{
					base.OnFingerprintCheck(e);
					handled = true;
				}
				// With no handler on either object the host key is accepted. Example: a plain
				// Connect with no subscribers always gets past the fingerprint check.
				if (!handled)
				{
					e.Accept = true;
				}
			}

			protected override void OnAuthenticationRequest(SshAuthnRequestEventArgs e)
			{
				bool handled = false;
				// The owner's handler is waited for because the session reads the credentials it
				// fills in right after this returns.
				if (this.owner.sshAuthenticationRequestEventHandler != null)
				{
					this.owner.RaiseEventWait<SshAuthnRequestEventArgs>(new EventArgsHandler<SshAuthnRequestEventArgs>(this.owner.OnAuthenticationRequest), e, this.authenticationToken);
					handled = true;
				}
				if (base.HasAuthenticationRequestEventHandler)
				{
					base.OnAuthenticationRequest(e);
					handled = true;
				}
				// With no handler anywhere the request is ignored through e.Ignore.
				if (!handled)
				{
					e.Ignore();
				}
			}
		}

		/// <summary>
		/// Bridges the AsyncCall callback to a TaskCompletionSource; CreateTask fills the fields
		/// before the call starts.
		/// </summary>
		private sealed class AsyncCompletion<T, U>
		{
			public TaskCompletionSource<T> completionSource;
			public bool propagateExceptions;
			public Ssh owner;
			public Ssh.AsyncOperation operation;
			public Ssh.ResultConverter<T, U> converter;

			public void CompleteOperation(IAsyncResult asyncResult)
			{
				try
				{
					Exception error;
					// No caller name is passed, so EndOperation is asked to match on the operation
					// id alone.
					object result = Ssh.EndOperation(asyncResult, this.owner, null, out error, this.operation);
					if (error == null)
					{
						T value;
						// With a converter the raw result is cast to U and converted; otherwise it
						// is cast straight to T.
						if (this.converter != null)
						{
							value = this.converter((U)result);
						}
						else
						{
							value = (T)result;
						}
						// Try methods are used so a second attempt to complete the task does
						// nothing instead of throwing.
						this.completionSource.TrySetResult(value);
					}
					else if (error is OperationCanceledException)
					{
						this.completionSource.TrySetCanceled();
					}
					else
					{
						this.completionSource.TrySetException(error);
					}
				}
				catch (OperationCanceledException)
				{
					this.completionSource.TrySetCanceled();
				}
				catch (Exception ex)
				{
					this.completionSource.TrySetException(ex);
				}
				if (this.propagateExceptions)
				{
					// Reading Task.Exception marks a fault as observed; this happens only when
					// propagateExceptions is set, which ShouldPropagateExceptions never does.
					AggregateException observed = this.completionSource.Task.Exception;
				}
			}
		}
	}
}
