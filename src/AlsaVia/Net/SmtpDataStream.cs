/*
 * Feeds a message body to the caller in chunks, optionally dot-stuffing it, and tracks the last
 * two bytes returned. A byte pushed past a chunk's end by stuffing goes into pushbackBuffer, which
 * fills downward from its end. That byte is served before new source data. After each call one
 * byte is read ahead, so the end of the source is known.
 */
using System;
using System.IO;

namespace AlsaVia.Net
{
	internal class SmtpDataStream
	{
		/// <summary>
		/// Index of the first pushed-back byte; it equals the buffer length when none are held. It
		/// also caps each source read, since every stuffed dot uses one slot.
		/// </summary>
		private int bufferPosition;
		private readonly byte[] pushbackBuffer;
		private readonly Stream source;
		private bool endReached;
		private bool atLineStart;
		private int peekedByte;
		private bool escapeDots;
		/// <summary>
		/// The last two bytes returned, packed as the earlier byte times 256 plus the later byte.
		/// </summary>
		private int lastTwoBytes;
		/// <summary>
		/// Reads a message body from source. With stuffDots, a '.' that starts the data or follows
		/// LF is doubled so no line starts with a single dot.
		/// </summary>
		public SmtpDataStream(Stream stream, bool stuffDots)
		{
			this.source = stream;
			this.pushbackBuffer = new byte[4096];
			this.bufferPosition = this.pushbackBuffer.Length;
			this.peekedByte = -1;
			this.escapeDots = stuffDots;
			this.atLineStart = true;
		}
		public bool AtStreamEnd
		{
			get
			{
				return this.bufferPosition >= this.pushbackBuffer.Length && this.endReached;
			}
		}
		public bool IsUnterminated
		{
			get
			{
				return this.AtStreamEnd && this.lastTwoBytes != 3338;
			}
		}
		public int ReadData(byte[] buffer, int offset, int count)
		{
			int result = 0;
			try
			{
				while (count > 0)
				{
					int filled = 0;
					if (this.bufferPosition < this.pushbackBuffer.Length)
					{
						// Each later shift stores its byte one slot lower, so reading upward gives
						// the bytes back in source order.
						filled = Math.Min(this.pushbackBuffer.Length - this.bufferPosition, count);
						Array.Copy(this.pushbackBuffer, this.bufferPosition, buffer, offset, filled);
						this.bufferPosition += filled;
					}
					if (filled < count && this.peekedByte >= 0)
					{
						buffer[offset + filled] = (byte)this.peekedByte;
						this.peekedByte = -1;
						filled++;
					}
					if (filled < count)
					{
						int read = Math.Min(count - filled, this.bufferPosition);
						read = this.source.Read(buffer, offset + filled, read);
						// Only an empty read with nothing else gathered ends the data; bytes
						// already returned in this call still count in the result.
						if (filled == 0 && read == 0)
						{
							this.endReached = true;
							return result;
						}
						filled += read;
					}
					if (this.escapeDots)
					{
						for (int i = 0; i < filled; i++)
						{
							byte b = buffer[offset + i];
							if (b != 10)
							{
								if (b != 46)
								{
									this.atLineStart = false;
								}
								else
								{
									if (this.atLineStart)
									{
										// Doubling the dot shifts the rest of the data right by
										// one; the byte pushed past filled is saved and returned by
										// the next read.
										byte pushedOut = buffer[offset + filled - 1];
										Array.Copy(buffer, offset + i, buffer, offset + i + 1, filled - i - 1);
										this.bufferPosition--;
										this.pushbackBuffer[this.bufferPosition] = pushedOut;
									}
									this.atLineStart = false;
								}
							}
							else
							{
								this.atLineStart = true;
							}
						}
					}
					result += filled;
					offset += filled;
					count -= filled;
				}
				this.peekedByte = this.source.ReadByte();
				if (this.peekedByte < 0)
				{
					this.endReached = true;
				}
				return result;
			}
			finally
			{
				if (result > 1)
				{
					// offset already points past the copied bytes, so these are the last two
					// returned; when only one byte was returned, only that byte is shifted in.
					this.lastTwoBytes = ((this.lastTwoBytes & 255) << 8) + buffer[offset - 2];
				}
				if (result > 0)
				{
					this.lastTwoBytes = ((this.lastTwoBytes & 255) << 8) + buffer[offset - 1];
				}
			}
		}
	}
}
