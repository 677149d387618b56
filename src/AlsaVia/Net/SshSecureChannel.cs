using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using ByteBuffer = global::FileSystem.ByteBuffer;

namespace AlsaVia.Net
{
	/// <summary>
	/// One channel of an SshSession: a session (command, shell, subsystem) or a TCP/IP tunnel.
	/// Data is sent within the server's window and received into a buffer whose space is given
	/// back to the server as it is read.
	/// </summary>
	public class SshSecureChannel
	{
		internal const int DefaultWindowSize = 131072;
		internal const int DefaultPacketSize = 32768;

		private const int DataMessage = 94, ExtendedDataMessage = 95, EofMessage = 96, CloseMessage = 97, RequestMessage = 98, WindowAdjustMessage = 93;

		private readonly object sync = new object();
		private readonly SshSession session;
		private readonly ClientConnection connection;
		private readonly SshSecureChannelType type;
		private readonly int windowSize, maxPacketSize;
		private readonly Queue<byte[]> received = new Queue<byte[]>();
		private readonly Queue<ClientConnection.Reply> requestReplies = new Queue<ClientConnection.Reply>();
		private int receivedOffset, available, consumed;
		private uint remoteId, remoteMaxPacket;
		private long remoteWindow;
		private bool eofReceived, eofSent, closeSent, closed;
		private volatile SshSecureChannelState state;
		private volatile SshSecureChannelExitStatus exitStatus;
		private int terminalWidth, terminalHeight;

		internal readonly ClientConnection.Reply OpenReply = new ClientConnection.Reply();

		internal SshSecureChannel(SshSession session, ClientConnection connection, SshSecureChannelType type, int windowSize, int maxPacketSize)
		{
			this.session = session;
			this.connection = connection;
			this.type = type;
			this.windowSize = windowSize;
			this.maxPacketSize = Math.Min(windowSize, maxPacketSize);
		}

		public event EventHandler<SshExtendedDataReceivedEventArgs> ExtendedDataReceived;

		internal uint LocalId { get; set; }
		internal int WindowSize { get { return windowSize; } }
		internal int MaxPacketSize { get { return maxPacketSize; } }

		public SshSecureChannelType Type { get { return type; } }
		public SshSecureChannelState State { get { return state; } }
		public SshSecureChannelExtendedDataMode ExtendedDataMode { get; set; }
		public SshSecureChannelExitStatus ExitStatus { get { return exitStatus; } }
		public int TerminalWidth { get { return terminalWidth; } }
		public int TerminalHeight { get { return terminalHeight; } }

		public int Available
		{
			get { lock (sync) return available; }
		}

		public int GetAvailable()
		{
			return Available;
		}

		#region Requests

		public void RequestPseudoTerminal(string terminalType, int columns, int rows)
		{
			Request("pty-req", b =>
			{
				b.WriteString(terminalType);
				b.WriteUInt32((uint)columns);
				b.WriteUInt32((uint)rows);
				b.WriteUInt32(0);
				b.WriteUInt32(0);
				b.WriteSizedBytes(new byte[] { 0 }); // no terminal modes (TTY_OP_END)
			});
			terminalWidth = columns;
			terminalHeight = rows;
		}

		public void RequestShell()
		{
			Request("shell", b => { });
		}

		public void RequestExec(string command)
		{
			if (command == null)
				throw new ArgumentNullException("command");
			Request("exec", b => WriteText(b, command));
		}

		public void RequestSubsystem(string subsystem)
		{
			if (subsystem == null)
				throw new ArgumentNullException("subsystem");
			Request("subsystem", b => b.WriteString(subsystem));
		}

		/// <summary>Tells the server the terminal's new size ("window-change", no reply).</summary>
		public void SetTerminalSize(int columns, int rows)
		{
			connection.Send(RequestMessage, b =>
			{
				b.WriteUInt32(remoteId);
				b.WriteString("window-change");
				b.WriteBool(false);
				b.WriteUInt32((uint)columns);
				b.WriteUInt32((uint)rows);
				b.WriteUInt32(0);
				b.WriteUInt32(0);
			});
			terminalWidth = columns;
			terminalHeight = rows;
		}

