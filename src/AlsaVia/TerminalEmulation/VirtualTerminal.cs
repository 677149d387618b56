using System;
using System.Drawing;
using System.IO;
using System.Threading;
using AlsaVia.TerminalEmulation.Interop;

namespace AlsaVia.TerminalEmulation
{
	/// <summary>
	/// A terminal without a window: the screen is kept in memory, data is received when Scripting
	/// asks for it (no background thread), and the screen can be read through Screen or saved.
	/// </summary>
	public class VirtualTerminal : ITerminal, ILoggingTerminal, IActionHandler
	{
		private readonly object syncRoot = new object();
		private readonly TerminalScreen2 screenBuffer;
		private readonly ChannelHost channelHost;
		private readonly Scripting scripting;
		private readonly FileTransfers fileTransfers;
		private readonly TerminalScreen terminalScreen;
		private TerminalOptions options;
		private TextWriter recorder;
		private IVerboseLoggerOwner loggerOwner;
		private bool disposed;

		public event RemoteResizeEventHandler RemoteResize;
		public event ActionRequestEventHandler ActionRequested;
		public event EventHandler Disconnected;

		public event DataReceivedEventHandler DataReceived
		{
			add { scripting.DataReceived += value; }
			remove { scripting.DataReceived -= value; }
		}

		public VirtualTerminal(int columns, int rows)
		{
			EnsureSize(columns, rows);
			screenBuffer = new TerminalScreen2(TerminalRenderer.CreateDummy(), null, this, columns, rows, null);
			channelHost = new ChannelHost();
			scripting = new Scripting(channelHost, this, screenBuffer);
			fileTransfers = new FileTransfers(this, channelHost, channelHost, channelHost);
			terminalScreen = new TerminalScreen(screenBuffer, scripting.Receiver.Terminal);
			Options = new TerminalOptions();
		}

		/// <summary>
		/// Both dimensions must be within 1..1023.
		/// </summary>
		internal static void EnsureSize(int columns, int rows)
		{
			if (columns <= 0 || columns >= 1024)
				throw ArgumentHelper.CreateOutOfRangeException("columns", columns, "Argument is out of range of valid values.");
			if (rows <= 0 || rows >= 1024)
				throw ArgumentHelper.CreateOutOfRangeException("rows", rows, "Argument is out of range of valid values.");
		}

		public bool IsDisposed { get { return disposed; } }

		public Size CellSize { get { return new Size(screenBuffer.ScrollTop, screenBuffer.ScrollBottom); } }

		public TerminalScreen Screen { get { return terminalScreen; } }

		public Scripting Scripting { get { return scripting; } }

		public FileTransfers Transfers { get { return fileTransfers; } }

		public TerminalFont TerminalFont
		{
			get { return screenBuffer.Font; }
			set { screenBuffer.Font = value; }
		}

		public TerminalPalette Palette
		{
			get { return screenBuffer.Palette; }
			set { screenBuffer.Palette = value; }
		}

		/// <summary>
		/// The terminal keeps its own writable copy, shared by scripting, channel, buffer and screen.
		/// </summary>
		public TerminalOptions Options
		{
			get { return options; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				if (value == options)
					return;
				options = value.GetWritableCopy();
				scripting.SetOptions(options);
				channelHost.ApplyOptions(options);
				screenBuffer.ApplyOptions(options);
				terminalScreen.ApplyOptions(options);
			}
		}

		public TextWriter Recorder
		{
			get { return recorder; }
			set
			{
				recorder = value;
				scripting.SetTraceOutput(value);
			}
		}

		public int HistoryLength { get { return screenBuffer.PageNumber; } }

		public void SetScreenSize(int columns, int rows)
		{
			EnsureSize(columns, rows);
			CheckDisposed();
			screenBuffer.Resize(columns, rows);
			channelHost.ResizeChannel(columns, rows);
		}

		internal void SetScreen(IScreen screen)
		{
			screen.Resize(screenBuffer.BottomMargin, screenBuffer.Width);
			screenBuffer.Screen = screen;
		}

		public void Bind(IShellChannelFactory factory)
		{
			if (factory == null)
				throw new ArgumentNullException("factory");
			lock (syncRoot)
			{
				CheckDisposed();
				if (channelHost.IsBound)
					throw new TerminalException(TerminalExceptionStatus.OperationFailure, "The terminal is already bound to a channel.");
				ShellChannel shellChannel = factory.CreateShellChannel(options, screenBuffer.BottomMargin, screenBuffer.Width);
				channelHost.SetChannel(shellChannel);
				loggerOwner = factory as IVerboseLoggerOwner;
			}
		}

