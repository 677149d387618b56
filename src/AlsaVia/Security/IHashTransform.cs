using System;

namespace AlsaVia.Security
{
	/// <summary>
	/// An incremental hash: Process feeds data, GetHash ends it and returns the digest, Reset starts
	/// again. HashSize is in bits.
	/// </summary>
	internal interface IHashTransform : IDisposable
	{
		int HashSize { get; }

		void Process(byte[] buffer, int offset, int count);

		byte[] GetHash();

		void Reset();
	}
}
