using System;
using System.Security.Cryptography;

namespace AlsaVia.Security.Cryptography
{
	/// <summary>
	/// <para>
	/// HMACMD5 algorithm procvides a secure way to authenticate messages
	/// between two parties, however it is not as secure as HMACSHA.
	/// </para>
	/// <para>
	/// Implements RFC 2104, see http://www.ietf.org/rfc/rfc2104.txt.
	/// </para>
	/// </summary>
	internal class HmacMd5 
	{
		readonly byte[] key;

		/// <summary> Initialize the <see cref="HmacMd5"/> object with a key. </summary>
		/// <param name="key"> Secret key. Keys longer than 64 bytes are hashed first. </param>
		public HmacMd5(byte[] key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}

			// Longer keys are replaced by their 16-byte MD5 digest; shorter keys are used as given
			// and are implicitly zero-padded to 64 bytes by the XOR below.
			if (key.Length > 64)
			{
				using (MD5 md5 = MD5.Create())
				{
					key = md5.ComputeHash(key);
				}
			}

			this.key = key;
		}

		/// <summary> Compute the hash value for a given data. </summary>
		/// <param name="dataToBeHashed"> A <see cref="Array"/> of type Byte
		/// containing the data for which to compute the hash. </param>
		/// <returns> The computed hash code. </returns>
		public byte[] ComputeHash(byte[] dataToBeHashed)
		{
			using (MD5 md5 = MD5.Create())
			{
				// The first 64 bytes hold the key XOR 0x36, followed by the message; the digest of
				// this buffer is the inner hash.
				byte[] fullKey = new byte[64 + dataToBeHashed.Length];
				// The first 64 bytes hold the key XOR 0x5c, followed by the 16-byte inner hash;
				// hashing it yields the 16-byte result.
				byte[] innerKey = new byte[64 + (md5.HashSize / 8)];

				for (int i = 0; i < 64; ++i)
				{
					fullKey[i] = 0x36;
					innerKey[i] = 0x5c;
				}

				for (int i = 0; i < this.key.Length; ++i)
				{
					fullKey[i] ^= this.key[i];
					innerKey[i] ^= this.key[i];
				}

				// The inner hash must finish before the outer buffer is filled, because the outer
				// input ends with that digest.
				dataToBeHashed.CopyTo(fullKey, 64);
				dataToBeHashed = md5.ComputeHash(fullKey);

				dataToBeHashed.CopyTo(innerKey, 64);
				return md5.ComputeHash(innerKey);
			}
		}
	}
}
