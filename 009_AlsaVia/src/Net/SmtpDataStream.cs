using System;
using System.IO;

namespace AlsaVia.Net
{
	internal class SmtpDataStream
	{
		private int bufferPosition;
		private readonly byte[] pushbackBuffer;
		private readonly Stream source;
		private bool endReached;
		private bool atLineStart;
		private int peekedByte;
		private bool escapeDots;
		private int lastTwoBytes;
		/// <summary>
		/// Reads a message body from source. With stuffDots, a '.' that starts the data or follows
		/// LF is doubled so no line starts with a single dot.
		/// </summary>
		public SmtpDataStream(Stream stream, bool stuffDots)
		{
			this.source = stream;
			this.pushbackBuffer = new byte[4096];
			// bufferPosition equal to the buffer length means pushback is empty; the buffer fills
			// from the end downwards.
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
				// 3338 is 13 * 256 + 10, so this is true when the stream ended without a final CR
				// LF.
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
					int num = 0;
					if (this.bufferPosition < this.pushbackBuffer.Length)
					{
						num = Math.Min(this.pushbackBuffer.Length - this.bufferPosition, count);
						Array.Copy(this.pushbackBuffer, this.bufferPosition, buffer, offset, num);
						this.bufferPosition += num;
					}
					if (num < count && this.peekedByte >= 0)
					{
						buffer[offset + num] = (byte)this.peekedByte;
						this.peekedByte = -1;
						num++;
					}
					if (num < count)
					{
						// Reading at most bufferPosition bytes leaves room to push back one byte
						// for each doubled dot.
						int num2 = Math.Min(count - num, this.bufferPosition);
						num2 = this.source.Read(buffer, offset + num, num2);
						if (num == 0 && num2 == 0)
						{
							this.endReached = true;
							return result;
						}
						num += num2;
					}
					if (this.escapeDots)
					{
						for (int i = 0; i < num; i++)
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
										// one; the byte pushed past num is saved and returned by
										// the next read.
										byte b2 = buffer[offset + num - 1];
										Array.Copy(buffer, offset + i, buffer, offset + i + 1, num - i - 1);
										this.bufferPosition--;
										this.pushbackBuffer[this.bufferPosition] = b2;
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
					result += num;
					offset += num;
					count -= num;
				}
				// Reading one byte ahead lets AtStreamEnd become true as soon as the last data is
				// returned.
				this.peekedByte = this.source.ReadByte();
				if (this.peekedByte < 0)
				{
					this.endReached = true;
				}
				return result;
			}
			finally
			{
				// Carries the last two bytes returned across calls.
				if (result > 1)
				{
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
