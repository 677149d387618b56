/*
 * Holds one connection to the server, first over a plain socket and, after UpgradeToTls succeeds,
 * over a TlsSocket that every later send, receive, poll and close goes through. Connecting polls
 * the pending connect so the Smtp object can abort it or time it out. ReadResponse can resume:
 * readState, responseText, lineEnd, terminator and pending survive between calls. So a call that
 * runs out of available data returns null, and the next call continues the same reply in the one
 * reused SmtpResponse.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace AlsaVia.Net
{
	internal class SmtpConnection
	{
		/// <summary>
		/// Caps the decoded text held in pending. Receiving only happens while pending has no CRLF,
		/// so this bounds how long one unterminated line can grow.
		/// </summary>
		private const int MaxResponseLength = 65536;
		private const int BufferSize = 4096;
		private bool closed;
		private ISocket socket;
		private EndPoint remoteEndPoint;
		private readonly byte[] receiveBuffer = new byte[4096];
		private string responseText;
		private Smtp smtp;
		private TlsSocket tlsSocket;
		private int lineEnd;
		private string terminator;
		/// <summary>
		/// 0 waits for a new reply, 1 means its first line was just read, and 2 means a multi-line
		/// reply is waiting for its last line.
		/// </summary>
		private int readState;
		/// <summary>
		/// Decoded text received but not yet split into lines; it can already hold the start of the
		/// next reply.
		/// </summary>
		private string pending = "";
		private SmtpResponse response = new SmtpResponse();
		private TlsDebugEventHandler debugHandler;
		private TlsDebugLevel debugLevel = TlsDebugLevel.Important;
		private TlsDebugEventHandler debugForwarder;
		public ISocket Socket
		{
			get
			{
				return this.socket;
			}
		}
		public EndPoint LocalEndPoint
		{
			get
			{
				return this.socket.LocalEndPoint;
			}
		}
		public EndPoint RemoteEndPoint
		{
			get
			{
				return this.remoteEndPoint;
			}
		}
		public TlsSocket SecureSocket
		{
			get
			{
				return this.tlsSocket;
			}
		}
		public SmtpConnection(Smtp smtp, ISocketFactory socketFactory, string host, int port)
		{
			// Wraps the factory so the sockets it creates log through the Smtp object's log
			// writer.
			socketFactory = SocketLogging.AttachLogWriter(socketFactory, smtp.LogWriter);
			this.smtp = smtp;
			ISocket iSocket = socketFactory.CreateSocket();
			// Connects asynchronously and polls, so smtp.CheckAbortOrTimeout runs between checks while the
			// connect is pending.
			IAsyncResult iAsyncResult = iSocket.BeginConnect(host, port, null, null);
			try
			{
				this.WaitForCompletion(iAsyncResult);
				iSocket.EndConnect(iAsyncResult);
				this.remoteEndPoint = iSocket.RemoteEndPoint;
				this.socket = iSocket;
			}
			catch
			{
				// Closing here keeps a failed or aborted connect from leaving the socket open; the
				// socket field stays unset.
				iSocket.Close();
				throw;
			}
			this.smtp.WriteLog(LogLevel.Info, "Info", "Connection succeeded.", new object[0]);
		}
		public void Close()
		{
			if (this.closed)
			{
				return;
			}
			if (this.tlsSocket != null)
			{
				this.tlsSocket.Close();
				this.closed = true;
				GC.SuppressFinalize(this);
				return;
			}
			this.socket.Close();
			this.closed = true;
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Saves the handler and level so UpgradeToTls can reapply them. With TLS, the forwarder is
		/// subscribed when a handler first arrives, and later calls only change the level. Once
		/// subscribed, a null handler unsubscribes it and sets the level to None.
		/// </summary>
		public void SetDebug(TlsDebugLevel level, TlsDebugEventHandler handler)
		{
			this.debugHandler = handler;
			this.debugLevel = level;
			if (this.tlsSocket == null)
			{
				return;
			}
			if (this.debugForwarder == null)
			{
				if (handler == null)
				{
					return;
				}
				this.debugForwarder = new TlsDebugEventHandler(this.OnTlsDebug);
				this.tlsSocket.DebugLevel = level;
				this.tlsSocket.Debug += this.debugForwarder;
				return;
			}
			else
			{
				if (handler != null)
				{
					this.tlsSocket.DebugLevel = level;
					return;
				}
				this.tlsSocket.DebugLevel = TlsDebugLevel.None;
				this.tlsSocket.Debug -= this.debugForwarder;
				this.debugForwarder = null;
				return;
			}
		}
		private void OnTlsDebug(object sender, TlsDebugEventArgs e)
		{
			// Read once into a local, so the handler checked is the one called even if SetDebug
			// changes it meanwhile. The Smtp object is passed as the sender.
			TlsDebugEventHandler tlsDebugEventHandler = this.debugHandler;
			if (tlsDebugEventHandler == null)
			{
				return;
			}
			tlsDebugEventHandler(this.smtp, e);
		}
		public void UpgradeToTls(TlsParameters parameters)
		{
			this.smtp.WriteLog(LogLevel.Info, "Info", "Upgrading connection to TLS/SSL.", new object[0]);
			this.tlsSocket = new TlsSocket(this.socket);
			this.SetDebug(this.debugLevel, this.debugHandler);
			this.tlsSocket.Parameters = parameters;
			this.tlsSocket.Timeout = this.smtp.Timeout;
			IVerboseLogger logWriter = this.smtp.LogWriter;
			if (logWriter != null)
			{
				this.tlsSocket.LogWriter = new PrefixedLogger(logWriter, this.smtp.GetType(), this.smtp.ObjectId, null);
			}
			try
			{
				this.tlsSocket.Negotiate();
			}
			catch
			{
				// Clearing the field keeps Send, Receive and Close from using the failed TLS
				// socket.
				this.tlsSocket.Close();
				this.tlsSocket = null;
				throw;
			}
			this.smtp.WriteLog(LogLevel.Info, "Info", "Connection upgraded to TLS/SSL.", new object[0]);
		}
		private void WaitForCompletion(IAsyncResult asyncResult)
		{
			// Leaves the loop only on completion or when CheckAbortOrTimeout throws.
			while (!asyncResult.IsCompleted)
			{
				this.smtp.CheckAbortOrTimeout();
				Thread.Sleep(1);
			}
		}
		public void Send(byte[] data, int offset, int count)
		{
			// Send may take fewer bytes than offered, so the remainder is retried until count
			// reaches zero.
			while (count > 0)
			{
				int sent;
				if (this.tlsSocket != null)
				{
					sent = this.tlsSocket.Send(data, offset, count, SocketFlags.None);
				}
				else
				{
					sent = this.socket.Send(data, offset, count, SocketFlags.None);
				}
				this.smtp.WriteLogData(LogLevel.Verbose, "Info", "Sent data: ", data, offset, count);
				offset += sent;
				count -= sent;
			}
		}
		private int Receive()
		{
			int received;
			if (this.tlsSocket != null)
			{
				received = this.tlsSocket.Receive(this.receiveBuffer, 0, this.receiveBuffer.Length, SocketFlags.None);
			}
			else
			{
				received = this.socket.Receive(this.receiveBuffer, 0, this.receiveBuffer.Length, SocketFlags.None);
			}
			if (received == 0)
			{
				this.smtp.WriteLog(LogLevel.Info, "Info", "Connection closed.", new object[0]);
				throw new SmtpException("The server has closed the connection.", SmtpExceptionStatus.ConnectionClosed);
			}
			this.smtp.WriteLogData(LogLevel.Verbose, "Info", "Received data: ", this.receiveBuffer, 0, received);
			return received;
		}
		private bool IsDataAvailable()
		{
			if (this.tlsSocket != null)
			{
				return this.tlsSocket.Poll(1000, SocketSelectMode.SelectRead);
			}
			return this.socket.Poll(1000, SocketSelectMode.SelectRead);
		}
		/// <summary>
		/// Appends the next complete line plus CRLF to text, raising OnResponseLineRead with it,
		/// and returns true. Returns false when no full line is buffered and nothing is waiting. A
		/// reply's first line moves readState from 0 to 1.
		/// </summary>
		private bool ReadLine(ref string text)
		{
			while (true)
			{
				if (this.pending.Length > 0)
				{
					int newline = this.pending.IndexOf("\r\n");
					if (newline >= 0)
					{
						string line = this.pending.Substring(0, newline);
						this.smtp.OnResponseLineRead(line);
						text = text + line + "\r\n";
						this.pending = this.pending.Substring(newline + 2);
						if (this.readState == 0)
						{
							this.readState = 1;
						}
						return true;
					}
				}
				if (!this.IsDataAvailable())
				{
					return false;
				}
				int received = this.Receive();
				this.pending += this.smtp.Encoding.GetString(this.receiveBuffer, 0, received);
				if (this.pending.Length > MaxResponseLength)
				{
					throw new SmtpException("SMTP response is too long.", SmtpExceptionStatus.ServerProtocolViolation);
				}
			}
		}
		public SmtpResponse ReadResponse()
		{
			if (this.readState == 0)
			{
				this.responseText = "";
				this.lineEnd = 0;
				this.terminator = null;
				this.response.Reset();
			}
			while (this.ReadLine(ref this.responseText))
			{
				if (this.readState == 1)
				{
					// The code takes three characters and the fourth must be a space or a dash, so
					// the first CRLF must be at index 4 or later.
					this.lineEnd = this.responseText.IndexOf("\r\n");
					if (this.lineEnd < 4)
					{
						throw new SmtpException("Invalid SMTP response.", SmtpExceptionStatus.ServerProtocolViolation);
					}
					this.response.SetFirstLine(this.responseText, this.lineEnd);
					char c = this.responseText[3];
					if (c == ' ')
					{
						this.readState = 0;
						return this.response;
					}
					if (c != '-')
					{
						throw new SmtpException("Invalid SMTP response.", SmtpExceptionStatus.ServerProtocolViolation);
					}
					// Searching from lineEnd lets the first line's own CRLF match. For text
					// "250-a", CRLF, "250 b", CRLF, the terminator is found at index 5, and the
					// last line starts at 7.
					this.terminator = "\r\n" + this.response.Code + " ";
					this.readState = 2;
				}
				if (this.readState == 2)
				{
					int terminatorIndex = this.responseText.IndexOf(this.terminator, this.lineEnd);
					if (terminatorIndex >= 0)
					{
						this.readState = 0;
						this.response.SetLastLine(this.responseText, terminatorIndex + 2);
						return this.response;
					}
				}
			}
			// No more data is available for now; the state is kept so the next call resumes this
			// reply.
			return null;
		}
	}
}
