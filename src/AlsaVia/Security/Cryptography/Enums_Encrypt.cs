namespace AlsaVia.Security.Cryptography
{
	/// <summary>
	/// Read decrypts or encrypts while pulling from the inner stream; Write does it while pushing.
	/// </summary>
	internal enum TransformMode
	{
		Read = 0,
		Write = 1
	}
}

namespace AlsaVia.Security
{
	/// <summary>
	///   Defines the file encryption algorithms.</summary>
	public enum FileEncryptionAlgorithm
	{
		/// <summary>
		///   AES in XTS mode</summary>
		AesXts = 0,
		/// <summary>
		///   AES in CBC mode</summary>
		AesCbc = 1,
		/// <summary>
		///   TripleDES in CBC mode</summary>
		TripleDesCbc = 2,
		/// <summary>
		///   Twofish in CBC mode</summary>
		TwofishCbc = 3
	}

	/// <summary>
	///   Defines the key derivation algorithms.</summary>
	public enum KeyDerivationAlgorithm
	{
		/// <summary>
		/// Password based key derivation as defined in RFC 2898 (PBKDF2).
		/// </summary>
		Rfc2898 = 0
	}
}
