/*
 * Abstract socket contract covering state queries, synchronous calls, and Begin/End asynchronous
 * pairs for connecting, listening, accepting, sending and receiving. Each Begin method returns an
 * IAsyncResult, which is passed to the matching End method to obtain the result. Listen and
 * BeginListen take a second ISocket as a control socket and produce an EndPoint. Factory exposes
 * an ISocketFactory, whose CreateSocket returns new ISocket instances.
 */
using System;
using System.Net;
using System.Net.Sockets;
namespace AlsaVia.Net
{
	public interface ISocket
	{
		ISocketFactory Factory
		{
			get;
		}
		int Timeout
		{
			get;
			set;
		}
		int Available
		{
			get;
		}
		bool Connected
		{
			get;
		}
		NetSocketInfo Information
		{
			get;
		}
		EndPoint LocalEndPoint
		{
			get;
		}
		EndPoint RemoteEndPoint
		{
			get;
		}
		SocketState GetConnectionState();
		/// <summary>
		/// Takes a wait time in microseconds and a SocketSelectMode, whose only member is
		/// SelectRead.
		/// </summary>
		bool Poll(int microSeconds, SocketSelectMode mode);
		void Connect(EndPoint remoteEP);
		void Connect(string serverName, int serverPort);
		IAsyncResult BeginConnect(EndPoint remoteEP, AsyncCallback callback, object state);
		IAsyncResult BeginConnect(string serverName, int serverPort, AsyncCallback callback, object state);
		void EndConnect(IAsyncResult asyncResult);
		EndPoint Listen(ISocket controlSocket);
		IAsyncResult BeginListen(ISocket controlSocket, AsyncCallback callback, object state);
		EndPoint EndListen(IAsyncResult asyncResult);
		ISocket Accept();
		IAsyncResult BeginAccept(AsyncCallback callback, object state);
		ISocket EndAccept(IAsyncResult asyncResult);
		int Send(byte[] buffer, int offset, int count, SocketFlags socketFlags);
		IAsyncResult BeginSend(byte[] buffer, int offset, int count, SocketFlags socketFlags, AsyncCallback callback, object state);
		int EndSend(IAsyncResult asyncResult);
		int Receive(byte[] buffer, int offset, int count, SocketFlags socketFlags);
		IAsyncResult BeginReceive(byte[] buffer, int offset, int count, SocketFlags socketFlags, AsyncCallback callback, object state);
		int EndReceive(IAsyncResult asyncResult);
		void Shutdown(SocketShutdown how);
		void Close();
	}
}
