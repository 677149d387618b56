using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace AlsaVia.Security.Cryptography
{
	/// <summary>
	/// Twofish in CBC mode with PKCS #7 padding, which .NET lacks, over BouncyCastle's Twofish.
	/// </summary>
	internal sealed class TwofishCbcTransform : ICryptoTransform
	{
		private readonly IBufferedCipher cipher;

		public TwofishCbcTransform(byte[] key, byte[] iv, bool encrypt)
		{
			this.cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new TwofishEngine()), new Pkcs7Padding());
			this.cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(key), iv));
		}

		public int InputBlockSize
		{
			get { return cipher.GetBlockSize(); }
		}

		public int OutputBlockSize
		{
			get { return cipher.GetBlockSize(); }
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
			return cipher.ProcessBytes(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
		}

		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			try
			{
				return cipher.DoFinal(inputBuffer, inputOffset, inputCount);
			}
			catch (InvalidCipherTextException ex)
			{
				throw new CryptographicException(ex.Message, ex);
			}
		}

		public void Dispose()
		{
		}
	}
}
