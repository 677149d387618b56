/*
 * Turns bytes written to its Stream into terminal output while tracking the cursor, and passes
 * them through unchanged until SetTerminal sets a terminal type. Subclasses deliver the output
 * through WriteRaw and react to the stream closing through OnClose. ProcessInput turns DEL into an
 * erase and BS into a one-column move. It expands a tab to four spaces, writes LF as CRLF,
 * replaces other control bytes with spaces, and wraps at width. The column counts from 1; row 0
 * leaves the row untracked, so it is not advanced or clamped. The cursor helpers emit ANSI escape
 * sequences and update the same column and row state.
 */
using System;
using System.IO;

namespace AlsaVia.Commands
{
	abstract class TerminalWriter
	{
		/// <summary>
		/// A write-only, non-seekable stream that forwards each write to the owner's ProcessInput.
		/// After Close, writes throw ObjectDisposedException, and Close also notifies the owner
		/// through OnClose.
		/// </summary>
		private class TerminalStream: StreamBase
		{
			private bool closed;
			private readonly TerminalWriter owner;

			public TerminalStream(TerminalWriter writer)
			{
				owner = writer;
			}

			public override bool CanRead
			{
				get { return false; }
			}

			public override bool CanSeek
			{
				get { return false; }
			}

			public override bool CanWrite
			{
				get { return true; }
			}

			public override void Flush()
			{
			}

			public override long Length
			{
				get { throw new System.NotSupportedException(); }
			}

			public override long Position
			{
				get
				{
					throw new System.NotSupportedException();
				}
				set
				{
					throw new System.NotSupportedException();
				}
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				throw new System.NotSupportedException();
			}

			public override long Seek(long offset, SeekOrigin origin)
			{
				throw new System.NotSupportedException();
			}

			public override void SetLength(long value)
			{
				throw new System.NotSupportedException();
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				if (closed)
				{
					throw new ObjectDisposedException("Stream");
				}
				owner.ProcessInput(buffer, offset, count);
			}

			protected override void Close()
			{
				closed = true;
				owner.OnClose();
			}
		}

		private Stream stream;
		private String terminalType;
		private int width, height, column, row, savedColumn, savedRow;

		public TerminalWriter()
		{
			column = 1;
			row = 0;
			stream = new TerminalStream(this);
		}

		public Stream Stream
		{
			get { return stream; }
		}

		protected abstract void WriteRaw(Byte[] data, int offset, int count);
		protected abstract void OnClose();

		public String TerminalType
		{
			get { return terminalType; }
		}

		/// <summary>
		/// GetBuffer may return an array longer than the data, so only Length bytes are written.
		/// </summary>
		private void WriteBuffer(MemoryStream buffer)
		{
			if (buffer.Length == 0)
			{
				return;
			}
			WriteRaw(buffer.GetBuffer(), 0, (int)buffer.Length);
		}

