/*
 * Line sink that writes SMTP DATA content to an inner stream, ending each completed line with CRLF
 * and removing one leading dot from lines. A chunk holding only a dot at line start is not written
 * but sets IsTerminated, and lines arriving while it is set mark DataAfterTerminator.
 */
using System.IO;
using AlsaVia.Mime.Util;

namespace AlsaVia.Net
{
	internal class SmtpDataStream : LineBufferStream
	{
		private readonly Stream innerStream;

		private long bytesWritten;

		private bool isTerminated;

		private bool dataAfterTerminator;

		private bool atLineStart = true;

		private bool normalizeLineEndings;

		public SmtpDataStream(Stream innerStream)
		{
			this.innerStream = innerStream;
		}

		public bool NormalizeLineEndings
		{
			get
			{
				return this.normalizeLineEndings;
			}
			set
			{
				this.normalizeLineEndings = value;
			}
		}

		public long BytesWritten
		{
			get
			{
				return this.bytesWritten;
			}
		}

		public bool IsTerminated
		{
			get
			{
				return this.isTerminated;
			}
		}

		public bool DataAfterTerminator
		{
			get
			{
				return this.dataAfterTerminator;
			}
		}

		/// <summary>
		/// The base Close emits any partial line before the inner stream closes.
		/// </summary>
		public override void Close()
		{
			base.Close();
			this.innerStream.Close();
		}

		public void ClearTerminator()
		{
			this.isTerminated = false;
		}

		protected override void OnLineReady(byte[] buffer, int offset, int count, bool lineEnded)
		{
			if (this.isTerminated)
			{
				this.dataAfterTerminator = true;
			}
			if (this.normalizeLineEndings)
			{
				// Splits the chunk at each CR: "a", CR, "b" emits "a" as an ended line, then
				// handles "b" with the chunk's own lineEnded.
				int i = 0;
				while (i < count)
				{
					if (buffer[offset + i] == 13)
					{
						this.OnLineReady(buffer, offset, i, true);
						i++;
						offset += i;
						count -= i;
						if (count == 0)
						{
							return;
						}
						i = -1;
					}
					i++;
				}
			}
			if (this.atLineStart)
			{
				if (count > 0 && buffer[offset] == 46)
				{
					if (count == 1)
					{
						this.isTerminated = true;
						this.dataAfterTerminator = false;
						this.atLineStart = lineEnded;
						return;
					}
					// Otherwise only the first dot is removed, so "..x" is written as ".x".
					offset++;
					count--;
				}
			}
			// Chunks following an unended chunk, as from an over-long line, are not checked for a
			// dot.
			this.atLineStart = lineEnded;
			this.innerStream.Write(buffer, offset, count);
			this.bytesWritten += (long)count;
			if (lineEnded)
			{
				this.innerStream.WriteByte(13);
				this.innerStream.WriteByte(10);
				this.bytesWritten += 2L;
			}
		}
	}
}
