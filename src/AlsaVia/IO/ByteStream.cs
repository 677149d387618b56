/*
 * Memory stream with direct byte access to its buffer that can drop bytes from the front and copy
 * out ranges.
 */
namespace AlsaVia.IO
{
	using System;
	using System.IO;

	class ByteStream : MemoryStream
	{
		// Methods
		public ByteStream()
		{
		}

		public ByteStream(int capacity) : base(capacity)
		{
		}

		/// <summary>
		/// Reads the raw buffer, so an index past Length but within capacity returns leftover bytes
		/// instead of throwing.
		/// </summary>
		public byte this[int index]
		{
			get
			{
				return base.GetBuffer()[index];
			}
		}

		public void RemoveFront(int count)
		{
			if (count < 0)
			{
				throw new ArgumentException();
			}
			if (count > base.Length)
			{
				throw new ArgumentException();
			}

			int a = (int)(base.Length - count);
			if (a == 0)
			{
				base.SetLength(0L);
			}
			else
			{
				byte[] b = base.GetBuffer();
				// Shifts the kept bytes to the start: with length 10 and count 4, bytes 4 to 9
				// move to 0 to 5 and the length becomes 6.
				Array.Copy(b, count, b, 0, a);
				base.SetLength((long)a);
			}
		}

		public byte[] CopyRange(int offset, int count)
		{
			if ((offset + count) > base.Length)
			{
				throw new ArgumentException();
			}
			byte[] a = base.GetBuffer();
			byte[] b = new byte[count];
			Array.Copy(a, offset, b, 0, count);
			return b;
		}

		public void Clear()
		{
			SetLength(0L);
		}
	}
}
