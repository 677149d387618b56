using System;
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	public enum HashingAlgorithmId
	{
		Md4,
		Md5,
		Sha1,
		Sha256,
		Sha384,
		Sha512,
		/// <summary>MD5 and SHA-1 digests side by side (36 bytes), as TLS 1.0/1.1 signs.</summary>
		Md5Sha1
	}

	/// <summary>
	/// None gives a plain hash; every other mode gives an HMAC keyed with the key set by SetKey.
	/// </summary>
	public enum HashingAlgorithmKeyMode
	{
		None,
		Hmac,
		Keyed,
		ZeroLength
	}

	/// <summary>
	/// Chooses a hash (or HMAC) by id and creates incremental transforms for it. .NET does the work,
	/// except MD4 (no .NET class), which is 014's Md4Transform.
	/// </summary>
	internal partial class HashingAlgorithm
	{
		private readonly HashingAlgorithmId id;
		private byte[] key;

		public HashingAlgorithm(HashingAlgorithmId id)
		{
			this.id = id;
		}

		public HashingAlgorithmKeyMode KeyMode { get; set; }

		public void SetKey(byte[] key)
		{
			this.key = key == null ? null : (byte[])key.Clone();
		}

		internal IHashTransform CreateTransform()
		{
			bool hmac = KeyMode != HashingAlgorithmKeyMode.None;
			switch (id)
			{
				case HashingAlgorithmId.Md4:
					if (hmac)
						throw new NotSupportedException("HMAC-MD4 is not supported.");
					return new Md4Transform();
				case HashingAlgorithmId.Md5Sha1:
					if (hmac)
						throw new NotSupportedException("HMAC-MD5SHA1 is not supported.");
					return new CombinedHashTransform(HashingAlgorithmId.Md5Sha1, false, false);
			}
			HashAlgorithmName name;
			int size;
			switch (id)
			{
				case HashingAlgorithmId.Md5: name = HashAlgorithmName.MD5; size = 128; break;
				case HashingAlgorithmId.Sha1: name = HashAlgorithmName.SHA1; size = 160; break;
				case HashingAlgorithmId.Sha256: name = HashAlgorithmName.SHA256; size = 256; break;
				case HashingAlgorithmId.Sha384: name = HashAlgorithmName.SHA384; size = 384; break;
				case HashingAlgorithmId.Sha512: name = HashAlgorithmName.SHA512; size = 512; break;
				default: throw new ArgumentException("Unsupported algorithm.");
			}
			return new IncrementalTransform(hmac ? IncrementalHash.CreateHMAC(name, key ?? new byte[0]) : IncrementalHash.CreateHash(name), size);
		}

		private sealed class IncrementalTransform : IHashTransform
		{
			private readonly IncrementalHash hash;
			private readonly int size;

			public IncrementalTransform(IncrementalHash hash, int size)
			{
				this.hash = hash;
				this.size = size;
			}

			public int HashSize { get { return size; } }

			public void Process(byte[] buffer, int offset, int count)
			{
				hash.AppendData(buffer, offset, count);
			}

			public byte[] GetHash()
			{
				return hash.GetHashAndReset();
			}

			public void Reset()
			{
				hash.GetHashAndReset();
			}

			public void Dispose()
			{
				hash.Dispose();
			}
		}
	}
}
