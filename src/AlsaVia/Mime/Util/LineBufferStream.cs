/*
 * Write-only stream that splits incoming bytes into lines and passes each to the subclass's
 * OnLineReady. A line ends at CRLF or a lone LF, or when it reaches maxLineLength, in which case
 * the chunk is reported with lineEnded false. lineBuffer and lastByte carry a partial line,
 * including a trailing CR, from one Write call to the next, and Close emits any remainder.
 */
using System;
using System.IO;

namespace AlsaVia.Mime.Util
{
	internal abstract class LineBufferStream : Stream
	{
		private readonly MemoryStream lineBuffer = new MemoryStream();
		private byte lastByte;
		private bool keepLineEndings;

		private readonly int maxLineLength;

		public LineBufferStream(int maxLineLength)
		{
			// Accepted range is 74 through 262144 inclusive; the parameterless constructor uses
			// 65536.
			if (maxLineLength < 74 || maxLineLength > 262144)
			{
				throw new ArgumentOutOfRangeException("maxLineLength");
			}
			this.maxLineLength = maxLineLength;
		}

		public LineBufferStream() : this(65536)
		{
		}

		public bool KeepLineEndings
		{
			get
			{
				return this.keepLineEndings;
			}
			set
			{
				this.keepLineEndings = value;
			}
		}

		public int MaxLineLength
		{
			get
			{
				return this.maxLineLength;
			}
		}

		/// <summary>
		/// With max 74 and 70 bytes buffered, appending 10 writes 4, emits a 74-byte chunk, then
		/// buffers 6; a line that exactly fills the buffer is emitted at once.
		/// </summary>
		private void AppendToLine(byte[] buffer, int offset, int count)
		{
			while (count > 0)
			{
				int space = (int)(this.maxLineLength - this.lineBuffer.Length);
				if (count < space)
				{
					this.lineBuffer.Write(buffer, offset, count);
					offset += count;
					this.lastByte = buffer[offset - 1];
					return;
				}
				this.lineBuffer.Write(buffer, offset, space);
				this.EmitLine(false);
				offset += space;
				count -= space;
			}
		}

		/// <summary>
		/// GetBuffer may return a longer array than the line, so count bounds the data; overrides
		/// must not keep the array, which is cleared and reused afterwards.
		/// </summary>
		private void EmitLine(bool lineEnded)
		{
			this.OnLineReady(this.lineBuffer.GetBuffer(), 0, (int)this.lineBuffer.Length, lineEnded);
			this.lineBuffer.SetLength(0L);
			this.lastByte = 0;
		}

		protected abstract void OnLineReady(byte[] buffer, int offset, int count, bool lineEnded);

		public override void Write(byte[] buffer, int index, int count)
		{
			if (count <= 0)
			{
				return;
			}
			// Finishes a CRLF split across two Write calls by dropping the CR buffered last time.
			if (this.lastByte == 13 && buffer[index] == 10)
			{
				this.lineBuffer.SetLength(this.lineBuffer.Length - 1L);
				this.EmitLine(true);
				index++;
				count--;
			}
			int end = index + count;
			int start = index;
			while (start < end)
			{
				int i = start;
				while (buffer[i] != 13)
				{
					if (buffer[i] == 10)
					{
						if (!this.keepLineEndings)
						{
							this.AppendToLine(buffer, start, i - start);
							this.EmitLine(true);
						}
						else
						{
							this.AppendToLine(buffer, start, i - start + 1);
							this.EmitLine(false);
						}
						start = i + 1;
					}
					i++;
					if (i >= end)
					{
						this.AppendToLine(buffer, start, end - start);
						return;
					}
				}
				i++;
				// A CR at the end of this call is buffered so the next Write can pair it with an
				// LF.
				if (i == end)
				{
					this.AppendToLine(buffer, start, end - start);
					return;
				}
				if (buffer[i] == 10)
				{
					// The count stops before the CR at i - 1, so CRLF is stripped even when
					// KeepLineEndings is set.
					this.AppendToLine(buffer, start, i - start - 1);
					this.EmitLine(true);
				}
				else
				{
					if (buffer[i] == 13)
					{
						// For CR CR, the first CR is kept only with KeepLineEndings, and scanning
						// restarts at the second CR.
						this.AppendToLine(buffer, start, this.keepLineEndings ? i - start : i - start - 1);
						start = i;
						continue;
					}
					this.AppendToLine(buffer, start, i - start + 1);
				}
				start = i + 1;
			}
		}

		public override void Flush()
		{
		}

		public override void Close()
		{
			// A pending lone CR is discarded rather than emitted.
			if (this.lineBuffer.Length == 1L && this.lineBuffer.GetBuffer()[0] == 13)
			{
				return;
			}
			if (this.lineBuffer.Length > 0L)
			{
				this.EmitLine(false);
			}
		}

		public override bool CanRead
		{
			get
			{
				return false;
			}
		}

		public override bool CanSeek
		{
			get
			{
				return false;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return true;
			}
		}

		public override long Length
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public override long Position
		{
			get
			{
				throw new NotSupportedException();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long v)
		{
			throw new NotSupportedException();
		}
	}
}
