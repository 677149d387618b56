using System.Security.Cryptography;

namespace AlsaVia.Security
{
	/// <summary>
	/// Shared cryptographic helpers.
	/// </summary>
	internal static class CryptoHelper
	{
		public static RandomNumberGenerator CreateRandomNumberGenerator()
		{
			return RandomNumberGenerator.Create();
		}
	}
}
