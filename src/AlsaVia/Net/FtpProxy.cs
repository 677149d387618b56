using System;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Runtime.Serialization;
using System.Text;

namespace AlsaVia.Net
{
	/// <summary>
	/// Defines a proxy server.
	/// </summary>
	[Serializable]
	public class FtpProxy : IWebProxy, IDeserializationCallback
	{
		private int m_proxyPort = 21;
		/// <summary>
		/// Credentials are not serialized; the deserialization callback rebuilds them from the
		/// username, domain and password fields, so those three must always mirror the credential
		/// object.
		/// </summary>
		[NonSerialized]
		private NetworkCredential m_credentials;
		/// <summary>
		/// All bypass logic and the proxy address are delegated to this WebProxy; its Address is
		/// recomputed from type, host and port on every bypass check.
		/// </summary>
		private WebProxy m_webProxy = new WebProxy();
		private string m_username;
		private string m_domain;
		private string m_password;
		private Encoding m_encoding = Encoding.Default;
		private FtpProxyType m_proxyType;
		private FtpProxyAuthentication m_authentication;
		private string m_proxyHost;

		/// <summary>
		/// Returns description of proxy object.
		/// </summary>
		/// <returns>Proxy description.</returns>
		public override string ToString()
		{
			string type;
			switch (m_proxyType)
			{
				case FtpProxyType.FtpDoubleLogin: type = "FTP DOUBLE LOGIN"; break;
				case FtpProxyType.FtpOpen: type = "FTP OPEN"; break;
				case FtpProxyType.FtpSite: type = "FTP SITE"; break;
				case FtpProxyType.FtpUser: type = "FTP USER"; break;
				case FtpProxyType.None: return "none";
				case FtpProxyType.HttpConnect: type = "HTTP CONNECT"; break;
				case FtpProxyType.Socks4: type = "SOCKS4"; break;
				case FtpProxyType.Socks4a: type = "SOCKS4A"; break;
				case FtpProxyType.Socks5: type = "SOCKS5"; break;
				default: type = "UNKNOWN"; break;
			}
			// Produces text such as "SOCKS5 proxy.example:1080"; the None type returns only "none"
			// and omits host and port.
			return String.Format("{0} {1}:{2}", type, m_proxyHost, m_proxyPort);
		}
		
		/// <summary>
		/// Shallow copy: the credential instance, the bypass array and the Encoding instance are
		/// shared with the copy.
		/// </summary>
		internal FtpProxy Dup()
		{
			return new FtpProxy
			{
				ProxyType = this.ProxyType,
				AuthenticationMethod = this.AuthenticationMethod,
				Host = this.Host,
				Port = this.Port,
				BypassProxyOnLocal = this.BypassProxyOnLocal,
				BypassList = this.BypassList,
				Credentials = this.Credentials,
				Encoding = this.Encoding
			};
		}

		/// <summary>
		/// Gets or sets the proxy host name.
		/// </summary>
		public string Host
		{
			get { return m_proxyHost; }
			set { m_proxyHost = value; }
		}

