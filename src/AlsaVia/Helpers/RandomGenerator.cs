/*
 * Supplies static byte helpers. FillRandom hands out cryptographic random bytes from a shared
 * 1024-byte pool, which a lazily created RandomNumberGenerator refills each time it runs out. The
 * other methods read a big-endian 32-bit value, measure a buffer without its leading zero bytes,
 * and compare two arrays byte by byte. The pool, its fill level and the generator are static, so
 * every caller shares them.
 */
using System;
using System.Security.Cryptography;

using AlsaVia.Security;

namespace AlsaVia.Helpers
{
	internal abstract class RandomGenerator
	{
		////////////////////////////////////////////////////
		#region Static and Constant Fields

		private const int						PoolSize = 1024;
		private static RandomNumberGenerator	generator;
		private static byte[]					pool;
		private static int						available;

		#endregion
		////////////////////////////////////////////////////
		#region Construction and Destruction

		private RandomGenerator()
		{
		}

		#endregion

		////////////////////////////////////////////////////
		#region Static Methods

		public static uint ReadUInt32BigEndian(byte[] buffer, int offset)
		{
			// The first byte is the most significant, so the bytes 01 02 03 04 give 0x01020304.
			uint value = ((uint)buffer[offset] << 24) + ((uint)buffer[offset + 1] << 16) + ((uint)buffer[offset + 2] << 8) + buffer[offset + 3];
			return value;
		}

		public static void FillRandom(byte[] buffer,int offset, int count)
		{
			// Buffers existing check
			if (generator == null)
			{
				lock (typeof(RandomGenerator))
				{
					if (generator == null)
					{
						pool = new byte[PoolSize];
						generator = RandomNumberGenerator.Create();
					}
				}
			}

			// Do the generation job
			RandomNumberGenerator entry = generator;
			// Locking the generator instance serializes use of the shared pool and the available
			// count.
			lock (entry)
			{
				while (count > 0)
				{
					if (available == 0)
					{
						generator.GetBytes(pool);
						available = PoolSize;
					}
					int chunk = count;
					if (chunk > available)
					{
						chunk = available;
					}
					// Bytes are taken from the front of the pool. With available at 1024 and count
					// 100, pool[0..99] is copied and the next request starts at index 100.
					Array.Copy(pool, PoolSize - available, buffer, offset, chunk);
					count -= chunk;
					offset += chunk;
					available -= chunk;
				}
			}
		}

		/// <summary>
		/// Only leading zeros are dropped: {0, 0, 5, 0} gives 2, and a null or all-zero buffer
		/// gives 0.
		/// </summary>
		public static int GetTrimmedLength(byte[] buffer)
		{
			if (buffer == null)
			{
			    return 0;
			}
			int length	= buffer.Length;
			for (int index = 0; index < buffer.Length; index++)
			{
				if (buffer[index] != 0)
				{
					break;
				}
				length--;
			}
			return length;
		}

		public static bool BytesEqual(byte[] first, byte[] second)
		{
			if (first != null && second != null)
			{
				if (first.Length != second.Length)
				{
					return false;
				}
				for (int index = 0; index < first.Length; index++)
				{
					if (first[index] != second[index])
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}

		#endregion
	}
}
