using System;
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	/// <summary>A private key in PKCS#8 PrivateKeyInfo form (RSA or DSA).</summary>
	public class PrivateKeyInfo
	{
		private readonly byte[] encoded;

		public PrivateKeyInfo(byte[] pkcs8)
		{
			if (pkcs8 == null)
			{
				throw new ArgumentNullException("pkcs8");
			}
			this.encoded = (byte[])pkcs8.Clone();
		}

		/// <summary>Loads the key into a new .NET algorithm (RSA or DSA).</summary>
		internal AsymmetricAlgorithm CreateAlgorithm()
		{
			AsymmetricAlgorithm[] candidates = new AsymmetricAlgorithm[] { RSA.Create(), DSA.Create() };
			foreach (AsymmetricAlgorithm candidate in candidates)
			{
				try
				{
					candidate.ImportPkcs8PrivateKey(this.encoded, out _);
					return candidate;
				}
				catch (CryptographicException)
				{
					candidate.Dispose();
				}
			}
			throw new CryptographicException("Unsupported private key.");
		}
	}
}
