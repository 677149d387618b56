/*
 * Turns a block cipher transform into a stream transform by encrypting successive counter values
 * and XORing the results over the input. TransformBlock fills a keystream buffer with whole
 * counter blocks, encrypts it in one call and applies it. The counter array is advanced in place
 * and not copied, so it continues across calls and the caller sees its changes.
 */
using System;
using System.Linq;
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	internal class CounterModeTransform : IDisposable, ICryptoTransform
	{
		public CounterModeTransform(ICryptoTransform transform, byte[] counter)
		{
			blockSize = counter.Length;
			this.counter = counter;
			this.transform = transform;
			// The buffer size is rounded down to a multiple of the block size, which gives 4096
			// for 16-byte blocks.
			keystream = new byte[4096 / blockSize * blockSize];
		}

		public bool CanReuseTransform
		{
			get
			{
				return this.transform.CanReuseTransform;
			}
		}

		public bool CanTransformMultipleBlocks
		{
			get
			{
				return this.transform.CanTransformMultipleBlocks;
			}
		}

		public int InputBlockSize
		{
			get
			{
				return this.transform.InputBlockSize;
			}
		}

		public int OutputBlockSize
		{
			get
			{
				return this.transform.OutputBlockSize;
			}
		}

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			int result = inputCount;
			while (inputCount > 0)
			{
				int num = Math.Min(keystream.Length, inputCount);
				int num2 = 0;
				int num3 = num;
				while (num3 > 0)
				{
					Array.Copy(counter, 0, keystream, num2, blockSize);
					num2 += blockSize;
					num3 -= blockSize;

					int i = blockSize;
					// Increments the counter as a big-endian number, carrying into the previous
					// byte whenever a byte wraps to 0.
					while (i != 0 && ++counter[--i] == 0)
						;
				}
				transform.TransformBlock(keystream, 0, num2, keystream, 0);
				for (int j = 0; j < num; j++)
				{
					outputBuffer[outputOffset++] = (byte)(inputBuffer[inputOffset++] ^ keystream[j]);
				}
				inputCount -= num;
			}
			return result;
		}

		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			throw new NotSupportedException();
		}

		public void Dispose()
		{
			if (this.transform != null)
			{
				this.transform.Dispose();
			}
		}

		private readonly int blockSize;

		private readonly ICryptoTransform transform;

		private readonly byte[] counter;

		private readonly byte[] keystream;
	}
}
