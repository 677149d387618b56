/*
 * Derives key bytes from a secret, a label and a seed, using label plus seed as the salt of
 * P_hash. For a single hash algorithm, one P_hash over the whole secret is used. For Md5Sha1, the
 * secret is split into two halves, one driving P_MD5 and the other P_SHA1, and their outputs are
 * XORed byte by byte.
 */
using System;
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	/// <summary>
	/// Derives keys using the TLS pseudo-random function.
	/// </summary>
	internal class TlsPrfDeriveBytes : DeriveBytes
	{
		////////////////////////////////////////////////////
		#region Instance Fields

		private HashingAlgorithmId						hashingAlgorithm;
		private PHashDeriveBytes						singleHash;
		private PHashDeriveBytes						md5Hash;
		private PHashDeriveBytes						sha1Hash;

		#endregion

		////////////////////////////////////////////////////
		#region Construction and Destruction

		public TlsPrfDeriveBytes(HashingAlgorithmId algorithmId, byte[] secret, string label, byte[] seed)
		{
			// The string label is turned into bytes with ASCII encoding.
			Initialize(algorithmId, secret, System.Text.Encoding.ASCII.GetBytes(label), seed);
		}

		public TlsPrfDeriveBytes(HashingAlgorithmId algorithmId, byte[] secret, byte[] label, byte[] seed)
		{
			Initialize(algorithmId, secret, label, seed);
		}

		#endregion

		////////////////////////////////////////////////////
		#region Public Methods

		/// <summary>
		/// Reset internal state of derive bytes
		/// </summary>
		public override void Reset()
		{
			// Resets whichever streams Initialize created, so the next GetBytes starts again from
			// the first output byte.
			if (hashingAlgorithm != HashingAlgorithmId.Md5Sha1)
			{
				singleHash.Reset();
			}
			else
			{
				md5Hash.Reset();
				sha1Hash.Reset();
			}
		}

		/// <summary>
		/// Returns keys
		/// </summary>
		/// <param name="cb">Byte count</param>
		/// <returns>Key bytes</returns>
		public override byte[] GetBytes(int cb)
		{
			if (hashingAlgorithm != HashingAlgorithmId.Md5Sha1)
			{
				return singleHash.GetBytes(cb);
			}
			// Both streams advance by cb bytes on each call, which keeps them aligned for the XOR.
			byte[] md5Bytes	= md5Hash.GetBytes(cb);
			byte[] sha1Bytes	= sha1Hash.GetBytes(cb);

			byte[] result	= new byte[cb];
			for (int offset = 0; offset < cb; offset++)
			{
				result[offset] = (byte)(md5Bytes[offset] ^ sha1Bytes[offset]);
			}
			return result;
		}

		#endregion

		////////////////////////////////////////////////////
		#region Private Methods

		private void Initialize(HashingAlgorithmId algorithmId, byte[] secret, byte[] label, byte[] seed)
		{
			hashingAlgorithm	= algorithmId;
			// The label bytes come first, then the seed.
			byte[] labelAndSeed = new byte[label.Length + seed.Length];
			Array.Copy(label, 0, labelAndSeed, 0, label.Length);
			Array.Copy(seed, 0, labelAndSeed, label.Length, seed.Length);
			if (hashingAlgorithm != HashingAlgorithmId.Md5Sha1)
			{
				singleHash	= new PHashDeriveBytes(algorithmId, secret, labelAndSeed);
				return;
			}
			// Rounding up makes the halves overlap on odd lengths: 48 bytes give 0..23 and 24..47,
			// while 5 bytes give 0..2 and 2..4.
			int halfLength	= (secret.Length + 1) / 2;
			byte[] firstHalf	= new byte[halfLength];
			byte[] secondHalf	= new byte[halfLength];
			Array.Copy(secret, 0, firstHalf, 0, halfLength);
			Array.Copy(secret, secret.Length - halfLength, secondHalf, 0, halfLength);
			md5Hash		= new PHashDeriveBytes(HashingAlgorithmId.Md5, firstHalf, labelAndSeed);
			sha1Hash	= new PHashDeriveBytes(HashingAlgorithmId.Sha1, secondHalf, labelAndSeed);
		}

		public void Cleanup()
		{
		}

		#endregion
	}
}
