using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Net.Servers.Core
{
	/// <summary>
	/// The server base: binds modules to local endpoints, listens on them while running, hands each
	/// accepted connection to the endpoint's module host, keeps the users and the host keys, and
	/// raises the connection and authentication events.
	/// </summary>
	public abstract class Server : IVerboseLoggerOwner
	{
		private static int lastId;

		private readonly object syncRoot = new object();
		private readonly int id;
		private readonly Dictionary<string, ServerUser> users;
		private readonly ServerUserCollection userCollection;
		private readonly SshPrivateKeyCollection keys;
		private readonly BindingCollection bindings;
		private readonly Dictionary<IPEndPoint, ServerModuleHost> hosts;
		private readonly List<Socket> listeners;
		private ServerSettings settings;
		private IVerboseLogger logWriter;
		private bool running;

		public event EventHandler<ConnectingEventArgs> Connecting;
		public event EventHandler<DisconnectedEventArgs> Disconnected;
		public event EventHandler<ErrorEventArgs> ErrorOccurred;
		public event EventHandler<PreAuthenticationEventArgs> PreAuthentication;
		public event EventHandler<AuthenticationEventArgs> Authentication;

		protected Server()
		{
			id = Interlocked.Increment(ref lastId);
			users = new Dictionary<string, ServerUser>();
			userCollection = new ServerUserCollection(users);
			keys = new SshPrivateKeyCollection();
			bindings = new BindingCollection();
			hosts = new Dictionary<IPEndPoint, ServerModuleHost>();
			listeners = new List<Socket>();
		}

		internal int Id
		{
			get { return id; }
		}

		/// <summary>The users, keyed by name; the typed user collections are views over it.</summary>
		internal IDictionary<string, ServerUser> IDictionary_0
		{
			get { return users; }
		}

		/// <summary>The module hosts, one for each bound endpoint.</summary>
		internal IEnumerable<ServerModuleHost> Hosts
		{
			get
			{
				lock (syncRoot)
					return new List<ServerModuleHost>(hosts.Values);
			}
		}

		public ServerSettings Settings
		{
			get { return settings; }
			protected set { settings = value; }
		}

		/// <summary>The server's host keys (at most one for each key algorithm).</summary>
		public SshPrivateKeyCollection Keys
		{
			get { return keys; }
		}

		public BindingCollection Bindings
		{
			get
			{
				lock (syncRoot)
					return bindings.Clone();
			}
		}

		public IVerboseLogger LogWriter
		{
			get { return logWriter; }
			set { logWriter = value; }
		}

		public void Bind(ServerModule module)
		{
			if (module == null)
				throw new ArgumentNullException("module");
			Bind(new IPEndPoint(IPAddress.Any, module.GetDefaultPort()), module);
		}

		public void Bind(int port, ServerModule module)
		{
			Bind(new IPEndPoint(IPAddress.Any, port), module);
		}

		/// <summary>
		/// Binds a module to an endpoint. Modules bound to the same endpoint share its host, so the
		/// host decides which modules can be combined.
		/// </summary>
		public void Bind(IPEndPoint endPoint, ServerModule module)
		{
			if (endPoint == null)
				throw new ArgumentNullException("endPoint");
			if (module == null)
				throw new ArgumentNullException("module");
			lock (syncRoot)
			{
				if (running)
					throw new InvalidOperationException("Cannot bind modules while the server is running.");
				ServerModuleHost host;
				if (!hosts.TryGetValue(endPoint, out host))
				{
					host = module.CreateHost(this);
					ApplyHostSettings(host);
					host.Add(module);
					hosts.Add(endPoint, host);
				}
				else
				{
					host.Add(module);
				}
				bindings.AddBinding(endPoint, module);
			}
		}

		/// <summary>Lets a server pass its own settings to a host when the host is created.</summary>
		internal virtual void ApplyHostSettings(ServerModuleHost moduleHost)
		{
		}

		/// <summary>Starts listening on every bound endpoint.</summary>
		public void Start()
		{
			lock (syncRoot)
			{
				if (running)
					throw new InvalidOperationException("Server is already running.");
				if (hosts.Count == 0)
					throw new InvalidOperationException("No modules are bound.");
				try
				{
					foreach (KeyValuePair<IPEndPoint, ServerModuleHost> pair in hosts)
					{
						Socket listener = new Socket(pair.Key.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
						listeners.Add(listener);
						listener.Bind(pair.Key);
						listener.Listen(100);
						Log(LogLevel.Info, "Listening on {0}.", listener.LocalEndPoint);
						Accept(listener, pair.Value);
					}
				}
				catch
				{
					CloseListeners();
					throw;
				}
				keys.IsReadOnly = true;
				running = true;
			}
		}

		/// <summary>Stops listening and closes all sessions.</summary>
		public void Stop()
		{
			List<ServerModuleHost> running;
			lock (syncRoot)
			{
				if (!this.running)
					return;
				this.running = false;
				CloseListeners();
				keys.IsReadOnly = false;
				running = new List<ServerModuleHost>(hosts.Values);
			}
			foreach (ServerModuleHost host in running)
				host.CloseAllSessions();
			Log(LogLevel.Info, "Server stopped.");
		}

		private void CloseListeners()
		{
			foreach (Socket listener in listeners)
				listener.Close();
			listeners.Clear();
		}

		private void Accept(Socket listener, ServerModuleHost host)
		{
			SocketAsyncEventArgs args = new SocketAsyncEventArgs();
			args.Completed += delegate { OnAccept(listener, host, args); };
			try
			{
				if (!listener.AcceptAsync(args))
					ThreadPool.QueueUserWorkItem(delegate { OnAccept(listener, host, args); });
			}
			catch (ObjectDisposedException)
			{
			}
		}

		private void OnAccept(Socket listener, ServerModuleHost host, SocketAsyncEventArgs args)
		{
			Socket socket = args.AcceptSocket;
			SocketError error = args.SocketError;
			args.Dispose();
			if (error == SocketError.OperationAborted || !running)
			{
				if (socket != null)
					socket.Close();
				return;
			}
			// The next connection is accepted before this one is set up.
			Accept(listener, host);
			if (error != SocketError.Success || socket == null)
			{
				Log(LogLevel.Warning, "Error while accepting connection: {0}", error);
				return;
			}
			host.OnAccepted(socket);
		}

		/// <summary>
		/// The authentication methods a user may use: the allowed ones when the user is known (or an
		/// Authentication handler decides), as changed by the PreAuthentication handlers.
		/// </summary>
		internal AuthenticationMethods GetAuthenticationMethods(ISshServer session, string userName, EndPoint endPoint)
		{
			AuthenticationMethods allowed = settings.AllowedAuthenticationMethods;
			PreAuthenticationEventArgs e = new PreAuthenticationEventArgs(userName, endPoint, session.Name, userCollection, allowed);
			bool known;
			lock (users)
				known = userName != null && users.ContainsKey(userName);
			if (known || Authentication != null)
				e.Accept(allowed);
			if (!RaiseAuthenticationEvent(PreAuthentication, e, session))
				e.Reject();
			return e.AcceptedMethods;
		}

		/// <summary>
		/// Authenticates a user by password or key: a known user with the matching password is
		/// accepted, then the Authentication handlers may accept or reject. Returns null when
		/// refused.
		/// </summary>
		internal ServerUser Authenticate(ISshServer session, string userName, EndPoint endPoint, string password, SshPublicKey key)
		{
			AuthenticationEventArgs e = new AuthenticationEventArgs(userName, endPoint, session.Name, userCollection, password, key);
			ServerUser user;
			lock (users)
				users.TryGetValue(userName ?? "", out user);
			if (user != null && password != null && user.CheckPassword(password))
				e.Accept(user);
			if (!RaiseAuthenticationEvent(Authentication, e, session))
				e.Reject();
			LogSession(LogLevel.Info, GetType(), session.Id, "Authentication of '{0}' {1}.", userName, e.User != null ? "succeeded" : "failed");
			return e.User;
		}

		/// <summary>Runs the handlers; false when one throws (the caller then refuses).</summary>
		private bool RaiseAuthenticationEvent<T>(EventHandler<T> handler, T e, ISshServer session)
		{
			if (handler == null)
				return true;
			try
			{
				handler(this, e);
				return true;
			}
			catch (Exception x)
			{
				LogSession(LogLevel.Error, GetType(), session.Id, "Error inside custom event handler: {0}.", x);
				return false;
			}
		}

		internal void OnConnecting(ConnectingEventArgs e)
		{
			EventHandler<ConnectingEventArgs> handler = Connecting;
			if (handler != null)
				handler(this, e);
		}

		internal void OnDisconnected(DisconnectedEventArgs e)
		{
			EventHandler<DisconnectedEventArgs> handler = Disconnected;
			if (handler != null)
			{
				try
				{
					handler(this, e);
				}
				catch (Exception x)
				{
					Log(LogLevel.Error, "Error inside custom event handler: {0}.", x);
				}
			}
		}

		internal void OnError(int sessionId, Type moduleType, Exception exception)
		{
			LogSession(LogLevel.Error, moduleType, sessionId, "Error: {0}", exception);
			EventHandler<ErrorEventArgs> handler = ErrorOccurred;
			if (handler != null)
			{
				try
				{
					handler(this, new ErrorEventArgs(sessionId, moduleType, exception));
				}
				catch (Exception x)
				{
					Log(LogLevel.Error, "Error inside custom event handler: {0}.", x);
				}
			}
		}

		internal void Log(LogLevel level, string format, params object[] args)
		{
			LogSession(level, GetType(), 0, format, args);
		}

		internal void LogSession(LogLevel level, Type type, int sessionId, string format, params object[] args)
		{
			IVerboseLogger writer = logWriter;
			if (writer == null || level < writer.Level)
				return;
			string message = args == null || args.Length == 0 ? format : string.Format(format, args);
			writer.Write(level, type ?? GetType(), sessionId, "Server", message);
		}
	}

	/// <summary>
	/// Serves the connections accepted on one endpoint for the modules bound there.
	/// </summary>
	public abstract class ServerModuleHost
	{
		private readonly Server server;
		private readonly List<ServerModule> modules;

		protected ServerModuleHost(Server server)
		{
			this.server = server;
			modules = new List<ServerModule>();
		}

		internal Server Server
		{
			get { return server; }
		}

		protected internal virtual void Add(ServerModule module)
		{
			modules.Add(module);
		}

		protected internal virtual bool Remove(ServerModule module)
		{
			return modules.Remove(module);
		}

		protected internal abstract void OnAccepted(Socket socket);

		internal abstract ISshChannel OpenSubsystem(ServerUser user, ISshServer session, string subsystemName);

		internal abstract bool OpenTunnel(ServerUser user, ISshServer session, string host, int port, Action<ISshChannel> callback);

		internal abstract IEnumerable<ServerSession> GetSessions();

		internal abstract ServerSession GetSession(int id);

		internal abstract void CloseAllSessions();
	}

	/// <summary>A module served as a named SSH subsystem ("sftp", "shell", "tunneling").</summary>
	public abstract class SshSubsystemModule : ServerModule
	{
		private readonly string subsystemName;
		private readonly FileServerProtocol protocol;

		internal SshSubsystemModule(string name, string subsystemName, FileServerProtocol protocol) : base(name)
		{
			this.subsystemName = subsystemName;
			this.protocol = protocol;
		}

		internal string SubsystemName
		{
			get { return subsystemName; }
		}

		internal FileServerProtocol Protocol
		{
			get { return protocol; }
		}

		public override int GetDefaultPort()
		{
			return 22;
		}

		protected internal override ServerModuleHost CreateHost(Server server)
		{
			return new SshSubsystemHost(server);
		}

		internal abstract ISshChannel CreateChannel(Protocols.IProtocolSession session);

		/// <summary>Starts the module's channel for one session.</summary>
		internal virtual ISshChannel StartChannel(SshSubsystemSession session)
		{
			return CreateChannel(session);
		}

		/// <summary>
		/// The shell type for a session: the SCP module always runs the SCP shell, the shell module
		/// the user's shell type.
		/// </summary>
		internal static ShellType GetShellType(Protocols.IProtocolSession session)
		{
			SshSubsystemSession channel = session as SshSubsystemSession;
			if (channel == null)
				return ShellType.Default;
			if (channel.Module.Protocol == FileServerProtocol.Scp)
				return ShellType.Scp;
			FileServerUser user = channel.User as FileServerUser;
			return user != null ? user.ShellType : ShellType.Default;
		}
	}

	/// <summary>A typed view over the server's user dictionary.</summary>
	public abstract class UserCollection<T> : IEnumerable<T> where T : ServerUser
	{
		private readonly IDictionary<string, ServerUser> users;

		internal UserCollection(IDictionary<string, ServerUser> users)
		{
			this.users = users;
		}

		internal abstract T CreateUser(ServerUser serverUser);

		public int Count
		{
			get { lock (users) return users.Count; }
		}

		/// <summary>The user of that name, or null.</summary>
		public T this[string userName]
		{
			get
			{
				ServerUser user;
				lock (users)
					users.TryGetValue(userName, out user);
				return user == null ? null : CreateUser(user);
			}
		}

		protected void Add(T user)
		{
			if (user == null)
				throw new ArgumentNullException("user");
			lock (users)
			{
				if (users.ContainsKey(user.Name))
					throw new InvalidOperationException(string.Format("User '{0}' already exists.", user.Name));
				users.Add(user.Name, user);
			}
		}

		public bool Remove(string userName)
		{
			lock (users)
				return users.Remove(userName);
		}

		public IEnumerator<T> GetEnumerator()
		{
			List<T> list = new List<T>();
			lock (users)
				foreach (ServerUser user in users.Values)
					list.Add(CreateUser(user));
			return list.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}

namespace AlsaVia.Net.Servers
{
	/// <summary>A user the server knows: name and password.</summary>
	public class ServerUser
	{
		private readonly string name;
		private readonly string password;

		public ServerUser(string name, string password)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			this.name = name;
			this.password = password;
		}

		public string Name
		{
			get { return name; }
		}

		internal bool CheckPassword(string value)
		{
			return password != null && password == value;
		}
	}

	/// <summary>All users of a server.</summary>
	public class ServerUserCollection : Core.UserCollection<ServerUser>
	{
		internal ServerUserCollection(IDictionary<string, ServerUser> users) : base(users)
		{
		}

		internal override ServerUser CreateUser(ServerUser serverUser)
		{
			return serverUser;
		}
	}

	/// <summary>A file server user: a root folder, the folder a session starts in, and a shell type.</summary>
	public class FileServerUser : ServerUser
	{
		private readonly string physicalRootPath;
		private readonly string initialVirtualPath;
		private readonly ShellType shellType;

		internal FileServerUser(string userName, string password, string physicalRootPath, string initialVirtualPath, ShellType shellType) : base(userName, password)
		{
			this.physicalRootPath = physicalRootPath;
			this.initialVirtualPath = initialVirtualPath;
			this.shellType = shellType;
		}

		/// <summary>The folder on this machine that is "/" for the user; null gives no file access.</summary>
		public string PhysicalRootPath
		{
			get { return physicalRootPath; }
		}

		/// <summary>The directory a session starts in ("/" when not set).</summary>
		public string InitialVirtualPath
		{
			get { return initialVirtualPath ?? "/"; }
		}

		public ShellType ShellType
		{
			get { return shellType; }
		}

		/// <summary>A user added through another collection is seen without a root folder.</summary>
		internal static FileServerUser FromServerUser(ServerUser serverUser)
		{
			FileServerUser user = serverUser as FileServerUser;
			if (user != null)
				return user;
			return new FileServerUser(serverUser.Name, null, null, null, ShellType.Default);
		}
	}

	/// <summary>One connected client session.</summary>
	public class ServerSession
	{
		private readonly Protocols.Ssh.ISshServer session;

		internal ServerSession(Protocols.Ssh.ISshServer session)
		{
			this.session = session;
		}

		public int Id
		{
			get { return session.Id; }
		}

		public void Close()
		{
			session.Stop();
		}
	}

	/// <summary>Data of a tunnel (port forwarding) request; the tunnel is allowed unless refused.</summary>
	public class TunnelRequestedEventArgs : EventArgs
	{
		private readonly ServerUser user;
		private readonly string host;
		private readonly int port;
		private bool allowed;

		internal TunnelRequestedEventArgs(ServerUser user, string host, int port)
		{
			this.user = user;
			this.host = host;
			this.port = port;
			allowed = true;
		}

		public ServerUser User
		{
			get { return user; }
		}

		public string Host
		{
			get { return host; }
		}

		public int Port
		{
			get { return port; }
		}

		internal bool IsAllowed
		{
			get { return allowed; }
		}

		public void Allow()
		{
			allowed = true;
		}

		public void Deny()
		{
			allowed = false;
		}
	}
}
