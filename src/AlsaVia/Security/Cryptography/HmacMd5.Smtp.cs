using System;
using System.Security.Cryptography;

namespace AlsaVia.Security.Cryptography
{
	internal class HmacMd5
	{
		private readonly byte[] hashKey;

		public HmacMd5(byte[] key)
		{
			if (key == null) throw new ArgumentNullException("key");
			// Keys longer than the 64-byte block are replaced by their 16-byte MD5 digest; shorter
			// keys are zero padded by the pads.
			if (key.Length > 64)
			{
				// According to RFC 2104 , the key is hashed if it's too long
				var md5 = MD5.Create();
				key = md5.ComputeHash(key);
			}
			hashKey = key;
		} // HmacMd5

		public byte[] ComputeHash(byte[] data)
		{
			var md5 = MD5.Create();
			// Inner block: key XOR 0x36 over 64 bytes, followed by the message.
			var B = new byte[64 + data.Length];
			// Outer block: key XOR 0x5C over 64 bytes, followed by the 16-byte inner digest.
			var A = new byte[64 + md5.HashSize / 8];
			for (int j = 0; j < 64; j++)
			{
				B[j] = 0x36;
				A[j] = 0x5C;
			} // for j

			for (int j = 0; j < hashKey.Length; j++)
			{
				B[j] ^= hashKey[j];
				A[j] ^= hashKey[j];
			} // for j

			data.CopyTo(B, 64);
			// The inner digest is the result of MD5 over the inner block and feeds the outer hash.
			data = md5.ComputeHash(B);
			data.CopyTo(A, 64);
			return md5.ComputeHash(A);
		} // ComputeHash

	}
}
