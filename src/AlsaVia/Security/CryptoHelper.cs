using System.Security.Cryptography;

namespace AlsaVia.Security
{
	/// <summary>
	/// Random bytes and the FIPS switch the cipher code asks for (the members callers use).
	/// </summary>
	internal static class CryptoHelper
	{
		/// <summary>True where only FIPS-approved algorithms may be used; .NET Core has no such policy switch.</summary>
		internal static bool UseFipsAlgorithmsOnly
		{
			get { return false; }
		}

		internal static byte[] GetRandomBytes(int count)
		{
			return RandomNumberGenerator.GetBytes(count);
		}
	}
}
