/*
 * Stretches a shared secret, exchange hash and session id into key material of any requested
 * length by chaining hash blocks; the constructor builds a fixed prefix once, and each DeriveBytes
 * call reuses it with a one-byte label.
 */
using System;
using AlsaVia.Security;

namespace AlsaVia.Net
{
	internal class DerivedKeyGenerator
	{
		private readonly IHashTransform hashTransform;

		private readonly byte[] keyPrefix;

		private readonly byte[] sessionId;

		public DerivedKeyGenerator(IHashTransform hashTransform, byte[] sharedSecret, byte[] exchangeHash, byte[] sessionId)
		{
			this.hashTransform = hashTransform;
			// The prefix is the secret's length as four big-endian bytes, then the secret, then
			// the exchange hash, so a 32-byte secret starts with 00 00 00 20.
			this.keyPrefix = new byte[4 + sharedSecret.Length + exchangeHash.Length];
			byte[] array = BitConverter.GetBytes(sharedSecret.Length);
			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(array, 0, array.Length);
			}
			array.CopyTo(this.keyPrefix, 0);
			sharedSecret.CopyTo(this.keyPrefix, 4);
			exchangeHash.CopyTo(this.keyPrefix, 4 + sharedSecret.Length);
			this.sessionId = sessionId;
		}

		public byte[] DeriveBytes(char label, int length)
		{
			byte[] array = new byte[1 + this.sessionId.Length];
			array[0] = (byte)label;
			this.sessionId.CopyTo(array, 1);
			// HashSize is in bits, so 256 gives 32 bytes per block; a length of 40 rounds up to
			// 64, which takes two blocks.
			int num = this.hashTransform.HashSize >> 3;
			int num2 = ((length - 1) / num + 1) * num;
			byte[] array2 = new byte[num2];
			for (int i = 0; i < num2; i += num)
			{
				this.hashTransform.Reset();
				this.hashTransform.Process(this.keyPrefix, 0, this.keyPrefix.Length);
				this.hashTransform.Process(i == 0 ? array : array2, 0, i == 0 ? array.Length : i);
				// Each later block hashes the prefix followed by all previous blocks, not the label
				// and session id.
				array = (byte[])this.hashTransform.GetHash().Clone();
				array.CopyTo(array2, i);
			}
			// An exact multiple returns the working buffer itself; otherwise only the first length
			// bytes are copied out.
			if (length == array2.Length)
			{
				return array2;
			}
			byte[] array3 = new byte[length];
			Array.Copy(array2, 0, array3, 0, length);
			return array3;
		}
	}
}
