/*
 * Keeps a power-of-two circular history of bytes. Literals enter through WriteByte or WriteBytes.
 * Back-references are replayed into an output array by CopyMatch, or in place by AppendMatch.
 * CopyTo reads back the latest bytes. All of these share Data and WritePosition, the index where
 * the next byte goes.
 */
using System;

namespace AlsaVia.Compression
{
	internal class RingBuffer
	{
		public RingBuffer(int bits)
		{
			// For example, bits 15 gives a 32768-byte window.
			this.Capacity = 1 << bits;
			this.Data = new byte[this.Capacity];
		}

		public void WriteByte(byte value)
		{
			// The wrap happens just before the next write, so after the last slot is filled
			// WritePosition equals Capacity rather than 0.
			if (this.WritePosition == this.Capacity)
			{
				this.WritePosition = 0;
			}
			this.Data[this.WritePosition++] = value;
		}

		public void WriteBytes(byte[] source, int offset, int count)
		{
			// Only the last Capacity bytes can survive, so they fill Data from index 0.
			if (count >= this.Capacity)
			{
				this.WritePosition = 0;
				Array.Copy(source, offset + count - this.Capacity, this.Data, 0, this.Capacity);
				return;
			}
			this.WriteWrapped(source, offset, count);
		}

		/// <summary>
		/// Appends count bytes at WritePosition, splitting the copy at the end of Data; returns
		/// true when the write wrapped to the start.
		/// </summary>
		private bool WriteWrapped(byte[] source, int offset, int count)
		{
			int num = this.Capacity - this.WritePosition;
			if (count <= num)
			{
				Array.Copy(source, offset, this.Data, this.WritePosition, count);
				this.WritePosition += count;
				return false;
			}
			Array.Copy(source, offset, this.Data, this.WritePosition, num);
			this.WritePosition = count - num;
			Array.Copy(source, offset + num, this.Data, 0, this.WritePosition);
			return true;
		}

		/// <summary>
		/// Copies length bytes starting distance back into output and appends them to the history;
		/// each pass reads only bytes already present, so a match that overlaps its own output
		/// repeats correctly.
		/// </summary>
		public void CopyMatch(int distance, int length, byte[] output, int outputOffset)
		{
			int i = this.WritePosition - distance;
			if (i < 0)
			{
				i += this.Capacity;
			}
			while (length > 0)
			{
				if (i >= this.WritePosition)
				{
					int num = this.Capacity - i;
					if (length <= num)
					{
						Array.Copy(this.Data, i, output, outputOffset, length);
						Array.Copy(output, outputOffset, this.Data, this.WritePosition, length);
						this.WritePosition += length;
						return;
					}
					Array.Copy(this.Data, i, output, outputOffset, num);
					Array.Copy(output, outputOffset, this.Data, this.WritePosition, num);
					this.WritePosition += num;
					outputOffset += num;
					length -= num;
					if (length <= this.WritePosition)
					{
						Array.Copy(this.Data, 0, output, outputOffset, length);
						this.WriteWrapped(output, outputOffset, length);
						return;
					}
					i = 0;
					Array.Copy(this.Data, 0, output, outputOffset, this.WritePosition);
					outputOffset += this.WritePosition;
					length -= this.WritePosition;
					this.WriteWrapped(this.Data, 0, this.WritePosition);
				}
				else
				{
					int num2 = this.WritePosition - i;
					if (length <= num2)
					{
						Array.Copy(this.Data, i, output, outputOffset, length);
						this.WriteWrapped(output, outputOffset, length);
						return;
					}
					Array.Copy(this.Data, i, output, outputOffset, num2);
					if (this.WriteWrapped(output, outputOffset, num2))
					{
						i += num2;
					}
					outputOffset += num2;
					length -= num2;
				}
			}
		}

		public void AppendMatch(int distance, int length)
		{
			// Array.Copy treats overlapping ranges as if copied through a temporary, so one call
			// cannot repeat a short pattern; every copy here reads at most distance bytes, and the
			// loop keeps WritePosition minus i equal to distance.
			int i = this.WritePosition - distance;
			// Distances and lengths under 3 start byte by byte: distance 1, length 5 at
			// WritePosition 10 writes Data[9] twice, then distance becomes 3 and one pass copies
			// Data[9..11] to 12..14.
			if (distance < 3 || length < 3)
			{
				if (length == 1)
				{
					if (i >= 0)
					{
						this.Data[this.WritePosition++] = this.Data[i];
						return;
					}
					this.Data[this.WritePosition++] = this.Data[i + this.Capacity];
					return;
				}
				else
				{
					if (i >= 0)
					{
						this.Data[this.WritePosition++] = this.Data[i];
						this.Data[this.WritePosition++] = this.Data[i + 1];
					}
					else
					{
						this.Data[this.WritePosition++] = this.Data[i + this.Capacity];
						if (i == -1)
						{
							this.Data[this.WritePosition++] = this.Data[0];
						}
						else
						{
							this.Data[this.WritePosition++] = this.Data[i + 1 + this.Capacity];
						}
					}
					if (length == 2)
					{
						return;
					}
					distance += 2;
					length -= 2;
				}
			}
			while (true)
			{
				if (i < 0)
				{
					if (i + length <= 0)
					{
						Array.Copy(this.Data, i + this.Capacity, this.Data, this.WritePosition, length);
						this.WritePosition += length;
						return;
					}
					Array.Copy(this.Data, i + this.Capacity, this.Data, this.WritePosition, -i);
					this.WritePosition -= i;
					length += i;
					i = 0;
				}
				else
				{
					if (length <= distance)
					{
						Array.Copy(this.Data, i, this.Data, this.WritePosition, length);
						this.WritePosition += length;
						return;
					}
					Array.Copy(this.Data, i, this.Data, this.WritePosition, distance);
					this.WritePosition += distance;
					length -= distance;
					// The bytes just written repeat the pattern, so the readable span from i
					// doubles.
					distance <<= 1;
				}
			}
		}

		public void CopyTo(byte[] destination, int offset, int count)
		{
			if (count == 0)
			{
				return;
			}
			// Returns the count bytes that end at WritePosition: Capacity 8, WritePosition 2,
			// count 5 copies Data[5..7] and then Data[0..1].
			int num = this.WritePosition - count;
			if (num >= 0)
			{
				Array.Copy(this.Data, num, destination, offset, count);
				return;
			}
			Array.Copy(this.Data, this.Capacity + num, destination, offset, -num);
			Array.Copy(this.Data, 0, destination, offset - num, this.WritePosition);
		}

		public readonly int Capacity;

		public readonly byte[] Data;

		public int WritePosition;
	}
}
