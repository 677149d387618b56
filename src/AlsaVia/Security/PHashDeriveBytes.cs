/*
 * Produces key bytes with P_hash. A(0) is the salt, each round sets A(i) to the keyed hash of
 * A(i-1), and each round emits the keyed hash of A(i) followed by the salt. Output beyond what a
 * call asks for is buffered in a stream and served first on the next call, until Reset restarts
 * from A(0).
 */
using System;
using System.Security.Cryptography;
using AlsaVia.IO;

namespace AlsaVia.Security
{
	/// <summary>
	/// Derives keys using the P_hash data expansion function of the TLS PRF.
	/// </summary>
	internal class PHashDeriveBytes : DeriveBytes
	{
		////////////////////////////////////////////////////
		#region Instance Fields

		private byte[]				currentA;
		private byte[]				salt;
		private byte[]				hashInput;
		private IHashTransform		hmac;
		private SlidingMemoryStream	output = new SlidingMemoryStream();

		#endregion

		////////////////////////////////////////////////////
		#region Construction and Destruction

		public PHashDeriveBytes(HashingAlgorithmId algorithmId, byte[] password, byte[] salt)
		{
			this.salt = salt;

			HashingAlgorithm hashAlgorithm = new HashingAlgorithm(algorithmId);
			hashAlgorithm.KeyMode = HashingAlgorithmKeyMode.Keyed;
			hashAlgorithm.SetKey(password);
			hmac = hashAlgorithm.CreateTransform();

			// Sized for one hash output plus the salt. HashSize is in bits, so SHA-1 with a
			// 13-byte salt gives 33 bytes.
			hashInput = new byte[hmac.HashSize / 8 + salt.Length];

			Reset();
		}

		#endregion

		////////////////////////////////////////////////////
		#region Public Methods

		/// <summary>
		/// Reset internal state of derive bytes
		/// </summary>
		public override void Reset()
		{
			output.ClearContents();
			currentA = salt;
		}

		/// <summary>
		/// Returns keys
		/// </summary>
		/// <param name="count">Byte count</param>
		/// <returns>Key bytes</returns>
		public override byte[] GetBytes(int count)
		{
			// Each round adds one hash length. With SHA-1 and count 48, three rounds make 60
			// bytes; 48 are returned and 12 stay for the next call.
			while (output.Length < count)
			{
				hmac.Process(currentA, 0, currentA.Length);
				currentA = hmac.GetHash();
				// Reset is needed between rounds so that each hash covers only its own input.
				hmac.Reset();

				Array.Copy(currentA, 0, hashInput, 0, currentA.Length);
				Array.Copy(salt, 0, hashInput, currentA.Length, salt.Length);

				hmac.Process(hashInput, 0, hashInput.Length);
				byte[] hashBytes = hmac.GetHash();
				hmac.Reset();

				output.Write(hashBytes, 0, hashBytes.Length);
			}
			byte[] result = output.CopyRange(0, count);
			output.DiscardFirst(count);

			return result;
		}

		#endregion

		////////////////////////////////////////////////////
		#region Private Methods

		public void Wipe()
		{
			currentA = null;
			salt = null;
			hashInput = null;
		}

		#endregion
	}
}