		public void SendBreak(int breakLength)
		{
			connection.Send(RequestMessage, b =>
			{
				b.WriteUInt32(remoteId);
				b.WriteString("break");
				b.WriteBool(false);
				b.WriteUInt32((uint)breakLength);
			});
		}

		private void Request(string name, Action<ByteBuffer> body)
		{
			CheckOpen();
			ClientConnection.Reply reply = new ClientConnection.Reply();
			lock (requestReplies)
			{
				requestReplies.Enqueue(reply);
				connection.Send(RequestMessage, b =>
				{
					b.WriteUInt32(remoteId);
					b.WriteString(name);
					b.WriteBool(true);
					body(b);
				});
			}
			session.Wait(reply.Done);
			if (!reply.Success)
				throw new SshException(string.Format("Server refused the '{0}' request.", name), null, SshExceptionStatus.OperationFailure);
		}

		private void WriteText(ByteBuffer buffer, string text)
		{
			buffer.WriteSizedBytes((session.Encoding ?? Encoding.UTF8).GetBytes(text));
		}

		#endregion

		#region Data

		/// <summary>Sends all of the data, waiting for window space; returns the count sent.</summary>
		public int Send(byte[] buffer, int offset, int count)
		{
			return SendData(buffer, offset, count, -1);
		}

		/// <summary>Sends data as extended data of the given type (1 is stderr).</summary>
		public int SendExtended(byte[] buffer, int offset, int count, int dataType)
		{
			return SendData(buffer, offset, count, dataType);
		}

		private int SendData(byte[] buffer, int offset, int count, int dataType)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");
			int sent = 0;
			while (sent < count)
			{
				int chunk;
				lock (sync)
				{
					DateTime end = DateTime.UtcNow.AddMilliseconds(session.Timeout > 0 ? session.Timeout : int.MaxValue / 2);
					while (remoteWindow <= 0 && state == SshSecureChannelState.Connected)
					{
						TimeSpan left = end - DateTime.UtcNow;
						if (left <= TimeSpan.Zero)
							throw new SshException("Timed out while waiting for the server's window.", null, SshExceptionStatus.Timeout);
						Monitor.Wait(sync, left);
					}
					CheckOpen();
					chunk = (int)Math.Min(Math.Min(count - sent, remoteWindow), remoteMaxPacket);
					remoteWindow -= chunk;
				}
				int at = offset + sent;
				connection.Send(dataType < 0 ? DataMessage : ExtendedDataMessage, b =>
				{
					b.WriteUInt32(remoteId);
					if (dataType >= 0)
						b.WriteUInt32((uint)dataType);
					b.WriteSizedSegment(buffer, at, chunk);
				});
				sent += chunk;
			}
			return sent;
		}

