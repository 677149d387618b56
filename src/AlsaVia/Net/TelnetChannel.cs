/*
 * Runs a client Telnet session over an ISocket, optionally wrapped in a TlsSocket, and presents it
 * as a ShellChannel byte stream. The constructor connects and then sets up security in one of
 * three ways: it starts TLS at once, negotiates TLS through the Authentication option, or leaves
 * the link plain. Unless echo is local, it then asks the server to echo. Incoming bytes land in
 * one receive buffer that Poll and Receive share. ParseTelnetStream is a resumable state machine
 * over that buffer: it strips commands, answers option negotiation through the OptionEntry table
 * and hands plain data to the caller. Outgoing data is staged in a send buffer by Send, which
 * doubles IAC bytes and may pad a lone carriage return.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;

using AlsaVia.TerminalEmulation;

namespace AlsaVia.Net
{
	/// <summary>
	/// Lifetime: the constructor opens and negotiates the connection, and Close releases the
	/// sockets and may be called more than once.
	/// </summary>
	internal class TelnetChannel : ShellChannel
	{
		public const string DefaultTerminalName = "DEC-VT100";

		public const int DefaultTerminalWidth = 80;

		public const int DefaultTerminalHeight = 25;

		public const int TerminalInputSpeed = 38400;

		public const int TerminalOutputSpeed = 38400;

		/// <summary>
		/// One-byte break form that SendBreak writes as is for BreakSequence.TelnetBreakCode.
		/// </summary>
		private static readonly byte[] PureBreakSequence = new byte[] { 129 };

		/// <summary>
		/// IAC BRK, sent for the default break setting and for any break style that no case
		/// matches.
		/// </summary>
		private static readonly byte[] TelnetBreakSequence = new byte[]
		{
			byte.MaxValue,
			243
		};

		/// <summary>
		/// The parser delivers this value to the caller when the server sends IAC EC (247), writing
		/// the literal 127.
		/// </summary>
		private const byte DeleteCharacter = 127;

		private const byte OptionBinaryTransmission = 0;

		private const byte OptionEcho = 1;

		private const byte OptionSuppressGoAhead = 3;

		private const byte OptionStatusReport = 5;

		private static readonly byte[] InterruptSequence = new byte[1] { 3 };

		private static readonly byte[] CancelSequence = new byte[1] { 24 };

		private static readonly byte[] EndOfFileSequence = new byte[1] { 26 };

		/// <summary>
		/// IAC NOP, sent by KeepAlive.
		/// </summary>
		private static readonly byte[] KeepAliveSequence = new byte[]
		{
			byte.MaxValue,
			241
		};

		private const byte OptionTerminalType = 24;

		private const byte OptionEndOfRecord = 25;

		private const byte OptionWindowSize = 31;

		private const byte OptionTerminalSpeed = 32;

		private const byte OptionRemoteFlowControl = 33;

		private const byte OptionXDisplayLocation = 35;

		private const byte OptionEnvironment = 36;

		private const byte OptionAuthentication = 37;

		private const byte OptionNewEnvironment = 39;

		private const byte OptionStartTls = 46;

		private const byte CommandSubnegotiationEnd = 240;

		private const byte CommandNoOperation = 241;

		private const byte CommandDataMark = 242;

		private const byte CommandBreak = 243;

		private const byte CommandInterruptProcess = 244;

		private const byte CommandAbortOutput = 245;

		private const byte CommandAreYouThere = 246;

		private const byte CommandEraseCharacter = 247;

		private const byte CommandEraseLine = 248;

		private const byte CommandGoAhead = 249;

		private const byte CommandSubnegotiationBegin = 250;

		private const byte CommandWill = 251;

		private const byte CommandWont = 252;

		private const byte CommandDo = 253;

		private const byte CommandDont = 254;

		private const byte CommandInterpretAsCommand = byte.MaxValue;

		private const byte NullCharacter = 0;

		private const byte LineFeed = 10;

		private const byte CarriageReturn = 13;

		/// <summary>
		/// Subnegotiation verbs. After a block closes, the parser dispatches SEND (1) and REPLY
		/// (2), and IS (0) is written at index 3 of outgoing blocks.
		/// </summary>
		private const byte SubnegotiationIs = 0;

		private const byte SubnegotiationSend = 1;

		private const byte SubnegotiationReply = 2;

		private const byte SubnegotiationName = 3;

		/// <summary>
		/// Shared by all channels. Interlocked.Increment in the constructor gives each channel a
		/// distinct id, and every log write carries it.
		/// </summary>
		private static int channelCounter;

		private readonly int channelId;

		/// <summary>
		/// Guards the swap of socket and tlsSocket in UpgradeToTls and Close. Other readers take a
		/// local copy instead of locking.
		/// </summary>
		private readonly object syncRoot;

		private readonly Telnet telnet;

		private readonly ShellChannelOptions options;

		private readonly TerminalOptions terminalOptions;

		private readonly TlsParameters tlsParameters;

		private readonly SslMode sslMode;

		private readonly bool localEcho;

		private readonly string terminalName;

		/// <summary>
		/// When non-null, this carries all data and polls. The plain socket stays set, and Close
		/// nulls it to mark the channel closed.
		/// </summary>
		private TlsSocket tlsSocket;

		private ISocket socket;

		/// <summary>
		/// Starts at 80 by 25 when the constructor gets a negative size. SetTerminalSize overwrites
		/// it and WriteWindowSize sends it.
		/// </summary>
		private int terminalWidth;

		private int terminalHeight;

		/// <summary>
		/// The option whose command or subnegotiation is being parsed. It is set on the option byte
		/// and read when IAC SE closes a block.
		/// </summary>
		private OptionEntry currentOption;

		/// <summary>
		/// The first payload byte of a subnegotiation block (1 = SEND, 2 = REPLY). It is null until
		/// seen and is reset when the block is dispatched.
		/// </summary>
		private byte? subnegotiationCommand;

		private readonly List<byte> subnegotiationData;

		/// <summary>
		/// Maps an option code, boxed as a byte, to its OptionEntry. GetOption creates entries on
		/// demand, so each code has one entry and one status per side.
		/// </summary>
		private readonly Hashtable optionTable;

		/// <summary>
		/// Receive window: bytes from receiveOffset up to receiveLength have been read from the
		/// socket but not yet parsed. Poll refills the buffer only when the window is empty, and
		/// both Poll and Receive advance receiveOffset.
		/// </summary>
		private readonly byte[] receiveBuffer;

		/// <summary>
		/// Staging buffer for Send. sendBufferLength bytes are pending and are written whenever the
		/// buffer fills or Send finishes.
		/// </summary>
		private readonly byte[] sendBuffer;

		private int sendBufferLength;

		private int receiveOffset;

		private int receiveLength;

		/// <summary>
		/// Kept across calls, so a command or subnegotiation split between two socket reads resumes
		/// where it stopped.
		/// </summary>
		private ParserState parserState;

		/// <summary>
		/// Created on first use by CommandBuffer. Byte 0 is IAC and stays so; every writer fills
		/// from index 1.
		/// </summary>
		private byte[] commandBuffer;

		/// <summary>
		/// Plain channel without terminal options. Width and height of -1 select 80 by 25, the
		/// terminal name falls back to DEC-VT100 and echo is remote.
		/// </summary>
		internal TelnetChannel(ISocketFactory socketFactory, Telnet telnet, SslMode sslMode, TlsParameters tlsParameters)
			: this(socketFactory, telnet, ShellChannelOptions.EmulateDumbTerminal, null, -1, -1, sslMode, tlsParameters)
		{
		}

		/// <summary>
		/// Takes the terminal name, local echo, CR escaping and break style from terminalOptions. A
		/// negative width or height still selects the default.
		/// </summary>
		internal TelnetChannel(ISocketFactory socketFactory, Telnet telnet, TerminalOptions terminalOptions, int width, int height, SslMode sslMode, TlsParameters tlsParameters)
			: this(socketFactory, telnet, ShellChannelOptions.EmulateDumbTerminal, terminalOptions, width, height, sslMode, tlsParameters)
		{
		}

		/// <summary>
		/// The order matters: the license check runs before any socket exists, then the socket
		/// connects, the security mode is set up and ECHO is requested. Every failure after the
		/// socket is created calls Close before throwing, so the socket is not left open.
		/// </summary>
		private TelnetChannel(ISocketFactory socketFactory, Telnet telnet, ShellChannelOptions options, TerminalOptions terminalOptions, int width, int height, SslMode sslMode, TlsParameters tlsParameters)
		{
			try
			{
				// Both a false result and a LicensingException surface as TelnetException.
				if (!LicenseKeyProvider.ApplyLicenseKey())
				{
					throw new TelnetException(ArgumentHelper.CreateLicenseError("Terminal Emulation"));
				}
			}
			catch (LicensingException ex)
			{
				throw new TelnetException(((Exception)ex).Message, ex);
			}
			this.channelId = Interlocked.Increment(ref TelnetChannel.channelCounter);
			this.syncRoot = new object();
			this.telnet = telnet;
			this.tlsParameters = tlsParameters;
			this.sslMode = sslMode;
			this.options = options;
			// Example: the dumb-terminal constructor passes -1 and -1, giving 80x25. A size of 0
			// is kept as 0.
			this.terminalWidth = ((width < 0) ? 80 : width);
			this.terminalHeight = ((height < 0) ? 25 : height);
			this.terminalOptions = terminalOptions;
			this.optionTable = new Hashtable();
			this.subnegotiationData = new List<byte>();
			this.receiveBuffer = new byte[16384];
			this.sendBuffer = new byte[4096];
			if (terminalOptions != null)
			{
				this.terminalName = terminalOptions.TerminalName;
				this.localEcho = terminalOptions.LocalEcho;
			}
			// A name made only of whitespace also falls back to DEC-VT100, so WriteTerminalType
			// never sends an empty type.
			if (this.terminalName == null || this.terminalName.Trim().Length == 0)
			{
				this.terminalName = "DEC-VT100";
			}
			if (socketFactory == null)
			{
				// Without a factory, a NetProxy supplies the socket.
				socketFactory = new NetProxy();
			}
			this.socket = socketFactory.CreateSocket();
			// The same value is copied to the TLS socket later in UpgradeToTls.
			this.socket.Timeout = telnet.Timeout;
			this.Log(LogLevel.Info, "Connecting to {0}:{1} using {2} {3} (trial version).", new object[]
			{
				telnet.HostName,
				telnet.Port,
				"Telnet",
				SystemUtilities.GetTypeAssemblyVersion(base.GetType())
			});
			try
			{
				// Each failure closes the socket and is rethrown as a TelnetException with
				// ConnectFailure. Proxy and socket errors are translated first, so their messages
				// are kept in the inner exception.
				this.socket.Connect(telnet.HostName, telnet.Port);
			}
			catch (ProxySocketException ex2)
			{
				this.Close();
				throw new TelnetException("Unable to connect to a remote host.", this.CreateProxyException(ex2), NetConnectionExceptionStatus.ConnectFailure);
			}
			catch (System.Net.Sockets.SocketException ex3)
			{
				this.Close();
				throw new TelnetException("Unable to connect to a remote host.", this.CreateSocketException(ex3), NetConnectionExceptionStatus.ConnectFailure);
			}
			catch (Exception ex4)
			{
				this.Close();
				this.LogException(ex4);
				throw new TelnetException("Unable to connect to a remote host.", ex4, NetConnectionExceptionStatus.ConnectFailure);
			}
			try
			{
				switch (sslMode)
				{
					// Implicit mode starts the TLS handshake before any Telnet bytes are
					// exchanged. A TlsException that is a timeout, either by status or by its
					// exact message text, becomes a TelnetException suggesting explicit mode. Any
					// other TlsException goes on to the outer catch.
					case SslMode.Implicit:
						try
						{
							this.UpgradeToTls();
						}
						catch (TlsException ex5)
						{
							if (ex5.Status != NetConnectionExceptionStatus.Timeout && !((Exception)ex5).Message.Equals("The operation was not completed within the specified time limit."))
							{
								throw;
							}
							throw new TelnetException("Timeout exceeded while waiting for server response. Make sure your server supports Telnet/SSL in implicit security mode, or try using explicit security mode instead.", ex5, NetConnectionExceptionStatus.Timeout);
						}
						break;

					case SslMode.Explicit:
						{
							// Explicit mode sends IAC WILL AUTHENTICATION, since the local side is
							// a WillSide, and then polls for telnet.Timeout times 1000
							// microseconds. While polling, the parser answers the server's DO and
							// SEND, and on the expected REPLY it calls UpgradeToTls, which sets
							// tlsSocket.
							OptionSide authentication = this.GetOption(37).LocalSide;
							this.RequestOption(authentication);
							PollResult pollResult = this.Poll(telnet.Timeout * 1000);
							// If tlsSocket is still null after the poll, the exchange did not
							// finish. NoData means the server was silent (a timeout), and
							// DataAvailable means plain data arrived first (a protocol error). A
							// Closed result raises no exception at this point.
							if (this.tlsSocket == null && pollResult != PollResult.Closed)
							{
								if (pollResult != PollResult.DataAvailable)
								{
									throw new TelnetException("Timeout exceeded while waiting for server response. Make sure your server supports Telnet/SSL in explicit security mode, or try using implicit security mode instead.", NetConnectionExceptionStatus.Timeout);
								}
								throw new TelnetException("Server didn't accept TLS/SSL negotiation. Make sure your server supports Telnet/SSL in explicit security mode, or try using implicit security mode instead.", NetConnectionExceptionStatus.ProtocolError);
							}
							break;
						}

					default:
						{
							// Without TLS, a ProxySocket gets OutOfBandInline on its inner socket,
							// so urgent data is read in the normal stream.
							ProxySocket proxySocket = this.socket as ProxySocket;
							if (proxySocket != null)
							{
								proxySocket.Socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.OutOfBandInline, 1);
							}
							break;
						}
				}
				// Unless echo is local, this sends IAC DO ECHO through the remote DoSide. When the
				// server answers WILL ECHO, AcceptOption sees Requested and sends no second reply.
				if (!this.localEcho)
				{
					OptionSide echo = this.GetOption(1).RemoteSide;
					this.RequestOption(echo);
				}
			}
			catch (ProxySocketException ex6)
			{
				this.Close();
				throw this.CreateProxyException(ex6);
			}
			catch (System.Net.Sockets.SocketException ex7)
			{
				this.Close();
				throw this.CreateSocketException(ex7);
			}
			catch (Exception ex)
			{
				// An exception that is already a TelnetException, such as a negotiation error, is
				// logged and passes through unchanged after Close.
				this.Close();
				this.LogException(ex);
				throw;
			}
		}

		/// <summary>
		/// Allocated once, on first use, with 64 bytes. The largest block written is 46 bytes: IAC
		/// SB 24 IS, up to 40 name bytes, then IAC SE.
		/// </summary>
		private byte[] CommandBuffer
		{
			get
			{
				if (this.commandBuffer == null)
				{
					this.commandBuffer = new byte[64];
					this.commandBuffer[0] = byte.MaxValue;
				}
				return this.commandBuffer;
			}
		}

		/// <summary>
		/// True when the TelnetTranslateLocalEcho flag is set or the terminal options ask for CR
		/// escaping. Send then follows a bare CR with NUL.
		/// </summary>
		private bool EscapesCarriageReturn()
		{
			return this.HasFlag(ShellChannelOptions.TelnetTranslateLocalEcho) || (this.terminalOptions != null && this.terminalOptions.TelnetEscapesCarriageReturn);
		}

		/// <summary>
		/// Called directly in implicit mode and from ProcessSubnegotiationReply in explicit mode.
		/// It throws ObjectDisposedException once the channel is closed.
		/// </summary>
		private void UpgradeToTls()
		{
			lock (this.syncRoot)
			{
				if (this.socket == null)
				{
					throw new ObjectDisposedException("Telnet channel has been already closed.");
				}
				this.Log(LogLevel.Debug, "Upgrading connection to SSL.", new object[0]);
				// The TLS socket is set under the lock so Close cannot race with it. The handshake
				// itself runs outside the lock. Data and polls then go through it; the connection
				// state still asks the plain socket under it.
				this.tlsSocket = new TlsSocket(this.socket);
				this.tlsSocket.Timeout = this.socket.Timeout;
			}
			// The TLS logger carries this channel's id, so its entries line up with this channel's
			// own.
			this.tlsSocket.LogWriter = DowngradingLogger.CreateLogger(this.telnet.InternalLogger, typeof(Telnet), this.channelId);
			this.tlsSocket.Parameters = this.tlsParameters;
			this.tlsSocket.Negotiate();
		}

		/// <summary>
		/// Maps each ProxySocketExceptionStatus to the connection status of the same name, and
		/// reports any other status as ConnectionClosed. The exception is logged first.
		/// </summary>
		private TelnetException CreateProxyException(ProxySocketException exception)
		{
			this.LogException(exception);
			switch (exception.Status)
			{
				case ProxySocketExceptionStatus.Timeout:
					return new TelnetException(exception.Message, exception, NetConnectionExceptionStatus.Timeout);

				case ProxySocketExceptionStatus.ConnectFailure:
					return new TelnetException(exception.Message, exception, NetConnectionExceptionStatus.ConnectFailure);

				case ProxySocketExceptionStatus.UnclassifiableError:
					return new TelnetException(exception.Message, exception, NetConnectionExceptionStatus.UnclassifiableError);

				case ProxySocketExceptionStatus.ProtocolError:
					return new TelnetException(exception.Message, exception, NetConnectionExceptionStatus.ProtocolError);

				default:
					return new TelnetException(exception.Message, exception, NetConnectionExceptionStatus.ConnectionClosed);
			}
		}

		/// <summary>
		/// Every SocketException is reported as ConnectionClosed, whatever its error code.
		/// </summary>
		private TelnetException CreateSocketException(System.Net.Sockets.SocketException exception)
		{
			this.LogException(exception);
			return new TelnetException(exception.Message, exception, NetConnectionExceptionStatus.ConnectionClosed);
		}

		/// <summary>
		/// Writes the full ToString text, stack trace included, when the log writer's level
		/// compares at or below 40 as an integer.
		/// </summary>
		private void LogException(Exception exception)
		{
			IVerboseLogger verboseLogger = this.telnet.LogWriter;
			if (verboseLogger != null && (int)verboseLogger.Level <= 40)
			{
				this.Log(LogLevel.Error, exception.ToString(), new object[0]);
			}
		}

		/// <summary>
		/// Passes the byte range to the writer only when its level admits the given level.
		/// Otherwise nothing is formatted.
		/// </summary>
		internal void LogBytes(LogLevel level, string message, byte[] data, int offset, int count)
		{
			IVerboseLogger verboseLogger = this.telnet.LogWriter;
			if (verboseLogger != null && (int)verboseLogger.Level <= (int)level)
			{
				verboseLogger.Write(level, typeof(Telnet), this.channelId, "Info", message, data, offset, count);
			}
		}

		/// <summary>
		/// string.Format runs only when arguments are present. Text with braces, such as
		/// exception.ToString(), is therefore logged as is without a FormatException.
		/// </summary>
		internal void Log(LogLevel level, string format, params object[] args)
		{
			IVerboseLogger verboseLogger = this.telnet.LogWriter;
			if (verboseLogger != null && (int)verboseLogger.Level <= (int)level)
			{
				string arg;
				if (args != null && args.Length != 0)
				{
					arg = string.Format(format, args);
				}
				else
				{
					arg = format;
				}
				verboseLogger.Write(level, typeof(Telnet), this.channelId, "Info", arg);
			}
		}

		public override ShellChannelOptions Options
		{
			get
			{
				return this.options;
			}
		}

		/// <summary>
		/// This is not a byte count. It polls for up to 100 microseconds and reports 1 if parsed
		/// data is ready, else 0, and the poll may consume and answer pending negotiation commands.
		/// </summary>
		public override int Available
		{
			get
			{
				if (this.Poll(100) != PollResult.DataAvailable)
				{
					return 0;
				}
				return 1;
			}
		}

		/// <summary>
		/// Unparsed buffered bytes count as connected even after the socket has closed, so a caller
		/// can still drain them.
		/// </summary>
		public override bool Connected
		{
			get
			{
				if (this.receiveOffset < this.receiveLength)
				{
					return true;
				}
				ISocket current = this.socket;
				return current != null && current.Connected;
			}
		}

		public override int TerminalWidth
		{
			get
			{
				return this.terminalWidth;
			}
		}

		public override int TerminalHeight
		{
			get
			{
				return this.terminalHeight;
			}
		}

		/// <summary>
		/// Asks the plain socket even while TLS is active. A null socket after Close gives
		/// NotConnected.
		/// </summary>
		public override ShellChannelState GetConnectionState()
		{
			ISocket current = this.socket;
			if (current != null && current.GetConnectionState() != SocketState.NotConnected)
			{
				return ShellChannelState.Connected;
			}
			return ShellChannelState.NotConnected;
		}

		/// <summary>
		/// Waits up to microSeconds for data a caller can read, parsing and answering commands
		/// along the way. It refills the receive buffer only when it is empty and scans with
		/// ScanReceived, which stops before the first data byte. When a read held only commands, it
		/// loops with the remaining time. It returns Closed when the channel is closed or a read
		/// gets 0 bytes.
		/// </summary>
		public override PollResult Poll(int microSeconds)
		{
			int tickCount = Environment.TickCount;
			int timeout = microSeconds;
			bool received = false;
			while (true)
			{
				if (this.receiveOffset == this.receiveLength)
				{
					try
					{
						ISocket current = this.socket;
						if (current == null)
						{
							return PollResult.Closed;
						}
						TlsSocket secure = this.tlsSocket;
						// Polls through the TLS socket when one exists, and the plain socket
						// otherwise.
						if (!(secure != null ? secure.Poll(timeout, SocketSelectMode.SelectRead) : current.Poll(timeout, SocketSelectMode.SelectRead)))
						{
							return PollResult.NoData;
						}
						// Records that at least one read happened in this call; the timeout branch
						// below depends on it.
						received = true;
						this.receiveOffset = 0;
						this.receiveLength = this.ReceiveRaw(this.receiveBuffer, 0, this.receiveBuffer.Length);
						if (this.receiveLength == 0)
						{
							return PollResult.Closed;
						}
					}
					catch (ProxySocketException ex)
					{
						throw this.CreateProxyException(ex);
					}
					catch (System.Net.Sockets.SocketException ex2)
					{
						throw this.CreateSocketException(ex2);
					}
					catch (Exception ex3)
					{
						this.LogException(ex3);
						throw;
					}
				}
				while (this.receiveOffset < this.receiveLength)
				{
					bool hasData;
					this.ScanReceived(this.receiveBuffer, ref this.receiveOffset, this.receiveLength, out hasData);
					if (hasData)
					{
						return PollResult.DataAvailable;
					}
				}
				// TickCount is in milliseconds, so the difference is scaled to microseconds.
				// Example: with microSeconds at 100000 and 30 ms gone, the next wait gets 70000.
				// Once time is up, it returns NoData if a read happened; otherwise it makes one
				// more 1-microsecond socket poll.
				int elapsed = (Environment.TickCount - tickCount) * 1000;
				if (elapsed < microSeconds)
				{
					timeout = microSeconds - elapsed;
				}
				else if (received)
				{
					return PollResult.NoData;
				}
				else
				{
					timeout = 1;
				}
			}
		}

		/// <summary>
		/// Writes caller bytes to the wire with Telnet escaping. Every IAC (255) is doubled, and
		/// when EscapesCarriageReturn holds, a CR not followed by LF gets a NUL after it. Each run
		/// up to a special byte goes through the send buffer, and the rest is flushed at the end.
		/// The return value counts caller bytes, not wire bytes.
		/// </summary>
		public override int Send(byte[] buffer, int offset, int count)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException("count");
			}
			if (offset < 0)
			{
				throw new ArgumentOutOfRangeException("offset");
			}
			if (offset + count > buffer.Length)
			{
				throw new ArgumentException("The sum of offset and count is larger than the buffer length.");
			}
			// A zero count returns before the socket is touched.
			if (count == 0)
			{
				return 0;
			}
			int sent = 0;
			int end = offset + count;
			// count is never decremented. The loop ends when FindSpecialByte returns -1, which
			// happens once offset reaches end because the search range is then empty.
			while (count > 0)
			{
				int index = this.FindSpecialByte(buffer, offset, end - offset);
				if (index < offset)
				{
					break;
				}
				// FindSpecialByte only returns positions of 13 or 255, so one of the two branches
				// applies. index moves past the special byte, so the copy below includes it.
				byte b = buffer[index++];
				if (b != 13)
				{
					if (b == byte.MaxValue)
					{
						sent += this.WriteToSendBuffer(buffer, offset, index - offset);
						// The second 255 is an inserted byte, and its -1 keeps the total in caller
						// bytes.
						sent += this.WriteByteToSendBuffer(byte.MaxValue) - 1;
					}
				}
				else
				{
					sent += this.WriteToSendBuffer(buffer, offset, index - offset);
					// index == end covers a CR that is the last byte of this call. Such a CR gets
					// a NUL even if the next Send starts with LF.
					if (this.EscapesCarriageReturn() && (index == end || buffer[index] != 10))
					{
						// Example: "A\r" with escaping queues A, CR and NUL for a net of -1. The
						// final flush sends 3 bytes, so Send returns 2.
						sent += this.WriteByteToSendBuffer(0) - 1;
					}
				}
				offset = index;
			}
			sent += this.FlushSendBuffer(buffer, offset, end - offset);
			// Math.Max keeps the total from being reported below zero.
			return Math.Max(0, sent);
		}

		/// <summary>
		/// Sends the tail left by Send. With nothing staged, the tail goes straight to SendRaw
		/// without copying. Otherwise it is appended, everything staged is written and the buffer
		/// is emptied.
		/// </summary>
		private int FlushSendBuffer(byte[] data, int offset, int count)
		{
			if (this.sendBufferLength == 0)
			{
				return this.SendRaw(data, offset, count, System.Net.Sockets.SocketFlags.None);
			}
			int sent = this.WriteToSendBuffer(data, offset, count);
			if (this.sendBufferLength > 0)
			{
				sent += this.SendRaw(this.sendBuffer, 0, this.sendBufferLength, System.Net.Sockets.SocketFlags.None);
				this.sendBufferLength = 0;
			}
			return sent;
		}

		/// <summary>
		/// Appends in chunks that fit the 4096-byte buffer and sends the whole buffer each time it
		/// fills. It returns only what SendRaw wrote, so bytes still staged count as 0 until
		/// flushed.
		/// </summary>
		private int WriteToSendBuffer(byte[] data, int offset, int count)
		{
			int sent = 0;
			while (count > 0)
			{
				int chunk = Math.Min(count, this.sendBuffer.Length - this.sendBufferLength);
				Array.Copy(data, offset, this.sendBuffer, this.sendBufferLength, chunk);
				this.sendBufferLength += chunk;
				offset += chunk;
				count -= chunk;
				if (this.sendBufferLength == this.sendBuffer.Length)
				{
					sent += this.SendRaw(this.sendBuffer, 0, this.sendBufferLength, System.Net.Sockets.SocketFlags.None);
					this.sendBufferLength = 0;
				}
			}
			return sent;
		}

		/// <summary>
		/// Appends one byte and sends the full buffer if that filled it. It returns the bytes sent,
		/// or 0; Send subtracts 1 from this for the inserted byte.
		/// </summary>
		private int WriteByteToSendBuffer(byte value)
		{
			byte[] array = this.sendBuffer;
			int index = this.sendBufferLength++;
			array[index] = value;
			if (this.sendBufferLength == this.sendBuffer.Length)
			{
				this.sendBufferLength = 0;
				return this.SendRaw(this.sendBuffer, 0, this.sendBuffer.Length, System.Net.Sockets.SocketFlags.None);
			}
			return 0;
		}

		/// <summary>
		/// Loops until count bytes are written or a send returns 0, and in that case returns the
		/// partial total. It reads tlsSocket on every pass, so bytes go through TLS as soon as an
		/// upgrade has set it. After Close it throws ObjectDisposedException.
		/// </summary>
		private int SendRaw(byte[] data, int offset, int count, System.Net.Sockets.SocketFlags flags)
		{
			ISocket current = this.socket;
			if (current == null)
			{
				throw new ObjectDisposedException("Telnet channel has been already closed.");
			}
			int total;
			try
			{
				total = 0;
				while (total < count)
				{
					TlsSocket secure = this.tlsSocket;
					int sent = secure != null ? secure.Send(data, offset + total, count - total, flags) : current.Send(data, offset + total, count - total, flags);
					this.Log(LogLevel.Debug, "Sent {0} byte(s) of data.", new object[]
					{
						sent
					});
					this.LogBytes(LogLevel.Verbose, "Sent data: ", data, offset + total, sent);
					if (sent == 0)
					{
						return total;
					}
					total += sent;
				}
			}
			catch (ProxySocketException ex)
			{
				throw this.CreateProxyException(ex);
			}
			catch (System.Net.Sockets.SocketException ex2)
			{
				throw this.CreateSocketException(ex2);
			}
			catch (Exception ex3)
			{
				this.LogException(ex3);
				throw;
			}
			return total;
		}

		/// <summary>
		/// Fills the buffer with unescaped data. With nothing copied yet, it blocks in 60-second
		/// poll rounds until data arrives or the channel closes, and returns 0 on close. Once some
		/// bytes are copied, it makes only a 1-microsecond poll and returns what it has if nothing
		/// more is ready. Each pass lets the parser take one data byte or one command, then copies
		/// a plain run directly.
		/// </summary>
		public override int Receive(byte[] buffer, int offset, int count)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException("count");
			}
			if (offset < 0)
			{
				throw new ArgumentOutOfRangeException("offset");
			}
			if (offset + count > buffer.Length)
			{
				throw new ArgumentException("The sum of offset and count is larger than the buffer length.");
			}
			int received = 0;
			while (received < count)
			{
				if (this.receiveOffset == this.receiveLength)
				{
					if (received == 0)
					{
						bool waiting = true;
						while (waiting)
						{
							switch (this.Poll(60000000))
							{
								case PollResult.DataAvailable:
									waiting = false;
									break;
								case PollResult.Closed:
									return 0;
							}
						}
					}
					else if (this.Poll(1) != PollResult.DataAvailable)
					{
						break;
					}
				}
				// A data byte or CR is handled by the parser, so state such as CR NUL stripping is
				// kept. Plain bytes after it are copied in bulk below.
				this.ParseReceivedData(this.receiveBuffer, ref this.receiveOffset, this.receiveLength, buffer, ref offset, ref received, count - received);
				if (this.receiveOffset < this.receiveLength && received < count)
				{
					// next is the first IAC or CR, or -1 if there is none. Example: a window of
					// "abc\r" at offset 0 with room for 10 copies 3 bytes and leaves the CR for
					// the parser on the next pass. With no special byte, the whole rest is copied,
					// capped by the room.
					int next = this.FindSpecialByte(this.receiveBuffer, this.receiveOffset, this.receiveLength - this.receiveOffset);
					int chunk;
					if (next > this.receiveOffset)
					{
						chunk = Math.Min(next - this.receiveOffset, count - received);
					}
					else if (next == this.receiveOffset)
					{
						// A special byte at the current offset must go through the parser, so
						// nothing is copied now.
						chunk = 0;
					}
					else
					{
						chunk = Math.Min(this.receiveLength - this.receiveOffset, count - received);
					}
					if (chunk > 0)
					{
						Array.Copy(this.receiveBuffer, this.receiveOffset, buffer, offset, chunk);
						this.receiveOffset += chunk;
						offset += chunk;
						received += chunk;
					}
				}
			}
			return received;
		}

		/// <summary>
		/// Returns the lower of the first IAC (255) and first CR (13) positions in the range, or -1
		/// when neither appears. Example: "ab\r\xFF" at offset 0 gives 2.
		/// </summary>
		private int FindSpecialByte(byte[] data, int offset, int count)
		{
			int iac = Array.IndexOf(data, (byte)255, offset, count);
			int cr = Array.IndexOf(data, (byte)13, offset, count);
			if (iac < 0)
			{
				return cr;
			}
			if (cr < 0)
			{
				return iac;
			}
			return Math.Min(iac, cr);
		}

		/// <summary>
		/// Makes one socket read, through TLS when active. A result of 0 means the peer closed,
		/// which Poll turns into Closed. It logs the count and, at verbose level, the bytes.
		/// </summary>
		private int ReceiveRaw(byte[] data, int offset, int count)
		{
			ISocket current = this.socket;
			if (current == null)
			{
				throw new ObjectDisposedException("Telnet channel has been already closed.");
			}
			int result;
			try
			{
				TlsSocket secure = this.tlsSocket;
				int received = secure != null ? secure.Receive(data, offset, count, System.Net.Sockets.SocketFlags.None) : current.Receive(data, offset, count, System.Net.Sockets.SocketFlags.None);
				this.Log(LogLevel.Debug, "Received {0} byte(s) of data.", new object[]
				{
					received
				});
				this.LogBytes(LogLevel.Verbose, "Received data: ", data, offset, received);
				result = received;
			}
			catch (ProxySocketException ex)
			{
				throw this.CreateProxyException(ex);
			}
			catch (System.Net.Sockets.SocketException ex2)
			{
				throw this.CreateSocketException(ex2);
			}
			catch (Exception ex3)
			{
				this.LogException(ex3);
				throw;
			}
			return result;
		}

		/// <summary>
		/// Stores the new size, then sends NAWS at once if the server has already accepted it;
		/// otherwise it sends IAC WILL NAWS. In that case the size goes out when the server's DO
		/// arrives and uses the values current at that moment. While a request is pending,
		/// RequestOption sends nothing.
		/// </summary>
		public override void SetTerminalSize(int width, int height)
		{
			this.terminalWidth = width;
			this.terminalHeight = height;
			this.Log(LogLevel.Debug, "Set terminal size to {0}x{1}.", new object[]
			{
				width,
				height
			});
			OptionSide windowSize = this.GetOption(31).LocalSide;
			if (windowSize.Status == OptionStatus.Accepted)
			{
				this.SendSubnegotiation(windowSize);
				return;
			}
			this.RequestOption(windowSize);
		}

		/// <summary>
		/// Chooses the bytes from terminalOptions.BreakSequence; null options or Default send IAC
		/// BRK. The bytes go straight to SendRaw, past the send buffer and without IAC doubling.
		/// </summary>
		public override void SendBreak(int breakLength)
		{
			this.Log(LogLevel.Debug, "Send BREAK.", new object[0]);
			BreakSequence breakSequence = ((this.terminalOptions == null) ? BreakSequence.Default : this.terminalOptions.BreakSequence);
			if (breakSequence != BreakSequence.Default)
			{
				switch (breakSequence)
				{
					case BreakSequence.TelnetBreakCode:
						this.SendRaw(TelnetChannel.PureBreakSequence, 0, TelnetChannel.PureBreakSequence.Length, System.Net.Sockets.SocketFlags.None);
						return;

					default:
						this.SendRaw(TelnetChannel.TelnetBreakSequence, 0, TelnetChannel.TelnetBreakSequence.Length, System.Net.Sockets.SocketFlags.None);
						return;

					case BreakSequence.ControlC:
						this.SendRaw(TelnetChannel.InterruptSequence, 0, TelnetChannel.InterruptSequence.Length, System.Net.Sockets.SocketFlags.None);
						return;

					case BreakSequence.ControlX:
						this.SendRaw(TelnetChannel.CancelSequence, 0, TelnetChannel.CancelSequence.Length, System.Net.Sockets.SocketFlags.None);
						return;

					case BreakSequence.ControlZ:
						this.SendRaw(TelnetChannel.EndOfFileSequence, 0, TelnetChannel.EndOfFileSequence.Length, System.Net.Sockets.SocketFlags.None);
						return;
				}
			}
			else
			{
				this.SendRaw(TelnetChannel.TelnetBreakSequence, 0, TelnetChannel.TelnetBreakSequence.Length, System.Net.Sockets.SocketFlags.None);
			}
		}

		/// <summary>
		/// Sends IAC NOP directly, bypassing the send buffer.
		/// </summary>
		public override void KeepAlive()
		{
			this.SendRaw(TelnetChannel.KeepAliveSequence, 0, TelnetChannel.KeepAliveSequence.Length, System.Net.Sockets.SocketFlags.None);
		}

		/// <summary>
		/// Closes the TLS socket when present, otherwise the plain one, then clears both under
		/// syncRoot. A second call finds socket null and returns. After Close, sends and reads
		/// throw ObjectDisposedException and Poll returns Closed.
		/// </summary>
		public override void Close()
		{
			lock (this.syncRoot)
			{
				if (this.socket == null)
				{
					return;
				}
				if (this.tlsSocket != null)
					this.tlsSocket.Close();
				else
					this.socket.Close();
				this.socket = null;
				this.tlsSocket = null;
			}
		}

		/// <summary>
		/// Parses with no output and zero room, so at the first data byte or CR the parser steps
		/// back and returns with hasData true. Only command bytes are consumed and answered.
		/// Example: IAC DO 3 'h' consumes three bytes, sends IAC WILL 3 and leaves offset on 'h'.
		/// </summary>
		public void ScanReceived(byte[] data, ref int offset, int length, out bool hasData)
		{
			try
			{
				int num = 0;
				this.ParseTelnetStream(data, ref offset, length, null, ref num, ref num, 0, out hasData);
			}
			catch (Exception ex)
			{
				this.LogException(ex);
				throw;
			}
		}

		/// <summary>
		/// Parser entry point for Receive. outputSpace is the room left in output, and outputOffset
		/// and outputCount advance with each byte written.
		/// </summary>
		public void ParseReceivedData(byte[] data, ref int offset, int length, byte[] output, ref int outputOffset, ref int outputCount, int outputSpace)
		{
			try
			{
				bool hasData;
				this.ParseTelnetStream(data, ref offset, length, output, ref outputOffset, ref outputCount, outputSpace, out hasData);
			}
			catch (Exception ex)
			{
				this.LogException(ex);
				throw;
			}
		}

		/// <summary>
		/// Consumes bytes from offset toward length. It returns after one output byte, after one
		/// finished command, or when the output has no room. When out of room, it steps offset back
		/// so the same byte is read again on the next call, leaving the state unchanged. hasData is
		/// set whenever a byte meant for the caller was seen, whether or not it was written.
		/// </summary>
		public void ParseTelnetStream(byte[] data, ref int offset, int length, byte[] output, ref int outputOffset, ref int outputCount, int outputSpace, out bool hasData)
		{
			hasData = false;
			// Subnegotiation payload is cleared when a new IAC SB block starts, so a block split
			// across two socket reads keeps the bytes that came before the split.
			// subnegotiationCommand is a field and keeps its value across calls.
			while (offset < length)
			{
				byte b = data[offset++];
				OptionSide side;
				switch (this.parserState)
				{
					case ParserState.Data:
						if (b == 13)
						{
							hasData = true;
							// outputSpace is tested before it is decremented, so at 0 the CR is
							// left unread. A written CR enters CarriageReturnPending so that a
							// following NUL can be dropped.
							if (outputSpace-- == 0)
							{
								offset--;
								return;
							}
							output[outputOffset++] = b;
							outputCount++;
							this.parserState = ParserState.CarriageReturnPending;
							continue;
						}
						// IAC starts a command, and nothing is written for it.
						if (b == byte.MaxValue)
						{
							this.parserState = ParserState.InterpretAsReceived;
							continue;
						}
						hasData = true;
						if (outputSpace-- == 0)
						{
							offset--;
							return;
						}
						output[outputOffset++] = b;
						outputCount++;
						// Returns after one plain byte so the caller can copy the following run
						// itself.
						return;

					case ParserState.InterpretAsReceived:
						switch (b)
						{
							// IAC EC is delivered as DEL (127).
							case 247:
								hasData = true;
								if (outputSpace-- == 0)
								{
									offset--;
									return;
								}
								output[outputOffset++] = 127;
								outputCount++;
								this.parserState = ParserState.Data;
								return;

							// IAC IAC is one literal 255 data byte.
							case byte.MaxValue:
								hasData = true;
								if (outputSpace-- == 0)
								{
									offset--;
									return;
								}
								output[outputOffset++] = b;
								outputCount++;
								this.parserState = ParserState.Data;
								return;

							case 250:
								this.parserState = ParserState.SubnegotiationStarted;
								continue;

							case 251:
								this.parserState = ParserState.WillReceived;
								continue;

							case 252:
								this.parserState = ParserState.WontReceived;
								continue;

							case 253:
								this.parserState = ParserState.DoReceived;
								continue;

							case 254:
								this.parserState = ParserState.DontReceived;
								continue;

							// Any other command, such as NOP or GA, is dropped.
							default:
								this.parserState = ParserState.Data;
								return;
						}

					// The byte after IAC SB names the option, and payload from an earlier block is
					// discarded here.
					case ParserState.SubnegotiationStarted:
						this.subnegotiationData.Clear();
						this.currentOption = this.GetOption(b);
						this.parserState = ParserState.SubnegotiationData;
						continue;

					case ParserState.SubnegotiationData:
						if (b == byte.MaxValue)
						{
							this.parserState = ParserState.SubnegotiationInterpret;
							continue;
						}
						// The first payload byte is the verb; the bytes after it are data.
						if (this.subnegotiationCommand.HasValue)
						{
							this.subnegotiationData.Add(b);
							continue;
						}
						this.subnegotiationCommand = b;
						continue;

					case ParserState.SubnegotiationInterpret:
						// A doubled IAC inside a block is one literal 255 byte.
						if (b == byte.MaxValue)
						{
							this.subnegotiationData.Add(b);
							this.parserState = ParserState.SubnegotiationData;
							continue;
						}
						// Any byte after IAC other than SE still closes the block, after an error
						// is logged.
						if (b != 240)
						{
							this.Log(LogLevel.Error, "Unexpected byte ({0:X2}) received during option subnegotiation.", new object[]
							{
								b
							});
						}
						this.parserState = ParserState.Data;
						if (this.subnegotiationCommand.HasValue)
						{
							byte command = this.subnegotiationCommand.Value;
							this.subnegotiationCommand = null;
							// The verb is answered for the remote side if the server's WILL was
							// accepted, and for the local side otherwise. SEND triggers our own
							// subnegotiation, REPLY is checked by ProcessSubnegotiationReply, and
							// other verbs are ignored.
							side = ((this.currentOption.RemoteSide.Status == OptionStatus.Accepted) ? this.currentOption.RemoteSide : this.currentOption.LocalSide);
							switch (command)
							{
								case 1:
									this.SendSubnegotiation(side);
									break;

								case 2:
									this.ProcessSubnegotiationReply(side);
									break;
							}
						}
						return;

					case ParserState.CarriageReturnPending:
						// A NUL after CR is dropped, and any other byte is delivered. Example: CR
						// NUL yields CR, while CR LF yields CR LF.
						if (b != 0)
						{
							hasData = true;
							if (outputSpace-- == 0)
							{
								offset--;
								return;
							}
							output[outputOffset++] = b;
							outputCount++;
						}
						this.parserState = ParserState.Data;
						return;

					// Server WILL is answered through the remote DoSide with DO or DON'T. Binary
					// and Suppress Go Ahead are accepted, Echo is accepted unless echo is local,
					// and every other option is refused.
					case ParserState.WillReceived:
						this.currentOption = this.GetOption(b);
						side = this.currentOption.RemoteSide;
						this.Log(LogLevel.Debug, "Received WILL option for: {0} (0x{1:X2}).", new object[]
						{
							side.OptionName,
							side.OptionCode
						});
						switch (b)
						{
							case 0:
							case 3:
								this.AcceptOption(side);
								break;

							case 1:
								if (this.localEcho)
								{
									this.RefuseOption(side);
								}
								else
								{
									this.AcceptOption(side);
								}
								break;

							default:
								this.RefuseOption(side);
								break;
						}
						this.parserState = ParserState.Data;
						return;

					// Server DO is answered through the local WillSide with WILL or WON'T. Binary,
					// Suppress Go Ahead, terminal type and speed are accepted, and their values go
					// out only on a SEND. NAWS is accepted and the size is sent at once.
					// Authentication is accepted only in explicit mode before TLS is up.
					case ParserState.DoReceived:
						this.currentOption = this.GetOption(b);
						side = this.currentOption.LocalSide;
						this.Log(LogLevel.Debug, "Received DO option for: {0} (0x{1:X2}).", new object[]
						{
							side.OptionName,
							side.OptionCode
						});
						switch (b)
						{
							case 0:
							case 3:
							case 24:
							case 32:
								this.AcceptOption(side);
								break;

							case 31:
								this.AcceptOption(side);
								this.SendSubnegotiation(side);
								break;

							case 37:
								if (this.sslMode == SslMode.Explicit && this.tlsSocket == null)
								{
									this.AcceptOption(side);
								}
								else
								{
									this.RefuseOption(side);
								}
								break;

							default:
								this.RefuseOption(side);
								break;
						}
						this.parserState = ParserState.Data;
						return;

					// WON'T and DON'T are recorded as refused, with no reply sent. A refusal of
					// Authentication while explicit TLS is still pending ends the channel with an
					// exception.
					case ParserState.WontReceived:
					case ParserState.DontReceived:
						this.currentOption = this.GetOption(b);
						side = ((this.parserState == ParserState.WontReceived) ? this.currentOption.RemoteSide : this.currentOption.LocalSide);
						string verb = ((this.parserState == ParserState.WontReceived) ? "WON'T" : "DON'T");
						this.Log(LogLevel.Debug, "Received {0} option for: {1} (0x{2:X2}).", new object[]
						{
							verb,
							side.OptionName,
							side.OptionCode
						});
						side.Status = OptionStatus.Refused;
						this.Log(LogLevel.Debug, "Refused: {0} (0x{1:X2}).", new object[]
						{
							side.OptionName,
							side.OptionCode
						});
						if (b == 37 && this.sslMode == SslMode.Explicit && this.tlsSocket == null)
						{
							throw new TelnetException("Server doesn't support Telnet/SSL.", NetConnectionExceptionStatus.ProtocolError);
						}
						this.parserState = ParserState.Data;
						return;

					default:
						throw new InvalidOperationException("Invalid Telnet State.");
				}
			}
		}

		/// <summary>
		/// Replies only when the side is Unrequested or Refused. When it is Requested, the server's
		/// message is the answer to our own request, so no reply is sent and the exchange ends; an
		/// already Accepted side sends nothing either. The status ends as Accepted in every case.
		/// </summary>
		private void AcceptOption(OptionSide side)
		{
			OptionStatus status = side.Status;
			if (status == OptionStatus.Unrequested || status == OptionStatus.Refused)
			{
				this.CommandBuffer[1] = side.RequestByte;
				this.CommandBuffer[2] = side.OptionCode;
				this.Log(LogLevel.Debug, "Sending {0} accept option for: {1} (0x{2:X2}).", new object[]
				{
					side.RequestVerb,
					side.OptionName,
					side.OptionCode
				});
				this.SendRaw(this.CommandBuffer, 0, 3, System.Net.Sockets.SocketFlags.None);
			}
			side.Status = OptionStatus.Accepted;
			this.Log(LogLevel.Debug, "Accepted: {0} (0x{1:X2}).", new object[]
			{
				side.OptionName,
				side.OptionCode
			});
		}

		/// <summary>
		/// Sends WON'T or DON'T with the option code even if the side is already Refused, then
		/// marks it Refused.
		/// </summary>
		private void RefuseOption(OptionSide side)
		{
			this.CommandBuffer[1] = side.RefuseByte;
			this.CommandBuffer[2] = side.OptionCode;
			this.Log(LogLevel.Debug, "Sending {0} refuse option for: {1} (0x{2:X2}).", new object[]
			{
				side.RefuseVerb,
				side.OptionName,
				side.OptionCode
			});
			this.SendRaw(this.CommandBuffer, 0, 3, System.Net.Sockets.SocketFlags.None);
			side.Status = OptionStatus.Refused;
			this.Log(LogLevel.Debug, "Refused: {0} (0x{1:X2}).", new object[]
			{
				side.OptionName,
				side.OptionCode
			});
		}

		/// <summary>
		/// Sends WILL or DO only from Unrequested or Refused, then marks the side Requested. A
		/// pending or accepted side is left alone, so repeated calls do not resend.
		/// </summary>
		private void RequestOption(OptionSide side)
		{
			switch (side.Status)
			{
				case OptionStatus.Unrequested:
				case OptionStatus.Refused:
					break;

				default:
					return;
			}
			this.CommandBuffer[1] = side.RequestByte;
			this.CommandBuffer[2] = side.OptionCode;
			this.Log(LogLevel.Debug, "Sending {0} request option for: {1} (0x{2:X2}).", new object[]
			{
				side.RequestVerb,
				side.OptionName,
				side.OptionCode
			});
			this.SendRaw(this.CommandBuffer, 0, 3, System.Net.Sockets.SocketFlags.None);
			side.Status = OptionStatus.Requested;
		}

		/// <summary>
		/// Builds IAC SB &lt;code&gt; ... IAC SE in CommandBuffer for Authentication, NAWS,
		/// terminal speed and terminal type. Any other code sends nothing.
		/// </summary>
		private void SendSubnegotiation(OptionSide side)
		{
			int length;
			switch (side.OptionCode)
			{
				case 37:
					{
						bool sslOffered = false;
						// subnegotiationData holds pairs from the server's SEND. The pair whose
						// first byte is 7 must have 0 as its second byte or end the payload alone.
						// Example: [5,0,7,0] passes at i=2, while [7,2] throws.
						for (int i = 0; i < this.subnegotiationData.Count; i += 2)
						{
							if (this.subnegotiationData[i] == 7)
							{
								if (i + 1 < this.subnegotiationData.Count && this.subnegotiationData[i + 1] != 0)
								{
									throw new TelnetException("Server uses unsupported TLS/SSL negotiation routine.", NetConnectionExceptionStatus.ProtocolError);
								}
								sslOffered = true;
								break;
							}
						}
						if (!sslOffered)
						{
							throw new TelnetException("Server doesn't support Telnet/SSL.", NetConnectionExceptionStatus.ProtocolError);
						}
						// Replies IS with the bytes 7, 0 and 1, framed by IAC SB 37 and IAC SE,
						// nine bytes in all.
						this.CommandBuffer[1] = 250;
						this.CommandBuffer[2] = side.OptionCode;
						this.CommandBuffer[3] = 0;
						this.CommandBuffer[4] = 7;
						this.CommandBuffer[5] = 0;
						this.CommandBuffer[6] = 1;
						this.CommandBuffer[7] = byte.MaxValue;
						this.CommandBuffer[8] = 240;
						this.Log(LogLevel.Debug, "Sending subnegotiation Authentication (SSL).", new object[0]);
						this.SendRaw(this.CommandBuffer, 0, 9, System.Net.Sockets.SocketFlags.None);
						return;
					}

				case 31:
					{
						// Writes IAC SB 31, four size bytes from WriteWindowSize with any 255
						// doubled, then IAC SE: 9 to 13 bytes.
						this.CommandBuffer[1] = 250;
						this.CommandBuffer[2] = side.OptionCode;
						length = 3;
						string size = this.WriteWindowSize(this.CommandBuffer, ref length, false);
						this.CommandBuffer[length++] = byte.MaxValue;
						this.CommandBuffer[length++] = 240;
						this.Log(LogLevel.Debug, "Sending subnegotiation About Window Size ({0}).", new object[]
						{
							size
						});
						this.SendRaw(this.CommandBuffer, 0, length, System.Net.Sockets.SocketFlags.None);
						return;
					}

				case 32:
					{
						// Writes IAC SB 32 IS, the 11 ASCII bytes "38400,38400", then IAC SE: 17
						// bytes.
						this.CommandBuffer[1] = 250;
						this.CommandBuffer[2] = side.OptionCode;
						this.CommandBuffer[3] = 0;
						length = 4;
						string speed = this.WriteTerminalSpeed(this.CommandBuffer, ref length, false);
						this.CommandBuffer[length++] = byte.MaxValue;
						this.CommandBuffer[length++] = 240;
						this.Log(LogLevel.Debug, "Sending subnegotiation Terminal Speed ({0}).", new object[]
						{
							speed
						});
						this.SendRaw(this.CommandBuffer, 0, length, System.Net.Sockets.SocketFlags.None);
						return;
					}

				case 24:
					{
						// Writes IAC SB 24 IS, up to 40 ASCII bytes of terminalName, then IAC SE.
						this.CommandBuffer[1] = 250;
						this.CommandBuffer[2] = side.OptionCode;
						this.CommandBuffer[3] = 0;
						length = 4;
						string type = this.WriteTerminalType(this.CommandBuffer, ref length, false);
						this.CommandBuffer[length++] = byte.MaxValue;
						this.CommandBuffer[length++] = 240;
						this.Log(LogLevel.Debug, "Sending subnegotiation Terminal Type ({0}).", new object[]
						{
							type
						});
						this.SendRaw(this.CommandBuffer, 0, length, System.Net.Sockets.SocketFlags.None);
						return;
					}
			}
		}

		/// <summary>
		/// Only Authentication replies are handled. The payload must be exactly 7, 0, 2; anything
		/// else throws, and a match starts the TLS handshake through UpgradeToTls.
		/// </summary>
		private void ProcessSubnegotiationReply(OptionSide side)
		{
			byte code = side.OptionCode;
			if (code != 37)
			{
				return;
			}
			if (this.subnegotiationData.Count != 3 || this.subnegotiationData[0] != 7 || this.subnegotiationData[1] != 0 || this.subnegotiationData[2] != 2)
			{
				throw new TelnetException("Server uses unsupported TLS/SSL negotiation routine.", NetConnectionExceptionStatus.ProtocolError);
			}
			this.UpgradeToTls();
		}

		/// <summary>
		/// Writes width and then height as 16-bit big-endian values. Example: 80x25 gives 0 80 0
		/// 25, and a width of 300 gives 1 44. Larger values keep only their low 16 bits.
		/// </summary>
		private string WriteWindowSize(byte[] data, ref int offset, bool escapeSubnegotiationEnd)
		{
			data[offset] = (byte)(this.terminalWidth >> 8 & 255);
			this.AdvanceEscaped(data, ref offset, escapeSubnegotiationEnd);
			data[offset] = (byte)(this.terminalWidth & 255);
			this.AdvanceEscaped(data, ref offset, escapeSubnegotiationEnd);
			data[offset] = (byte)(this.terminalHeight >> 8 & 255);
			this.AdvanceEscaped(data, ref offset, escapeSubnegotiationEnd);
			data[offset] = (byte)(this.terminalHeight & 255);
			this.AdvanceEscaped(data, ref offset, escapeSubnegotiationEnd);
			return string.Format("{0}x{1}", this.terminalWidth, this.terminalHeight);
		}

		/// <summary>
		/// Steps past the byte just written, first doubling it when it is 255, and when asked, also
		/// when it is 240. Every call in this class passes false, so only 255 is doubled. Example:
		/// a width of 255 is written as 0 255 255.
		/// </summary>
		private void AdvanceEscaped(byte[] data, ref int offset, bool escapeSubnegotiationEnd)
		{
			if (data[offset] == 255)
			{
				data[++offset] = byte.MaxValue;
			}
			if (escapeSubnegotiationEnd && data[offset] == 240)
			{
				data[++offset] = 240;
			}
			offset++;
		}

		/// <summary>
		/// ASCII-encodes terminalName, so non-ASCII characters become '?', and writes at most 40
		/// bytes. The returned name is untruncated and is used for logging.
		/// </summary>
		private string WriteTerminalType(byte[] data, ref int offset, bool escapeSubnegotiationEnd)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(this.terminalName);
			int count = Math.Min(40, bytes.Length);
			Array.Copy(bytes, 0, data, offset, count);
			offset += count;
			return this.terminalName;
		}

		/// <summary>
		/// Writes "38400,38400" from the two speed constants' values, whatever the link speed.
		/// </summary>
		private string WriteTerminalSpeed(byte[] data, ref int offset, bool escapeSubnegotiationEnd)
		{
			string @string = string.Format("{0},{1}", 38400, 38400);
			byte[] bytes = Encoding.ASCII.GetBytes(@string);
			Array.Copy(bytes, 0, data, offset, bytes.Length);
			offset += bytes.Length;
			return @string;
		}

		/// <summary>
		/// Looks up by the boxed byte. Callers pass a byte, so the same code maps to one entry.
		/// </summary>
		private OptionEntry GetOption(byte code)
		{
			OptionEntry entry = (OptionEntry)this.optionTable[code];
			if (entry == null)
			{
				entry = new OptionEntry(code);
				this.optionTable[code] = entry;
			}
			return entry;
		}

		/// <summary>
		/// States of the receive parser. Data is the default value, so a new channel starts outside
		/// any command.
		/// </summary>
		private enum ParserState
		{
			Data = 0,
			CarriageReturnPending = 99,
			InterpretAsReceived = 1,
			WillReceived = 2,
			DoReceived = 3,
			WontReceived = 4,
			DontReceived = 5,
			SubnegotiationStarted = 6,
			SubnegotiationData = 7,
			SubnegotiationInterpret = 8
		}

		private enum ReservedStates
		{
			SpareValue0 = 0,
			SpareValue1 = 1,
			SpareValue2 = 2,
			SpareValue3 = 3,
			SpareValue4 = 4,
			SpareValue5 = 5,
			SpareValue6 = 6,
			SpareValue7 = 7,
			SpareValue10 = 10,
			SpareValue11 = 11,
			SpareValue12 = 12,
			SpareValue13 = 13,
			SpareValue14 = 14,
			SpareValue15 = 15
		}

		/// <summary>
		/// A new side starts Unrequested, and Requested marks our own WILL or DO awaiting an
		/// answer.
		/// </summary>
		private enum OptionStatus
		{
			Unrequested = 0,
			Requested = 1,
			Accepted = 3,
			Refused = 4
		}

		/// <summary>
		/// One direction of an option. Subclasses supply the bytes and verbs to send: WillSide for
		/// what this client does, DoSide for what the server does.
		/// </summary>
		private abstract class OptionSide
		{
			private OptionStatus status;

			protected OptionEntry optionEntry;

			public OptionSide(OptionEntry entry)
			{
				this.optionEntry = entry;
			}

			public byte OptionCode
			{
				get
				{
					return this.optionEntry.OptionCode;
				}
			}

			public string OptionName
			{
				get
				{
					return this.optionEntry.OptionName;
				}
			}

			public OptionStatus Status
			{
				get
				{
					return this.status;
				}
				set
				{
					this.status = value;
				}
			}

			public abstract byte RequestByte { get; }

			public abstract byte RefuseByte { get; }

			public abstract string RequestVerb { get; }

			public abstract string RefuseVerb { get; }

			public abstract bool IsWill { get; }
		}

		private class WillSide : TelnetChannel.OptionSide
		{
			public WillSide(TelnetChannel.OptionEntry entry)
				: base(entry)
			{
			}

			public override byte RequestByte
			{
				get
				{
					return 251;
				}
			}

			public override byte RefuseByte
			{
				get
				{
					return 252;
				}
			}

			public override string RequestVerb
			{
				get
				{
					return "WILL";
				}
			}

			public override string RefuseVerb
			{
				get
				{
					return "WON'T";
				}
			}

			public override bool IsWill
			{
				get
				{
					return true;
				}
			}
		}

		private class DoSide : TelnetChannel.OptionSide
		{
			public DoSide(TelnetChannel.OptionEntry entry)
				: base(entry)
			{
			}

			public override byte RequestByte
			{
				get
				{
					return 253;
				}
			}

			public override byte RefuseByte
			{
				get
				{
					return 254;
				}
			}

			public override string RequestVerb
			{
				get
				{
					return "DO";
				}
			}

			public override string RefuseVerb
			{
				get
				{
					return "DON'T";
				}
			}

			public override bool IsWill
			{
				get
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Per-option record holding the name and two sides built on first use. LocalSide, a
		/// WillSide, answers the server's DO and DON'T, and RemoteSide, a DoSide, answers its WILL
		/// and WON'T.
		/// </summary>
		private class OptionEntry
		{
			private byte code;

			private TelnetChannel.OptionSide localSide;

			private TelnetChannel.OptionSide remoteSide;

			public OptionEntry(byte code)
			{
				this.code = code;
			}

			public byte OptionCode
			{
				get
				{
					return this.code;
				}
			}

			/// <summary>
			/// Used only in log messages; codes not listed show as Unknown.
			/// </summary>
			public string OptionName
			{
				get
				{
					switch (this.code)
					{
						case 0:
							return "Binary Transmission";

						case 1:
							return "Echo";

						case 3:
							return "Suppress Go Ahead";

						case 5:
							return "Status";

						case 24:
							return "Terminal type";

						case 25:
							return "End of record";

						case 31:
							return "Negotiate About Window Size";

						case 32:
							return "Terminal speed";

						case 33:
							return "Remote flow control";

						case 35:
							return "X display location";

						case 36:
							return "Environment";

						case 37:
							return "Authentication";

						case 39:
							return "New environment";

						case 46:
							return "Start TLS";
					}
					return "Unknown";
				}
			}

			public TelnetChannel.OptionSide LocalSide
			{
				get
				{
					if (this.localSide == null)
					{
						this.localSide = new TelnetChannel.WillSide(this);
					}
					return this.localSide;
				}
			}

			public TelnetChannel.OptionSide RemoteSide
			{
				get
				{
					if (this.remoteSide == null)
					{
						this.remoteSide = new TelnetChannel.DoSide(this);
					}
					return this.remoteSide;
				}
			}
		}
	}
}
