using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace AlsaVia.Net
{
	/// <summary>
	/// A TCP socket that connects directly or through the proxy its NetProxy names: SOCKS4,
	/// SOCKS4a, SOCKS5 (no authentication or user name and password) or HTTP CONNECT (basic
	/// authentication). Timeout is in milliseconds (0 = none).
	/// </summary>
	public class ProxySocket : ISocket
	{
		private Socket socket;
		private NetProxy proxy;
		private int timeout;
		private int sendBufferSize;
		private int receiveBufferSize;
		private string targetName;
		private IPAddress targetAddress;
		private int targetPort;
		internal NetPortRange portRange = NetPortRange.Any;

		public ProxySocket()
		{
			proxy = new NetProxy();
		}

		internal ProxySocket(NetProxy proxy)
		{
			Configure(proxy);
		}

		internal void Configure(NetProxy proxy)
		{
			this.proxy = proxy;
			if (proxy.LocalPortRange != null)
				portRange = proxy.LocalPortRange;
		}

		/// <summary>
		/// True for an IP address or a well-formed DNS host name.
		/// </summary>
		public static bool IsValidHost(string host)
		{
			return host != null && Uri.CheckHostName(host) != UriHostNameType.Unknown;
		}

		/// <summary>
		/// The first IPv4 address of the entry (else its first address) with the port.
		/// </summary>
		public static IPEndPoint ToEndPoint(IPHostEntry hostEntry, int port)
		{
			IPAddress[] addresses = hostEntry.AddressList;
			if (addresses.Length == 0)
				throw new SocketException((int)SocketError.HostNotFound);
			foreach (IPAddress address in addresses)
			{
				if (address.AddressFamily == AddressFamily.InterNetwork)
					return new IPEndPoint(address, port);
			}
			return new IPEndPoint(addresses[0], port);
		}

		public NetProxyType ProxyType
		{
			get { return proxy.ProxyType; }
		}

		public Socket Socket
		{
			get { return socket; }
		}

		public ISocketFactory Factory
		{
			get { return proxy; }
		}

		public int Timeout
		{
			get { return timeout; }
			set
			{
				timeout = value;
				if (socket != null)
				{
					socket.SendTimeout = value;
					socket.ReceiveTimeout = value;
				}
			}
		}

		public int SendBufferSize
		{
			get { return socket != null ? socket.SendBufferSize : sendBufferSize; }
			set
			{
				sendBufferSize = value;
				if (socket != null)
					socket.SendBufferSize = value;
			}
		}

		public int ReceiveBufferSize
		{
			get { return socket != null ? socket.ReceiveBufferSize : receiveBufferSize; }
			set
			{
				receiveBufferSize = value;
				if (socket != null)
					socket.ReceiveBufferSize = value;
			}
		}

		public int Available
		{
			get { return socket.Available; }
		}

		public bool Connected
		{
			get { return socket != null && socket.Connected; }
		}

		public NetSocketInfo Information
		{
			get { return new NetSocketInfo(socket); }
		}

		public EndPoint LocalEndPoint
		{
			get { return socket.LocalEndPoint; }
		}

		public EndPoint RemoteEndPoint
		{
			get { return socket.RemoteEndPoint; }
		}

		public SocketState GetConnectionState()
		{
			return Connected ? SocketState.Connected : SocketState.NotConnected;
		}

		public bool Poll(int microSeconds, SocketSelectMode mode)
		{
			return socket.Poll(microSeconds, SelectMode.SelectRead);
		}

		////////////////////////////////////////////////////
		#region Connecting

		protected Socket CreateSocket(AddressFamily addressFamily)
		{
			return new Socket(addressFamily, SocketType.Stream, ProtocolType.Tcp);
		}

		/// <summary>
		/// Takes the socket in use and applies the timeout and buffer sizes; an outgoing socket is
		/// bound to the local port range first when one is set.
		/// </summary>
		protected void InitialiseSocketControl(Socket socket, bool outgoing)
		{
			this.socket = socket;
			socket.SendTimeout = timeout;
			socket.ReceiveTimeout = timeout;
			if (sendBufferSize > 0)
				socket.SendBufferSize = sendBufferSize;
			if (receiveBufferSize > 0)
				socket.ReceiveBufferSize = receiveBufferSize;
			if (outgoing && portRange.Maximum != 0)
				portRange.Bind(socket, socket.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any);
		}

		/// <summary>
		/// Waits for an asynchronous request for at most Timeout milliseconds.
		/// </summary>
		internal void CompleteAsyncRequest(MethodAsyncResult asyncResult)
		{
			if (timeout > 0 && !asyncResult.AsyncWaitHandle.WaitOne(timeout))
				throw new ProxySocketException("The operation has timed out.", ProxySocketExceptionStatus.Timeout);
		}

		public void Connect(EndPoint remoteEP)
		{
			IPEndPoint ep = (IPEndPoint)remoteEP;
			Connect(null, ep.Address, ep.Port);
		}

		public void Connect(string serverName, int serverPort)
		{
			Connect(serverName, null, serverPort);
		}

		private void Connect(string serverName, IPAddress serverAddress, int serverPort)
		{
			string target = serverName ?? serverAddress.ToString();
			targetName = serverName;
			targetAddress = serverAddress;
			targetPort = serverPort;
			if (proxy.ProxyType == NetProxyType.None || proxy.IsBypassed(target))
			{
				if (serverAddress == null)
					serverAddress = Resolve(serverName, ProxySocketExceptionStatus.NameResolutionFailure, AddressFamily.Unspecified);
				Open(new IPEndPoint(serverAddress, serverPort), ProxySocketExceptionStatus.ConnectFailure);
				return;
			}
			Request(serverName, serverAddress, serverPort, 1);
		}

		/// <summary>
		/// Connects to the proxy and asks it to connect to the server (command 1) or to listen for
		/// it (command 2, BIND: SOCKS only); returns the address the proxy replies with.
		/// </summary>
		private IPEndPoint Request(string serverName, IPAddress serverAddress, int serverPort, byte command)
		{
			string target = serverName ?? serverAddress.ToString();
			IPAddress proxyAddress = Resolve(proxy.Host, ProxySocketExceptionStatus.ProxyNameResolutionFailure, AddressFamily.Unspecified);
			Open(new IPEndPoint(proxyAddress, proxy.Port), ProxySocketExceptionStatus.ConnectFailure);
			try
			{
				switch (proxy.ProxyType)
				{
					case NetProxyType.Socks4:
						if (serverAddress == null)
							serverAddress = Resolve(serverName, ProxySocketExceptionStatus.NameResolutionFailure, AddressFamily.InterNetwork);
						return Socks4(serverAddress, null, serverPort, command);
					case NetProxyType.Socks4a:
						return Socks4(serverAddress, serverName, serverPort, command);
					case NetProxyType.Socks5:
						return Socks5(target, serverPort, command);
					default:
						HttpConnect(target, serverPort);
						return null;
				}
			}
			catch (SocketException e)
			{
				Close();
				throw new ProxySocketException(e, ProxySocketExceptionStatus.ReceiveFailure);
			}
			catch
			{
				Close();
				throw;
			}
		}

		private static IPAddress Resolve(string host, ProxySocketExceptionStatus status, AddressFamily family)
		{
			IPAddress address;
			if (IPAddress.TryParse(host, out address))
				return address;
			try
			{
				foreach (IPAddress a in Dns.GetHostAddresses(host))
				{
					if (family == AddressFamily.Unspecified || a.AddressFamily == family)
						return a;
				}
			}
			catch (Exception e)
			{
				throw new ProxySocketException("Unable to resolve host name: " + e.Message, status, e);
			}
			throw new ProxySocketException("Unable to resolve host name: " + host, status);
		}

		private void Open(IPEndPoint ep, ProxySocketExceptionStatus status)
		{
			InitialiseSocketControl(CreateSocket(ep.AddressFamily), true);
			try
			{
				if (timeout > 0)
				{
					if (!socket.ConnectAsync(ep).Wait(timeout))
						throw new SocketException((int)SocketError.TimedOut);
				}
				else
				{
					socket.Connect(ep);
				}
			}
			catch (AggregateException e) when (e.InnerException is SocketException)
			{
				Close();
				throw new ProxySocketException((SocketException)e.InnerException, status);
			}
			catch (SocketException e)
			{
				Close();
				throw new ProxySocketException(e, status);
			}
		}

		private IPEndPoint Socks4(IPAddress address, string hostName, int port, byte command)
		{
			// SOCKS4a: address 0.0.0.1 and the name after the user id let the proxy resolve it.
			byte[] ip = address != null ? address.GetAddressBytes() : new byte[] { 0, 0, 0, 1 };
			if (ip.Length != 4)
				throw new ProxySocketException("SOCKS4 supports IPv4 addresses only.", ProxySocketExceptionStatus.ProtocolError);
			Encoding encoding = proxy.Encoding;
			byte[] user = encoding.GetBytes(proxy.UserName ?? "");
			byte[] name = address == null ? encoding.GetBytes(hostName) : new byte[0];
			byte[] request = new byte[9 + user.Length + (address == null ? name.Length + 1 : 0)];
			request[0] = 4;
			request[1] = command;
			request[2] = (byte)(port >> 8);
			request[3] = (byte)port;
			ip.CopyTo(request, 4);
			user.CopyTo(request, 8);
			if (address == null)
				name.CopyTo(request, 9 + user.Length);
			SendAll(request);
			return Socks4Reply();
		}

		/// <summary>A SOCKS4 reply: the address the proxy connected from or listens at.</summary>
		private IPEndPoint Socks4Reply()
		{
			byte[] reply = ReceiveExactly(8);
			if (reply[1] != 90)
				throw new ProxySocketException(string.Format("SOCKS4 proxy refused the connection (code {0}).", reply[1]), ProxySocketExceptionStatus.ProtocolError);
			return new IPEndPoint(new IPAddress(new byte[] { reply[4], reply[5], reply[6], reply[7] }), (reply[2] << 8) | reply[3]);
		}

		private IPEndPoint Socks5(string host, int port, byte command)
		{
			Encoding encoding = proxy.Encoding;
			bool withPassword = !string.IsNullOrEmpty(proxy.UserName);
			SendAll(withPassword ? new byte[] { 5, 2, 0, 2 } : new byte[] { 5, 1, 0 });
			byte[] reply = ReceiveExactly(2);
			if (reply[0] != 5)
				throw new ProxySocketException("Not a SOCKS5 proxy.", ProxySocketExceptionStatus.ServerProtocolViolation);
			if (reply[1] == 2 && withPassword)
			{
				byte[] user = encoding.GetBytes(proxy.UserName);
				byte[] password = encoding.GetBytes(proxy.Password ?? "");
				byte[] auth = new byte[3 + user.Length + password.Length];
				auth[0] = 1;
				auth[1] = (byte)user.Length;
				user.CopyTo(auth, 2);
				auth[2 + user.Length] = (byte)password.Length;
				password.CopyTo(auth, 3 + user.Length);
				SendAll(auth);
				reply = ReceiveExactly(2);
				if (reply[1] != 0)
					throw new ProxySocketException("SOCKS5 proxy authentication failed.", ProxySocketExceptionStatus.ProtocolError);
			}
			else if (reply[1] != 0)
			{
				throw new ProxySocketException("SOCKS5 proxy accepts none of the offered authentication methods.", ProxySocketExceptionStatus.ProtocolError);
			}

			byte[] addressField;
			IPAddress address;
			if (IPAddress.TryParse(host, out address))
			{
				byte[] ip = address.GetAddressBytes();
				addressField = new byte[1 + ip.Length];
				addressField[0] = (byte)(ip.Length == 4 ? 1 : 4);
				ip.CopyTo(addressField, 1);
			}
			else
			{
				byte[] name = Encoding.ASCII.GetBytes(host);
				addressField = new byte[2 + name.Length];
				addressField[0] = 3;
				addressField[1] = (byte)name.Length;
				name.CopyTo(addressField, 2);
			}
			byte[] request = new byte[5 + addressField.Length];
			request[0] = 5;
			request[1] = command;
			addressField.CopyTo(request, 3);
			request[request.Length - 2] = (byte)(port >> 8);
			request[request.Length - 1] = (byte)port;
			SendAll(request);
			return Socks5Reply();
		}

		/// <summary>
		/// A SOCKS5 reply: the address the proxy connected from or listens at (IPv4 0.0.0.0 when it
		/// gives a name).
		/// </summary>
		private IPEndPoint Socks5Reply()
		{
			byte[] reply = ReceiveExactly(4);
			if (reply[1] != 0)
				throw new ProxySocketException(string.Format("SOCKS5 proxy refused the connection (code {0}).", reply[1]), ProxySocketExceptionStatus.ConnectFailure);
			int addressLength = reply[3] == 1 ? 4 : reply[3] == 4 ? 16 : ReceiveExactly(1)[0];
			byte[] bound = ReceiveExactly(addressLength + 2);
			IPAddress address = reply[3] == 3 ? IPAddress.Any : new IPAddress(bound.Take(addressLength).ToArray());
			return new IPEndPoint(address, (bound[addressLength] << 8) | bound[addressLength + 1]);
		}

		private void HttpConnect(string host, int port)
		{
			string target = (host.IndexOf(':') >= 0 ? "[" + host + "]" : host) + ":" + port;
			StringBuilder request = new StringBuilder();
			request.Append("CONNECT ").Append(target).Append(" HTTP/1.1\r\nHost: ").Append(target).Append("\r\n");
			if (!string.IsNullOrEmpty(proxy.UserName))
			{
				string credentials = Convert.ToBase64String(proxy.Encoding.GetBytes(proxy.UserName + ":" + proxy.Password));
				request.Append("Proxy-Authorization: Basic ").Append(credentials).Append("\r\n");
			}
			request.Append("\r\n");
			SendAll(Encoding.ASCII.GetBytes(request.ToString()));

			// Read the response head byte by byte so no tunnelled data is consumed.
			StringBuilder response = new StringBuilder();
			while (!response.ToString().EndsWith("\r\n\r\n", StringComparison.Ordinal))
			{
				response.Append((char)ReceiveExactly(1)[0]);
				if (response.Length > 16384)
					throw new ProxySocketException("HTTP proxy response is too long.", ProxySocketExceptionStatus.ServerProtocolViolation);
			}
			string statusLine = response.ToString(0, response.ToString().IndexOf('\r'));
			string[] parts = statusLine.Split(' ');
			if (parts.Length < 2 || !parts[0].StartsWith("HTTP/", StringComparison.Ordinal))
				throw new ProxySocketException("Invalid HTTP proxy response: " + statusLine, ProxySocketExceptionStatus.ServerProtocolViolation);
			if (parts[1] != "200")
				throw new ProxySocketException("HTTP proxy refused the connection: " + statusLine, ProxySocketExceptionStatus.ProtocolError);
		}

		private void SendAll(byte[] data)
		{
			int sent = 0;
			while (sent < data.Length)
				sent += socket.Send(data, sent, data.Length - sent, SocketFlags.None);
		}

		private byte[] ReceiveExactly(int count)
		{
			byte[] data = new byte[count];
			int received = 0;
			while (received < count)
			{
				int n = socket.Receive(data, received, count - received, SocketFlags.None);
				if (n == 0)
					throw new ProxySocketException("The proxy closed the connection.", ProxySocketExceptionStatus.ConnectionClosed);
				received += n;
			}
			return data;
		}

		#endregion

		////////////////////////////////////////////////////
		#region Asynchronous methods (through the proxy; AsyncProxySocket connects directly)

		private static IAsyncResult ToAsyncResult<T>(Task<T> task, AsyncCallback callback, object state)
		{
			TaskCompletionSource<T> source = new TaskCompletionSource<T>(state);
			task.ContinueWith(t =>
			{
				if (t.IsFaulted)
					source.TrySetException(t.Exception.InnerExceptions);
				else
					source.TrySetResult(t.Result);
				if (callback != null)
					callback(source.Task);
			});
			return source.Task;
		}

		private static T FromAsyncResult<T>(IAsyncResult asyncResult)
		{
			return ((Task<T>)asyncResult).GetAwaiter().GetResult();
		}

		public virtual IAsyncResult BeginConnect(string serverName, int serverPort, AsyncCallback callback, object state)
		{
			return ToAsyncResult(Task.Run(() => { Connect(serverName, serverPort); return true; }), callback, state);
		}

		public virtual IAsyncResult BeginConnect(IPEndPoint remoteEP, AsyncCallback callback, object state)
		{
			return ToAsyncResult(Task.Run(() => { Connect(remoteEP); return true; }), callback, state);
		}

		IAsyncResult ISocket.BeginConnect(EndPoint remoteEP, AsyncCallback callback, object state)
		{
			return BeginConnect((IPEndPoint)remoteEP, callback, state);
		}

		public virtual void EndConnect(IAsyncResult asyncResult)
		{
			FromAsyncResult<bool>(asyncResult);
		}

		/// <summary>
		/// SOCKS BIND: the proxy listens for the server controlSocket is connected to and gives the
		/// address it listens at (the proxy's own when it replies 0.0.0.0). HTTP CONNECT cannot listen.
		/// </summary>
		public virtual IAsyncResult BeginListen(ProxySocket controlSocket, AsyncCallback callback, object state)
		{
			if (proxy.ProxyType == NetProxyType.HttpConnect)
				throw new NotSupportedException("Listening through a proxy is not supported.");
			return ToAsyncResult(Task.Run(() =>
			{
				IPEndPoint bound = Request(controlSocket.targetName, controlSocket.targetAddress, controlSocket.targetPort, 2);
				return bound.Address.Equals(IPAddress.Any) ? new IPEndPoint(((IPEndPoint)socket.RemoteEndPoint).Address, bound.Port) : bound;
			}), callback, state);
		}

		public virtual IPEndPoint EndListen(IAsyncResult asyncResult)
		{
			return FromAsyncResult<IPEndPoint>(asyncResult);
		}

		/// <summary>The proxy's second BIND reply comes once the server has connected.</summary>
		public virtual IAsyncResult BeginAccept(AsyncCallback callback, object state)
		{
			return ToAsyncResult(Task.Run(() => proxy.ProxyType == NetProxyType.Socks5 ? Socks5Reply() : Socks4Reply()), callback, state);
		}

		public virtual void EndAccept(IAsyncResult asyncResult)
		{
			FromAsyncResult<IPEndPoint>(asyncResult);
		}

		EndPoint ISocket.Listen(ISocket controlSocket)
		{
			return EndListen(BeginListen((ProxySocket)controlSocket, null, null));
		}

		IAsyncResult ISocket.BeginListen(ISocket controlSocket, AsyncCallback callback, object state)
		{
			return BeginListen((ProxySocket)controlSocket, callback, state);
		}

		EndPoint ISocket.EndListen(IAsyncResult asyncResult)
		{
			return EndListen(asyncResult);
		}

		/// <summary>
		/// The accepted connection replaces the listener in this socket, which is returned.
		/// </summary>
		ISocket ISocket.Accept()
		{
			EndAccept(BeginAccept(null, null));
			return this;
		}

		ISocket ISocket.EndAccept(IAsyncResult asyncResult)
		{
			EndAccept(asyncResult);
			return this;
		}

		#endregion

		////////////////////////////////////////////////////
		#region Data

		public int Send(byte[] buffer, int offset, int count, SocketFlags socketFlags)
		{
			return socket.Send(buffer, offset, count, socketFlags);
		}

		public IAsyncResult BeginSend(byte[] buffer, int offset, int count, SocketFlags socketFlags, AsyncCallback callback, object state)
		{
			return socket.BeginSend(buffer, offset, count, socketFlags, callback, state);
		}

		public int EndSend(IAsyncResult asyncResult)
		{
			return socket.EndSend(asyncResult);
		}

		public int Receive(byte[] buffer, int offset, int count, SocketFlags socketFlags)
		{
			return socket.Receive(buffer, offset, count, socketFlags);
		}

		public IAsyncResult BeginReceive(byte[] buffer, int offset, int count, SocketFlags socketFlags, AsyncCallback callback, object state)
		{
			return socket.BeginReceive(buffer, offset, count, socketFlags, callback, state);
		}

		public int EndReceive(IAsyncResult asyncResult)
		{
			return socket.EndReceive(asyncResult);
		}

		public void Shutdown(SocketShutdown how)
		{
			socket.Shutdown(how);
		}

		public virtual void Close()
		{
			if (socket != null)
				socket.Close();
		}

		#endregion
	}
}
