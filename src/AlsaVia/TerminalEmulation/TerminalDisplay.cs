using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace AlsaVia.TerminalEmulation
{
	/// <summary>
	/// The VT100/xterm interpreter: printable characters and line controls go to the screen
	/// buffer, escape and control sequences become cursor moves, erases, scrolls, mode changes and
	/// colour attributes on it; reports (DSR, DA) are answered through the outgoing stream.
	/// In IScreenBuffer, SetScrollRegion moves the cursor and MoveCursor sets the scroll region;
	/// ScrollTop and ScrollBottom hold the foreground and background colour indexes.
	/// </summary>
	internal class TerminalDisplay : ICharacterSink
	{
		private enum State { Ground, Escape, Skip, Csi, Osc, OscEscape }

		private readonly IScreenBuffer screen;
		private readonly IOutgoingStream output;
		private readonly StringBuilder sequence = new StringBuilder();
		private TerminalOptions options;
		private State state;
		private int fore = 7;
		private int back;
		private bool inverse;
		private int savedColumn;
		private int savedRow;

		public TerminalDisplay(IScreenBuffer screenBuffer, IOutgoingStream outgoingStream)
		{
			screen = screenBuffer;
			output = outgoingStream;
		}

		public TerminalOptions ActiveOptions
		{
			get { return options; }
			set { options = value; }
		}

		/// <summary>
		/// True inside an escape sequence, where recorder text must wait.
		/// </summary>
		public bool IsReadOnly
		{
			get { return state != State.Ground; }
		}

		/// <summary>
		/// A sequence that puts a fresh screen into this one's colours and cursor position.
		/// </summary>
		public string LastText
		{
			get
			{
				return string.Format(CultureInfo.InvariantCulture, "\u001b[0;{0};{1}{2}m\u001b[{3};{4}H",
					fore < 8 ? 30 + fore : 90 + fore - 8, back < 8 ? 40 + back : 100 + back - 8,
					inverse ? ";7" : "", screen.TopMargin + 1, Column + 1);
			}
		}

		private int Columns { get { return screen.BottomMargin; } }
		private int Rows { get { return screen.Width; } }
		private int Column { get { return Math.Min(screen.LeftMargin, Columns - 1); } }
		private int Row { get { return screen.TopMargin; } }
		private int RegionTop { get { return screen.Height; } }
		private int RegionBottom { get { return screen.MaxHistory; } }

		public void AppendCharacter(char character)
		{
			switch (state)
			{
				case State.Ground:
					Ground(character);
					break;
				case State.Escape:
					Escape(character);
					break;
				case State.Skip:
					state = State.Ground;
					break;
				case State.Csi:
					if (character >= '@' && character <= '~')
					{
						state = State.Ground;
						Csi(character);
					}
					else if (character == '\u001b')
						state = State.Escape;
					else
						sequence.Append(character);
					break;
				case State.Osc:
					if (character == '\a')
						EndOsc();
					else if (character == '\u001b')
						state = State.OscEscape;
					else
						sequence.Append(character);
					break;
				case State.OscEscape:
					EndOsc();
					if (character != '\\')
						AppendCharacter(character);
					break;
			}
		}

		private void Ground(char character)
		{
			switch (character)
			{
				case '\u001b':
					state = State.Escape;
					return;
				case '\a':
					screen.RequestAction(new ActionRequestEventArgs(RequestedAction.RingBell));
					return;
				case '\b':
				case '\t':
				case '\n':
				case '\r':
					screen.WriteCharacter(character);
					return;
				case '\v':
				case '\f':
					screen.WriteCharacter('\n');
					return;
			}
			if (character < ' ' || character == '\u007f')
				return;
			screen.WriteCharacter(character);
		}

		private void Escape(char character)
		{
			state = State.Ground;
			switch (character)
			{
				case '[':
					sequence.Length = 0;
					state = State.Csi;
					break;
				case ']':
					sequence.Length = 0;
					state = State.Osc;
					break;
				case '(':
				case ')':
				case '*':
				case '+':
					state = State.Skip;
					break;
				case '#':
					state = State.Skip;
					break;
				case '7':
					SaveCursor();
					break;
				case '8':
					RestoreCursor();
					break;
				case 'D':
					screen.WriteCharacter('\n');
					break;
				case 'E':
					screen.WriteCharacter('\r');
					screen.WriteCharacter('\n');
					break;
				case 'H':
					screen.ReportStatus(ReportType.Quaternary);
					break;
				case 'M':
					if (Row == RegionTop)
						ScrollDown(1);
					else
						MoveTo(Column, Row - 1);
					break;
				case 'c':
					Reset();
					break;
			}
		}

		private void EndOsc()
		{
			state = State.Ground;
			string text = sequence.ToString();
			int separator = text.IndexOf(';');
			if (separator < 0)
				return;
			string kind = text.Substring(0, separator);
			string value = text.Substring(separator + 1);
			if (kind == "0" || kind == "2")
				screen.RequestAction(new ActionRequestEventArgs(RequestedAction.WindowTitle, value));
			else if (kind == "1")
				screen.RequestAction(new ActionRequestEventArgs(RequestedAction.IconName, value));
		}

		private List<int> Parameters(out char marker)
		{
			marker = '\0';
			string text = sequence.ToString();
			if (text.Length > 0 && (text[0] == '?' || text[0] == '>' || text[0] == '='))
			{
				marker = text[0];
				text = text.Substring(1);
			}
			var result = new List<int>();
			foreach (string part in text.Split(';'))
			{
				int value;
				result.Add(int.TryParse(part, NumberStyles.None, CultureInfo.InvariantCulture, out value) ? value : -1);
			}
			return result;
		}

		private static int Get(List<int> values, int index, int defaultValue)
		{
			if (index >= values.Count || values[index] <= 0)
				return defaultValue;
			return values[index];
		}

		private void Csi(char final)
		{
			char marker;
			List<int> p = Parameters(out marker);
			int n = Get(p, 0, 1);
			int columns = Columns;
			int rows = Rows;
			switch (final)
			{
				case 'A': MoveTo(Column, Math.Max(0, Row - n)); break;
				case 'B':
				case 'e': MoveTo(Column, Math.Min(rows - 1, Row + n)); break;
				case 'C':
				case 'a': MoveTo(Math.Min(columns - 1, Column + n), Row); break;
				case 'D': MoveTo(Math.Max(0, Column - n), Row); break;
				case 'E': MoveTo(0, Math.Min(rows - 1, Row + n)); break;
				case 'F': MoveTo(0, Math.Max(0, Row - n)); break;
				case 'G':
				case '`': MoveTo(n - 1, Row); break;
				case 'd': MoveTo(Column, n - 1); break;
				case 'H':
				case 'f': MoveTo(Get(p, 1, 1) - 1, n - 1); break;
				case 'J': EraseDisplay(Get(p, 0, 0)); break;
				case 'K': EraseInLine(Get(p, 0, 0)); break;
				case 'X': Clear(Column, Row, Math.Min(n, columns - Column), 1); break;
				case 'L': InsertLines(n); break;
				case 'M': DeleteLines(n); break;
				case '@':
					n = Math.Min(n, columns - Column);
					screen.CopyRegion(Column, Row, columns - Column - n, 1, Column + n, Row);
					Clear(Column, Row, n, 1);
					break;
				case 'P':
					n = Math.Min(n, columns - Column);
					screen.CopyRegion(Column + n, Row, columns - Column - n, 1, Column, Row);
					Clear(columns - n, Row, n, 1);
					break;
				case 'S': ScrollUp(n); break;
				case 'T': if (marker == '\0') ScrollDown(n); break;
				case 'r': SetRegion(Get(p, 0, 1) - 1, Get(p, 1, rows) - 1); break;
				case 'm': if (marker == '\0') SelectGraphicRendition(p); break;
				case 'h': SetModes(marker, p, true); break;
				case 'l': SetModes(marker, p, false); break;
				case 's': SaveCursor(); break;
				case 'u': RestoreCursor(); break;
				case 'g':
					screen.ReportStatus(Get(p, 0, 0) == 3 ? ReportType.Tertiary : ReportType.Secondary);
					break;
				case 'n':
					if (Get(p, 0, 0) == 5)
						Reply("\u001b[0n");
					else if (Get(p, 0, 0) == 6)
						Reply(string.Format(CultureInfo.InvariantCulture, "\u001b[{0};{1}R", Row + 1, Column + 1));
					break;
				case 'c':
					if (marker == '\0')
						Reply("\u001b[?1;2c");
					break;
			}
		}

		private void MoveTo(int column, int row)
		{
			screen.SetScrollRegion(Math.Max(0, column), Math.Max(0, row));
		}

		private void Clear(int left, int top, int width, int height)
		{
			if (width > 0 && height > 0)
				screen.ClearRegion(left, top, width, height);
		}

		private void EraseDisplay(int mode)
		{
			int column = Column, row = Row;
			switch (mode)
			{
				case 0:
					Clear(column, row, Columns - column, 1);
					Clear(0, row + 1, Columns, Rows - row - 1);
					break;
				case 1:
					Clear(0, 0, Columns, row);
					Clear(0, row, column + 1, 1);
					break;
				case 2:
					Clear(0, 0, Columns, Rows);
					break;
				case 3:
					screen.ClearScreen(ClearMode.Line);
					MoveTo(column, row);
					break;
			}
		}

		private void EraseInLine(int mode)
		{
			int column = Column, row = Row;
			switch (mode)
			{
				case 0: Clear(column, row, Columns - column, 1); break;
				case 1: Clear(0, row, column + 1, 1); break;
				case 2: Clear(0, row, Columns, 1); break;
			}
		}

		private void InsertLines(int n)
		{
			int row = Row, bottom = RegionBottom;
			if (row < RegionTop || row > bottom)
				return;
			n = Math.Min(n, bottom - row + 1);
			screen.CopyRegion(0, row, Columns, bottom - row + 1 - n, 0, row + n);
			Clear(0, row, Columns, n);
			MoveTo(0, row);
		}

		private void DeleteLines(int n)
		{
			int row = Row, bottom = RegionBottom;
			if (row < RegionTop || row > bottom)
				return;
			n = Math.Min(n, bottom - row + 1);
			screen.CopyRegion(0, row + n, Columns, bottom - row + 1 - n, 0, row);
			Clear(0, bottom - n + 1, Columns, n);
			MoveTo(0, row);
		}

		private void ScrollUp(int n)
		{
			int top = RegionTop, height = RegionBottom - top + 1;
			n = Math.Min(n, height);
			int column = Column, row = Row;
			screen.CopyRegion(0, top + n, Columns, height - n, 0, top);
			Clear(0, top + height - n, Columns, n);
			MoveTo(column, row);
		}

		private void ScrollDown(int n)
		{
			int top = RegionTop, height = RegionBottom - top + 1;
			n = Math.Min(n, height);
			int column = Column, row = Row;
			screen.CopyRegion(0, top, Columns, height - n, 0, top + n);
			Clear(0, top, Columns, n);
			MoveTo(column, row);
		}

		private void SetRegion(int top, int bottom)
		{
			if (bottom >= Rows)
				bottom = Rows - 1;
			if (top < 0 || bottom <= top)
				return;
			screen.MoveCursor(top, bottom);
			MoveTo(0, 0);
		}

		private void SetModes(char marker, List<int> modes, bool set)
		{
			if (marker != '?')
				return;
			foreach (int mode in modes)
			{
				switch (mode)
				{
					case 25:
						screen.OriginMode = set;
						break;
					case 47:
					case 1047:
						screen.EraseLine(set ? EraseMode.ToEnd : EraseMode.ToCursor, set);
						break;
					case 1049:
						if (set)
							SaveCursor();
						screen.EraseLine(set ? EraseMode.ToEnd : EraseMode.ToCursor, set);
						if (!set)
							RestoreCursor();
						break;
				}
			}
		}

		private void SelectGraphicRendition(List<int> p)
		{
			for (int i = 0; i < p.Count; i++)
			{
				int code = p[i] < 0 ? 0 : p[i];
				if (code == 0)
				{
					fore = 7;
					back = 0;
					inverse = false;
					screen.ScrollDirection = ScrollDirection.Up;
					screen.UnderlineStyle = ConsoleUnderline.None;
					screen.CursorStyle = CursorStyle.Block;
					screen.AutoWrapEnabled = false;
				}
				else if (code == 1) screen.ScrollDirection = ScrollDirection.Down;
				else if (code == 22) screen.ScrollDirection = ScrollDirection.Up;
				else if (code == 3) screen.AutoWrapEnabled = true;
				else if (code == 23) screen.AutoWrapEnabled = false;
				else if (code == 4) screen.UnderlineStyle = ConsoleUnderline.Single;
				else if (code == 21) screen.UnderlineStyle = ConsoleUnderline.Double;
				else if (code == 24) screen.UnderlineStyle = ConsoleUnderline.None;
				else if (code == 5 || code == 6) screen.CursorStyle = CursorStyle.Underscore;
				else if (code == 25) screen.CursorStyle = CursorStyle.Block;
				else if (code == 7) inverse = true;
				else if (code == 27) inverse = false;
				else if (code >= 30 && code <= 37) fore = code - 30;
				else if (code == 39) fore = 7;
				else if (code >= 40 && code <= 47) back = code - 40;
				else if (code == 49) back = 0;
				else if (code >= 90 && code <= 97) fore = code - 90 + 8;
				else if (code >= 100 && code <= 107) back = code - 100 + 8;
				else if ((code == 38 || code == 48) && i + 1 < p.Count)
				{
					if (p[i + 1] == 5 && i + 2 < p.Count)
					{
						int index = Math.Max(0, Math.Min(255, p[i + 2]));
						if (code == 38) fore = index; else back = index;
						i += 2;
					}
					else if (p[i + 1] == 2)
						i += 4;
				}
			}
			screen.ScrollTop = inverse ? back : fore;
			screen.ScrollBottom = inverse ? fore : back;
		}

		private void SaveCursor()
		{
			savedColumn = Column;
			savedRow = Row;
		}

		private void RestoreCursor()
		{
			MoveTo(savedColumn, savedRow);
		}

		private void Reset()
		{
			SelectGraphicRendition(new List<int> { 0 });
			screen.MoveCursor(0, -1);
			Clear(0, 0, Columns, Rows);
			MoveTo(0, 0);
			screen.OriginMode = true;
		}

		private void Reply(string text)
		{
			if (output.IsOpen)
				output.SendText(text);
		}
	}
}
