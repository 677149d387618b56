/*
 * Produces key bytes in 16-byte rounds, each one an MD5 of the secret followed by the SHA-1 of a
 * label, the secret and the seed. The label for round n is n copies of the byte 64 + n. Surplus
 * bytes wait in the output stream for the next call, until Reset sets the round back to 1.
 */
using System;
using System.Security.Cryptography;
using AlsaVia.IO;

namespace AlsaVia.Security
{
	internal class Pkcs12DeriveBytes : DeriveBytes
	{
		////////////////////////////////////////////////////
		#region Instance Fields

		private byte[]				seed;
		private byte[]				secret;
		private IHashTransform		md5Transform;
		private IHashTransform		sha1Transform;
		private int					iteration;
		private byte[]				labelBuffer;
		private SlidingMemoryStream	output = new SlidingMemoryStream();

		#endregion

		////////////////////////////////////////////////////
		#region Construction and Destruction

		public Pkcs12DeriveBytes(byte[] secret, byte[] seed)
		{
			this.secret					= secret;
			this.seed					= seed;
			md5Transform				= new HashingAlgorithm(HashingAlgorithmId.Md5).CreateTransform();
			sha1Transform				= new HashingAlgorithm(HashingAlgorithmId.Sha1).CreateTransform();
			// The 26-byte buffer bounds the label, so at most 26 rounds (416 bytes) can be drawn
			// between resets.
			labelBuffer					= new byte[26];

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
			iteration	= 1;
		}

		/// <summary>
		/// Returns keys
		/// </summary>
		/// <param name="count">Byte count</param>
		/// <returns>Key bytes</returns>
		public override byte[] GetBytes(int count)
		{
			while (output.Length < count)
			{
				int offset;
				for (offset = 0; offset < iteration; offset++)
				{
					// Round 1 gives one byte of 65, round 2 two bytes of 66, round 3 three bytes
					// of 67.
					labelBuffer[offset]		= (byte)(64 + iteration);
				}
				sha1Transform.Reset();
				sha1Transform.Process(labelBuffer,	0, iteration);
				sha1Transform.Process(secret,	0, secret.Length);
				sha1Transform.Process(seed,	0, seed.Length);

				md5Transform.Reset();
				md5Transform.Process(secret,	0, secret.Length);
				md5Transform.Process(sha1Transform.GetHash(), 0, 20);

				output.Write(md5Transform.GetHash(), 0, 16);
				iteration++;
			}
			// Example: count 40 takes three rounds, which make 48 bytes; 40 are returned and 8
			// stay buffered.
			byte[] result = output.CopyRange(0, count);
			output.DiscardFirst(count);
			return result;
		}

		#endregion

		////////////////////////////////////////////////////
		#region Public Methods

		public void ReleaseResources()
		{
		}

		#endregion
	}
}
