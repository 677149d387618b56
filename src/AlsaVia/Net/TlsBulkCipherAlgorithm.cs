/*
 * Bulk cipher choices numbered 0 to 6, with None as the default.
 */
namespace AlsaVia.Net
{
	public enum TlsBulkCipherAlgorithm
	{
		None,
		RC4,
		RC2,
		DES,
		TripleDES,
		AES,
		Twofish
	}
}
