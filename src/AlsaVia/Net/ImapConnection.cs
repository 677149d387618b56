/*
 * Opens a socket through a factory, which falls back to NetProxy and is always wrapped with the
 * owner's logger, and then acts as the byte transport for the Imap owner. Reads go through
 * ReceiveData, which uses the TLS socket once StartTls has succeeded and the plain socket
 * otherwise, and which inflates data after InitializeCompression. ReadLine and ReadBytes share one
 * growing buffer, and bytes already buffered there are always used before more are taken from the
 * socket. Writes go through SendBytes, which deflates with a sync flush when compression is on,
 * and then through SendRaw. Every wait polls imap.CheckTimeouts so that the owner's timeout logic
 * can break out by throwing.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using AlsaVia;
using AlsaVia.IO.Compression.Internal;

namespace AlsaVia.Net
{
	internal class ImapConnection
	{
		private bool disposed;
		private ISocket socket;
		private EndPoint remoteEndPoint;
		/// <summary>
		/// Number of valid bytes at the start of buffer; each consumer moves the leftover bytes
		/// back to index 0 so that this count always starts at 0.
		/// </summary>
		private int bufferedCount;

		private const int BufferSize = 32768;
		/// <summary>
		/// Starts at 32768 bytes and is only ever replaced by a copy twice its size in ReadLine, so
		/// it grows to fit the longest line seen and never shrinks.
		/// </summary>
		private byte[] buffer;

		private Imap imap;

		private TlsSocket tlsSocket;
		/// <summary>
		/// Kept even before TLS starts, because StartTls passes this level and tlsDebugHandler to
		/// SetTlsDebug once the TLS socket exists.
		/// </summary>
		private TlsDebugLevel tlsDebugLevel = TlsDebugLevel.Detailed;
		private TlsDebugEventHandler tlsDebugHandler;

		// Repeater event handler
		private TlsDebugEventHandler tlsDebugRepeater;

		/// <summary>
		/// Both stay null until InitializeCompression; ReceiveData sets the decompressor back to
		/// null when it reports a status other than NeedsInput or NeedsOutput, and reads then
		/// continue uncompressed.
		/// </summary>
		private DeflateCompressorBase compressor;
		private DeflateDecompressorBase decompressor;

		/// <summary>
		/// Holds compressed bytes read from the socket before they go to the decompressor, while
		/// sendBuffer receives compressed output in 4096-byte chunks; both exist only after
		/// InitializeCompression.
		/// </summary>
		private byte[] receiveBuffer;
		private byte[] sendBuffer;

		public ImapConnection(Imap owner, ISocketFactory socketFactory, 
			string host, int port)
		{
			socketFactory = SocketFactoryHelper.WithLogger(socketFactory ?? new NetProxy(), owner.LogWriter);

			buffer = new byte[32768];

			imap = owner;

			ISocket iSocket = socketFactory.CreateSocket();

			// Set buffer sizes
			if (owner.Settings.UseLargeBuffers)
			{
				// The large buffer sizes, 0x40000 (262144 bytes) for sending and 0x400000 (4194304
				// bytes) for receiving, are applied only when the factory returned a ProxySocket;
				// other sockets keep their defaults.
				ProxySocket proxySocket = iSocket as ProxySocket;
				if (proxySocket != null)
				{
					proxySocket.SendBufferSize = 0x40000;
					proxySocket.ReceiveBufferSize = 0x400000;
				}
			}

			// Connecting asynchronously lets WaitForCompletion keep calling CheckTimeouts, so a
			// timeout can interrupt a connect that would otherwise block.
			IAsyncResult asyncResult = iSocket.BeginConnect(host, port, null, null);

			try
			{
				// Wait for connect to complete
				this.WaitForCompletion(asyncResult);

				// Finish connect (may throw exception)
				iSocket.EndConnect(asyncResult);

				remoteEndPoint = iSocket.RemoteEndPoint;
				socket = iSocket;
			}
			catch
			{
				// The socket field is assigned only after a successful EndConnect, so on failure
				// the new socket is closed here and no half-open connection is kept.
				iSocket.Close();
				throw;
			}

			imap.LogMessage(LogLevel.Info, "Info", "Connection succeeded.", new object[0]);
		}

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
		/// A second call returns early; when TLS is active only the TLS socket is closed here, and
		/// the plain socket otherwise.
		/// </summary>
		public void Close()
		{
			if (disposed)
				return;

			if (tlsSocket != null)
			{
				tlsSocket.Close();

				disposed = true;
				System.GC.SuppressFinalize(this);
			}
			else
			{
				socket.Close();
				disposed = true;
				System.GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// Always stores the handler and level so that a later StartTls can apply them. With a TLS
		/// socket it attaches the repeater once when the handler is non-null, only updates the
		/// level if the repeater is already attached, and detaches it and sets the level to None
		/// when the handler is null.
		/// </summary>
		public void SetTlsDebug(TlsDebugLevel level, TlsDebugEventHandler handler)
		{
			tlsDebugHandler = handler;
			tlsDebugLevel = level;

			if (tlsSocket == null)
				return;

			if (tlsDebugRepeater == null)
			{
				// Setting handler
				if (handler == null)
					return;

				tlsDebugRepeater = new TlsDebugEventHandler(OnTlsDebug);

				tlsSocket.DebugLevel = level;
				tlsSocket.Debug += tlsDebugRepeater;
			}
			else
			{
				// Handler already set
				if (handler != null)
				{
					// Repeater
					tlsSocket.DebugLevel = level;
					return;
				}

				tlsSocket.DebugLevel = TlsDebugLevel.None;
				tlsSocket.Debug -= tlsDebugRepeater;
				tlsDebugRepeater = null;
			}
		}

		private void OnTlsDebug(object sender, TlsDebugEventArgs e)
		{
			// Copying the field to a local before the null check means a concurrent
			// SetTlsDebug(null) cannot clear it between the check and the call.
			TlsDebugEventHandler tlsDebugEventHandler = tlsDebugHandler;
			if (tlsDebugEventHandler == null)
				return;

			tlsDebugEventHandler(imap, e);
			return;
		}

		public void StartTls(TlsParameters parameters)
		{
			imap.LogMessage(LogLevel.Info, "Info", "Upgrading connection to TLS/SSL.", new object[0]);

			// The TLS socket wraps the already connected plain socket and is assigned before
			// Negotiate, so the SetTlsDebug call below can hook debug events for the handshake.
			tlsSocket = new TlsSocket(this.socket);
			SetTlsDebug(tlsDebugLevel, tlsDebugHandler);

			tlsSocket.Parameters = parameters;
			tlsSocket.Timeout = imap.Timeout;
			
			IVerboseLogger iverboseLogger = imap.LogWriter;
			if (iverboseLogger != null)
			{
				tlsSocket.LogWriter = new PrefixedVerboseLogger(iverboseLogger, imap.GetType(), 
					imap.CommandCount, null);
			}

			try
			{
				tlsSocket.Negotiate();
			}
			catch
			{
				// Resetting the field to null makes HasPendingData, ReceiveData and SendRaw stop
				// choosing the failed TLS socket.
				tlsSocket.Close();
				tlsSocket = null;

				throw;
			}

			imap.LogMessage(LogLevel.Info, "Info", "Connection upgraded to TLS/SSL.", new object[0]);
		}

		/// <summary>
		/// Sleeps 1 ms per check; an exception thrown from CheckTimeouts is the only way out other
		/// than completion.
		/// </summary>
		private void WaitForCompletion(IAsyncResult asyncResult)
		{
			while (!asyncResult.IsCompleted)
			{
				imap.CheckTimeouts();
				Thread.Sleep(1);
			}
		}

		/// <summary>
		/// Buffered bytes count as pending without looking at the socket; otherwise the active
		/// socket is polled for readability for up to microSeconds.
		/// </summary>
		internal bool HasPendingData(int microSeconds)
		{
			if (bufferedCount > 0)
				return true;

			if (tlsSocket != null)
			{
				return tlsSocket.Poll(microSeconds, SocketSelectMode.SelectRead);
			}

			return this.socket.Poll(microSeconds, SocketSelectMode.SelectRead);
		}

		/// <summary>
		/// Appends after the bytes already buffered, so the caller must make sure that free space
		/// remains, as ReadLine does by growing the buffer.
		/// </summary>
		public int ReadIntoBuffer()
		{
			int received = ReceiveData(buffer, bufferedCount, buffer.Length - bufferedCount);
			bufferedCount += received;

			return received;
		}

		/// <summary>
		/// Returns one line without its CRLF and keeps the bytes after it. For example, with "A1
		/// OK\r\nX" buffered, FindLineEnd gives 7, five bytes are decoded to "A1 OK", bufferedCount
		/// drops from 8 to 1 and "X" moves to index 0. bytesRead counts only the bytes received
		/// from the socket during this call.
		/// </summary>
		public string ReadLine(out int bytesRead)
		{
			bytesRead = 0;

			// Check buffer
			int lineEnd = FindLineEnd(buffer, 0, bufferedCount);
			while (lineEnd < 0)
			{
				bytesRead += ReadIntoBuffer();

				// Check buffer again
				lineEnd = FindLineEnd(buffer, 0, bufferedCount);
				if (lineEnd >= 0)
				{
					break;
				}

				// A full buffer without a CRLF is doubled, from 32768 to 65536 bytes for example,
				// so that the next ReadIntoBuffer has room.
				if (bufferedCount >= buffer.Length)
				{
					// Increase buffer size
					byte[] larger = new byte[buffer.Length * 2];
					buffer.CopyTo(larger, 0);

					buffer = larger;
				}
			}

			string result = imap.Encoding.GetString(buffer, 0, lineEnd - 2);
			bufferedCount -= lineEnd;
			Array.Copy(buffer, lineEnd, buffer, 0, bufferedCount);

			return result;
		}

		/// <summary>
		/// Serves buffered bytes first and may return fewer than count; the socket is read only
		/// when the buffer is empty, so bytes left behind by ReadLine are delivered in order.
		/// </summary>
		public int ReadBytes(byte[] destination, int offset, int count)
		{
			int copied = Math.Min(count, bufferedCount);
			if (copied > 0)
			{
				Array.Copy(buffer, 0, destination, offset, copied);
				bufferedCount -= copied;
				Array.Copy(buffer, copied, buffer, 0, bufferedCount);

				return copied;
			}

			// There is not anything in tempbuf
			return ReceiveData(destination, offset, count);
		}

		/// <summary>
		/// Returns a positive count or throws ImapException with ConnectionClosed when a receive
		/// yields 0 bytes.
		/// </summary>
		private int ReceiveData(byte[] destination, int offset, int count)
		{
			int received;
			while (true)
			{
				// Wait for data unless decompressed output is already available
				if (decompressor == null || decompressor.Status != CompressorCodecStatus.NeedsOutput)
				{
					while (!HasPendingData(1000000))
					{
						imap.CheckTimeouts();
					}
				}

				if (decompressor == null)
				{
					if (tlsSocket != null)
					{
						received = tlsSocket.Receive(destination, offset, count, SocketFlags.None);
					}
					else
					{
						received = socket.Receive(destination, offset, count, SocketFlags.None);
					}

					if (received > 0)
					{
						imap.LogBytes(LogLevel.Trace, "Info", "Received data: ", destination, offset, received);
					}
					break;
				}

				// Feeds compressed chunks until the decompressor can produce output or the socket
				// returns 0 bytes, in which case the status stays NeedsInput and the switch below
				// turns the result into 0.
				if (decompressor.Status == CompressorCodecStatus.NeedsInput)
				{
					// Get input and process it
					while (true)
					{
						if (tlsSocket == null)
						{
							received = socket.Receive(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None);
						}
						else
						{
							received = tlsSocket.Receive(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None);
						}

						if (received == 0)
						{
							break;
						}

						decompressor.SetInput(receiveBuffer, 0, received, CompressorFlushMode.NoFlush);

						// There may be no (enough) output
						if (decompressor.Status != CompressorCodecStatus.NeedsInput)
						{
							break;
						}

						imap.CheckTimeouts();
					}
				}

				switch (decompressor.Status)
				{
				case CompressorCodecStatus.NeedsInput:
					received = 0;
					break;

				case CompressorCodecStatus.NeedsOutput:
					received = decompressor.FetchOutput(destination, offset, count);
					break;

				// Any other status drops decompression and restarts the loop, which then reads
				// directly from the socket.
				default:
					decompressor.Reset();
					decompressor = null;
					continue;
				}
				break;
			}

			if (received != 0)
				return received;

			imap.LogMessage(LogLevel.Info, "Info", 
				"Connection closed by the server.", new object[0]);

			throw new ImapException(ErrorMessages.ConnectionClosedByServer, 
				ImapExceptionStatus.ConnectionClosed);
		}

		/// <summary>
		/// After this call every send is deflated and every receive is inflated.
		/// </summary>
		public void InitializeCompression()
		{
			compressor = new DeflateCompressorBase(false, 6, 0);
			decompressor = new DeflateDecompressorBase(false);

			receiveBuffer = new byte[49152];
			sendBuffer = new byte[4096];
		}

		public void SendBytes(byte[] data, int offset, int count)
		{
			if (this.compressor == null)
			{
				SendRaw(data, offset, count);
				return;
			}

			// SyncFlush makes the compressor emit all output for this data now, so the server
			// receives the whole command without waiting for more input.
			compressor.SetInput(data, offset, count, CompressorFlushMode.SyncFlush);

			// Drains the compressed output in sendBuffer-sized chunks until the compressor no
			// longer reports NeedsOutput.
			while (compressor.Status == CompressorCodecStatus.NeedsOutput)
			{
				int compressed = compressor.FetchOutput(sendBuffer, 0, sendBuffer.Length);

				SendRaw(sendBuffer, 0, compressed);
			}
		}

		/// <summary>
		/// Loops because a Send call may accept fewer bytes than requested; each accepted chunk is
		/// logged at Trace level.
		/// </summary>
		private void SendRaw(byte[] data, int offset, int count)
		{
			while (count > 0)
			{
				int sent;
				if (tlsSocket != null)
				{
					sent = tlsSocket.Send(data, offset, count, SocketFlags.None);
				}
				else
				{
					sent = socket.Send(data, offset, count, SocketFlags.None);
				}

				imap.LogBytes(LogLevel.Trace, "Info", "Sent data: ", data, offset, sent);

				offset += sent;
				count -= sent;
			}
		}

		/// <summary>
		/// Returns the index just past the LF of the first CRLF, so that the result minus 2 is the
		/// line length, or -1 if there is none. The scan starts at offset+1 so that data[i-1] stays
		/// in range, and a lone LF does not end a line. For example, "OK\r\n" matches at i=3 and
		/// returns 4.
		/// </summary>
		private static int FindLineEnd(byte[] data, int offset, int count)
		{
			int end = offset + count;

			for (int i = offset + 1; i < end; i++)
			{
				if (data[i] == '\n' && data[i - 1] == '\r')
				{
					return i + 1;
				}
			}

			return -1;
		}
	}
}
