/*
 * Drives an interactive remote shell over a ChannelHost: it sends commands and splits the received
 * text into responses by finding a prompt in the history buffer. Received data goes through
 * ReadInput into historyBuffer. DecodeResponse then records in unprocessedLength where the prompt
 * starts, and the read methods hand out and remove the text before that position. In the
 * well-known-shell mode, DetectKnownShell probes the remote shell and makes each command echo a
 * marker carrying the exit code, so responses end on that marker instead of a visible prompt.
 * SendCommand needs the previous response to be fully read, and StartOperation and EndOperation
 * allow one public operation at a time.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace AlsaVia.TerminalEmulation
{
	/// <summary>
	/// Represents a remote, usually command line, shell. Supports pretty complex 
	/// shells like UNIX ksh, bash or similar, Windows cmd. Shell needs a prompt
	/// in order to distinguish start and end of responses.
	/// </summary>
	public abstract class Shell
	{
		/// <summary>
		/// DecodeResponse matches prompts only against the last 1024 characters of the history
		/// buffer, so a longer prompt is never found by regex.
		/// </summary>
		const int HistorySize = 1024; // to improve string comparison if buffer is big
		/// <summary>
		/// After a prompt is found, ReadResponseBlocking passes this value times 1000 to
		/// channel.Receive to check for trailing data; this one applies when isKnown is true, the
		/// next one otherwise.
		/// </summary>
		const int blockingResponseTimeout = 50;
		const int escapedBlockingResponseTimeout = 100;
		/// <summary>
		/// Milliseconds without received data after which ReadChar lets GetChar check whether the
		/// buffer front is the known marker.
		/// </summary>
		const int largeResponseThreshold = 500;
		/// <summary>
		/// Milliseconds ReadChar sleeps in Prompt mode after a line feed, while fewer than 32
		/// characters are buffered and no prompt position is known.
		/// </summary>
		const int escapedResponseThreshold = 200;

		/// <summary>
		/// Equal to (char)-1, so the -1 that GetChar returns at a response end reaches ReadChar
		/// callers as this value.
		/// </summary>
		public const char EndOfResponse = '\xFFFF';

		private bool connected = true;
		private readonly ChannelHost channel;
		private readonly TerminalOptions terminalOptions;

		/// <summary>
		/// Selects decoding: Prompt uses the promptMatch regex, WellKnownShell uses knownPrompt,
		/// and RawShell is set in the constructor for RemoteExecute channels.
		/// </summary>
		private ShellMode shellMode;
		/// <summary>
		/// Filters escape sequences from received text. The second decoder is reset by each
		/// DecodeEcho call, so echo decoding leaves this one's state between reads untouched.
		/// </summary>
		private readonly EscapeSequenceDecoder escapeSequenceFilter;
		private readonly EscapeSequenceDecoder escapeSequenceFilterAux;
		/// <summary>
		/// Tick count of the last received data; read timeouts and the ReadChar thresholds are
		/// measured from it.
		/// </summary>
		private int blockingResponseTickCount;
		/// <summary>
		/// Cached tail of the history buffer used for prompt matching; it is set to null whenever
		/// the buffer changes, so DecodeResponse rebuilds it.
		/// </summary>
		private string stringToMatch;
		private string lastMatchedPrompt;

		// -3 awaiting prompt, -2 not decoded yet, -1 more data needed, otherwise position of the prompt
		private int unprocessedLength;
		/// <summary>
		/// Number of characters from unprocessedLength on that belong to the prompt or marker line;
		/// they are removed before the next command.
		/// </summary>
		private int promptLength;
		private bool stripped;
		/// <summary>
		/// Exit code parsed from the marker line, or 0 when no marker carried one.
		/// </summary>
		private int exitCode;

		/// <summary>
		/// True when the response end came from the known marker or the Prompt regex, and false
		/// when a question prompt ended it. With false, GetChar and GetDecodedBuffer treat a
		/// reached end as uncertain and decode again.
		/// </summary>
		private bool isKnown;
		/// <summary>
		/// Marker built by DetectKnownShell from "qz-", eight hex digits and "-:". The digits that
		/// follow it up to the line feed are the exit code.
		/// </summary>
		private string knownPrompt;

		private string prompt;
		private Regex promptMatch;

		/// <summary>
		/// Set when DetectKnownShell finds that the remote end echoes typed commands back.
		/// </summary>
		private bool echoOn;
		private bool isDosOrWindowsPromptSet;
		/// <summary>
		/// Prefix that echoes the marker before each command when echo is on, so the echoed command
		/// line is followed by a detectable marker.
		/// </summary>
		private string promptCommand;
		/// <summary>
		/// Suffix appended to every command; for UNIX shells it echoes the marker followed by the
		/// exit status.
		/// </summary>
		private string exitCodeEchoCommand;
		/// <summary>
		/// Redirection appended for csh-like shells when the command has no '&gt;' of its own.
		/// </summary>
		private string stdoutRedirection;

		/// <summary>
		/// Holds a character that ReadChar read ahead after a carriage return, or EndOfResponse
		/// when nothing is pending.
		/// </summary>
		private char previousChar;
		private bool operationPending;
		/// <summary>
		/// Lock object that guards operationPending and IsRunning.
		/// </summary>
		private object timeoutTrap;

		/// <summary>
		/// All received text not yet handed out: the response, then the prompt, then any data that
		/// came after it.
		/// </summary>
		private readonly StringBuilder historyBuffer = new StringBuilder();
		/// <summary>
		/// Raw received text is staged here when escape filtering is applied before it goes into
		/// historyBuffer.
		/// </summary>
		private readonly StringBuilder responseTempBuffer = new StringBuilder();
		/// <summary>
		/// Output of DecodeEcho, the text the remote terminal displayed as echo.
		/// </summary>
		private readonly StringBuilder noEchoInputBuffer = new StringBuilder();
		/// <summary>
		/// Milliseconds; -1 means no timeout, because the read loops only check when timeout &gt;
		/// 0.
		/// </summary>
		private int timeout = 60000;

		/// <summary>
		/// Channel options set the start state. AwaitingPrompt gives -3, so the first Prompt-mode
		/// command first reads up to the welcome prompt; otherwise -2 makes the first read decode.
		/// RemoteExecute selects RawShell; otherwise the mode stays at the enum default until
		/// DetectKnownShell runs.
		/// </summary>
		protected Shell(ShellChannel channel)
		{
			timeoutTrap = new object();
			connected = true;

			this.channel = new ChannelHost();
			this.channel.Attach(channel);

			this.terminalOptions = new TerminalOptions();
			this.channel.SetOptions(terminalOptions);

			escapeSequenceFilter = new EscapeSequenceDecoder(terminalOptions);
			escapeSequenceFilterAux = new EscapeSequenceDecoder(terminalOptions);

			if ((channel.Options & ShellChannelOptions.AwaitingPrompt) != 0)
			{
				unprocessedLength = -3;
			}
			else
			{
				unprocessedLength = -2;
			}

			if ((channel.Options & ShellChannelOptions.RemoteExecute) != 0)
			{
				shellMode = ShellMode.RawShell;
			}

			// Going through the setter also clears promptMatch.
			this.Prompt = null;

			stripped = true;
			previousChar = EndOfResponse;
		}

		/// <summary>
		/// Converts a mask to a regex anchored at the end. Metacharacters are escaped, '*' becomes
		/// ".*" and '?' becomes '.', so "a?b*" becomes "a.b.*$". Characters below space throw
		/// ArgumentException.
		/// </summary>
		private static string MaskToRegex(string value)
		{
			StringBuilder result = new StringBuilder();
			for (int i = 0; i < value.Length; i++)
			{
				char c = value[i];
				if (c < ' ')
				{
					throw new ArgumentException(
					   string.Format(CultureInfo.InvariantCulture, "Prompt contains invalid character 0x{0:X2} at position {1}.", (int)c, i), "value");
				}
				if ("$()+.[\\^{}|".IndexOf(c) >= 0)
				{
					result.Append('\\');
				}
				else if (c == '*')
				{
					result.Append('.');
				}
				else if (c == '?')
				{
					c = '.';
				}
				result.Append(c);
			}
			result.Append('$');
			return result.ToString();
		}

		/// <summary>
		/// Escapes all regex metacharacters, including '*' and '?', so the prompt matches literally
		/// at a line end; "x$ " becomes "x\$ $".
		/// </summary>
		private static string SuffixToRegex(string value)
		{
			StringBuilder result = new StringBuilder();
			for (int i = 0; i < value.Length; i++)
			{
				char c = value[i];
				if (c < ' ')
				{
					throw new ArgumentException(
					   string.Format(CultureInfo.InvariantCulture, "Prompt contains invalid character 0x{0:X2} at position {1}.", (int)c, i), "value");
				}
				if ("$()+.[\\^{}|*?".IndexOf(c) >= 0)
				{
					result.Append('\\');
				}
				result.Append(c);
			}
			result.Append('$');
			return result.ToString();
		}

		/// <summary>
		/// Appends an end anchor unless the pattern already ends with an unescaped '$'. The loop
		/// finds the last character before the trailing '$' that is not a backslash, and an even
		/// distance means the '$' is an anchor. So "ab$" stays, "ab\$" becomes "ab\$$", and "ab\\$"
		/// stays.
		/// </summary>
		private static string AppendDollarToRegex(string value)
		{
			if (!value.EndsWith("$"))
			{
				return value + "$";
			}

			int i = value.Length - 2;
			for (; i >= 0; i--)
			{
				if (value[i] != '\\')
				{
					break;
				}
			}

			if (((value.Length - i) & 1) != 0)
			{
				return value + "$";
			}
			else
			{
				return value;
			}
		}

		/// <summary>
		/// NumberStyles.None accepts only digits, so a sign, spaces, letters or an overflowing
		/// value yield 0, because the TryParse result is ignored.
		/// </summary>
		private static int ParseInt32(string value)
		{
			int result;
			int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out result);
			return result;
		}

		/// <summary>
		/// A second concurrent public operation gets a TerminalException instead of waiting.
		/// Internal reads inside SendCommand pass lockOperation false so they do not trip this.
		/// </summary>
		private void StartOperation()
		{
			lock (timeoutTrap)
			{
				if (operationPending)
				{
					throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Another operation is pending.");
				}
				operationPending = true;
			}
		}

		private void EndOperation()
		{
			lock (timeoutTrap)
			{
				operationPending = false;
			}
		}

		/// <summary>
		/// Reads and writes the TerminalOptions instance that the constructor gave to the channel
		/// and both decoders.
		/// </summary>
		public Encoding Encoding
		{
			get { return terminalOptions.Encoding; }
			set { terminalOptions.Encoding = value; }
		}

		/// <summary>
		/// Timeout in milliseconds, -1 to wait forever.
		/// Values below one second are raised to one second.
		/// When Timeout reached, TerminalException with status Timeout is thrown.
		/// Default Timeout is 60 seconds.
		/// </summary>
		public int Timeout
		{
			get
			{
				if (timeout == int.MaxValue)
				{
					return -1;
				}
				return timeout;
			}
			set
			{
				if (value < -1)
				{
					throw new ArgumentOutOfRangeException("value", value, "Timeout is out of range of valid values.");
				}
				if (value < 1)
				{
					timeout = -1; // wait forever
				}
				else if (value < 1000) // 1 second
				{
					timeout = 1000;
				}
				else
				{
					timeout = value;
				}
			}
		}

		public bool Connected
		{
			get
			{
				return connected;
			}
		}

		public bool StripEscapeSequences
		{
			get { return stripped; }
			set { stripped = value; }
		}

		public ShellMode Mode
		{
			// Negative shell modes are reported as WellKnownShell.
			get { return shellMode < 0 ? ShellMode.WellKnownShell : shellMode; }
		}

		/// <summary>
		/// Null if not set. Specify "regex:" prefix for regular expression, "mask:" for a mask
		/// where '?' and '*' are wildcards, or "string:" (the default) for a verbatim suffix.
		/// </summary>
		/// <remarks>
		/// If the prompt is regular expression (prefix regex:) it must match end of buffer.
		/// </remarks>
		public string Prompt
		{
			get { return prompt; }
			set
			{
				// The getter returns the text with its prefix; only the compiled regex loses the
				// prefix. Multiline lets '$' match at any line end, so MatchPrompt can also find a
				// prompt that is followed by more lines.
				prompt = value;
				if (value == null)
				{
					promptMatch = null;
				}
				else
				{
					if (value.StartsWith("regex:"))
					{
						value = value.Substring(6);
						value = AppendDollarToRegex(value);
					}
					else if (value.StartsWith("mask:"))
					{
						value = value.Substring(5);
						value = MaskToRegex(value);
					}
					else if (value.StartsWith("string:"))
					{
						value = value.Substring(7);
						value = SuffixToRegex(value);
					}
					else // default
					{
						value = SuffixToRegex(value);
					}
					promptMatch = new Regex(value, RegexOptions.Multiline);
				}
			}
		}

		public bool IsRunning
		{
			get
			{
				// Returns false when disconnected with nothing buffered, or while awaiting the
				// first prompt. It returns true while the end came only from a question prompt,
				// since more output may follow; otherwise it stays true until the response before
				// the prompt is read.
				lock (timeoutTrap)
				{
					if (!connected && historyBuffer.Length == 0)
					{
						return false;
					}
					if (unprocessedLength == -3)
					{
						return false;
					}
					if (!isKnown)
					{
						return true;
					}
					return unprocessedLength != 0;
				}
			}
		}

		public void SendCommand(string command)
		{
			SendCommand(command, false);
		}

		/// <summary>
		/// Control characters (below space and 127 to 159) and a trailing backslash are rejected
		/// before any state changes. In non-Prompt modes the command gets the marker prefix, the
		/// redirection and the exit-code suffix. The echoed command is then consumed, so the next
		/// read starts at the command's output; with password set, the first echoed line is
		/// discarded unchecked.
		/// </summary>
		public void SendCommand(string command, bool password)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}
			for (int i = 0; i < command.Length; i++)
			{
				char c = command[i];
				if ((c >= 127 && c <= 159) || c < ' ')
				{
					throw new ArgumentException(
					   string.Format(CultureInfo.InvariantCulture, "Command contains invalid character 0x{0:X2} at position {1}.", (int)c, i), "command");
				}
			}
			if (command.EndsWith("\\"))
			{
				int last = command.Length - 1;
				throw new ArgumentException(
				   string.Format(CultureInfo.InvariantCulture, "Command contains invalid character 0x{0:X2} at position {1}.", (int)command[last], last), "command");
			}

			StartOperation();
			try
			{
				exitCode = 0;
				if (shellMode != ShellMode.Prompt)
				{
					// The previous response must be fully read, so only its prompt is left at the
					// buffer start; that prompt is dropped here.
					if (unprocessedLength != 0)
					{
						throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot send command while running (response of previous command or welcome message has not been read - call ReadAll method first).");
					}
					historyBuffer.Remove(0, promptLength);
					unprocessedLength = -2;

					// Before the marker is known, as in DetectKnownShell's own probes, the command
					// goes out bare; with echo on, the echoed line is read and discarded.
					if (!isKnown)
					{
						SendText(command + "\n", true);
						if (echoOn)
						{
							ReadResponse(true, null);
						}
						return;
					}

					// A '#' would make the shell treat the appended suffix as a comment, so
					// everything from the first '#' on is dropped.
					if (stdoutRedirection != null || exitCodeEchoCommand != null)
					{
						int commentIndex = command.IndexOf('#');
						if (commentIndex >= 0)
						{
							command = command.Substring(0, commentIndex);
						}
					}
					if (promptCommand != null)
					{
						command = promptCommand + command;
					}
					if (stdoutRedirection != null && command.IndexOf('>') < 0)
					{
						command += stdoutRedirection;
					}
					if (exitCodeEchoCommand != null)
					{
						command += exitCodeEchoCommand;
					}

					// With echo on and a non-DOS shell, the echoed line is followed by the marker
					// that promptCommand prints. ReadResponse returns the text before it, and that
					// marker line is then dropped; copies of the marker inside the echoed line are
					// skipped because they are followed by '$'. DOS with echo on falls through to
					// the echo loop.
					bool filter = !echoOn || !isDosOrWindowsPromptSet;
					SendText(command + "\n", filter);
					if (filter)
					{
						if (!echoOn)
						{
							return;
						}
						if (!isDosOrWindowsPromptSet)
						{
							ReadResponse(false, null);
							if (unprocessedLength != 0)
							{
								if (channel.Receive(1000) >= 0)
								{
									throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Unable to process command.");
								}
							}
							else
							{
								historyBuffer.Remove(0, promptLength);
								unprocessedLength = -2;
							}
							return;
						}
					}
				}
				else
				{
					// A Prompt-mode channel opened with AwaitingPrompt first reads and discards
					// the welcome text up to the first prompt.
					if (unprocessedLength == -3)
					{
						unprocessedLength = -2;
						ReadResponse(false, null);
					}
					if (unprocessedLength != 0)
					{
						throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot send command while running (response of previous command or welcome message has not been read - call ReadAll method first).");
					}
					historyBuffer.Remove(0, promptLength);
					unprocessedLength = -2;
					// Prompt-mode commands end with a carriage return and are received unfiltered,
					// so the echo keeps its cursor sequences for DecodeEcho.
					SendText(command + "\r", false);
				}

				try
				{
					// consume the echoed command
					while (command.Length > 0)
					{
						// Reads one echoed line with prompt detection off. Each decoded line must
						// be a prefix of the rest of the command, which is then cut off, or that
						// whole rest followed by "\r". For example, "ls -l" echoed as "ls -l\r\n"
						// is trimmed and decoded to "ls -l", which leaves nothing. If the
						// connection dropped without echo, only "exit" counts as finished.
						string echo = ReadResponse(true, false, false, true, null);
						if (password)
						{
							break;
						}
						if (echo == string.Empty)
						{
							continue;
						}

						DecodeEcho(escapeSequenceFilterAux, noEchoInputBuffer, echo);
						if (noEchoInputBuffer.Length > 0 && command.StartsWith(noEchoInputBuffer.ToString()))
						{
							command = command.Substring(noEchoInputBuffer.Length);
						}
						else if (command + "\r" == noEchoInputBuffer.ToString())
						{
							command = string.Empty;
						}
						else
						{
							if (echo != null || connected)
							{
								throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Unable to process command.");
							}
							if (!command.Equals("exit", StringComparison.OrdinalIgnoreCase))
							{
								throw new TerminalException(TerminalExceptionStatus.ReceivingError, "Connection closed.");
							}
							break;
						}
					}
					// The echo reads may have moved unprocessedLength, so the prompt must be
					// located again.
					unprocessedLength = -2;
				}
				finally
				{
					// The echo was read without filtering, so with stripping on, escape sequences
					// are removed from the whole buffer afterwards, also on failure.
					ApplyEscapeFilter();
				}
			}
			finally
			{
				EndOperation();
			}
		}

		private void ApplyEscapeFilter()
		{
			if (!stripped)
			{
				return;
			}
			string filtered = escapeSequenceFilter.FilterBuilder(historyBuffer);
			historyBuffer.Length = 0;
			historyBuffer.Append(filtered);
			stringToMatch = null;
		}

		// reconstructs the text the remote end displayed as echo, interpreting cursor movements
		private void DecodeEcho(EscapeSequenceDecoder decoder, StringBuilder output, string text)
		{
			// Output always starts empty, and a null text leaves it empty.
			decoder.Reset();
			output.Length = 0;
			if (text == null)
			{
				return;
			}

			int skip = 0;
			for (int i = 0; i < text.Length; i++)
			{
				// A space directly followed by CR or backspace is dropped together with that
				// character.
				if (text[i] == ' ' && i + 1 < text.Length)
				{
					if (text[i + 1] == '\r' || text[i + 1] == '\b')
					{
						i++;
						continue;
					}
				}

				if (text[i] == '\r')
				{
					// A final carriage return ends decoding with the text collected so far, and a
					// doubled one is collapsed.
					if (i + 1 == text.Length)
					{
						return;
					}
					if (text[i + 1] == '\r')
					{
						continue;
					}
					if (output.Length > 0)
					{
						// A carriage return in mid-text means the line was redrawn. The rest,
						// without space-CR and space-backspace pairs, is scanned from its start.
						// If it ends with the text decoded so far, and the part before that ends
						// exactly with a prompt match, the decoded text stands; otherwise decoding
						// starts over on the rest.
						text = text.Substring(i + 1).Replace(" \r", "").Replace(" \b", "");
						i = -1;
						string echoed = output.ToString();
						if (text.EndsWith(echoed, StringComparison.Ordinal))
						{
							string rest = text.Remove(text.Length - echoed.Length, echoed.Length);
							Match match = MatchPrompt(promptMatch, rest);
							if (match != null && match.Index + match.Length == rest.Length)
							{
								return;
							}
						}
						output.Length = 0;
						continue;
					}
				}

				if (decoder.Process(text[i]))
				{
					if (decoder.HasCursorUpCommand)
					{
						// Cursor up means already echoed characters are redrawn, so terminal width
						// times lines characters are skipped; a CR or backspace right after the
						// sequence is dropped too.
						skip = channel.TerminalWidth * decoder.CursorUpCount;
						if (i + 1 < text.Length && (text[i + 1] == '\r' || text[i + 1] == '\b'))
						{
							i++;
						}
					}
					else if (decoder.HasCursorForwardCommand)
					{
						// Forward moves use up the pending skip first. Skip 80 with forward 100
						// appends 20 spaces and clears the skip, while forward 30 leaves a skip of
						// 50.
						int count = decoder.CursorForwardCount;
						if (skip > 0)
						{
							if (count < skip)
							{
								skip -= count;
								count = 0;
							}
							else
							{
								count -= skip;
								skip = 0;
							}
						}
						if (count > 0)
						{
							output.Append(' ', count);
						}
					}
					else if (decoder.HasCursorBackCommand)
					{
						// Moving back past the start of the output empties it.
						int count = decoder.CursorBackCount;
						if (count > output.Length)
						{
							output.Length = 0;
						}
						else
						{
							output.Length -= count;
						}
					}
				}
				else if (skip > 0)
				{
					skip--;
				}
				else
				{
					output.Append(text[i]);
				}
			}
		}

		private void SendText(string text, bool filter)
		{
			// One receive attempt follows the send, so the first data to arrive is already
			// buffered.
			channel.Send(text);
			ReadInput(filter);
		}

		#region Read decoding

		private int ReadInput(bool filter)
		{
			// Makes one receive attempt of 1000 and appends the data to historyBuffer. It returns
			// the count, 0 when nothing arrived, or -1 after marking the shell disconnected. When
			// filtering is off but the filter is inside an escape sequence, text from the index
			// that FirstUnfilteredIndex reports is appended.
			bool filterEscapes = stripped && filter;
			((IIncomingChannel)channel).TryConnect();
			int n = channel.Receive(1000);
			if (n > 0)
			{
				if (!filterEscapes && !escapeSequenceFilter.InEscapeSequence)
				{
					n = channel.GetReceivedBytes(historyBuffer);
				}
				else
				{
					n = channel.GetReceivedBytes(responseTempBuffer);
					string text;
					if (!filterEscapes && escapeSequenceFilter.InEscapeSequence)
					{
						int start = escapeSequenceFilter.FirstUnfilteredIndex(responseTempBuffer);
						text = responseTempBuffer.ToString(start, responseTempBuffer.Length - start);
					}
					else
					{
						text = escapeSequenceFilter.FilterBuilder(responseTempBuffer);
					}
					historyBuffer.Append(text);
					responseTempBuffer.Length = 0;
				}
				blockingResponseTickCount = Environment.TickCount;
				stringToMatch = null;
				// New data can complete a prompt not yet found, so a pending state of -3 or -1
				// goes back to -2 and is decoded again; a found position is kept.
				if (unprocessedLength < 0)
				{
					unprocessedLength = -2;
				}
				return n;
			}
			if (n == 0)
			{
				return 0;
			}
			connected = false;
			return -1;
		}

		private bool DecodeResponse(PromptMatcher matcher)
		{
			// Returns true when unprocessedLength holds a prompt position; -1 stays false until
			// ReadInput resets it. Well-known shells search the whole buffer for the marker.
			// Otherwise the buffer tail is matched with the Prompt regex, then with the question
			// prompts after CR and LF are removed.
			if (unprocessedLength >= 0)
			{
				return true;
			}
			if (unprocessedLength == -1) // more data needed
			{
				return false;
			}
			if (shellMode == ShellMode.WellKnownShell) // DOS or UNIX are decoded as well known shells
			{
				if (knownPrompt != null)
				{
					int promPos = -1;
					// Scans for the first occurrence of knownPrompt. In DOS mode, CR and LF inside
					// a candidate are skipped and counted in dosSkip, which is added to
					// promptLength.
					int end = historyBuffer.Length + 1 - knownPrompt.Length;
					int dosSkip = 0;
					for (int i = 0; i < end; i++)
					{
						if (historyBuffer[i] == knownPrompt[0])
						{
							promPos = i;
							dosSkip = 0;
							for (int j = 1; j < knownPrompt.Length; j++)
							{
								char c = historyBuffer[i + j];
								if (isDosOrWindowsPromptSet)
								{
									if ((c == 13) || (c == 10))
									{
										dosSkip++;
										continue;
									}
								}

								char ck = knownPrompt[j - dosSkip];
								if (c != ck)
								{
									promPos = -1;
									break;
								}
							}
							if (promPos >= 0)
							{
								// A marker followed by '$', as in the echoed "echo <marker>$?", is
								// command text and not output, so the scan goes on.
								if (echoOn && !isDosOrWindowsPromptSet && (dosSkip == 0)
									&& promPos + knownPrompt.Length < historyBuffer.Length
									&& historyBuffer[promPos + knownPrompt.Length] == '$')
								{
									promPos = -1;
									continue;
								}
								break;
							}
						}
					}
					if (promPos >= 0)
					{
						if (isDosOrWindowsPromptSet)
						{
							this.unprocessedLength = promPos;
							this.promptLength = knownPrompt.Length + dosSkip;
							this.isKnown = true;
							return true;
						}
						else
						{
							// For UNIX the marker must be followed by a whole line, and the text
							// up to the line feed is the exit code. For "out\n" plus the marker
							// plus "2\n", the position is 4, the exit code is 2 and promptLength
							// is 13 + 1 + 1 = 15. Without a line feed yet, it counts as not found.
							StringBuilder ret = new StringBuilder();
							int pos = promPos + knownPrompt.Length;
							for (; pos < historyBuffer.Length; pos++)
							{
								char c = historyBuffer[pos];
								if (c == 10)
								{
									break;
								}
								ret.Append(c);
							}
							if (pos != historyBuffer.Length)
							{
								this.unprocessedLength = promPos;
								this.promptLength = pos + 1 - promPos;
								this.isKnown = true;
								if (ret.Length > 0)
								{
									exitCode = ParseInt32(ret.ToString());
								}
								return true;
							}
						}
					}
				}
				// A well-known shell with no question prompts can end only on the marker.
				if (matcher == null)
				{
					unprocessedLength = -1;
					return false;
				}
			}
			// The cached tail is rebuilt when missing or when the buffer shrank below it, and it
			// holds at most the last HistorySize characters.
			if ((stringToMatch == null) || (stringToMatch.Length > historyBuffer.Length))
			{
				int historySize = historyBuffer.Length;
				stringToMatch = historyBuffer.ToString(Math.Max(historySize - HistorySize, 0), Math.Min(historySize, HistorySize));
			}

			if ((shellMode == ShellMode.Prompt) && (promptMatch != null))
			{
				// The prompt runs from the match start to the buffer end, and everything before it
				// is the response; the exact prompt text is kept for LastMatchedPrompt.
				Match match = MatchPrompt(promptMatch, stringToMatch);
				if (match != null)
				{
					this.promptLength = StringToMatchEndLength(stringToMatch, match.Index);
					this.unprocessedLength = historyBuffer.Length - this.promptLength;
					this.lastMatchedPrompt = historyBuffer.ToString(this.unprocessedLength, this.promptLength);
					this.isKnown = true;
					return true;
				}
			}

			stringToMatch = stringToMatch.Replace("\r", "");
			stringToMatch = stringToMatch.Replace("\n", "");

			if (matcher != null)
			{
				// A question prompt ends the response at the buffer end with an empty prompt;
				// isKnown false tells the readers that this end may move.
				if (matcher.EndsWithPrompt(stringToMatch))
				{
					this.unprocessedLength = historyBuffer.Length;
					this.promptLength = 0;
					this.isKnown = false;
					return true;
				}
			}
			this.unprocessedLength = -1;
			return false;
		}

		/// <summary>
		/// Returns null for empty input. Each success restarts the search one character after its
		/// start, and the last success found is kept; a zero-length match stops the loop.
		/// </summary>
		private Match MatchPrompt(Regex regex, string value)
		{
			if (value.Length == 0)
			{
				return null;
			}

			Match match = null;

			// Regex.Match starts from the beginning of the string and finds the first (therefore presumably the longest) match.
			// We need re-start search from Match.Index + 1 to find the longest match
			for (Match newMatch = regex.Match(value); newMatch.Success; newMatch = regex.Match(value, (newMatch.Index + 1)))
			{
				if (newMatch.Length <= 0)
				{
					break;
				}
				match = newMatch;
			}
			return match;
		}

		/// <summary>
		/// Returns how many trailing characters belong to the prompt. When the match follows a CR
		/// and its text also appears earlier, with only whitespace between that copy and the CR,
		/// the prompt starts at the copy. In "12345678abc&gt;  \rabc&gt;" the match starts at 15
		/// with length 4 and the copy is at 8, so 11 is returned.
		/// </summary>
		private int StringToMatchEndLength(string stringToMatch, int matchStartIndex)
		{
			int endLength = stringToMatch.Length - matchStartIndex;

			// special case - prompt contains new line and the last line was repeated as part of prompt
			if ((matchStartIndex > endLength) && stringToMatch[matchStartIndex - 1] == '\r')
			{
				string tail = stringToMatch.Substring(matchStartIndex);
				int tailIndex = stringToMatch.LastIndexOf(tail, matchStartIndex - 1);
				if (tailIndex >= 0)
				{
					// check if what we assumed is a tail is really a whitespace followed by \r
					int whitespaceIndex = tailIndex + endLength;
					string whiteSpace = stringToMatch.Substring(whitespaceIndex, matchStartIndex - 1 - whitespaceIndex);
					if (whiteSpace.Trim().Length == 0)
					{
						return stringToMatch.Length - tailIndex; // include tail
					}
				}
			}

			return endLength;
		}

		private int GetChar(bool dos)
		{
			// Takes one character from the buffer front. At the prompt position it returns -1 if
			// isKnown; otherwise the position is dropped and reading goes on. With dos set, it
			// returns -3 while the buffer front equals knownPrompt, or its start when less is
			// buffered. The caller must ensure the buffer is not empty.
			if (unprocessedLength == 0)
			{
				if (isKnown)
				{
					return -1;
				}
				unprocessedLength = -2;
			}

			if (dos)
			{
				bool isPrompt = true;
				for (int i = 0; i < historyBuffer.Length; i++)
				{
					if (i >= knownPrompt.Length)
					{
						break;
					}
					if (historyBuffer[i] != knownPrompt[i])
					{
						isPrompt = false;
						break;
					}
				}

				if (isPrompt)
				{
					return -3;
				}
			}

			char ch = historyBuffer[0];
			historyBuffer.Remove(0, 1);
			if (unprocessedLength > 0)
			{
				unprocessedLength--;
			}
			return ch;
		}

		private string GetDecodedBuffer(int length)
		{
			// Removes and returns the first length characters. Reading past a known prompt
			// position throws, while past a question-prompt position the state returns to -2 for
			// decoding again.
			if ((unprocessedLength >= 0) && (unprocessedLength < length))
			{
				if (isKnown)
				{
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Unable to process response.");
				}
				unprocessedLength = -2; // buffer state is uncertain, read again
			}

			string ret = historyBuffer.ToString(0, length);
			historyBuffer.Remove(0, length);

			if (unprocessedLength > 0)
			{
				unprocessedLength -= length;
			}
			return ret;
		}

		private void EatPromptForExec()
		{
			// Drops the marker or prompt once the response before it has been fully read;
			// DetectKnownShell uses it between two reads.
			if (unprocessedLength != 0)
			{
				throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Unable to process response.");
			}
			historyBuffer.Remove(0, promptLength);
			unprocessedLength = -2; // prompt must be decoded again
		}

		#endregion

		#region Special commands

		// Closes connection
		public void Close()
		{
			channel.Open();
			connected = false;
		}

		public int GetExitCode()
		{
			// In DOS mode the marker carries no exit code, so ERRORLEVEL is queried with an extra
			// command, only after the last response was read, and the first output line is parsed.
			// Otherwise the code from the last marker is used.
			if (isDosOrWindowsPromptSet && unprocessedLength == 0)
			{
				SendCommand("echo %ERRORLEVEL%");
				string str = ReadResponse(false, true, null);
				int index = str.IndexOf('\n');
				if (index > 0)
				{
					str = str.Substring(0, index).TrimEnd();
					exitCode = ParseInt32(str);
				}
			}
			return channel.TranslateExitCode(exitCode);
		}
		#endregion

		#region Protected

		// sets shellMode to WellKnown by finding a prompt
		protected void DetectKnownShell()
		{
			// Setting 0 lets the probing SendCommand calls pass the check that the previous
			// response was read.
			unprocessedLength = 0;
			promptMatch = null;
			prompt = null;

			shellMode = ShellMode.WellKnownShell;

			// The marker adds the tick count as eight hex digits to a fixed text, which makes it
			// unlikely to appear in ordinary output.
			string txt = "qz-";
			string hexTickCount = Environment.TickCount.ToString("X8", CultureInfo.InvariantCulture);
			string guid = txt + hexTickCount + "-";
			knownPrompt = guid + ":";

			// The expected output is "y" followed by the marker and "0". If the text before the
			// first marker ends with "echo y", the marker was found in the echoed command, so echo
			// is on; that marker is dropped and the real output must be "y".
			SendCommand("echo y" + guid + ":0");
			string readLine = ReadResponse(false, null);
			if (readLine == null)
			{
				throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Unsupported shell - echo command not supported.");
			}

			if (readLine.EndsWith("echo y"))
			{
				echoOn = true;
				EatPromptForExec();
				readLine = ReadResponse(false, null);
				if (readLine != "y")
				{
					throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Unsupported shell - unexpected echo command output.");
				}
			}
			channel.ProbingShell = true;
			// The reply tells the shell kind. DOS-like shells print "$? ; echo " verbatim before
			// the marker, csh-like shells answer with one of the given error texts, which end the
			// read as question prompts, and other shells print the exit status "0".
			SendCommand("echo $? ; echo " + guid + ":0");
			readLine = ReadResponse(false, "Illegal variable name.", "Variable syntax");
			if (readLine == "$? ; echo ")  // DOS or Windows shell
			{
				channel.ProbingShell = false;
				// For DOS-like shells PROMPT is set to the marker, so each prompt becomes the
				// marker, and stderr is merged into stdout for every command.
				SendCommand("set PROMPT=" + knownPrompt);
				isDosOrWindowsPromptSet = true;
				ReadResponse(false, null); // skip echoed command
				SendCommand("echo %ERRORLEVEL%");
				readLine = ReadResponse(false, null);
				if (!readLine.StartsWith("0\n"))
				{
					throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Unsupported shell - looks DOS-like but does not report exit code.");
				}
				exitCodeEchoCommand = " 2>&1";
				return;
			}

			string shell = null;
			string exitCodeEcho = "?";
			switch (readLine)
			{
				// UNIX csh/tcsh returns Variable syntax when there is a colon in the text
				// UNIX csh/tcsh returns Illegal variable name. when there is a colon followed by nonalpha in the text
				case "Variable syntax\n":
				case "Illegal variable name.\n":
					{
						isKnown = true;
						shell = "-csh";
						exitCodeEcho = "status";
						break;
					}
				default:
					channel.ProbingShell = false;
					// $? printed nothing, so $status is tried instead.
					if (readLine == "\n")	// empty line like in /bin/sh
					{
						SendCommand("echo $status ; echo " + guid + ":0");
						readLine = ReadResponse(false, null);
						exitCodeEcho = "status";
					}
					if (readLine != "0\n")
					{
						throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Unsupported shell - unable to determine exit code.");
					}
					break;
			}

			// Each command is followed by echoing the marker and the exit status variable, which
			// DecodeResponse parses into exitCode.
			exitCodeEchoCommand = " ; echo " + guid + ":$" + exitCodeEcho;
			if (!echoOn)
			{
				if (shell == null)
				{
					// $0 gives the shell name, matched here with a leading '-'; any other name
					// throws.
					SendCommand("echo $0");
					readLine = ReadResponse(false, null);
					shell = readLine.TrimEnd('\n', '\r');
					switch (shell)
					{
						case "-csh":
						case "-tcsh":
							stdoutRedirection = " >& /dev/stdout";
							break;
						case "-sh":
						case "-ksh":
						case "-bash":
						case "-zsh":
							// If writing to stderr showed nothing, stderr is merged into stdout
							// for every command; otherwise the output must read "0".
							SendCommand("echo 0 >&2");
							readLine = ReadResponse(false, null);
							if (readLine.Length == 0)
							{
								exitCodeEchoCommand = " 2>&1" + exitCodeEchoCommand;
							}
							else
							{
								if (readLine != "0\n")
								{
									throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Unsupported shell - unable read response.");
								}
							}
							break;
						default:
							throw new TerminalException(
							   TerminalExceptionStatus.OperationFailure,
							   string.Format("Unsupported shell '{0}'.", readLine));
					}
				}
			}
			else
			{
				// With echo on, the marker is also echoed before each command, which ends the
				// echoed command line in SendCommand.
				promptCommand = "echo " + knownPrompt + "$" + exitCodeEcho + " ; ";
			}

			// This last probe's output is read and discarded.
			SendCommand("unset TERM");
			ReadResponse(false, null);
		}
		#endregion

		/// <exception cref="TerminalException">Timeout has been reached since the last data was received.</exception>
		public char ReadChar()
		{
			// Returns one character per call and converts line endings. CRLF becomes LF; a lone CR
			// is returned as CR and the next character is kept in previousChar for the next call;
			// a CR at a response end becomes LF. At a response end, or when disconnected with
			// nothing buffered, it returns EndOfResponse.
			StartOperation();
			try
			{
				blockingResponseTickCount = Environment.TickCount;
				// A read-ahead character skips the loop and is returned below.
				while (previousChar == EndOfResponse || previousChar == '\r')
				{
					int num = ReadInput(true);
					if (num < 0 && historyBuffer.Length == 0)
					{
						return EndOfResponse;
					}
					if (num > 0)
					{
						blockingResponseTickCount = Environment.TickCount;
					}
					DecodeResponse(null);
					if (historyBuffer.Length > 0)
					{
						int i;
						if (shellMode != ShellMode.Prompt)
						{
							// GetChar checks for the marker at the buffer front only after more
							// than largeResponseThreshold milliseconds without data; -3 means wait
							// for more data.
							bool isExecuteCommand = 
								(Environment.TickCount - blockingResponseTickCount) > largeResponseThreshold;
							i = GetChar(isExecuteCommand);
							if (i == -3)
							{
								Thread.Sleep(1);
								continue;
							}
						}
						else
						{
							i = GetChar(false);
							// In Prompt mode, a line feed with little buffered and no prompt
							// located pauses, so the next prompt can arrive before the next call.
							if ((i == 10) && historyBuffer.Length < 32 && unprocessedLength < 0)
							{
								Thread.Sleep(escapedResponseThreshold);
							}
						}

						if (i == 13)
						{
							previousChar = '\r';
							continue;
						}

						if (previousChar == '\r')
						{
							switch (i)
							{
								case -1:
									{
										previousChar = EndOfResponse;
										i = 10;
										break;
									}
								case 10:
									{
										previousChar = EndOfResponse;
										break;
									}
								default:
									{
										previousChar = (char)i;
										i = 13;
										break;
									}
							}
						}
						return (char)i;
					}

					// The timeout counts from the last received data, not from the call.
					if (num == 0 && timeout > 0 && (Environment.TickCount - blockingResponseTickCount) > timeout)
					{
						throw new TerminalException(TerminalExceptionStatus.Timeout, "Response reading timed out.");
					}
					Thread.Sleep(0);
				}

				char ch = previousChar;
				previousChar = EndOfResponse;
				return ch;
			}
			finally
			{
				EndOperation();
			}
		}

		private string ReadResponse(bool isLine, params string[] questionPrompt)
		{
			// These overloads differ only in defaults: no operation lock, escape filtering on,
			// prompt detection on.
			string s = ReadResponseBlocking(isLine, false, true, false, questionPrompt);
			return TrimResponse(s, isLine);
		}

		private string ReadResponse(bool isLine, bool lockOperation, params string[] questionPrompt)
		{
			string s = ReadResponseBlocking(isLine, lockOperation, true, false, questionPrompt);
			return TrimResponse(s, isLine);
		}

		private string ReadResponse(bool isLine, bool lockOperation, bool filterEscapes, bool echoOnly, params string[] questionPrompt)
		{
			string s = ReadResponseBlocking(isLine, lockOperation, filterEscapes, echoOnly, questionPrompt);
			return TrimResponse(s, isLine);
		}

		private string ReadResponseBlocking(bool isLine, bool lockOperation, bool filterEscapes, bool echoOnly, params string[] questionPrompt)
		{
			// Reads up to a prompt, a question prompt or a line end. A found end is checked with
			// one more receive attempt; if data comes, the position is dropped and decoded again,
			// so prompt-like output does not end the read. Returns null when the response was
			// already read or the connection closed with an empty buffer, and the rest of the
			// buffer when it closed otherwise.
			if (shellMode == ShellMode.Prompt && prompt == null)
			{
				// Prompt mode without a Prompt has no way to find the end unless question prompts
				// are given or only the echo is read.
				if (questionPrompt == null || questionPrompt.Length == 0)
				{
					if (!echoOnly)
					{
						throw new InvalidOperationException("Cannot perform operation, please specify the Prompt property first.");
					}
				}
			}

			if (lockOperation)
			{
				StartOperation();
			}
			try
			{
				if (unprocessedLength == 0)
				{
					return null;
				}

				PromptMatcher matcher = PromptMatcher.Create(terminalOptions, questionPrompt);
				blockingResponseTickCount = Environment.TickCount;
				// lineEnd keeps the scan position across loop passes, so text already checked for
				// a line feed is not scanned again.
				int lineEnd = 0;
				while (true)
				{
					int received = ReadInput(filterEscapes);
					if (received < 0 && historyBuffer.Length == 0)
					{
						return null;
					}

					bool found = !echoOnly && DecodeResponse(matcher);
					if (found)
					{
						int wait = isKnown ? blockingResponseTimeout : escapedBlockingResponseTimeout;
						// Waits 50 * 1000 for a known end and 100 * 1000 for a question prompt.
						if (channel.Receive(wait * 1000) > 0)
						{
							unprocessedLength = -2;
							continue;
						}
					}

					if (!isLine)
					{
						if (found)
						{
							return GetDecodedBuffer(unprocessedLength);
						}
					}
					else
					{
						// When the end lies before the scanned position, the line stops there: the
						// text before the prompt is returned, or null if there is none.
						if (found && unprocessedLength < lineEnd)
						{
							if (unprocessedLength == 0)
							{
								return null;
							}
							return GetDecodedBuffer(unprocessedLength);
						}

						for (; lineEnd < historyBuffer.Length; lineEnd++)
						{
							if (lineEnd == unprocessedLength)
							{
								if (lineEnd == 0)
								{
									return null;
								}
								return GetDecodedBuffer(lineEnd);
							}
							if (historyBuffer[lineEnd] == '\n')
							{
								// The returned line keeps its '\n', which TrimResponse removes.
								return GetDecodedBuffer(lineEnd + 1);
							}
						}

						// A question prompt has no line end after it, so the whole buffer is
						// returned as the line.
						if (found && !isKnown && unprocessedLength == historyBuffer.Length)
						{
							return GetDecodedBuffer(unprocessedLength);
						}
					}

					if (received < 0)
					{
						return GetDecodedBuffer(historyBuffer.Length);
					}
					if (received == 0)
					{
						if (timeout > 0 && (Environment.TickCount - blockingResponseTickCount) > timeout)
						{
							throw new TerminalException(TerminalExceptionStatus.Timeout, "Response reading timed out.");
						}
						Thread.Sleep(0);
					}
				}
			}
			finally
			{
				if (lockOperation)
				{
					EndOperation();
				}
			}
		}

		public string LastMatchedPrompt
		{
			get { return lastMatchedPrompt; }
		}

		/// <exception cref="TerminalException">Timeout has been reached since the last data was received.</exception>
		public string ReadAll(params string[] questionPrompt)
		{
			// Returns everything before the prompt; a response that ends with one of the question
			// prompts also ends the read.
			return ReadResponse(false, true, questionPrompt);
		}

		/// <exception cref="TerminalException">Timeout has been reached since the last data was received.</exception>
		public string ReadLine(params string[] questionPrompt)
		{
			// Returns the next line without its line ending, or null once only the prompt is left.
			return ReadResponse(true, true, questionPrompt);
		}

		/// <exception cref="TerminalException">Timeout has been reached since the last data was received.</exception>
		public string ReadAll()
		{
			return ReadResponse(false, true, null);
		}

		/// <exception cref="TerminalException">Timeout has been reached since the last data was received.</exception>
		public string ReadLine()
		{
			return ReadResponse(true, true, null);
		}

		public void SendBreak(int breakLength)
		{
			channel.SendBreak(breakLength);
		}

		/// <summary>
		/// Normalizes line endings; a complete line loses its trailing "\n",
		/// otherwise trailing "\r" characters are removed.
		/// </summary>
		private string TrimResponse(string response, bool isCompleteLine)
		{
			if (response == null)
			{
				return null;
			}

			// For example, a complete line "ab\r\n" becomes "ab", and otherwise "ab\r\r" becomes
			// "ab".
			response = response.Replace("\r\n", "\n");

			if (isCompleteLine)
			{
				if (response[response.Length - 1] == '\n')
				{
					response = response.Substring(0, response.Length - 1);
				}
			}
			else
			{
				response = response.TrimEnd('\r');
			}

			return response;
		}
	}
}
