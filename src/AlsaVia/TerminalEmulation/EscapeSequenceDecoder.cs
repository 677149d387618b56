using System;
using System.Globalization;
using System.Text;

namespace AlsaVia.TerminalEmulation
{
	internal class EscapeSequenceDecoder
	{
		/// <summary>
		/// The numeric values are not in order of the enum members, so do not rely on their
		/// sequence.
		/// </summary>
		private enum DecoderState
		{
			Ground = 0,
			Escape = 1,
			CsiSequence = 3,
			OscString = 4,
			DcsString = 6,
			EscapeIntermediate = 2,
			StringTerminatorPending = 7,
			AwaitingTerminator = 10,
			AwaitingCharacterSet = 11,
			SkippingCharacters = 12
		}

		private const char Nul = '\0';

		private const char Etx = '\u0003';

		private const char Eot = '\u0004';

		private const char Enq = '\u0005';

		private const char Ack = '\u0006';

		private const char Bel = '\a';

		private const char Bs = '\b';

		private const char Ht = '\t';

		private const char Lf = '\n';

		private const char Vt = '\v';

		private const char Ff = '\f';

		private const char Cr = '\r';

		private const char So = '\u000e';

		private const char Si = '\u000f';

		private const char Xon = '\u0011';

		private const char Xoff = '\u0013';

		private const char Can = '\u0018';

		private const char Sub = '\u001a';

		private const char Esc = '\u001b';

		private const char Del = '\u007f';

		private const char Csi = '\u009b';

		private const char CsiEscaped = '[';

		private const char Osc = '\u009d';

		private const char OscEscaped = ']';

		private const char Ss2 = '\u008e';

		private const char Ss2Escaped = 'N';

		private const char Ss3 = '\u008f';

		private const char Ss3Escaped = 'O';

		private const char Ind = '\u0084';

		private const char IndEscaped = 'D';

		private const char Nel = '\u0085';

		private const char NelEscaped = 'E';

		private const char Hts = '\u0088';

		private const char HtsEscaped = 'H';

		private const char Ri = '\u008d';

		private const char RiEscaped = 'M';

		private const char Dcs = '\u0090';

		private const char DcsEscaped = 'P';

		private const char St = '\u009c';

		private const char StEscaped = '\\';

		/// <summary>
		/// A 'z' sequence in Wyse mode ends on either of these characters.
		/// </summary>
		private static readonly char[] CharacterSetTerminators = new char[2]
		{
			'\u007f',
			'\r'
		};

		// VirtualTerminal options.
		private TerminalOptions _options;

		// Pass-through flag set by SGR 11 or 12 and cleared by SGR 10.
		private bool _passThrough;

		// Clear the sequence buffer on the next character.
		private bool _clearSequence;

		// Decoder state.
		private DecoderState _state;

		// Skip decoder state's end character.
		private char _terminator;

		// Skip decoder state's end characters.
		private char[] _terminators;

		// Skip decoder state's character counter.
		private int _skipCount;

		// CSI or DCS method's char list.
		private readonly StringBuilder _sequence = new StringBuilder();

		// Decode method's string builder.
		private readonly StringBuilder _output = new StringBuilder();

		public EscapeSequenceDecoder(TerminalOptions options)
		{
			_options = options;
		}

		// True while an escape sequence is being decoded.
		public bool InEscapeSequence
		{
			get
			{
				return _state != DecoderState.Ground;
			}
		}

		// True when cursor up character (or sequence) has been decoded.
		public bool HasCursorUpCommand
		{
			// Only the last sequence character is checked, so a bare backspace (stored as "D")
			// reports a back command too.
			get
			{
				if (_sequence.Length > 0) {
					return _sequence[_sequence.Length - 1] == 'A';
				}

				return false;
			}
		}

		// Returns the number of cursor up characters to move the cursor or -1 if the
		// last decoded escape sequence is not a cursor up sequence.
		public int CursorUpCount
		{
			get
			{
				if (_sequence.Length > 0 && _sequence[_sequence.Length - 1] == 'A') {
					return ParseSequenceCount();
				}

				return -1;
			}
		}

		// True when cursor right character (or sequence) has been decoded.
		public bool HasCursorForwardCommand
		{
			get
			{
				if (_sequence.Length > 0) {
					return _sequence[_sequence.Length - 1] == 'C';
				}

				return false;
			}
		}

