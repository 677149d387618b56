/*
 * Wraps one TCP connection for the IMAP client: the constructor connects, StartTls can later layer
 * a TlsSocket over it, and CreateDecoder can switch both directions to base64 transformation.
 * Incoming bytes pass through PhysicalReceive, which waits in one-second polls and calls the
 * owner's QueryObserver between them. ReceiveResponse cuts CRLF-terminated lines out of an
 * internal buffer, and Receive drains what that buffer still holds before it reads the network
 * again. Outgoing bytes pass through Send and PhysicalSend, and every path uses the TLS socket
 * whenever one exists.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace AlsaVia.Net
{
	internal class ImapSocket
	{
		public ISocket Socket
		{
			get
			{
				return socket;
			}
		}
		public EndPoint LocalEndPoint
		{
			get
			{
				return socket.LocalEndPoint;
			}
		}
		public EndPoint RemoteEndPoint
		{
			get
			{
				return remoteEndPoint;
			}
		}
		public TlsSocket SecureSocket
		{
			get
			{
				return tlsSocket;
			}
		}
		/// <summary>
		/// The connect runs asynchronously while GoPendingState waits on it in 1 ms steps, letting
		/// the owner's observer run. On any failure the new socket is closed and the exception is
		/// rethrown, so no half-open socket is kept.
		/// </summary>
		public ImapSocket(Imap owner, ISocketFactory factory, string host, int port)
		{
			factory = ImapUtil.WrapSocketFactory(factory, owner.Logger);
			this.owner = owner;
			ISocket s = factory.CreateSocket();
			IAsyncResult result = s.BeginConnect(host, port, null, null);
			try
			{
				GoPendingState(result);
				s.EndConnect(result);
				this.remoteEndPoint = s.RemoteEndPoint;
				this.socket = s;
			}
			catch
			{
				s.Close();
				throw;
			}
			this.owner.LogPrintLine(LogLevel.Info, "Info", "Connection succeeded.");
		}
		/// <summary>
		/// Repeated calls do nothing, and when TLS is active only the TLS socket is closed.
		/// </summary>
		public void Close()
		{
			if(isDisposed == true)
			{
				return;
			}
			if(tlsSocket != null)
			{
				tlsSocket.Close();
				isDisposed = true;
				GC.SuppressFinalize(this);
				return;
			}
			socket.Close();
			isDisposed = true;
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// The handler and level are always stored so that StartTls can apply them later. With a
		/// TLS socket present, the internal handler is subscribed only once and the level is
		/// updated while a handler is set. Passing null resets the level to None and unsubscribes.
		/// </summary>
		public void SetDebug(TlsDebugLevel debugLevel, TlsDebugEventHandler handler)
		{
			trialDelegate = handler;
			debugLevel_ = debugLevel;
			if(tlsSocket == null)
			{
				return;
			}
			if(eventHandler == null)
			{
				if(handler == null)
				{
					return;
				}
				eventHandler = new TlsDebugEventHandler(InvokeDebugEvent);
				tlsSocket.DebugLevel = debugLevel;
				tlsSocket.Debug += eventHandler;
				return;
			}
			if(handler != null)
			{
				tlsSocket.DebugLevel = debugLevel;
				return;
			}
			tlsSocket.DebugLevel = TlsDebugLevel.None;
			tlsSocket.Debug -= eventHandler;
			eventHandler = null;
		}
		/// <summary>
		/// Copies the stored handler into a local once, then raises it with the owner, not the TLS
		/// socket, as sender.
		/// </summary>
		void InvokeDebugEvent(object sender, TlsDebugEventArgs args)
		{
			TlsDebugEventHandler handler = trialDelegate;
			if(handler == null)
			{
				return;
			}
			handler(owner, args);
		}
		public void StartTls(TlsParameters tlsParameters)
		{
			owner.LogPrintLine(LogLevel.Info, "Info", "Upgrading connection to TLS/SSL.");
			tlsSocket = new TlsSocket(socket);
			SetDebug(this.debugLevel_, this.trialDelegate);
			tlsSocket.Parameters = tlsParameters;
			tlsSocket.Timeout = owner.Timeout;
			ILogger parentLogger = owner.Logger;
			if(parentLogger != null)
			{
				tlsSocket.Logger = new CommunicatorLogger(parentLogger, owner.GetType(), owner.loggerName, null);
			}
			try
			{
				tlsSocket.Negotiate();
			}
			catch
			{
				// Dropping the failed TLS socket makes later Poll, Send and receive calls use the
				// plain socket again.
				tlsSocket.Close();
				tlsSocket = null;
				throw;
			}
			owner.LogPrintLine(LogLevel.Info, "Info", "Connection upgraded to TLS/SSL.");
		}
		void GoPendingState(IAsyncResult result)
		{
			while(!result.IsCompleted)
			{
				owner.QueryObserver();
				System.Threading.Thread.Sleep(1);
			}
		}
		internal bool Poll(int microSeconds)
		{
			ISocket s = socket;
			if(tlsSocket != null)
			{
				s = tlsSocket;
			}
			return (s.Poll(microSeconds, SocketSelectMode.SelectRead));
		}
		/// <summary>
		/// Returns one line without its CRLF and keeps the bytes after it for the next call; len
		/// counts the bytes read from the network during this call, not the line length. Example:
		/// with 8 bytes A1 OK CR LF X pending, FindRNIndex returns 7, the result is A1 OK, and the
		/// single byte X moves to the front. When the buffer fills without a CRLF, it doubles, from
		/// 32768 to 65536.
		/// </summary>
		public string ReceiveResponse(out int len)
		{
			len = 0;
			int n = FindRNIndex(buffer, 0, pendingLength);
			int r;
			byte[] bigger;
			while(n < 0)
			{
				r = PhysicalReceive(buffer, pendingLength, buffer.Length - pendingLength);
				pendingLength += r;
				len += r;
				n = FindRNIndex(buffer, 0, pendingLength);
				if(n >= 0)
				{
					break;
				}
				if(pendingLength >= buffer.Length)
				{
					bigger = new byte[buffer.Length * 2];
					buffer.CopyTo(bigger, 0);
					buffer = bigger;
				}
			}
			string resp = owner.Encoding.GetString(buffer, 0, n - 2);
			pendingLength -= n;
			Array.Copy(buffer, n, buffer, 0, pendingLength);
			return resp;
		}
		public int Receive(byte[] buffer, int offset, int count)
		{
			// Bytes left over from ReceiveResponse are delivered before any new network read, and
			// at most the pending amount is returned even if count is larger.
			int fromBuf = Math.Min(count, pendingLength);
			if(fromBuf > 0)
			{
				Array.Copy(this.buffer, 0, buffer, offset, fromBuf);
				pendingLength -= fromBuf;
				Array.Copy(this.buffer, fromBuf, this.buffer, 0, pendingLength);
				return fromBuf;
			}
			return PhysicalReceive(buffer, offset, count);
		}
		public void CreateDecoder()
		{
			decoder = new IMAPFromBase64();
			encoder = new IMAPToBase64();
			receiveBuffer = new byte[49152];
			smallBuffer = new byte[4096];
		}
		int PhysicalReceive(byte[] buffer, int offset, int count)
		{
			bool ready;
			int len;
			for(;;)
			{
				// Polling is skipped when the decoder already holds decoded bytes, since no
				// network read is needed.
				if(this.decoder == null || this.decoder.State != TransformState.DataAvailable)
				{
					for(;;)
					{
						ready = Poll(1000000);
						if(ready)
						{
							break;
						}
						owner.QueryObserver();
					}
				}
				if(this.decoder == null)
				{
					if(tlsSocket != null)
					{
						len = tlsSocket.Receive(buffer, offset, count, SocketFlags.None);
					}
					else
					{
						len = socket.Receive(buffer, offset, count, SocketFlags.None);
					}
					if(len > 0)
					{
						owner.LogPrintLine(LogLevel.Debug, "Info", "Received data: ", buffer, offset, len);
					}
					break;
				}
				// In the neutral state, the decoder is fed raw reads of up to 49152 bytes until
				// its state changes. A zero-length read leaves it neutral and ends in the
				// connection-closed exception.
				if(this.decoder.State == TransformState.Neutral)
				{
					for(;;)
					{
						if(tlsSocket != null)
						{
							len = tlsSocket.Receive(this.receiveBuffer, 0, this.receiveBuffer.Length, SocketFlags.None);
						}
						else
						{
							len = socket.Receive(this.receiveBuffer, 0, this.receiveBuffer.Length, SocketFlags.None);
						}
						if(len == 0)
						{
							break;
						}
						this.decoder.TransformData(this.receiveBuffer, 0, len, TransformMode.Partial);
						if(this.decoder.State != TransformState.Neutral)
						{
							break;
						}
						owner.QueryObserver();
					}
				}
				if(this.decoder.State == TransformState.DataAvailable)
				{
					len = this.decoder.Read(buffer, offset, count);
					break;
				}
				if(this.decoder.State == TransformState.Neutral)
				{
					len = 0;
					break;
				}
				// Any state other than data available or neutral discards the decoder, and the
				// loop repeats as a plain receive.
				this.decoder.Reset();
				this.decoder = null;
			}
			// A zero result, raw or decoded, means the peer closed the connection and becomes an
			// ImapException with ConnectionClosed status.
			if(len == 0)
			{
				owner.LogPrintLine(LogLevel.Info, "Info", "Connection closed.");
				throw new ImapException(ImapMessages.CONNECTION_CLOSED, ImapExceptionStatus.ConnectionClosed);
			}
			return len;
		}
		public void Send(byte[] buffer, int offset, int count)
		{
			if (encoder == null)
			{
				PhysicalSend(buffer, offset, count);
				return;
			}
			// The whole block is encoded in flush mode, then written out in chunks of up to 4096
			// bytes read from the encoder.
			encoder.TransformData(buffer, offset, count, TransformMode.Flush);
			while (encoder.State == TransformState.DataAvailable)
			{
				int len = encoder.Read(smallBuffer, 0, smallBuffer.Length);
				PhysicalSend(smallBuffer, 0, len);
			}
		}
		void PhysicalSend(byte[] buffer, int offset, int count)
		{
			// A single send may accept fewer bytes than requested, so the loop advances offset
			// until count reaches zero.
			while (count > 0)
			{
				int sent;
				if (this.tlsSocket != null)
				{
					sent = this.tlsSocket.Send(buffer, offset, count, SocketFlags.None);
				}
				else
				{
					sent = this.socket.Send(buffer, offset, count, SocketFlags.None);
				}
				this.owner.LogPrintLine(LogLevel.Debug, "Info", "Sent data: ", buffer, offset, sent);
				offset += sent;
				count -= sent;
			}
		}
		/// <summary>
		/// Returns the index just past the first CR LF pair in the range, or -1 if there is none.
		/// The scan starts at start+1 because each LF is checked against the byte before it.
		/// </summary>
		static int FindRNIndex(byte[] buffer, int start, int count)
		{
			int end = start + count;
			for(int i = start + 1; i < end; i++)
			{
				if(buffer[i] == 0x0A && buffer[i - 1] == 0x0D)
				{
					return i + 1;
				}
			}
			return -1;
		}
		const int BIG_BUFFER_SIZE = 32768;
		bool isDisposed;
		ISocket socket;
		EndPoint remoteEndPoint;
		int pendingLength;
		Imap owner;
		TlsSocket tlsSocket;
		TlsDebugEventHandler eventHandler;
		TlsDebugEventHandler trialDelegate;
		IMAPFromBase64 decoder;
		IMAPToBase64 encoder;
		byte[] receiveBuffer;
		byte[] buffer = new byte[32768];
		byte[] smallBuffer;
		TlsDebugLevel debugLevel_ = TlsDebugLevel.Info;
	}
}
