using System;

namespace AlsaVia.Helpers
{
	/// <summary>
	/// This is a fixed-size byte ring. start is the index of the oldest byte and length is the
	/// number stored. Write and Read run under syncRoot; Capacity, FreeSpace and Count read without
	/// the lock.
	/// </summary>
	internal class CircularBuffer
	{
		private readonly byte[] data;
		private int				start;
		private int				length;
		private readonly object	syncRoot = new object();

		public CircularBuffer(int bufferSize)
		{
			data = new byte[bufferSize];
		}

		public int Capacity
		{
			get
			{
				return data.Length;
			}
		}

		public int FreeSpace
		{
			get
			{
				return data.Length - length;
			}
		}

		public int Count
		{
			get
			{
				return length;
			}
		}

		/// <summary>
		/// Writes a number of bytes from a buffer into the circular buffer.
		/// </summary>
		/// <param name="buffer">The buffer to write data from.</param>
		/// <param name="offset">Byte offset in array data to begin reading bytes from</param>
		/// <param name="count">Number of bytes to write</param>
		public void Write(byte[] buffer, int offset, int count)
		{
			lock (syncRoot)
			{
				// A write is all or nothing; data is never partly stored.
				if (count > FreeSpace)
				{
					throw new InvalidOperationException("Not enough space in the buffer.");
				}
				// For example, with capacity 8, start 6 and length 1, writing begins at index 7.
				int writePosition	= (start + length) % data.Length;
				length += count;
				int spaceToEnd	= data.Length - writePosition;
				if (count <= spaceToEnd)
				{
					Array.Copy(buffer, offset, data, writePosition, count);
					return;
				}
				// Wrap case: at position 7 with count 3, one byte goes to the end and two go to
				// the front.
				Array.Copy(buffer, offset, data, writePosition, spaceToEnd);
				Array.Copy(buffer, offset + spaceToEnd, data, 0, count - spaceToEnd);
			}
		}

		/// <summary>
		/// Reads at most a number of bytes from the circular buffer into a buffer.
		/// </summary>
		/// <param name="buffer">The buffer to read data into.</param>
		/// <param name="offset">Byte offset in array data to begin writing bytes from.</param>
		/// <param name="count">The maximum number of bytes to read.</param>
		/// <returns>Total number of bytes read.</returns>
		public int Read(byte[] buffer, int offset, int count)
		{
			lock (syncRoot)
			{
				// A read may return fewer bytes than requested, and returns 0 when the buffer is
				// empty.
				count	= Math.Min(count, length);
				if (count == 0)
				{
					return 0;
				}
				int bytesToEnd	= data.Length - start;
				if (count <= bytesToEnd)
				{
					Array.Copy(data, start, buffer, offset, count);
					start	= (start + count) % data.Length;
				}
				else
				{
					Array.Copy(data, start, buffer, offset, bytesToEnd);
					// After wrapping, the new start equals the number of bytes taken from the
					// front of data.
					start	= count - bytesToEnd;
					Array.Copy(data, 0, buffer, offset + bytesToEnd, start);
				}
				length -= count;
				return count;
			}
		}
	}
}
