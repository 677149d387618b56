using System;
using System.Net;
using System.Text;

namespace AlsaVia.Net
{
	/// <summary>
	/// Proxy settings, and the factory of the sockets that connect through them (a direct
	/// AsyncProxySocket when ProxyType is None).
	/// </summary>
	[Serializable]
	public class NetProxy : ISocketFactory
	{
		private NetProxyType proxyType;
		private string host;
		private int port;
		private NetworkCredential credentials = new NetworkCredential();
		private ProxyAuthenticationType authenticationMethod;
		private bool bypassProxyOnLocal;
		private string[] bypassList = new string[0];
		private Encoding encoding = Encoding.UTF8;
		private NetPortRange localPortRange = NetPortRange.Any;
		[NonSerialized]
		private IVerboseLogger logWriter;
		private int sendRetryTimeout;

		public NetProxy()
		{
		}

		public NetProxy(NetProxyType proxyType, string host, int port)
		{
			ProxyType = proxyType;
			Host = host;
			Port = port;
		}

		public NetProxy(NetProxyType proxyType, string host, int port, string userName)
			: this(proxyType, host, port)
		{
			UserName = userName;
		}

		public NetProxy(NetProxyType proxyType, ProxyAuthenticationType authenticationMethod, string host, int port, NetworkCredential credentials)
			: this(proxyType, authenticationMethod, host, port, false, null, credentials)
		{
		}

		public NetProxy(NetProxyType proxyType, ProxyAuthenticationType authenticationMethod, string host, int port, bool bypassOnLocal, NetworkCredential credentials)
			: this(proxyType, authenticationMethod, host, port, bypassOnLocal, null, credentials)
		{
		}

		public NetProxy(NetProxyType proxyType, ProxyAuthenticationType authenticationMethod, string host, int port, bool bypassOnLocal, string[] bypassList, NetworkCredential credentials)
			: this(proxyType, host, port)
		{
			AuthenticationMethod = authenticationMethod;
			BypassProxyOnLocal = bypassOnLocal;
			BypassList = bypassList;
			Credentials = credentials;
		}

		public NetProxyType ProxyType
		{
			get { return proxyType; }
			set
			{
				if (!Enum.IsDefined(typeof(NetProxyType), value))
					throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
				proxyType = value;
			}
		}

		public string Host
		{
			get { return host; }
			set { host = value; }
		}

		public int Port
		{
			get { return port; }
			set
			{
				if (value < 0 || value > IPEndPoint.MaxPort)
					throw new ArgumentOutOfRangeException("value", value, "Port is out of range of valid values.");
				port = value;
			}
		}

		public NetworkCredential Credentials
		{
			get { return credentials; }
			set { credentials = value ?? new NetworkCredential(); }
		}

		public string UserName
		{
			get { return credentials.UserName; }
			set { credentials.UserName = value; }
		}

		public string Password
		{
			get { return credentials.Password; }
			set { credentials.Password = value; }
		}

		public string Domain
		{
			get { return credentials.Domain; }
			set { credentials.Domain = value; }
		}

		public ProxyAuthenticationType AuthenticationMethod
		{
			get { return authenticationMethod; }
			set { authenticationMethod = value; }
		}

		/// <summary>
		/// When true, loopback and dotless host names are reached directly.
		/// </summary>
		public bool BypassProxyOnLocal
		{
			get { return bypassProxyOnLocal; }
			set { bypassProxyOnLocal = value; }
		}

		/// <summary>
		/// Host names reached directly; a leading "*." matches any subdomain.
		/// </summary>
		public string[] BypassList
		{
			get { return bypassList; }
			set { bypassList = value ?? new string[0]; }
		}

		public Encoding Encoding
		{
			get { return encoding; }
			set { encoding = value ?? Encoding.UTF8; }
		}

		public NetPortRange LocalPortRange
		{
			get { return localPortRange; }
			set { localPortRange = value ?? NetPortRange.Any; }
		}

		public IVerboseLogger LogWriter
		{
			get { return logWriter; }
			set { logWriter = value; }
		}

		public int SendRetryTimeout
		{
			get { return sendRetryTimeout; }
			set { sendRetryTimeout = value; }
		}

		internal bool IsBypassed(string target)
		{
			IPAddress address;
			if (bypassProxyOnLocal && (target.IndexOf('.') < 0 || (IPAddress.TryParse(target, out address) && IPAddress.IsLoopback(address))))
				return true;
			foreach (string entry in bypassList)
			{
				if (string.Equals(entry, target, StringComparison.OrdinalIgnoreCase))
					return true;
				if (entry.StartsWith("*.", StringComparison.Ordinal) && target.EndsWith(entry.Substring(1), StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}

		public virtual NetProxy Clone()
		{
			NetProxy clone = CreateClone();
			clone.proxyType = proxyType;
			clone.host = host;
			clone.port = port;
			clone.credentials = new NetworkCredential(credentials.UserName, credentials.Password, credentials.Domain);
			clone.authenticationMethod = authenticationMethod;
			clone.bypassProxyOnLocal = bypassProxyOnLocal;
			clone.bypassList = (string[])bypassList.Clone();
			clone.encoding = encoding;
			clone.localPortRange = localPortRange;
			clone.logWriter = logWriter;
			clone.sendRetryTimeout = sendRetryTimeout;
			return clone;
		}

		protected virtual NetProxy CreateClone()
		{
			return new NetProxy();
		}

		/// <summary>
		/// Each socket works on its own copy of these settings.
		/// </summary>
		public ISocket CreateSocket()
		{
			NetProxy settings = Clone();
			if (proxyType == NetProxyType.None)
			{
				AsyncProxySocket socket = new AsyncProxySocket();
				socket.Configure(settings);
				return socket;
			}
			return new ProxySocket(settings);
		}

		public override string ToString()
		{
			return proxyType == NetProxyType.None ? "none" : string.Format("{0} {1}:{2}", proxyType, host, port);
		}
	}
}