		// Returns the number of cursor right characters to move the cursor or -1 if the
		// last decoded escape sequence is not a cursor right sequence.
		public int CursorForwardCount
		{
			get
			{
				if (_sequence.Length > 0 && _sequence[_sequence.Length - 1] == 'C') {
					return ParseSequenceCount();
				}

				return -1;
			}
		}

		// True when cursor left character (or sequece) has been decoded.
		public bool HasCursorBackCommand
		{
			get
			{
				if (_sequence.Length > 0) {
					return _sequence[_sequence.Length - 1] == 'D';
				}

				return false;
			}
		}

		// Returns the number of cursor left characters to move the cursor or -1 if the
		// last decoded escape sequence is not a cursor left sequence.
		public int CursorBackCount
		{
			get
			{
				if (_sequence.Length > 0 && _sequence[_sequence.Length - 1] == 'D') {
					return ParseSequenceCount();
				}

				return -1;
			}
		}

		// Returns the numeric parameter of the last decoded escape sequence.
		private int ParseSequenceCount()
		{
			// A one-character sequence is a final byte with no parameter, so the count defaults to
			// 1.
			if (_sequence.Length == 1) {
				return 1;
			}

			int startIndex = 0;
			int length = _sequence.Length - 1;
			// Drops the final byte, and also the byte before it when that is not a digit; for
			// "12A" the parsed text is "12".
			if (_sequence[length - 1] < '0' || _sequence[length - 1] > '9') {
				length--;
			}

			// A leading non-digit such as a private marker is skipped as well.
			if (_sequence[0] < '0' || _sequence[0] > '9') {
				startIndex = 1;
				length--;
			}

			try {
				int count = int.Parse(_sequence.ToString(startIndex, length),
					CultureInfo.InvariantCulture);
				// Zero or negative counts become 1; an empty or non-numeric parameter also yields
				// 1 through the FormatException path.
				return (count < 1) ? 1 : count;
			}
			catch (FormatException) {
				return 1;
			}
		}

		/// <summary>
		/// Returns to Ground and empties the sequence but leaves the pass-through flag and skip
		/// counters as they are.
		/// </summary>
		public void Reset()
		{
			_state = DecoderState.Ground;
			_sequence.Length = 0;
		}

		// Decodes next character that has been sent to the computer.
		public bool Process(char character)
		{
			if (_options.TerminalType == TerminalType.Wyse60) {
				return ProcessWyse(character);
			}

			return ProcessAnsi(character);
		}

