using System;

namespace AlsaVia.TerminalEmulation
{
	// Represents a terminal cell.
	[Serializable]
	public struct TerminalCell
	{
		// Character.
		private char _char;

		// Foreground color.
		private int _fore;

		// Background color.
		private int _back;

		// Underlined text flag.
		private ConsoleUnderline _underline;

		// Italic text flag.
		private bool _italic;

		// Bold text flag.
		private bool _bold;

		// Blinking text flag.
		private bool _blink;

		// Ignore end of line flag.
		private bool _ignoreEndOfLine;

		// Gets or sets the character to be displayed.
		public char Character
		{
			get
			{
				return _char;
			}

			set
			{
				_char = value;
			}
		}

		// Gets or sets the foreground color of the character.
		public int ForeColor
		{
			get
			{
				return _fore;
			}

			set
			{
				_fore = value;
			}
		}

		// Gets or sets the background color of the character.
		public int BackColor
		{
			get
			{
				return _back;
			}

			set
			{
				_back = value;
			}
		}

		// Gets or sets the character underlined flags.
		public ConsoleUnderline Underline
		{
			get
			{
				return _underline;
			}

			set
			{
				_underline = value;
			}
		}

		// Gets or sets the flag whether the character should be displayed as italic.
		public bool Italic
		{
			get
			{
				return _italic;
			}

			set
			{
				_italic = value;
			}
		}

		// Gets or sets the flag whether the character should be displayed as bold.
		public bool Bold
		{
			get
			{
				return _bold;
			}

			set
			{
				_bold = value;
			}
		}

		// Gets or sets the blinking flag of the character.
		public bool Blink
		{
			get
			{
				return _blink;
			}

			set
			{
				_blink = value;
			}
		}

		// Gets or sets a value indicating whether the the end-of-line cell should be displayed
		// beyond the terminal's screen width.
		internal bool IgnoreEndOfLine
		{
			// Internal only; it is not part of the public cell state.
			get
			{
				return _ignoreEndOfLine;
			}

			set
			{
				_ignoreEndOfLine = value;
			}
		}

		// Converts this instance to its string representation.
		public override string ToString()
		{
			// Only the character is returned; colors and flags are not included.
			return _char.ToString();
		}
	}
}
