using System;
using System.Buffers.Binary;
using System.Security.Cryptography;

namespace AlsaVia.Security.Cryptography
{
	/// <summary>
	/// AES in XTS mode (IEEE 1619), which .NET lacks, over .NET's AES. The data is cut into
	/// 512-byte data units numbered from 0; the last unit is padded (PKCS #7) to whole AES blocks.
	/// </summary>
	internal sealed class XtsTransform : ICryptoTransform
	{
		private const int UnitSize = 512;
		private const int BlockSize = 16;

		private readonly Aes dataCipher;
		private readonly Aes tweakCipher;
		private readonly bool encrypt;
		private long unitNumber;

		public XtsTransform(byte[] dataKey, byte[] tweakKey, bool encrypt)
		{
			this.dataCipher = Aes.Create();
			this.dataCipher.Key = dataKey;
			this.tweakCipher = Aes.Create();
			this.tweakCipher.Key = tweakKey;
			this.encrypt = encrypt;
		}

		public int InputBlockSize
		{
			get { return UnitSize; }
		}

		public int OutputBlockSize
		{
			get { return UnitSize; }
		}

		public bool CanTransformMultipleBlocks
		{
			get { return true; }
		}

		public bool CanReuseTransform
		{
			get { return false; }
		}

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			for (int done = 0; done < inputCount; done += UnitSize)
				TransformUnit(inputBuffer.AsSpan(inputOffset + done, UnitSize), outputBuffer.AsSpan(outputOffset + done, UnitSize));
			return inputCount;
		}

		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			if (encrypt)
			{
				int padding = BlockSize - inputCount % BlockSize;
				byte[] unit = new byte[inputCount + padding];
				Array.Copy(inputBuffer, inputOffset, unit, 0, inputCount);
				unit.AsSpan(inputCount).Fill((byte)padding);
				TransformUnit(unit, unit);
				return unit;
			}

			if (inputCount == 0 || inputCount % BlockSize != 0)
				throw new CryptographicException("The encrypted data has an invalid length.");
			byte[] plain = new byte[inputCount];
			TransformUnit(inputBuffer.AsSpan(inputOffset, inputCount), plain);
			int padLength = plain[inputCount - 1];
			if (padLength < 1 || padLength > BlockSize || plain.AsSpan(inputCount - padLength).ContainsAnyExcept((byte)padLength))
				throw new CryptographicException("Padding is invalid.");
			return plain.AsSpan(0, inputCount - padLength).ToArray();
		}

		// Encrypts or decrypts one data unit: each block is XORed with its tweak before and after
		// the cipher; the first tweak is the encrypted unit number, each next one the previous
		// multiplied by x in GF(2^128).
		private void TransformUnit(ReadOnlySpan<byte> input, Span<byte> output)
		{
			byte[] tweaks = new byte[input.Length];
			BinaryPrimitives.WriteInt64LittleEndian(tweaks, unitNumber++);
			tweakCipher.EncryptEcb(tweaks.AsSpan(0, BlockSize), tweaks.AsSpan(0, BlockSize), PaddingMode.None);
			for (int i = BlockSize; i < tweaks.Length; i += BlockSize)
			{
				int carry = 0;
				for (int j = 0; j < BlockSize; j++)
				{
					int b = tweaks[i - BlockSize + j];
					tweaks[i + j] = (byte)((b << 1) | carry);
					carry = b >> 7;
				}
				if (carry != 0)
					tweaks[i] ^= 0x87;
			}

			byte[] buffer = new byte[input.Length];
			for (int i = 0; i < buffer.Length; i++)
				buffer[i] = (byte)(input[i] ^ tweaks[i]);
			if (encrypt)
				dataCipher.EncryptEcb(buffer, output, PaddingMode.None);
			else
				dataCipher.DecryptEcb(buffer, output, PaddingMode.None);
			for (int i = 0; i < buffer.Length; i++)
				output[i] ^= tweaks[i];
		}

		public void Dispose()
		{
			dataCipher.Dispose();
			tweakCipher.Dispose();
		}
	}
}
