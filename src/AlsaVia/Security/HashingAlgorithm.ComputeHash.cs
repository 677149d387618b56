using System.Security.Cryptography;

namespace AlsaVia.Security
{
	/// <summary>What 014 asks of HashingAlgorithm (007's holds the rest).</summary>
	internal partial class HashingAlgorithm
	{
		public byte[] ComputeHash(byte[] data)
		{
			using (IHashTransform transform = this.CreateTransform())
			{
				transform.Process(data, 0, data.Length);
				return transform.GetHash();
			}
		}

		/// <summary>An incremental transform over any .NET hash algorithm.</summary>
		internal static IHashTransform CreateTransform(HashAlgorithm algorithm)
		{
			return new HashAlgorithmTransform(algorithm);
		}

		private sealed class HashAlgorithmTransform : IHashTransform
		{
			private readonly HashAlgorithm algorithm;

			public HashAlgorithmTransform(HashAlgorithm algorithm)
			{
				this.algorithm = algorithm;
			}

			public int HashSize
			{
				get { return this.algorithm.HashSize; }
			}

			public void Process(byte[] buffer, int offset, int count)
			{
				this.algorithm.TransformBlock(buffer, offset, count, null, 0);
			}

			public byte[] GetHash()
			{
				this.algorithm.TransformFinalBlock(new byte[0], 0, 0);
				return this.algorithm.Hash;
			}

			public void Reset()
			{
				this.algorithm.Initialize();
			}

			public void Dispose()
			{
				this.algorithm.Dispose();
			}
		}
	}
}
