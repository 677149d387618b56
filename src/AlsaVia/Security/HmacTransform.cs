/*
 * Computes the SSL 3.0 style keyed hash: an inner hash over the secret, the data and the inner pad
 * is hashed again together with the secret and the outer pad. Process starts the inner hash
 * lazily, and GetHash or FinishHmac completes it; FinishHmac can also finish a transform that was
 * fed elsewhere. The state flag decides whether the secret and inner pad go before the data
 * (Disabled) or after it (any other value).
 */
using System;
using System.Security.Cryptography;
using AlsaVia.IO;
using AlsaVia.Net;
using AlsaVia.Helpers;

namespace AlsaVia.Security
{
	/// <summary>
	/// Hashing transform that is compatible with SSL 3.0
	/// </summary>
	internal class HmacTransform : IDisposable, IHashTransform
	{
		////////////////////////////////////////////////////
		#region Instance Fields

		private IHashTransform	innerTransform;
		private HashingAlgorithmId algorithmId;
		private byte[]			innerPad;
		private byte[]			outerPad;
		private SecurityState	state;
		private byte[]			secret;
		private int				hashSize;

		#endregion

		////////////////////////////////////////////////////
		#region Construction and Destruction

		public HmacTransform(HashingAlgorithmId algorithmId, SecurityState state)
			: this(algorithmId, null, state)
		{
		}

		public HmacTransform(HashingAlgorithmId algorithmId, byte[] secret, SecurityState state)
		{
			// Initialize pad to be 0x36 and 0x5C
			int padLength;

			switch (algorithmId)
			{
				case HashingAlgorithmId.Sha1:
				{	 
					// 40 and 48 bytes are the SSL 3.0 pad lengths for SHA-1 and MD5; HashSize is
					// given in bits.
					padLength = 40;
					HashSize = 160;
					break;
				}
				case HashingAlgorithmId.Md5:
				{
					padLength = 48;
					HashSize = 128;
					break;
				}
				default:
				{
					throw new ArgumentException("Unsupported algorithm.");
				}				
			}
			this.algorithmId		= algorithmId;
			this.state				= state;
			innerPad				= new byte[padLength];
			outerPad				= new byte[padLength];
			for (int index = 0; index < padLength; index++)
			{
				innerPad[index] = 0x36;
				outerPad[index] = 0x5c;
			}

			// No secret is given, randomly generate and use it.
			if (secret == null)
			{
				// Without a secret, a random 64-byte one is used, so two instances built this way
				// give different results for the same data.
				RandomNumberGenerator randomNumberGenerator	= RandomNumberGenerator.Create();
				this.secret = new byte[64];
				randomNumberGenerator.GetBytes(this.secret);
			}
			else
			{
				// The array is cloned so that later changes to the caller's array do not affect
				// this transform.
				this.secret = (byte[])secret.Clone();
			}
		}

		public int HashSize
		{
			get
			{
				return hashSize;
			}
			private set
			{
				hashSize = value;
			}
		}

		#endregion

		////////////////////////////////////////////////////
		#region Public Methods

		public void Reset()
		{
			// Dropping the transform makes the next Process call start a new inner hash.
			innerTransform	= null;
		}

		public void Process(byte[] array, int ibStart, int cbSize)
		{
			if (innerTransform == null)
			{
				innerTransform = new HashingAlgorithm(algorithmId).CreateTransform();
				if (state == SecurityState.Disabled)
				{
					innerTransform.Process(secret,	0, secret.Length);
					innerTransform.Process(innerPad,	0, innerPad.Length);
				}
			}
			innerTransform.Process(array, ibStart, cbSize);
		}

		public byte[] GetHash()
		{
			return FinishHmac(innerTransform);
		}
		
		public byte[] FinishHmac(IHashTransform transform)
		{
			if (state != SecurityState.Disabled)
			{
				transform.Process(secret,	0, secret.Length);
				transform.Process(innerPad,	0, innerPad.Length);
			}

			// The outer hash takes the secret, then the outer pad, then the inner hash value.
			IHashTransform tmpHashTransform = new HashingAlgorithm(algorithmId).CreateTransform();
			tmpHashTransform.Process(secret, 0, secret.Length);
			tmpHashTransform.Process(outerPad, 0, outerPad.Length);

			byte[] tmpHashBytes = transform.GetHash();
			tmpHashTransform.Process(tmpHashBytes, 0, tmpHashBytes.Length);
			tmpHashBytes = tmpHashTransform.GetHash();

			tmpHashTransform.Dispose();

			return tmpHashBytes;
		}

		public void Dispose()
		{
			if (innerTransform != null)
			{
				innerTransform.Dispose();
			}
		}

		#endregion
	}
}