		/// <summary>
		/// Reads what has arrived, waiting for data; returns 0 once the server has sent EOF or
		/// closed the channel and everything was read.
		/// </summary>
		public int Receive(byte[] buffer, int offset, int count)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");
			int read = 0, adjust = 0;
			lock (sync)
			{
				DateTime end = DateTime.UtcNow.AddMilliseconds(session.Timeout > 0 ? session.Timeout : int.MaxValue / 2);
				while (available == 0 && !eofReceived && !closed)
				{
					TimeSpan left = end - DateTime.UtcNow;
					if (left <= TimeSpan.Zero)
						throw new SshException("Timed out while waiting for data.", null, SshExceptionStatus.Timeout);
					Monitor.Wait(sync, left);
				}
				while (read < count && received.Count > 0)
				{
					byte[] head = received.Peek();
					int n = Math.Min(count - read, head.Length - receivedOffset);
					Array.Copy(head, receivedOffset, buffer, offset + read, n);
					read += n;
					receivedOffset += n;
					if (receivedOffset == head.Length)
					{
						received.Dequeue();
						receivedOffset = 0;
					}
				}
				available -= read;
				consumed += read;
				// Window space is given back once half the window has been read.
				if (consumed >= windowSize / 2 && !closed)
				{
					adjust = consumed;
					consumed = 0;
				}
			}
			if (adjust > 0)
				connection.Send(WindowAdjustMessage, b =>
				{
					b.WriteUInt32(remoteId);
					b.WriteUInt32((uint)adjust);
				});
			return read;
		}

		/// <summary>True when data can be read (or the end was reached) within the time given.</summary>
		public bool Poll(int microSeconds, SocketSelectMode mode)
		{
			lock (sync)
			{
				DateTime end = DateTime.UtcNow.AddTicks(microSeconds < 0 ? TimeSpan.TicksPerDay : microSeconds * 10L);
				while (available == 0 && !eofReceived && !closed)
				{
					TimeSpan left = end - DateTime.UtcNow;
					if (left <= TimeSpan.Zero)
						return false;
					Monitor.Wait(sync, left);
				}
				return true;
			}
		}

		/// <summary>Tells the server no more data follows (SSH_MSG_CHANNEL_EOF).</summary>
		public void SendEof()
		{
			lock (sync)
			{
				if (eofSent || closed)
					return;
				eofSent = true;
			}
			connection.Send(EofMessage, b => b.WriteUInt32(remoteId));
		}

		/// <summary>Ends sending; the channel stays open for what the server still sends.</summary>
		public void Shutdown()
		{
			SendEof();
			lock (sync)
			{
				if (state == SshSecureChannelState.Connected)
					state = SshSecureChannelState.ShutdownRequested;
			}
		}

		public void Close()
		{
			lock (sync)
			{
				if (closeSent || state == SshSecureChannelState.None)
					return;
				closeSent = true;
				if (!closed)
					state = SshSecureChannelState.Closed;
			}
			try
			{
				connection.Send(CloseMessage, b => b.WriteUInt32(remoteId));
			}
			catch (Exception)
			{
				// The session is gone, and the channel with it.
			}
		}

		private void CheckOpen()
		{
			if (state != SshSecureChannelState.Connected && state != SshSecureChannelState.ShutdownRequested && state != SshSecureChannelState.Eof)
				throw new SshException("Channel is not open.", null, SshExceptionStatus.ConnectionClosed);
			session.CheckReady();
		}

		#endregion

		#region Messages from the connection

		internal void OnOpened(uint remoteId, uint remoteWindow, uint remoteMaxPacket)
		{
			lock (sync)
			{
				this.remoteId = remoteId;
				this.remoteWindow = remoteWindow;
				this.remoteMaxPacket = Math.Max(1u, remoteMaxPacket);
				state = SshSecureChannelState.Connected;
			}
			OpenReply.Success = true;
			OpenReply.Done.Set();
		}

		internal void OnWindowAdjust(uint bytes)
		{
			lock (sync)
			{
				remoteWindow += bytes;
				Monitor.PulseAll(sync);
			}
		}

		internal void OnData(byte[] data, bool extended)
		{
			SshSecureChannelExtendedDataMode mode = ExtendedDataMode;
			if (extended)
			{
				if ((mode & SshSecureChannelExtendedDataMode.TreatAsNormalData) == 0)
				{
					// Discarded data is given back to the window at once.
					connection.Send(WindowAdjustMessage, b =>
					{
						b.WriteUInt32(remoteId);
						b.WriteUInt32((uint)data.Length);
					});
					if ((mode & SshSecureChannelExtendedDataMode.NoData) == 0)
						Raise(new SshExtendedDataReceivedEventArgs(SshSecureChannelExtendedDataTypeCode.StdErr, data));
					return;
				}
			}
			lock (sync)
			{
				if (data.Length > 0)
				{
					received.Enqueue(data);
					available += data.Length;
				}
				Monitor.PulseAll(sync);
			}
			// With StdErrRedirect each arrival is announced through ExtendedDataReceived.
			if ((mode & SshSecureChannelExtendedDataMode.StdErrRedirect) != 0)
				Raise(new SshExtendedDataReceivedEventArgs(SshSecureChannelExtendedDataTypeCode.StdErr, data.Length));
		}

		internal void OnEof()
		{
			lock (sync)
			{
				eofReceived = true;
				if (state == SshSecureChannelState.Connected)
					state = SshSecureChannelState.Eof;
				Monitor.PulseAll(sync);
			}
			if ((ExtendedDataMode & SshSecureChannelExtendedDataMode.StdErrRedirect) != 0)
				Raise(new SshExtendedDataReceivedEventArgs(SshSecureChannelExtendedDataTypeCode.StdErr, 0));
		}

		internal void OnClosed()
		{
			bool reply, wasEof;
			lock (sync)
			{
				if (closed)
					return;
				wasEof = eofReceived;
				closed = true;
				eofReceived = true;
				reply = !closeSent && state != SshSecureChannelState.None && session.State == SshState.Ready;
				closeSent = true;
				state = SshSecureChannelState.Closed;
				Monitor.PulseAll(sync);
			}
			OpenReply.Done.Set();
			lock (requestReplies)
			{
				foreach (ClientConnection.Reply pending in requestReplies)
					pending.Done.Set();
			}
			if (reply)
			{
				try
				{
					connection.Send(CloseMessage, b => b.WriteUInt32(remoteId));
				}
				catch (Exception)
				{
				}
			}
			if (!wasEof && (ExtendedDataMode & SshSecureChannelExtendedDataMode.StdErrRedirect) != 0)
				Raise(new SshExtendedDataReceivedEventArgs(SshSecureChannelExtendedDataTypeCode.StdErr, 0));
		}

		internal void OnRequest(string name, bool wantReply, ByteBuffer buffer)
		{
			switch (name)
			{
				case "exit-status":
					exitStatus = new SshSecureChannelExitStatus((int)buffer.ReadUInt32(), null);
					break;
				case "exit-signal":
					exitStatus = new SshSecureChannelExitStatus(-1, buffer.ReadString());
					break;
			}
			if (wantReply)
				connection.Send(100, b => b.WriteUInt32(remoteId));
		}

		internal void OnRequestReply(bool success)
		{
			ClientConnection.Reply reply;
			lock (requestReplies)
			{
				if (requestReplies.Count == 0)
					return;
				reply = requestReplies.Dequeue();
			}
			reply.Success = success;
			reply.Done.Set();
		}

		private void Raise(SshExtendedDataReceivedEventArgs e)
		{
			EventHandler<SshExtendedDataReceivedEventArgs> handler = ExtendedDataReceived;
			if (handler != null)
				handler(this, e);
		}

		#endregion
	}

	/// <summary>The exit code (or the signal) a command ended with.</summary>
	public class SshSecureChannelExitStatus
	{
		internal SshSecureChannelExitStatus(int exitCode, string signal)
		{
			ExitCode = exitCode;
			Signal = signal;
		}

		public int ExitCode { get; private set; }
		public string Signal { get; private set; }
	}

	public enum SshSecureChannelExtendedDataTypeCode
	{
		StdErr = 1
	}

	public class SshExtendedDataReceivedEventArgs : EventArgs
	{
		internal SshExtendedDataReceivedEventArgs(SshSecureChannelExtendedDataTypeCode typeCode, byte[] data)
		{
			TypeCode = typeCode;
			Data = data;
			Length = data.Length;
		}

		internal SshExtendedDataReceivedEventArgs(SshSecureChannelExtendedDataTypeCode typeCode, int length)
		{
			TypeCode = typeCode;
			Length = length;
		}

		public SshSecureChannelExtendedDataTypeCode TypeCode { get; private set; }
		/// <summary>The extended data, or null when the event only announces Length bytes of data.</summary>
		public byte[] Data { get; private set; }
		public int Length { get; private set; }
	}
}
