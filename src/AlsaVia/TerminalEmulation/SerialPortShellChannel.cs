/*
 * Adapts a serial port to the ShellChannel interface that a VirtualTerminal reads from and writes
 * to. Incoming bytes arrive through one asynchronous BaseStream read at a time into a 4096-byte
 * buffer. Poll completes that read and appends its bytes to a ByteBuffer, which Receive and
 * Available then serve from. Send writes straight to the port's stream. Terminal size is only
 * stored, and logging goes through the owning SerialPortChannel's LogWriter when its level allows.
 */
using System;
using System.Threading;
using System.Diagnostics;
using BinaryStreams;

namespace AlsaVia.TerminalEmulation
{
	internal class SerialPortShellChannel: ShellChannel
	{
		#region Fields & Properties, Constructor
		public const int DefaultColumns = 80;
		public const int DefaultRows = 24;
		/// <summary>
		/// Shared counter that gives each instance a distinct log id; Interlocked.Increment keeps
		/// the ids unique when channels are built on several threads.
		/// </summary>
		private static int nextLogEntityId = 0;

		private int _logEntityId;
		private readonly SerialPortChannel channel;
		private readonly ShellChannelOptions options;
		private int columns = 80;
		private int rows = 24;
		private System.IO.Ports.SerialPort port;
		/// <summary>
		/// Bytes already read from the port but not yet handed out by Receive.
		/// </summary>
		private ByteBuffer stream;
		private byte[] buffer;
		/// <summary>
		/// The pending BeginRead, kept across Poll calls so a wait that times out does not abandon
		/// the read; null when no read is outstanding.
		/// </summary>
		private IAsyncResult result;
		
		internal SerialPortShellChannel(SerialPortChannel channel): this(channel, ShellChannelOptions.Shell | ShellChannelOptions.Terminal, -1, -1)
		{
		}
		
		internal SerialPortShellChannel(SerialPortChannel channel, int columns, int rows): this(channel, ShellChannelOptions.Shell | ShellChannelOptions.Terminal, columns, rows)
		{
		}

		private SerialPortShellChannel(SerialPortChannel channel, ShellChannelOptions options, int columns, int rows)
		{
			this._logEntityId = System.Threading.Interlocked.Increment(ref nextLogEntityId);
			this.channel = channel;
			this.options = options;
			// Negative sizes, as passed by the shorter constructors, become 80 and 24; zero is
			// kept.
			this.columns = columns < 0 ? DefaultColumns : columns;
			this.rows = rows < 0 ? DefaultRows : rows;
			this.port = channel.Port;
			this.stream = new ByteBuffer();
			this.buffer = new byte[4096];
			// Any exception from Open propagates out of the constructor.
			if(!this.port.IsOpen)
			{
				this.port.Open();
			}
		}
		#endregion
		
		#region Overrides
		public override ShellChannelOptions Options {
			get {
				return this.options;
			}
		}
		/// <summary>
		/// When nothing is buffered, a zero-timeout Poll lets a read that has already finished land
		/// before the count is taken; it may also start a new BeginRead.
		/// </summary>
		public override int Available {
			get {
				if(this.stream.Length == 0)
				{
					this.Poll(0);
				}
				return (int)Math.Min(this.stream.Length, int.MaxValue);
			}
		}
		public override bool Connected {
			get {
				return this.port.IsOpen;
			}
		}
		public override int TerminalWidth {
			get {
				return this.columns;
			}
		}
		public override int TerminalHeight {
			get {
				return this.rows;
			}
		}
		
		public override ShellChannelState GetConnectionState()
		{
			if(this.port.IsOpen)
			{
				return ShellChannelState.Connected;
			}
			return ShellChannelState.NotConnected;
		}

