using System;
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	/// <summary>A hash algorithm by id; .NET's hash classes do the work, and 014's Md4Transform MD4, which .NET lacks.</summary>
	public class HashingAlgorithm
	{
		private readonly HashingAlgorithmId id;

		public HashingAlgorithm(HashingAlgorithmId id)
		{
			this.id = id;
		}

		private HashAlgorithm Create()
		{
			switch (this.id)
			{
				case HashingAlgorithmId.MD5: return MD5.Create();
				case HashingAlgorithmId.SHA1: return SHA1.Create();
				case HashingAlgorithmId.SHA256: return SHA256.Create();
				case HashingAlgorithmId.SHA384: return SHA384.Create();
				case HashingAlgorithmId.SHA512: return SHA512.Create();
			}
			throw new CryptographicException("Unsupported hash algorithm.");
		}

		public byte[] ComputeHash(byte[] data)
		{
			IHashTransform transform = this.CreateTransform();
			transform.Process(data, 0, data.Length);
			return transform.GetHash();
		}

		internal IHashTransform CreateTransform()
		{
			if (this.id == HashingAlgorithmId.MD4)
			{
				return new Md4Transform();
			}
			return CreateTransform(this.Create());
		}

		internal static IHashTransform CreateTransform(HashAlgorithm algorithm)
		{
			return new Transform(algorithm);
		}

		private sealed class Transform : IHashTransform
		{
			private readonly HashAlgorithm algorithm;

			public Transform(HashAlgorithm algorithm)
			{
				this.algorithm = algorithm;
			}

			public void Process(byte[] buffer, int offset, int count)
			{
				this.algorithm.TransformBlock(buffer, offset, count, null, 0);
			}

			public byte[] GetHash()
			{
				this.algorithm.TransformFinalBlock(Array.Empty<byte>(), 0, 0);
				return this.algorithm.Hash;
			}

			public void Reset()
			{
				this.algorithm.Initialize();
			}
		}
	}
}
