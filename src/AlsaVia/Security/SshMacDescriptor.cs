/*
 * Describes one MAC option by id, hashing algorithm, MAC kind, key size and output size, and
 * builds a keyed hash transform from it. Key is assigned separately before CreateHashTransform,
 * which keys a new HashingAlgorithm with it. When KeySize and HashSize differ, the transform is
 * wrapped in TruncatedHashTransform. The wrapper feeds data to the inner transform but returns
 * only the first HashSize bytes of each hash.
 */
using System;
using System.Runtime.CompilerServices;
using AlsaVia.Net;

namespace AlsaVia.Security
{
	internal class SshMacDescriptor
	{
		public SshMacDescriptor(string id, HashingAlgorithmId algorithm, SshMacAlgorithm mac, int keySize, int hashSize)
		{
			Id = id;
			Algorithm = algorithm;
			Mac = mac;
			KeySize = keySize;
			HashSize = hashSize;
		}

		public string Id
		{
			get
			{
				return this.id;
			}
			private set
			{
				this.id = value;
			}
		}

		public HashingAlgorithmId Algorithm
		{
			get
			{
				return this.algorithm;
			}
			private set
			{
				this.algorithm = value;
			}
		}

		public SshMacAlgorithm Mac
		{
			get
			{
				return this.mac;
			}
			private set
			{
				this.mac = value;
			}
		}

		public int KeySize
		{
			get
			{
				return this.keySize;
			}
			private set
			{
				this.keySize = value;
			}
		}

		public int HashSize
		{
			get
			{
				return this.hashSize;
			}
			private set
			{
				this.hashSize = value;
			}
		}

		public byte[] Key
		{
			get
			{
				return this.key;
			}
			set
			{
				this.key = value;
			}
		}

		public IHashTransform CreateHashTransform()
		{
			HashingAlgorithm hashingAlgorithm = new HashingAlgorithm(this.Algorithm);
			hashingAlgorithm.KeyMode = HashingAlgorithmKeyMode.ZeroLength;
			hashingAlgorithm.SetKey(this.Key);
			IHashTransform hashTransform = hashingAlgorithm.CreateTransform();
			// With KeySize 20 and HashSize 12, GetHash returns only the first 12 bytes of the
			// inner hash.
			if (this.KeySize != this.HashSize)
			{
				hashTransform = new SshMacDescriptor.TruncatedHashTransform(hashTransform, this.HashSize);
			}
			return hashTransform;
		}

		private string id;

		private HashingAlgorithmId algorithm;

		private SshMacAlgorithm mac;

		private int keySize;

		private int hashSize;

		private byte[] key;

		private class TruncatedHashTransform : IDisposable, IHashTransform
		{
			public TruncatedHashTransform(IHashTransform inner, int hashSize)
			{
				this.inner = inner;
				this.hashSize = hashSize;
			}

			int IHashTransform.HashSize
			{
				get
				{
					// Reported in bits while the field holds bytes, so a 12-byte truncation
					// reports 96.
					return hashSize * 8;
				}
			}

			void IHashTransform.Process(byte[] buffer, int offset, int count)
			{
				this.inner.Process(buffer, offset, count);
			}

			byte[] IHashTransform.GetHash()
			{
				byte[] hash = this.inner.GetHash();
				byte[] array = new byte[hashSize];
				// Requires the inner hash to be at least hashSize bytes long, or Array.Copy
				// throws.
				Array.Copy(hash, 0, array, 0, hashSize);
				return array;
			}

			void IHashTransform.Reset()
			{
				this.inner.Reset();
			}

			void IDisposable.Dispose()
			{
				((IDisposable)this.inner).Dispose();
			}

			private readonly IHashTransform inner;

			private readonly int hashSize;
		}
	}
}
