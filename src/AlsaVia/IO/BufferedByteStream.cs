/*
 * Growable byte buffer over MemoryStream whose bytes are read by index or range from the backing
 * array, and whose consumed bytes at the front can be dropped. Writes come through the inherited
 * MemoryStream members.
 */
using System;
using System.IO;

namespace AlsaVia.IO
{
	internal class BufferedByteStream : System.IO.MemoryStream
	{
		public BufferedByteStream()
		{
		}

		public BufferedByteStream(int capacity) : base(capacity)
		{
		}

		public byte this[int index]
		{
			get
			{
				return GetBuffer()[index];
			}
		}

		public void DiscardBefore(int offset)
		{
			if (offset < 0)
				throw new System.ArgumentException();
			else if (offset > Length)
				throw new System.ArgumentException();

			// Moves the kept bytes to the front and shrinks Length to them; for example, Length 10
			// and offset 4 copy bytes 4 through 9 to 0 through 5, leaving Length 6.
			int num = (int) Length - offset;
			if (num == 0)
				SetLength(0);
			else
			{
				System.Byte[] buffer = GetBuffer();
				System.Array.Copy((System.Array) buffer, (int) offset, (System.Array) buffer, 0, num);
				SetLength(num);
			}
		}

		public System.Byte[] CopyRange(int offset, int count)
		{
			if (offset + count > Length)
				throw new System.ArgumentException();

			System.Byte[] buffer = GetBuffer();
			System.Byte[] array = new byte[count];
			// The copy comes from the live backing array, so later writes or discards do not
			// change the returned bytes.
			System.Array.Copy((System.Array) buffer, (int) offset, (System.Array) array, 0, count);
			return array;
		}

		public void ClearContents()
		{
			SetLength(0);
		}
	}
}
