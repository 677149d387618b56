/*
 * Holds one TlsCipherSuite constant, formed by casting a 64-bit long literal.
 */
namespace AlsaVia.Net
{
	internal static class CipherSuiteConstants
	{
		public const TlsCipherSuite ReservedCipherSuite = (TlsCipherSuite)72057594037927936L;
	}
}
