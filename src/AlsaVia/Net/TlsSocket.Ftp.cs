using System;
using System.Net;
using System.Net.Sockets;
using AlsaVia.Security;

namespace AlsaVia.Net
{
	/// <summary>
	/// What the FTP client needs of TlsSocket besides the handshake and the secured Send and
	/// Receive: it stands where an ISocket stands (the control connection reads and writes through
	/// either), and it can leave TLS again (CCC, REIN) and go on in plain text.
	/// </summary>
	public partial class TlsSocket : ISocket
	{
		private bool unprotected;

		/// <summary>The chain Parameters.CertificateRequestHandler gave (null: none was sent).</summary>
		public SysCertificateChain ClientCertificate
		{
			get { return clientCertificate; }
		}

		/// <summary>Ends TLS (close notification) and goes on over the plain socket.</summary>
		public void Unprotect()
		{
			if (stream != null && stream.IsAuthenticated)
			{
				try
				{
					stream.ShutdownAsync().Wait(Timeout > 0 ? Timeout : 10000);
				}
				catch (AggregateException e)
				{
					throw new TlsException(e.InnerException.Message, e.InnerException);
				}
			}
			unprotected = true;
		}

		/// <summary>Internal TLS objects (record ciphers) by name; .NET's SslStream exposes none.</summary>
		public object GetObject(string name)
		{
			throw new NotSupportedException("TLS record state '" + name + "' is not available from .NET's SslStream.");
		}

		public int Send(byte[] buffer)
		{
			return ((ISocket)this).Send(buffer, 0, buffer.Length, SocketFlags.None);
		}

		public int Receive(byte[] buffer)
		{
			return ((ISocket)this).Receive(buffer, 0, buffer.Length, SocketFlags.None);
		}

		public void Connect(EndPoint remoteEP)
		{
			socket.Connect(remoteEP);
		}

		public void Connect(string serverName, int serverPort)
		{
			socket.Connect(serverName, serverPort);
		}

		int ISocket.Send(byte[] buffer, int offset, int count, SocketFlags socketFlags)
		{
			return unprotected ? socket.Send(buffer, offset, count, socketFlags) : Send(buffer, offset, count, socketFlags);
		}

		int ISocket.Receive(byte[] buffer, int offset, int count, SocketFlags socketFlags)
		{
			return unprotected ? socket.Receive(buffer, offset, count, socketFlags) : Receive(buffer, offset, count, socketFlags);
		}

		ISocketFactory ISocket.Factory { get { return socket.Factory; } }
		int ISocket.Available { get { return socket.Available; } }
		bool ISocket.Connected { get { return socket.Connected; } }
		NetSocketInfo ISocket.Information { get { return socket.Information; } }
		EndPoint ISocket.LocalEndPoint { get { return socket.LocalEndPoint; } }
		EndPoint ISocket.RemoteEndPoint { get { return socket.RemoteEndPoint; } }
		SocketState ISocket.GetConnectionState() { return socket.GetConnectionState(); }
		bool ISocket.Poll(int microSeconds, SocketSelectMode mode) { return unprotected ? socket.Poll(microSeconds, mode) : Poll(microSeconds, mode); }
		IAsyncResult ISocket.BeginConnect(EndPoint remoteEP, AsyncCallback callback, object state) { return socket.BeginConnect(remoteEP, callback, state); }
		IAsyncResult ISocket.BeginConnect(string serverName, int serverPort, AsyncCallback callback, object state) { return socket.BeginConnect(serverName, serverPort, callback, state); }
		void ISocket.EndConnect(IAsyncResult asyncResult) { socket.EndConnect(asyncResult); }
		EndPoint ISocket.Listen(ISocket controlSocket) { return socket.Listen(controlSocket); }
		IAsyncResult ISocket.BeginListen(ISocket controlSocket, AsyncCallback callback, object state) { return socket.BeginListen(controlSocket, callback, state); }
		EndPoint ISocket.EndListen(IAsyncResult asyncResult) { return socket.EndListen(asyncResult); }
		ISocket ISocket.Accept() { return socket.Accept(); }
		IAsyncResult ISocket.BeginAccept(AsyncCallback callback, object state) { return socket.BeginAccept(callback, state); }
		ISocket ISocket.EndAccept(IAsyncResult asyncResult) { return socket.EndAccept(asyncResult); }
		IAsyncResult ISocket.BeginSend(byte[] buffer, int offset, int count, SocketFlags socketFlags, AsyncCallback callback, object state) { throw new NotSupportedException(); }
		int ISocket.EndSend(IAsyncResult asyncResult) { throw new NotSupportedException(); }
		IAsyncResult ISocket.BeginReceive(byte[] buffer, int offset, int count, SocketFlags socketFlags, AsyncCallback callback, object state) { throw new NotSupportedException(); }
		int ISocket.EndReceive(IAsyncResult asyncResult) { throw new NotSupportedException(); }
		void ISocket.Shutdown(SocketShutdown how) { socket.Shutdown(how); }
	}
}
