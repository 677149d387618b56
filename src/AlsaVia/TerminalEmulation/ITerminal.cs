/*
 * Public terminal surface made up of events for remote resize, action requests, disconnection and
 * received data; properties for screen, scripting, transfers, font, palette, options, recorder and
 * history length; binding to a shell channel factory; and capture saving. It inherits IDisposable
 * and exposes IsDisposed so callers can check state after disposal.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Security;

namespace AlsaVia.TerminalEmulation
{
	public interface ITerminal : IDisposable
	{
		event RemoteResizeEventHandler RemoteResize;
		event ActionRequestEventHandler ActionRequested;
		event EventHandler Disconnected;
		event DataReceivedEventHandler DataReceived;

		bool IsDisposed { get; }
		Size CellSize { get; }
		TerminalScreen Screen { get; }
		Scripting Scripting { get; }
		FileTransfers Transfers { get; }
		TerminalFont TerminalFont { get; set; }
		TerminalPalette Palette { get; set; }
		TerminalOptions Options { get; set; }
		TextWriter Recorder { get; set; }
		int HistoryLength { get; }

		/// <summary>
		/// Takes columns first, then rows, the same order as
		/// IShellChannelFactory.CreateShellChannel.
		/// </summary>
		void SetScreenSize(int columns, int rows);
		void Bind(IShellChannelFactory factory);
		void Unbind();
		/// <summary>
		/// Every SendToServer overload is marked obsolete and hidden from property grids and
		/// IntelliSense. Callers are directed to Scripting.Send instead, so new code should not add
		/// uses of these overloads.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("SendToServer is deprecated, please use Scripting.Send instead.")]
		void SendToServer(ConsoleKeyInfo key);
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("SendToServer is deprecated, please use Scripting.Send instead.")]
		void SendToServer(FunctionKey key, ConsoleModifiers modifiers);
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("SendToServer is deprecated, please use Scripting.Send instead.")]
		void SendToServer(FunctionKey key);
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("SendToServer is deprecated, please use Scripting.Send instead.")]
		void SendToServer(string text);
		/// <summary>
		/// Sends count bytes of data starting at offset.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("SendToServer is deprecated, please use Scripting.Send instead.")]
		void SendToServer(byte[] data, int offset, int count);
		/// <summary>
		/// The four Save overloads write either to a file path or to a caller's Stream, and can
		/// take TerminalCaptureOptions flags such as SaveHistory.
		/// </summary>
		[SecuritySafeCritical]
		void Save(string path, TerminalCaptureFormat format);
		[SecuritySafeCritical]
		void Save(Stream output, TerminalCaptureFormat format);
		[SecuritySafeCritical]
		void Save(string path, TerminalCaptureFormat format, TerminalCaptureOptions options);
		[SecuritySafeCritical]
		void Save(Stream output, TerminalCaptureFormat format, TerminalCaptureOptions options);
	}
}