		public void Unbind()
		{
			bool unbound = false;
			lock (syncRoot)
			{
				CheckDisposed();
				if (channelHost.IsBound)
				{
					channelHost.Detach();
					loggerOwner = null;
					unbound = true;
				}
			}
			if (unbound)
				((ILoggingTerminal)this).Activate();
		}

		public void SendToServer(ConsoleKeyInfo key) { scripting.Send(key); }

		public void SendToServer(FunctionKey key, ConsoleModifiers modifiers) { scripting.Send(key, modifiers); }

		public void SendToServer(FunctionKey key) { scripting.Send(key); }

		public void SendToServer(string text) { scripting.Send(text); }

		public void SendToServer(byte[] data, int offset, int count) { scripting.SendData(data, offset, count); }

		public void Save(string path, TerminalCaptureFormat format)
		{
			Save(path, format, (TerminalCaptureOptions)0);
		}

		public void Save(Stream output, TerminalCaptureFormat format)
		{
			Save(output, format, (TerminalCaptureOptions)0);
		}

		public void Save(string path, TerminalCaptureFormat format, TerminalCaptureOptions captureOptions)
		{
			using (FileStream output = File.Create(path))
				Save(output, format, captureOptions);
		}

		public void Save(Stream output, TerminalCaptureFormat format, TerminalCaptureOptions captureOptions)
		{
			CheckDisposed();
			screenBuffer.Capture(output, format, captureOptions, screenBuffer.Font, ConnectionPhase.Inactive);
		}

		public void Dispose()
		{
			lock (syncRoot)
			{
				if (disposed)
					return;
				disposed = true;
				screenBuffer.Release();
				channelHost.Detach();
			}
		}

		private void CheckDisposed()
		{
			if (disposed)
				throw new ObjectDisposedException(GetType().Name);
		}

		#region ILoggingTerminal

		void ILoggingTerminal.LogException(Exception exception)
		{
			ShellChannel shellChannel = channelHost.Channel;
			if (shellChannel != null && shellChannel.GetConnectionState() == ShellChannelState.NotConnected)
			{
				channelHost.SetChannel(null);
				OnDisconnected();
			}
		}

		/// <summary>
		/// Called when the channel closed or was unbound.
		/// </summary>
		void ILoggingTerminal.Activate()
		{
			OnDisconnected();
		}

		private void OnDisconnected()
		{
			EventHandler handler = Disconnected;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		IVerboseLoggerOwner ILoggingTerminal.LoggerOwner { get { return loggerOwner; } }

		void ILoggingTerminal.WriteLogBytes(LogLevel level, string area, string message, byte[] data, int offset, int count)
		{
			IVerboseLoggerOwner owner = loggerOwner;
			IVerboseLogger logger = owner != null ? owner.LogWriter : null;
			if (logger != null && logger.Level <= level)
				logger.Write(level, GetType(), 0, area, message, data, offset, count);
		}

		void ILoggingTerminal.WriteLogFormat(LogLevel level, string area, string format, params object[] args)
		{
			IVerboseLoggerOwner owner = loggerOwner;
			IVerboseLogger logger = owner != null ? owner.LogWriter : null;
			if (logger != null && logger.Level <= level)
				logger.Write(level, GetType(), 0, area, args != null && args.Length > 0 ? string.Format(format, args) : format);
		}

		#endregion

		#region IActionHandler

		void IActionHandler.Reset()
		{
		}

		void IActionHandler.Activate()
		{
		}

		void IActionHandler.HandleAction(ActionRequestEventArgs e)
		{
			if (e.Action == RequestedAction.ResizeScreen)
			{
				RemoteResizeEventHandler resize = RemoteResize;
				if (resize != null)
					resize(this, new RemoteResizeEventArgs(e.Number, e.Number2));
			}
			ActionRequestEventHandler handler = ActionRequested;
			if (handler != null)
				handler(this, e);
		}

		void IActionHandler.Flush()
		{
		}

		void IActionHandler.ReadCursorPosition(ref int column, ref int row)
		{
		}

		#endregion
	}
}