		/// <summary>
		/// Gets or sets the proxy port.
		/// </summary>
		public int Port
		{
			get { return m_proxyPort; }
			set
			{
				// Valid TCP ports are 1 to 65535; zero is rejected as well.
				if (value < 1 || value > 0xFFFF)
					throw Error.ArgOutOfRange("value", value, "Port is out of range of valid values.");
				m_proxyPort = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the type of the proxy server to use.
		/// </summary>
		public FtpProxyType ProxyType
		{
			get { return m_proxyType; }
			set
			{
				// Rejects integer casts that name no enum member, so the switch statements
				// elsewhere only see known values or fall to their default branch.
				if (!Enum.IsDefined(typeof(FtpProxyType), value))
					throw Error.ArgOutOfRange("value", value, "Argument is out of range of valid values.");
				m_proxyType = value;
			}
		}

		/// <summary>
		/// Gets or sets the authentication method to use when authenticating to the proxy server.
		/// </summary>
		public FtpProxyAuthentication AuthenticationMethod
		{
			get { return m_authentication; }
			set
			{
				if (!Enum.IsDefined(typeof(FtpProxyAuthentication), value))
					throw Error.ArgOutOfRange("value", value, "Argument is out of range of valid values.");
				m_authentication = value;
			}
		}

		/// <summary>
		/// Gets or sets the credentials used to authenticate to the proxy server.
		/// </summary>
		public ICredentials Credentials
		{
			get { return m_credentials; }
			set
			{
				// Assigning null clears the cached username, domain and password too, so a later
				// deserialization yields a credential with null fields.
				if (value == null)
				{
					m_credentials = null;
					m_username = null;
					m_domain = null;
					m_password = null;
					return;
				}
				// Only NetworkCredential is accepted because its parts are copied into
				// serializable fields.
				if (!(value is NetworkCredential))
					throw new NotSupportedException("Unsupported credential type.");
				m_credentials = (NetworkCredential)value;
				m_username = m_credentials.UserName;
				m_domain = m_credentials.Domain;
				m_password = m_credentials.Password;
			}
		}
		
		/// <summary>
		/// Gets or sets the proxy authentication username.
		/// </summary>
		public string UserName
		{
			get { return m_username; }
			set
			{
				// Setting a username or password alone creates an empty credential first, so the
				// other parts stay null until set.
				if (m_credentials == null) m_credentials = new NetworkCredential();
				m_credentials.UserName = value;
				m_username = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the proxy authentication password.
		/// </summary>
		public string Password
		{
			get { return m_password; }
			set
			{
				if (m_credentials == null) m_credentials = new NetworkCredential();
				m_credentials.Password = value;
				m_password = value;
			}
		}

		/// <summary>
		/// Builds a URI only so WebProxy can apply its bypass rules; the scheme reflects the proxy
		/// kind, and all FTP-style proxies map to "ftp".
		/// </summary>
		private void UpdateWebProxy()
		{
			string scheme;
			switch (m_proxyType)
			{
				case FtpProxyType.None: m_webProxy.Address = null; return;
				case FtpProxyType.Socks4: scheme = "socks4"; break;
				case FtpProxyType.Socks4a: scheme = "socks4a"; break;
				case FtpProxyType.Socks5: scheme = "socks5"; break;
				case FtpProxyType.HttpConnect: scheme = "http"; break;
				default: scheme = "ftp"; break;
			}
			IPEndPoint ip = ProxySocket.ToEndPoint(m_proxyHost, m_proxyPort);
			// IPv6 literals must be bracketed in a URI, otherwise the colons in the address clash
			// with the port separator; a host that does not parse to an endpoint is used
			// unbracketed.
			if (ip == null || ip.AddressFamily == AddressFamily.InterNetwork)
				m_webProxy.Address = new Uri(scheme + "://" + m_proxyHost + ":" + m_proxyPort);
			else
				m_webProxy.Address = new Uri(scheme + "://[" + m_proxyHost + "]:" + m_proxyPort);
		}
		
		/// <summary>
		/// Returns the proxied URI for the specified URI.
		/// </summary>
		/// <param name="destination">URI to proxy.</param>
		/// <returns>Proxied URI.</returns>
		public Uri GetProxy(Uri destination)
		{
			if (destination == null) throw new ArgumentNullException("destination");
			// A bypassed destination is returned unchanged, meaning a direct connection.
			if (IsBypassed(destination)) return destination;
			return m_webProxy.Address;
		}

		/// <summary>
		/// Indicates whether the proxy can be bypassed for the specified address.
		/// </summary>
		/// <param name="host">URI of the host to check for proxy use.</param>
		/// <returns>true if the path represented by the uri parameter is in the BypassList array; otherwise, false.</returns>
		public bool IsBypassed(Uri host)
		{
			if (host == null) throw new ArgumentNullException("host");
			UpdateWebProxy();
			// With no proxy type there is no address, so every host counts as bypassed.
			if (m_webProxy.Address == null) return true;
			// When both proxy and target are loopback, only the BypassProxyOnLocal flag decides,
			// not the bypass list.
			if (m_webProxy.Address.IsLoopback && host.IsLoopback) return m_webProxy.BypassProxyOnLocal;
			return m_webProxy.IsBypassed(host);
		}

		/// <summary>
		/// Indicates whether the proxy can be bypassed for the specified host address.
		/// </summary>
		/// <param name="hostName">The name of the host to check for proxy use.</param>
		/// <param name="port">Target server port number.</param>
		/// <returns>true if the path represented by the uri parameter is in the BypassList array; otherwise, false.</returns>
		public bool IsBypassed(string hostName, int port)
		{
			Uri url;
			// Target hosts are wrapped in an ftp URI the same way as the proxy address, with
			// brackets for IPv6 literals.
			IPEndPoint ip = ProxySocket.ToEndPoint(hostName, port);
			if (ip == null || ip.AddressFamily == AddressFamily.InterNetwork)
				url = new Uri("ftp://" + hostName + ":" + port);
			else
				url = new Uri("ftp://[" + hostName + "]:" + port);
			return IsBypassed(url);
		}

		/// <summary>
		/// Gets or sets a value indicating whether to bypass the proxy for local addresses.
		/// </summary>
		public bool BypassProxyOnLocal
		{
			get { return m_webProxy.BypassProxyOnLocal; }
			set { m_webProxy.BypassProxyOnLocal = value; }
		}
	
		/// <summary>
		/// Gets the merged bypass list.
		/// </summary>
		public ArrayList BypassArrayList
		{
			get { return m_webProxy.BypassArrayList; }
		}
	
		/// <summary>
		/// Gets or sets a list of hostnames that should bypass proxy.
		/// </summary>
		public string[] BypassList
		{
			get { return m_webProxy.BypassList; }
			set
			{
				// Null is rejected; pass an empty array to clear the list.
				if (value == null) throw new ArgumentNullException("value");
				m_webProxy.BypassList = value;
			}
		}

		internal bool IsHttpConnectProxy
		{
			get
			{
				return m_proxyType == FtpProxyType.HttpConnect;
			}
		}
		
		/// <summary>
		/// Gets or sets encoding to use when transmitting command sent to the FTP proxy server.
		/// </summary>
		public Encoding Encoding
		{
			get { return m_encoding; }
			set { m_encoding = value; }
		}

		/// <summary>
		/// Initializes a new instance of the FtpProxy class.
		/// </summary>
		public FtpProxy()
		{
		}

		/// <summary>
		/// Initializes a new instance of the FtpProxy class.
		/// </summary>
		/// <param name="proxyType">Type of this proxy.</param>
		/// <param name="host">Host address.</param>
		/// <param name="port">Host port.</param>
		public FtpProxy(FtpProxyType proxyType, string host, int port)
		{
			this.ProxyType = proxyType;
			this.Host = host;
			this.Port = port;
		}

		/// <summary>
		/// Initializes a new instance of the FtpProxy class.
		/// </summary>
		/// <param name="proxyType">Type of this proxy.</param>
		/// <param name="host">Host address.</param>
		/// <param name="port">Host port.</param>
		/// <param name="username">Authentication username.</param>
		public FtpProxy(FtpProxyType proxyType, string host, int port, string username)
		{
			this.ProxyType = proxyType;
			this.Host = host;
			this.Port = port;
			// The password defaults to an empty string for username-only proxies.
			this.Credentials = new NetworkCredential(username, "");
		}
		
		/// <summary>
		/// Initializes a new instance of the FtpProxy class.
		/// </summary>
		/// <param name="proxyType">Type of this proxy.</param>
		/// <param name="host">Host address.</param>
		/// <param name="port">Host port.</param>
		/// <param name="credentials">Credentials to use when authenting to proxy.</param>
		public FtpProxy(FtpProxyType proxyType, string host, int port, NetworkCredential credentials)
		{
			this.ProxyType = proxyType;
			this.Host = host;
			this.Port = port;
			this.Credentials = credentials;
		}
		
		/// <summary>
		/// Initializes a new instance of the FtpProxy class.
		/// </summary>
		/// <param name="proxyType">Type of this proxy.</param>
		/// <param name="host">Host address.</param>
		/// <param name="port">Host port.</param>
		/// <param name="bypassOnLocal">Bypasses proxy for local addresses.</param>
		/// <param name="credentials">Credentials to use when authenting to proxy.</param>
		public FtpProxy(FtpProxyType proxyType, string host, int port, bool bypassOnLocal, NetworkCredential credentials)
		{
			this.ProxyType = proxyType;
			this.Host = host;
			this.Port = port;
			this.BypassProxyOnLocal = bypassOnLocal;
			this.Credentials = credentials;
		}

		/// <summary>
		/// Initializes a new instance of the FtpProxy class.
		/// </summary>
		/// <param name="proxyType">Type of this proxy.</param>
		/// <param name="authenticationMethod">Authentication method to use when login to proxy.</param>
		/// <param name="host">Host address.</param>
		/// <param name="port">Host port.</param>
		/// <param name="bypassOnLocal">Bypasses proxy for local addresses.</param>
		/// <param name="credentials">Credentials to use when authenting to proxy.</param>
		public FtpProxy(FtpProxyType proxyType, FtpProxyAuthentication authenticationMethod, string host, int port, bool bypassOnLocal, NetworkCredential credentials)
		{
			this.ProxyType = proxyType;
			this.AuthenticationMethod = authenticationMethod;
			this.Host = host;
			this.Port = port;
			this.BypassProxyOnLocal = bypassOnLocal;
			this.Credentials = credentials;
		}

		/// <summary>
		/// Initializes a new instance of the FtpProxy class.
		/// </summary>
		/// <param name="proxyType">Type of this proxy.</param>
		/// <param name="host">Host address.</param>
		/// <param name="port">Host port.</param>
		/// <param name="bypassOnLocal">Bypasses proxy for local addresses.</param>
		/// <param name="bypassList">List of hosts that should be bypassed, even with the specified proxy is set.</param>
		/// <param name="credentials">Credentials to use when authenting to proxy.</param>
		public FtpProxy(FtpProxyType proxyType, string host, int port, bool bypassOnLocal, string[] bypassList, NetworkCredential credentials)
		{
			this.ProxyType = proxyType;
			this.Host = host;
			this.Port = port;
			this.BypassProxyOnLocal = bypassOnLocal;
			this.BypassList = bypassList;
			this.Credentials = credentials;
		}
		
		/// <summary>
		/// Only SOCKS and HTTP CONNECT become socket-level proxies here; FTP-style proxy types
		/// produce a direct socket.
		/// </summary>
		internal ISocket CreateControlSocket(PortRange localPortRange, ILogger logger)
		{
			// proxy info
			ProxyType type;
			switch (m_proxyType)
			{
				case FtpProxyType.Socks4: type = ProxyType.Socks4; break;
				case FtpProxyType.Socks4a: type = ProxyType.Socks4a; break;
				case FtpProxyType.Socks5: type = ProxyType.Socks5; break;
				case FtpProxyType.HttpConnect: type = ProxyType.HttpConnect; break;
				default: type = ProxyType.None; break;
			}

			// get credentials
			String username = null;
			String password = null;
			String domain = null;
			// Credentials are passed only when a socket-level proxy is used; otherwise the
			// credential holds null parts.
			if (type != ProxyType.None && m_credentials != null)
			{
				username = m_credentials.UserName;
				password = m_credentials.Password;
				domain = m_credentials.Domain;
			}

			// authentication mode
			ProxyAuthentication mode = (ProxyAuthentication)m_authentication;
			
			// create socket
			ISocketFactory proxy = new Proxy(type, mode, m_proxyHost, m_proxyPort, new NetworkCredential(username, password, domain))
			{
				LocalPortRange = localPortRange,
				Encoding = m_encoding,
				Logger = logger
			};
			return proxy.CreateSocket();
		}
		
		#region IDeserializationCallback Members

		void IDeserializationCallback.OnDeserialization(object sender)
		{
			// Restores the non-serialized credential object from the serialized string fields.
			this.m_credentials = new NetworkCredential(this.m_username, this.m_password, this.m_domain);
		}

		#endregion
	}
}
