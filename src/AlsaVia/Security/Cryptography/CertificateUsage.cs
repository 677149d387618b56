/*
 * Declares certificate usage values starting at one, so default zero matches no member.
 */
namespace AlsaVia.Security.Cryptography
{
	internal enum CertificateUsage
	{
		Primary = 1,
		Secondary = 2
	}
}
