/*
 * Write-only stream that cuts the bytes written to it into lines and passes each one to the
 * subclass through ProcessLine. A partial line is kept in lineBuffer across Write calls. A CRLF
 * ends a line with endOfLine true and is never passed on. A lone LF does the same unless
 * KeepLineEndings is set; then the LF stays in the data and endOfLine is false. Lines longer than
 * MaxLineLength arrive in full-size pieces with endOfLine false, and Close delivers whatever is
 * left.
 */
using System;
using System.IO;

namespace AlsaVia.Mime.Util
{
	internal abstract class LineSplittingStream : Stream
	{
		private readonly int maxLineLength;

		private readonly MemoryStream lineBuffer = new MemoryStream();

		/// <summary>
		/// Last byte added to the pending line, or 0 after a flush. A trailing CR stored here lets
		/// a CRLF that is split across two Write calls be recognized.
		/// </summary>
		private byte lastByte;

		private bool keepLineEndings;

		public LineSplittingStream(int maxLineLength)
		{
			if (maxLineLength < 74 || maxLineLength > 262144)
			{
				throw new ArgumentOutOfRangeException("maxLineLength");
			}
			this.maxLineLength = maxLineLength;
		}

		public LineSplittingStream()
			: this(65536)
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
		/// Each time the line reaches maxLineLength it is flushed as a partial piece. With a limit
		/// of 76, 70 bytes pending and 10 added, 6 bytes complete a 76-byte piece and 4 start the
		/// next line.
		/// </summary>
		private void AppendToLine(byte[] buffer, int offset, int count)
		{
			while (count > 0)
			{
				int remaining = this.maxLineLength - (int)this.lineBuffer.Length;
				if (count >= remaining)
				{
					this.lineBuffer.Write(buffer, offset, remaining);
					this.FlushLine(false);
					offset += remaining;
					count -= remaining;
				}
				else
				{
					this.lineBuffer.Write(buffer, offset, count);
					offset += count;
					this.lastByte = buffer[offset - 1];
					return;
				}
			}
		}

		private void FlushLine(bool endOfLine)
		{
			// GetBuffer hands over the internal array, which may be longer than count and is
			// reused after this call, so ProcessLine must read only count bytes and copy anything
			// it keeps.
			this.ProcessLine(this.lineBuffer.GetBuffer(), 0, (int)this.lineBuffer.Length, endOfLine);
			this.lineBuffer.SetLength(0L);
			this.lastByte = 0;
		}

		protected abstract void ProcessLine(byte[] buffer, int offset, int count, bool endOfLine);

		public override void Write(byte[] buffer, int index, int count)
		{
			if (count <= 0)
			{
				return;
			}
			// This is the second half of a CRLF split across two writes: the stored CR is removed
			// and the line ends.
			if (this.lastByte == 13 && buffer[index] == 10)
			{
				this.lineBuffer.SetLength(this.lineBuffer.Length - 1L);
				this.FlushLine(true);
				index++;
				count--;
			}
			int end = index + count;
			int start = index;
			while (start < end)
			{
				int pos = start;
				while (buffer[pos] != 13)
				{
					if (buffer[pos] == 10)
					{
						if (!this.keepLineEndings)
						{
							this.AppendToLine(buffer, start, pos - start);
							this.FlushLine(true);
						}
						else
						{
							this.AppendToLine(buffer, start, pos - start + 1);
							this.FlushLine(false);
						}
						start = pos + 1;
					}
					pos++;
					if (pos >= end)
					{
						this.AppendToLine(buffer, start, end - start);
						return;
					}
				}
				pos++;
				if (pos == end)
				{
					this.AppendToLine(buffer, start, end - start);
					return;
				}
				if (buffer[pos] == 10)
				{
					this.AppendToLine(buffer, start, pos - start - 1);
					this.FlushLine(true);
				}
				else
				{
					// When a CR follows a CR, the first one is dropped unless KeepLineEndings is
					// set, and scanning restarts at the second.
					if (buffer[pos] == 13)
					{
						this.AppendToLine(buffer, start, this.keepLineEndings ? pos - start : pos - start - 1);
						start = pos;
						continue;
					}
					// A CR followed by any other byte is plain data and stays in the line together
					// with that byte.
					this.AppendToLine(buffer, start, pos - start + 1);
				}
				start = pos + 1;
			}
		}

		public override void Flush()
		{
		}

		public override void Close()
		{
			// A pending line that holds only a CR is discarded, not delivered.
			if (this.lineBuffer.Length == 1L && this.lineBuffer.GetBuffer()[0] == 13)
			{
				return;
			}
			if (this.lineBuffer.Length > 0L)
			{
				this.FlushLine(false);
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
