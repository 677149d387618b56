using System;
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	/// <summary>A CBC content cipher with its IV (PKCS#7 padding); .NET's AES and 3DES do the work.</summary>
	internal sealed class SymmetricKeyAlgorithm : IDisposable
	{
		private readonly SymmetricAlgorithm algorithm;

		private readonly byte[] iv;

		public SymmetricKeyAlgorithm(SymmetricAlgorithm algorithm, int keySize, byte[] iv)
		{
			this.algorithm = algorithm;
			this.algorithm.KeySize = keySize;
			this.iv = iv;
		}

		private void SetKey(byte[] key)
		{
			if (key.Length * 8 != this.algorithm.KeySize)
			{
				throw new CryptographicException("The content key has the wrong length.");
			}
			this.algorithm.Key = key;
		}

		public byte[] Encrypt(byte[] key, byte[] data)
		{
			this.SetKey(key);
			return this.algorithm.EncryptCbc(data, this.iv, PaddingMode.PKCS7);
		}

		public byte[] Decrypt(byte[] key, byte[] data)
		{
			this.SetKey(key);
			return this.algorithm.DecryptCbc(data, this.iv, PaddingMode.PKCS7);
		}

		public void Dispose()
		{
			this.algorithm.Dispose();
		}
	}
}