		public override PollResult Poll(int microSeconds)
		{
			// Buffered bytes are reported before the port state is checked, so data read before a
			// close can still be drained.
			if(this.stream.Length > 0)
			{
				return PollResult.DataAvailable;
			}
			if(!this.port.IsOpen)
			{
				return PollResult.Closed;
			}
			if(this.result == null)
			{
				this.result = this.port.BaseStream.BeginRead(this.buffer, 0, this.buffer.Length, null, null);
			}
			// Converts microseconds to milliseconds for WaitOne, truncating: 2500 gives 2 ms, 500
			// gives 0 and returns at once, and -1 stays -1 to wait without limit.
			int timeout = microSeconds > 0 ? microSeconds / 1000 : microSeconds;
			if(!this.result.AsyncWaitHandle.WaitOne(timeout))
			{
				return PollResult.NoData;
			}				
			try
			{
				// The finally block clears result after EndRead, even when EndRead throws, so the
				// next Poll starts a fresh read.
				int totalBytes = this.port.BaseStream.EndRead(this.result);
				this.LogMessage(LogLevel.Trace, "Received {0} byte(s) of data.", totalBytes);
				this.LogData(LogLevel.Debug, "Received data: ", this.buffer, 0, totalBytes);
				// A zero-byte read counts as Closed only if the port has shut; otherwise it is
				// NoData, with a 1 ms pause when the caller asked to wait.
				if(totalBytes <= 0)
				{
					if(!this.port.IsOpen)
					{
						return PollResult.Closed;
					}
					if(timeout > 0)
					{
						System.Threading.Thread.Sleep(1);
					}
					return PollResult.NoData;
				}
				this.stream.Write(this.buffer, 0, totalBytes);
				return PollResult.DataAvailable;
			}
			finally
			{
				this.result = null;
			}
		}

		/// <summary>
		/// Writes synchronously after argument checks; an empty request returns 0 without touching
		/// the port.
		/// </summary>
		public override int Send(byte[] buffer, int offset, int count)
		{
			if(buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			if(count < 0)
			{
				throw new ArgumentOutOfRangeException("count");
			}
			if(offset < 0)
			{
				throw new ArgumentOutOfRangeException("offset");
			}
			if(offset + count > buffer.Length)
			{
				throw new ArgumentException("The sum of offset and count is larger than the buffer length.");
			}
			if(count == 0)
			{
				return 0;
			}
			this.port.BaseStream.Write(buffer, offset, count);
			this.LogMessage(LogLevel.Trace, "Sent {0} byte(s) of data.", count);
			this.LogData(LogLevel.Debug, "Sent data: ", buffer, offset, count);
			return count;
		}

		public override int Receive(byte[] buffer, int offset, int count)
		{
			if(buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			if(count < 0)
			{
				throw new ArgumentOutOfRangeException("count");
			}
			if(offset < 0)
			{
				throw new ArgumentOutOfRangeException("offset");
			}
			if(offset + count > buffer.Length)
			{
				throw new ArgumentException("The sum of offset and count is larger than the buffer length.");
			}
			if(count == 0)
			{
				return 0;
			}
			// With nothing buffered, blocks in Poll(-1) until the pending read completes; a closed
			// port yields 0.
			if(this.stream.Length == 0 && this.Poll(-1) == PollResult.Closed)
			{
				return 0;
			}
			return this.stream.Read(buffer, offset, count);
		}

		/// <summary>
		/// Only records the new size for TerminalWidth and TerminalHeight; nothing is sent to the
		/// device.
		/// </summary>
		public override void SetTerminalSize(int width, int height)
		{
			this.columns = width;
			this.rows = height;
		}
		
		public override void Close()
		{
			this.port.Close();
		}
		#endregion
		
		#region Logging exchange
		internal void LogData(LogLevel level, string text, byte[] buffer, int offset, int count)
		{
			IVerboseLogger log = this.channel.LogWriter;
			// Writes only when a logger is set and its Level is at or below the entry's level.
			if(log != null && log.Level <= level)
			{
				log.Write(level, typeof(System.IO.Ports.SerialPort), this._logEntityId, "Info", text, buffer, offset, count);
			}
		}
		
		internal void LogMessage(LogLevel level, string text, params object[] arguments)
		{
			IVerboseLogger log = this.channel.LogWriter;
			if(log != null && log.Level <= level)
			{
				string formattedText;
				// string.Format runs only when arguments are given, so a text with braces and no
				// arguments is logged as is.
				if(arguments != null && arguments.Length > 0)
				{
					formattedText = string.Format(text, arguments);
				}
				else
				{
					formattedText = text;
				}
				log.Write(level, typeof(System.IO.Ports.SerialPort), this._logEntityId, "Info", formattedText);
			}
		}
		#endregion
	}
}
