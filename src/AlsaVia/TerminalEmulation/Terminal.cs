using System;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using AlsaVia.Threading;
using AlsaVia.TerminalEmulation.Interop;

namespace AlsaVia.TerminalEmulation
{
	/// <summary>
	/// Defines the types of text selection mode.
	/// </summary>
	public enum TextSelectionMode
	{
		/// <summary>
		/// Uses standard text selection mode.
		/// </summary>
		Standard,

		/// <summary>
		/// Uses block text selection mode.
		/// </summary>
		Block,
	}
	/// <summary>
	/// Defines the types of terminal sessions.
	/// </summary>
	public enum TerminalType
	{
		/// <summary>
		/// ANSI terminal emulation type.
		/// </summary>
		Ansi,

		/// <summary>
		/// WYSE-60 terminal type.
		/// </summary>
		Wyse60,

		/// <summary>
		/// UNIX PICK terminal type.
		/// </summary>
		Pick,

		/// <summary>
		/// VT-52 terminal type.
		/// </summary>
		VT52,

		/// <summary>
		/// xterm terminal type (ANSI with ESC-prefixed Alt keys).
		/// </summary>
		Xterm,
	}
	/// <summary>
	/// Defines the available terminal statuses.
	/// </summary>
	public enum TerminalState
	{
		/// <summary>
		/// Data packet was received.
		/// </summary>
		DataReceived,

		/// <summary>
		/// No data is available.
		/// </summary>
		NoDataAvailable,

		/// <summary>
		/// Connection is closed.
		/// </summary>
		Disconnected,
	}
	/// <summary>
	/// Defines the available terminal exception statuses.
	/// </summary>
	public enum TerminalExceptionStatus
	{
		/// <summary>
		/// Unclassifiable error.
		/// </summary>
		UnclassifiableError,

		/// <summary>
		/// Operation failure.
		/// </summary>
		OperationFailure,

		/// <summary>
		/// Receiving error.
		/// </summary>
		ReceivingError,

		/// <summary>
		/// Processing error.
		/// </summary>
		ProcessingError,

		/// <summary>
		/// Connection timed out.
		/// </summary>
		Timeout,
	}
	/// <summary>
	/// Defines the styles of terminal font.
	/// </summary>
	[Flags()]
	public enum TerminalFontStyles
	{
		/// <summary>
		/// Regular font.
		/// </summary>
		Regular = 0x0,

		/// <summary>
		/// Bold style.
		/// </summary>
		Bold = 0x1,

		/// <summary>
		/// Italic style.
		/// </summary>
		Italic = 0x2,
	}
}

namespace AlsaVia.TerminalEmulation.Interop
{
	/// <summary>
	/// Defines methods that must be implemented by screen emulation classes.
	/// </summary>
	public interface IScreen
	{
		#region Methods

		/// <summary>
		/// Resizes the screen buffer.
		/// </summary>
		/// <param name="width">New size in characters.</param>
		/// <param name="height">New size in characters.</param>
		void Resize(
			int width,
			int height);

		/// <summary>
		/// Copies the rectangular block within the screen buffer.
		/// </summary>
		/// <param name="sourceLeft">Left side of the source rectangle.</param>
		/// <param name="sourceTop">Top of the source rectangle.</param>
		/// <param name="targetLeft">Left side of the target rectangle.</param>
		/// <param name="targetTop">Top of the target rectangle.</param>
		/// <param name="width">Width of the rectangles.</param>
		/// <param name="height">Height of the rectangles.</param>
		void Copy(
			int sourceLeft,
			int sourceTop,
			int targetLeft,
			int targetTop,
			int width,
			int height);

		/// <summary>
		/// Clears the block within the screen buffer.
		/// </summary>
		/// <param name="left">Left side of the clearing block.</param>
		/// <param name="top">Top of the clearing block.</param>
		/// <param name="width">Width of the block.</param>
		/// <param name="height">Height of the block.</param>
		void Clear(
			int left,
			int top,
			int width,
			int height);

		/// <summary>
		/// Scrolls the buffer.
		/// </summary>
		/// <param name="rows">Rows to scroll the buffer to.</param>
		void Scroll(
			int rows);

		/// <summary>
		/// Writes a piece of text to the screen.
		/// </summary>
		/// <param name="left">Left position of the text.</param>
		/// <param name="top">Top position of the text.</param>
		/// <param name="text">Text to write to screen buffer.</param>
		void Write(
			int left,
			int top,
			string text);

		/// <summary>
		/// Sets the position and the mode of the cursor.
		/// </summary>
		/// <param name="x">Horizontal position of the cursor.</param>
		/// <param name="y">Vertical position of the cursor.</param>
		/// <param name="visible">Indicates whether the cursor is visible.</param>
		void SetCursorPosition(
			int x,
			int y,
			bool visible);

		/// <summary>
		/// Sets foreground and background colors.
		/// </summary>
		/// <param name="foreground">Foreground color index.</param>
		/// <param name="background">Background color index.</param>
		void SetColor(
			int foreground,
			int background);

		#endregion
	}
}