		// Decodes next character for ANSI-compatible terminals.
		private bool ProcessAnsi(char character)
		{
			// The buffer from the previous finished sequence is emptied only now, as this
			// character starts new input.
			if (_clearSequence) {
				_clearSequence = false;
				_sequence.Length = 0;
			}

			// While skipping, characters are consumed without inspection until the count reaches
			// zero.
			if (_state == DecoderState.SkippingCharacters && _skipCount > 0) {
				_skipCount--;
				if (_skipCount == 0) {
					_state = DecoderState.Ground;
				}
				return true;
			}

			// After Pick's ESC ETX, characters up to and including the terminator (NUL) are
			// consumed; this comes before the NUL case below, which would drop the terminator.
			if (_state == DecoderState.AwaitingTerminator) {
				if (character == _terminator) {
					_state = DecoderState.Ground;
				}
				return true;
			}

			// Pass-through leaves text untouched but still lets ESC start a sequence, so SGR 10
			// can turn it off.
			if (_passThrough && _state == DecoderState.Ground && character != '\u001b') {
				return false;
			}

			switch (character) {
				case '\0':
					return true;
				// CAN and SUB abort any sequence in progress; the partial buffer is kept until a
				// later clear.
				case '\u0018':
				case '\u001a':
					_state = DecoderState.Ground;
					return true;
				case '\u001b':
					switch (_state) {
						// ESC inside an OSC or DCS string may begin the ESC \ terminator, so the
						// string state is not dropped at once.
						case DecoderState.DcsString:
						case DecoderState.OscString:
							_state = DecoderState.StringTerminatorPending;
							break;
						default:
							_state = DecoderState.Escape;
							break;
					}
					return true;
			}

			switch (_state) {
				case DecoderState.Ground:
					switch (character) {
						case '\u0005':
						case '\u000e':
						case '\u000f':
							return true;
						case '\b':
							// Backspace is recorded as a one-step cursor-back command so
							// CursorBackCount reports 1.
							_sequence.Append('D');
							_clearSequence = true;
							return true;
						case '\u009b':
							_state = DecoderState.CsiSequence;
							return true;
						case '\u009d':
							_state = DecoderState.OscString;
							return true;
						case '\u0090':
							_state = DecoderState.DcsString;
							return true;
						case '\u0084':
						case '\u0085':
						case '\u008d':
						case '\u008e':
						case '\u008f':
							return true;
						default:
							return false;
					}
				case DecoderState.Escape:
					return ProcessEscape(character);
				case DecoderState.EscapeIntermediate:
					_state = DecoderState.Ground;
					return true;
				case DecoderState.CsiSequence:
					_sequence.Append(character);
					// A byte from '@' to '~' ends the CSI sequence; the final byte itself is
					// excluded from the SGR parameter split.
					if (character >= '@' && character < '\u007f') {
						if (character == 'm') {
							// Each semicolon-separated SGR parameter is checked, so in "11;10m"
							// the later 10 wins and pass-through ends off.
							string[] array = _sequence.ToString(0, _sequence.Length - 1).Split(new char[1] { ';' });
							for (int i = 0; i < array.Length; i++) {
								if (array[i] == "10") {
									_passThrough = false;
								}

								if (array[i] == "11" || array[i] == "12") {
									_passThrough = true;
								}
							}
						}

						_state = DecoderState.Ground;
						_clearSequence = true;
						return true;
					}

					// Parameter and intermediate bytes stay in the sequence and are consumed.
					if (character >= ' ' && character < '\u007f') {
						return true;
					}

					// Any other byte aborts the sequence and is returned unconsumed so it is
					// handled as text.
					_state = DecoderState.Ground;
					_clearSequence = true;
					return false;
				case DecoderState.OscString:
				case DecoderState.DcsString:
					switch (character) {
						case '\a':
						case '\u009c':
							break;
						default:
							return true;
					}
					_state = DecoderState.Ground;
					return true;
				case DecoderState.StringTerminatorPending:
					// ESC followed by a backslash ends the string; any other byte is decoded as a
					// fresh escape sequence.
					if (character == '\\') {
						_state = DecoderState.Ground;
						return true;
					}

					_state = DecoderState.Escape;
					return ProcessEscape(character);
				default:
					throw new TerminalException(TerminalExceptionStatus.UnclassifiableError,
						string.Format(CultureInfo.InvariantCulture, "Invalid decoder state ({0}).", 500));
			}
		}

		// Decodes the character following an escape character.
		private bool ProcessEscape(char character)
		{
			// In Pick mode, bytes not listed here fall through to the common CSI, OSC and DCS
			// handling below.
			if (_options.TerminalType == TerminalType.Pick) {
				switch (character) {
					case '\u0003':
						_terminator = '\0';
						_state = DecoderState.AwaitingTerminator;
						return true;
					case '\u0004':
					case '\b':
					case '*':
						// The skip count covers the operand bytes that follow the command
						// character.
						_skipCount = 1;
						_state = DecoderState.SkippingCharacters;
						return true;
					case '=':
						_skipCount = 2;
						_state = DecoderState.SkippingCharacters;
						return true;
				}
			} else if (_options.IsVT52) {
				// In VT52 mode every escape ends here; there are no CSI, OSC or DCS strings.
				switch (character) {
					case 'b':
					case 'c':
						_skipCount = 1;
						_state = DecoderState.SkippingCharacters;
						return true;
					case 'Y':
						_skipCount = 2;
						_state = DecoderState.SkippingCharacters;
						return true;
					default:
						_state = DecoderState.Ground;
						return true;
				}
			} else if (character >= ' ' && character <= '/') {
				_state = DecoderState.EscapeIntermediate;
				return true;
			}

			switch (character) {
				case '[':
					_state = DecoderState.CsiSequence;
					break;
				default:
					_state = DecoderState.Ground;
					break;
				case ']':
					_state = DecoderState.OscString;
					break;
				case 'P':
					_state = DecoderState.DcsString;
					break;
			}

			return true;
		}

