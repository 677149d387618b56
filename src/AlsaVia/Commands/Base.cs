/*
 * Runs a command on its own worker thread and gives it the session's input and output streams,
 * text output in the session encoding, and an interactive line reader. Start stores the streams,
 * calls OnStarting, then starts a thread that runs Execute. When Execute ends, by returning or by
 * throwing, the thread raises Finished, clears the running flag and signals the event that
 * WaitForExit waits on; an exception sets exit status 127. When a terminal writer is present,
 * ReadLineEdited echoes input and handles cursor keys, delete, insert mode and up to 64 history
 * lines; without one it only collects characters up to '\n'. Shutdown makes later reads and writes
 * throw ShutDownException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using AlsaVia.Net.Protocols;
using AlsaVia.Net.Protocols.Ssh;

namespace AlsaVia.Commands
{

//////////////////////////////////////////////////////////////////////////////

abstract class CommandSession : ICommand, ILogOutput
{

//////////////////////////////////////////////////////////////////////////////

readonly Encoding encoding_;
readonly ICommandContext context_;
readonly IProtocolSession logger_;
readonly ISshStream channel_;
/// <summary>
/// Terminal writer taken from the context at Start; when it is null, ReadLineEdited collects plain
/// lines with no echo or editing.
/// </summary>
TerminalWriter scp_;
Thread thread_;
/// <summary>
/// These flags are volatile because the worker thread reads them while other threads set them.
/// </summary>
volatile bool running_;
volatile bool closed_;
volatile bool destroyed_;
int exitCode_;
Stream stream1_;
Stream stream2_;
/// <summary>
/// Signalled once at the end of ThreadProc; it is created unsignalled, so WaitForExit blocks until
/// the command finishes or the timeout passes.
/// </summary>
readonly ManualResetEvent handle_;
/// <summary>
/// Escape parsing is a small state machine: ESC sets readingEscapeCode_, a following '[' switches
/// to readingEscapeSequence_, and later characters collect in escapeSequence_ until a final ASCII
/// letter or '~'.
/// </summary>
bool readingEscapeCode_;
bool readingEscapeSequence_;
/// <summary>
/// Cursor index within currentLine_, kept in the range 0 to currentLine_.Length and mirrored on the
/// terminal.
/// </summary>
int cursorPosition_;
/// <summary>
/// When true, a typed character replaces the one under the cursor; when false, it is inserted and
/// the tail is shifted right.
/// </summary>
bool insertMode_;
/// <summary>
/// History with the most recent line at index 0; an empty entry at index 0 holds the line being
/// edited while browsing.
/// </summary>
List<string> lines_ = new List<string>();
/// <summary>
/// -1 means the user is not browsing history; otherwise it is an index into lines_.
/// </summary>
int historyIndex_ = -1;
char? pendingChar_;
StringBuilder escapeSequence_ = new StringBuilder();
StringBuilder currentLine_ = new StringBuilder();

//////////////////////////////////////////////////////////////////////////////

protected CommandSession(ICommandContext context)
{
	context_ = context;
	channel_ = context.Channel;
	logger_ = context.Session;
	encoding_ = context.Session.GetEncoding();
	handle_ = new ManualResetEvent(false);
}

//////////////////////////////////////////////////////////////////////////////

int ICommand.ExitStatus
	{ get { return exitCode_; } }

//////////////////////////////////////////////////////////////////////////////

protected void SetExitStatus(int exitCode)
{
	exitCode_ = exitCode;
}

//////////////////////////////////////////////////////////////////////////////

protected TerminalWriter Terminal
	{ get { return scp_; } }

//////////////////////////////////////////////////////////////////////////////

protected Stream Input
	{ get { return stream1_; } }

//////////////////////////////////////////////////////////////////////////////

protected Stream Output
	{ get { return stream2_; } }

//////////////////////////////////////////////////////////////////////////////

protected ICommandContext Context
	{ get { return context_; } }

//////////////////////////////////////////////////////////////////////////////

internal void ReportException(Exception error)
{
	logger_.ReportException(channel_, error);
}

//////////////////////////////////////////////////////////////////////////////
#region ICommand members

bool ICommand.IsRunning
	{ get { return running_; } }

//////////////////////////////////////////////////////////////////////////////

void ICommand.Start(Stream stream1, Stream stream2, Stream stream3)
{
	scp_ = context_.State;

	running_ = true;

	stream1_ = stream1;
	stream2_ = stream2;

	OnStarting();

	// The worker thread's name is the caller's thread name with ".Process" appended, which ties it
	// to the caller in logs.
	thread_ = new Thread(ThreadProc);
	thread_.Name = Thread.CurrentThread.Name + ".Process";
	thread_.Start();
}

//////////////////////////////////////////////////////////////////////////////

void ICommand.Close()
{
	// Only marks the command closed; ThreadProc uses the mark to log a later
	// ObjectDisposedException at Info level instead of reporting it.
	closed_ = true;
}

//////////////////////////////////////////////////////////////////////////////

void ICommand.Shutdown()
{
	// The flag is set before OnShutdown runs, so anything OnShutdown unblocks sees ThrowIfShutDown
	// fire.
	destroyed_ = true;
	OnShutdown();
}

//////////////////////////////////////////////////////////////////////////////

bool ICommand.WaitForExit(int timeout)
{
	return handle_.WaitOne(timeout, false);
}

//////////////////////////////////////////////////////////////////////////////

public event EventHandler Finished;

#endregion
//////////////////////////////////////////////////////////////////////////////

void ThreadProc()
{
	try
	{
		Execute();
	}
	catch (ObjectDisposedException error)
	{
		// ShutDownException derives from ObjectDisposedException and so lands here; closed or
		// shut-down cases are logged quietly, and any other disposal is reported.
		if (!closed_ && !(error is ShutDownException))
			ReportException(error);
		else
			logger_.Log(LogLevel.Info, "Command failed due to closed channel.");

		exitCode_ = 127;
	}
	catch (Exception error)
	{
		ReportException(error);

		exitCode_ = 127;
	}

	// The handler is copied to a local so it cannot be removed between the null check and the
	// call.
	EventHandler finished = Finished;

	if (finished != null)
		finished(this, EventArgs.Empty);

	// IsRunning is cleared before the handle is set, so a caller released by WaitForExit already
	// sees the command as stopped.
	running_ = false;

	handle_.Set();
}

//////////////////////////////////////////////////////////////////////////////

protected virtual void Execute()
{
}

//////////////////////////////////////////////////////////////////////////////

protected virtual void OnStarting()
{
}

//////////////////////////////////////////////////////////////////////////////

protected virtual void OnShutdown()
{
}

//////////////////////////////////////////////////////////////////////////////

protected void ThrowIfShutDown()
{
	if (destroyed_)
		throw new ShutDownException("Process was shut down.");
}

//////////////////////////////////////////////////////////////////////////////

public void Reset()
{
	ThrowIfShutDown();

	scp_.ClearScreen();
	cursorPosition_ = 0;
}

//////////////////////////////////////////////////////////////////////////////

void WriteTextLine(string text, bool appendNewLine)
{
	ThrowIfShutDown();

	if (appendNewLine)
		text += '\n';

	byte[] buffer = encoding_.GetBytes(text);
	stream2_.Write(buffer, 0, buffer.Length);
}

//////////////////////////////////////////////////////////////////////////////

public void WriteInfo(string text, params object[] args)
{
	// The text is formatted only when arguments are given, so braces in plain text are not read as
	// format items.
	if ((args != null) && (args.Length > 0))
		WriteTextLine(string.Format(text, args), false);
	else
		WriteTextLine(text, false);
}

//////////////////////////////////////////////////////////////////////////////

public void WriteDebug(string text, params object[] args)
{
	if ((args != null) && (args.Length > 0))
		WriteTextLine(string.Format(text, args), true);
	else
		WriteTextLine(text, true);
}

//////////////////////////////////////////////////////////////////////////////

public void Attach(object obj)
{
	WriteTextLine(obj.ToString(), false);
}

//////////////////////////////////////////////////////////////////////////////

public void Detach(object obj)
{
	WriteTextLine(obj.ToString(), true);
}

//////////////////////////////////////////////////////////////////////////////

public void Flush()
{
	WriteTextLine("", true);
}

//////////////////////////////////////////////////////////////////////////////

void CancelCurrentLineChanges()
{
	// Moves the terminal cursor back to column 0 of the line; the buffered text is left unchanged.
	if (cursorPosition_ != 0)
	{
		scp_.MoveCursorLeft(cursorPosition_);
		cursorPosition_ = 0;
	}
}

//////////////////////////////////////////////////////////////////////////////

void UpdateCurrentLineCursor()
{
	// Moves the terminal cursor to the end of the line. For example, with the cursor at 2 on a
	// 5-character line, it moves right by 3.
	if (cursorPosition_ != currentLine_.Length)
	{
		scp_.MoveCursor(currentLine_.Length - cursorPosition_);
		cursorPosition_ = currentLine_.Length;
	}
}

//////////////////////////////////////////////////////////////////////////////

void WriteCurrentLine(string line)
{
	CancelCurrentLineChanges();

	// The new line is padded to the old length so that characters left over from a longer line are
	// blanked. For example, old "abcdef" and new "xy" writes "xy    " and sets the cursor to 6;
	// UpdateCurrentLineCursor then moves by 2 - 6 = -4.
	string toOutput = line.PadRight(currentLine_.Length);

	WriteInfo(toOutput);

	currentLine_.Length = 0;
	currentLine_.Append(line);
	cursorPosition_ = toOutput.Length;

	UpdateCurrentLineCursor();
}

//////////////////////////////////////////////////////////////////////////////

void SaveInHistory(string line)
{
	// Leaving browse mode: an empty placeholder at index 0 is replaced by the line, or dropped if
	// the line equals the entry below it; otherwise the line is added at the front unless it
	// repeats the newest entry, and the oldest entry is dropped past 64.
	historyIndex_ = -1;

	if (lines_.Count >= 2 && lines_[0].Length == 0)
	{
		if (lines_[1] == line)
			lines_.RemoveAt(0);
		else
			lines_[0] = line;
	}
	else if (lines_.Count == 0 || lines_[0] != line)
	{
		lines_.Insert(0, line);

		if (lines_.Count > 64)
			lines_.RemoveAt(lines_.Count - 1);
	}
}

//////////////////////////////////////////////////////////////////////////////

public char? ReadChar()
{
	// The second half of a surrogate pair decoded by the previous call.
	if (pendingChar_.HasValue)
	{
		char pending = pendingChar_.Value;
		pendingChar_ = null;
		return pending;
	}

	// A new decoder is made on each call and fed one byte at a time, so a multi-byte character is
	// complete within this call.
	char[] charBuffer = new char[2];
	byte[] byteBuffer = new byte[1];
	Decoder decoder = encoding_.GetDecoder();

	while (true)
	{
		int readByte = stream1_.ReadByte();

		if (readByte < 0)
			return null;

		byteBuffer[0] = (byte)readByte;

		int length = decoder.GetChars(byteBuffer, 0, 1, charBuffer, 0);

		// A result of 2 chars is a surrogate pair; the second half is returned by the next call.
		if (length == 2)
			pendingChar_ = charBuffer[1];

		if (length > 0)
			return charBuffer[0];
	}
}

//////////////////////////////////////////////////////////////////////////////

public string ReadLine()
{
	return ReadLineEdited(false);
}

//////////////////////////////////////////////////////////////////////////////

public string ReadLineEdited(bool maskChars)
{
	while (true)
	{
		char? nullableChar = ReadChar();

		if (!nullableChar.HasValue)
			break;

		char c = nullableChar.Value;

		// Plain mode: '\n' ends the line, other control characters are dropped, and nothing is
		// echoed.
		if (scp_ == null)
		{
			switch (c)
			{
				case '\n':
				{
					string line = currentLine_.ToString();
					currentLine_.Length = 0;
					return line;
				}

				default:
				{
					if (c < 32)
						continue;

					currentLine_.Append(c);
					break;
				}
			}

			continue;
		}

		if (readingEscapeSequence_)
		{
			// A letter at or above 128 does not end the sequence; it is appended like a parameter
			// character.
			if (char.IsLetter(c) || (c == '~'))
			{
				if (c < 128)
				{
					readingEscapeSequence_ = false;

					switch (c)
					{
						case 'A' /* up */:
						{
							if (!maskChars && (lines_.Count > 0))
							{

								// The first Up press saves the line being edited as entry 0 and
								// shows entry 1. For example, history ["ls"] with "pw" typed
								// becomes ["pw","ls"] and shows "ls"; with only one entry,
								// Math.Min keeps the index at 0.
								if (historyIndex_ == -1)
								{
									SaveInHistory(currentLine_.ToString());
									historyIndex_ = Math.Min(1, lines_.Count - 1);
								}
								else
								{
									// Edits made to the saved entry 0 are kept when moving away
									// from it again.
									if (historyIndex_ == 0)
										lines_[0] = currentLine_.ToString();

									if (historyIndex_ >= (lines_.Count - 1))
										break;

									++historyIndex_;
								}

								string line = lines_[historyIndex_];

								WriteCurrentLine(line);
							}
							break;
						}

						case 'B' /* down */:
						{
							// Down stops at index 0, which holds the line the user was typing
							// before browsing.
							if (!maskChars && (historyIndex_ > 0))
							{
								--historyIndex_;

								string line = lines_[historyIndex_];

								WriteCurrentLine(line);
							}
							break;
						}

						case 'C' /* right */:
						{
							if (cursorPosition_ < currentLine_.Length)
							{
								++cursorPosition_;
								scp_.MoveCursor(1);
							}
							break;
						}

						case 'D' /* left */:
						{
							if (cursorPosition_ > 0)
							{
								--cursorPosition_;
								scp_.MoveCursorLeft(1);
							}
							break;
						}

						case 'F' /* end */:
						{
							UpdateCurrentLineCursor();
							break;
						}

						case 'H' /* home */:
						{
							CancelCurrentLineChanges();
							break;
						}

						case '~':
						{
							// Holds the numeric parameter of an "ESC [ n ~" sequence.
							switch (escapeSequence_.ToString())
							{
								case "5" /* page up */:
								case "6" /* page down */:
									break;

								case "4" /* end */:
								{
									UpdateCurrentLineCursor();
									break;
								}

								case "3" /* delete */:
								{
									if (cursorPosition_ >= currentLine_.Length)
										break;

									currentLine_.Remove(cursorPosition_, 1);

									string fullLine = currentLine_.ToString();

									scp_.SaveCursor();

									// The tail is redrawn with a trailing space to blank the last
									// column, then the saved cursor is restored.
									WriteInfo(fullLine.Substring(cursorPosition_) + " ");

									scp_.RestoreCursor();

									break;
								}

								case "2" /* insert */:
								{
									insertMode_ = !insertMode_;
									break;
								}

								case "1" /* home */:
								{
									CancelCurrentLineChanges();
									break;
								}
							}
							break;
						}
					}

					continue;
				}
			}

			escapeSequence_.Append(c);

			continue;
		}

		// '[' starts a sequence only directly after ESC; otherwise it is ordinary text.
		if ((c == '[') && readingEscapeCode_)
		{
			readingEscapeCode_ = false;
			readingEscapeSequence_ = true;
			continue;
		}

		switch (c)
		{
			case '\b' /* backspace */:
			case '\x7F' /* delete */:
			{
				if (cursorPosition_ <= 0)
					break;

				// At the end of the line the character is simply erased; in the middle, the
				// remaining tail is redrawn one column left.
				if (cursorPosition_ == currentLine_.Length)
				{
					cursorPosition_--;
					scp_.EraseCharacter();
					currentLine_.Remove(cursorPosition_, 1);
				}
				else
				{
					--cursorPosition_;
					currentLine_.Remove(cursorPosition_, 1);

					string fullLine = currentLine_.ToString();

					scp_.MoveCursorLeft(1);
					scp_.SaveCursor();
					WriteInfo(fullLine.Substring(cursorPosition_) + " ");
					scp_.RestoreCursor();
				}
				break;
			}

			case '\x1B' /* escape */:
			{
				escapeSequence_.Length = 0;
				readingEscapeCode_ = true;
				break;
			}

			case '\r':
			{
				Flush();
				// Trailing spaces are trimmed, and empty lines are returned but not added to
				// history.
				string line = currentLine_.ToString().TrimEnd();

				currentLine_.Length = 0;
				cursorPosition_ = 0;

				if (line.Length > 0)
					SaveInHistory(line);

				return line;
			}

			default:
			{
				if (c < 32)
					continue;

				if (cursorPosition_ == currentLine_.Length)
				{
					currentLine_.Append(c);
					cursorPosition_++;

					if (!maskChars)
						Attach(c);
					else
						Attach('*');
				}
				else if (insertMode_)
				{
					currentLine_[cursorPosition_] = c;
					cursorPosition_++;

					if (!maskChars)
						Attach(c);
					else
						Attach('*');
				}
				else
				{
					currentLine_.Insert(cursorPosition_, c);
					cursorPosition_++;

					string fullLine = currentLine_.ToString();

					if (!maskChars)
						Attach(c);
					else
						Attach('*');

					scp_.SaveCursor();
					// The redrawn tail is masked with one '*' per hidden character when maskChars
					// is set.
					if (!maskChars)
						WriteInfo(fullLine.Substring(cursorPosition_));
					else
						WriteInfo("".PadLeft(fullLine.Length - cursorPosition_, '*'));
					scp_.RestoreCursor();
				}
				break;
			}
		}
	}

	// The end of the input stream returns any partial line, or null when nothing was typed.
	if (currentLine_.Length == 0)
		return null;

	string rest = currentLine_.ToString();
	currentLine_.Length = 0;
	return rest;
}

//////////////////////////////////////////////////////////////////////////////

class ShutDownException : ObjectDisposedException
{
	/// <summary>
	/// Derives from ObjectDisposedException so that ThreadProc handles a shutdown like a closed
	/// stream.
	/// </summary>
	public ShutDownException(string text) : base(text) {}
}

//////////////////////////////////////////////////////////////////////////////

} // class CommandSession
}