		private void WriteSequence(String sequence)
		{
			if (sequence.Length == 0)
			{
				return;
			}
			byte[] bytes = System.Text.Encoding.ASCII.GetBytes(sequence);
			WriteRaw(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// A non-null type switches ProcessInput from pass-through to translation. The width and
		/// height set the wrap point and the clamp limits.
		/// </summary>
		public void SetTerminal(String type, int columns, int rows)
		{
			terminalType = type;
			width = columns;
			height = rows;
		}

		public void ProcessInput(byte[] data, int offset, int count)
		{
			if (count == 0)
			{
				return;
			}
			if (terminalType == null)
			{
				WriteRaw(data, offset, count);
				return;
			}
			MemoryStream buffer = new MemoryStream();
			for (int i = 0; i < count; i++)
			{
				byte b = data[offset + i];
				switch (b)
				{
				case 127:
					AppendErase(buffer);
					continue;
				case 8:
					AppendMove(buffer, -1);
					continue;
				// Three spaces are written here, and the fourth goes through the normal path
				// below, wrap check included.
				case 9:
					buffer.WriteByte((byte)' ');
					buffer.WriteByte((byte)' ');
					buffer.WriteByte((byte)' ');
					column += 3;
					b = (byte)' ';
					break;
				case 10:
					column = 1;
					// Rows advance only when tracked and still below height.
					if (row > 0 && row < height)
					{
						row++;
					}
					buffer.WriteByte((byte)'\r');
					buffer.WriteByte((byte)'\n');
					continue;
				case 13:
					column = 1;
					buffer.WriteByte((byte)13);
					continue;
				default:
					if (b < 32)
					{
						b = (byte)' ';
					}
					break;
				}
				// At the last column, the byte is written and followed by CRLF. With width 80, a
				// character at column 80 is written, and the next one lands at column 1 of a new
				// line.
				if (column >= width)
				{
					buffer.WriteByte(b);
					column = 1;
					if (row > 0 && row < height)
					{
						row++;
					}
					buffer.WriteByte((byte)13);
					buffer.WriteByte((byte)10);
				}
				else
				{
					column++;
					buffer.WriteByte(b);
				}
			}
			WriteRaw(buffer.GetBuffer(), 0, (int)buffer.Length);
		}

		public void ClearScreen()
		{
			WriteSequence("\u001b[2J");
			// The column is set to 1, which other code treats as the first column.
			column = 1;
			row = 0;
		}

		/// <summary>
		/// The save and restore sequences are paired with copies of column and row, so the tracked
		/// position matches the restored cursor.
		/// </summary>
		public void SaveCursor()
		{
			WriteSequence("\u001b[s");
			savedColumn = column;
			savedRow = row;
		}

		public void RestoreCursor()
		{
			column = savedColumn;
			row = savedRow;
			WriteSequence("\u001b[u");
		}

		public void RequestCursorPosition()
		{
			// Emits the ANSI device status report request for the cursor position.
			WriteSequence("\u001b[6n");
		}

		public void EraseCharacter()
		{
			MemoryStream buffer = new MemoryStream();
			AppendErase(buffer);
			WriteBuffer(buffer);
		}

		public void MoveCursor(int offset)
		{
			MemoryStream buffer = new MemoryStream();
			AppendMove(buffer, offset);
			WriteBuffer(buffer);
		}

		public void MoveCursorLeft(int count)
		{
			MoveCursor(-count);
		}

		private void AppendSequence(MemoryStream buffer, String sequence)
		{
			for (int i = 0; i < sequence.Length; i++)
			{
				buffer.WriteByte((byte)sequence[i]);
			}
		}

		/// <summary>
		/// Inside a line, the erase is backspace, space, backspace. At column 1 it moves up a line,
		/// moves right width-1 to the last column and blanks that cell, unless row is 1, the top
		/// line.
		/// </summary>
		private void AppendErase(MemoryStream buffer)
		{
			if (column > 1)
			{
				AppendSequence(buffer, "\b \b");
				column--;
				return;
			}
			if (row != 1)
			{
				AppendSequence(buffer, "\u001b[A");
				AppendSequence(buffer, "\u001b[" + (width - 1) + "C");
				AppendSequence(buffer, " \b");
				column = width;
				if (row > 1)
				{
					row--;
				}
			}
		}

		/// <summary>
		/// Moves the cursor by offset cells across line boundaries, using the shortest sequences. A
		/// -1 move within a line is a plain backspace.
		/// </summary>
		private void AppendMove(MemoryStream buffer, int offset)
		{
			if (offset == 0)
			{
				return;
			}
			if (offset == -1 && column > 1)
			{
				buffer.WriteByte((byte)8);
				column--;
				return;
			}
			// Flattens the cursor to a linear cell index. When the row is tracked, it is clamped
			// to the screen, from 0 to width*height-1.
			int position = column - 1;
			position += (row - 1) * width;
			position += offset;
			int limit;
			if (row > 0)
			{
				limit = width * height;
				if (position < 0)
				{
					position = 0;
				}
				if (position >= limit)
				{
					position = limit - 1;
				}
			}
			int newRow;
			int newColumn;
			if (position >= 0)
			{
				newRow = (position / width) + 1;
				newColumn = (position % width) + 1;
			}
			else
			{
				// Negative indexes map to rows above, with division truncating toward zero. With
				// width 80, row 0, column 5 and offset -10, the position is 4-80-10 = -86. That
				// gives newRow -1 and newColumn 80-(85%80) = 75, emitting ESC[A then ESC[70C.
				newRow = position / width;
				newColumn = width - (-(position + 1) % width);
			}
			int columnDelta = newColumn - column;
			int rowDelta = newRow - row;
			column = newColumn;
			if (row > 0)
			{
				row = newRow;
			}
			if (rowDelta < -1)
			{
				AppendSequence(buffer, "\u001b[" + (-rowDelta) + "A");
			}
			else if (rowDelta == -1)
			{
				AppendSequence(buffer, "\u001b[A");
			}
			else if (rowDelta == 1)
			{
				if (newColumn == 1)
				{
					// Moving one row down to column 1 is a CRLF, which also sets the column, so no
					// horizontal move follows.
					AppendSequence(buffer, "\r\n");
					return;
				}
				AppendSequence(buffer, "\u001b[B");
			}
			else if (rowDelta > 1)
			{
				AppendSequence(buffer, "\u001b[" + rowDelta + "B");
			}
			if (columnDelta < -1)
			{
				AppendSequence(buffer, "\u001b[" + (-columnDelta) + "D");
				return;
			}
			if (columnDelta == -1)
			{
				buffer.WriteByte((byte)8);
				return;
			}
			if (columnDelta == 1)
			{
				AppendSequence(buffer, "\u001b[C");
				return;
			}
			if (columnDelta > 1)
			{
				AppendSequence(buffer, "\u001b[" + columnDelta + "C");
			}
		}
	}
}
