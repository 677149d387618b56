using System;
using System.IO;
using System.Security.Cryptography;

namespace AlsaVia.IO.Compression
{
	/// <summary>
	/// Base of 015's encrypting streams: disposing runs DisposeOnce once, where a derived stream
	/// writes its trailer and lets go of the inner stream.
	/// </summary>
	internal abstract class DisposeOnceStream : Stream
	{
		private bool disposed;

		protected virtual void DisposeOnce()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && !disposed)
			{
				disposed = true;
				DisposeOnce();
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// AES in the counter mode of WinZip AE-1/AE-2: the counter is a little-endian block number
	/// starting at 1; the key stream is XORed with the data, so one transform both encrypts and
	/// decrypts.
	/// </summary>
	internal sealed class AesCtrTransform : ICryptoTransform
	{
		private readonly Aes aes;
		private readonly ICryptoTransform ecb;
		private readonly byte[] counter;
		private readonly byte[] keyStream;
		private int used;

		public AesCtrTransform(byte[] key, int blockSize)
		{
			aes = Aes.Create();
			aes.Key = key;
			aes.Mode = CipherMode.ECB;
			aes.Padding = PaddingMode.None;
			ecb = aes.CreateEncryptor();
			counter = new byte[blockSize];
			keyStream = new byte[blockSize];
			used = blockSize;
		}

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			for (int i = 0; i < inputCount; i++)
			{
				if (used == keyStream.Length)
				{
					for (int j = 0; j < counter.Length && ++counter[j] == 0; j++) { }
					ecb.TransformBlock(counter, 0, counter.Length, keyStream, 0);
					used = 0;
				}
				outputBuffer[outputOffset + i] = (byte)(inputBuffer[inputOffset + i] ^ keyStream[used++]);
			}
			return inputCount;
		}

		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			byte[] output = new byte[inputCount];
			TransformBlock(inputBuffer, inputOffset, inputCount, output, 0);
			return output;
		}

		public bool CanReuseTransform { get { return false; } }
		public bool CanTransformMultipleBlocks { get { return true; } }
		public int InputBlockSize { get { return 1; } }
		public int OutputBlockSize { get { return 1; } }

		public void Dispose()
		{
			ecb.Dispose();
			aes.Dispose();
		}
	}
}