		// Decodes next character for Wyse inherited terminals (Wyse-50, Wyse-60 etc).
		private bool ProcessWyse(char character)
		{
			if (character == '\0') {
				return true;
			}

			switch (_state) {
				case DecoderState.AwaitingTerminator:
					// Characters other than the terminator are consumed while waiting.
					if (_terminator == character) {
						_state = GetStateAfterTerminator(character);
					}
					return true;
				case DecoderState.AwaitingCharacterSet:
					if (Array.IndexOf(_terminators, character) >= 0) {
						_state = GetStateAfterTerminator(character);
					}
					return true;
				case DecoderState.SkippingCharacters:
					_skipCount--;
					if (_skipCount == 0) {
						_state = GetStateAfterSkip();
					}
					return true;
				case DecoderState.Ground:
					switch (character) {
						case '\u0005':
						case '\u000e':
						case '\u000f':
						case '\u0084':
						case '\u0085':
						case '\u008d':
						case '\u008e':
						case '\u008f':
							return true;
						case '\u001b':
							_state = DecoderState.Escape;
							return true;
						default:
							return false;
					}
				case DecoderState.Escape:
					switch (character) {
						case 'F':
							_terminator = '\r';
							_state = DecoderState.AwaitingTerminator;
							return true;
						case 'a':
							_terminator = 'C';
							_state = DecoderState.AwaitingTerminator;
							return true;
						case 'z':
							_terminators = CharacterSetTerminators;
							_state = DecoderState.AwaitingCharacterSet;
							return true;
						case '=':
						case 'A':
						case 'Z':
							_skipCount = 2;
							_state = DecoderState.SkippingCharacters;
							return true;
						case '-':
						case 'C':
						case 'D':
							_skipCount = 3;
							_state = DecoderState.SkippingCharacters;
							return true;
						case '.':
						case 'G':
						case 'H':
						case '^':
						case '`':
						case 'c':
						case 'd':
						case 'e':
						case 'w':
						case 'x':
						case '~':
							_skipCount = 1;
							_state = DecoderState.SkippingCharacters;
							return true;
						// A repeated ESC is consumed and the decoder stays in the escape state.
						case '\u001b':
							return true;
						default:
							_state = GetStateAfterUnknownSequence(character);
							return true;
					}
				default:
					throw new TerminalException(TerminalExceptionStatus.UnclassifiableError,
						string.Format(CultureInfo.InvariantCulture, "Invalid decoder state ({0}).", 501));
			}
		}

		// Sets decoder state after skipping operations.
		private DecoderState GetStateAfterSkip()
		{
			throw new NotSupportedException();
		}

		// Sets the decoder state after skipping the text.
		private DecoderState GetStateAfterTerminator(char character)
		{
			throw new NotSupportedException();
		}

		// Sets the decoder state on an unknown escape sequence
		// and ignores the character that caused the unknown sequence.
		private DecoderState GetStateAfterUnknownSequence(char character)
		{
			throw new NotSupportedException();
		}

		// Removes all escape sequences from specified string.
		public string Filter(string text)
		{
			// The shared output buffer is reused, so the returned string must be taken before the
			// next filter call.
			_output.Length = 0;
			for (int i = 0; i < text.Length; i++) {
				// Decoder state carries across calls, so a sequence split between two strings is
				// still removed.
				if (!Process(text[i])) {
					_output.Append(text[i]);
				}
			}

			return _output.ToString();
		}

		// Removes all escape sequences from specified string.
		public string FilterBuilder(StringBuilder builder)
		{
			_output.Length = 0;
			for (int i = 0; i < builder.Length; i++) {
				if (!Process(builder[i])) {
					_output.Append(builder[i]);
				}
			}

			return _output.ToString();
		}

		// Returns the index of the first character that is not consumed
		// by the decoder or the length of the text if all characters are.
		public int FirstUnfilteredIndex(StringBuilder builder)
		{
			int i;
			// Stops at the first character Process leaves unconsumed; characters before it have
			// already changed the decoder state.
			for (i = 0; i < builder.Length && Process(builder[i]); i++) {
			}

			return (i < builder.Length) ? i : builder.Length;
		}
	}
}
