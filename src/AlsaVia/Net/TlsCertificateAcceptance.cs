/*
 * Results returned by IServerCertificateValidator.Verify: Accept is 0, there are three negative
 * codes, Bad through Expired run 42 to 45, and Other (46) and UnknownAuthority (48) are set
 * explicitly.
 */
namespace AlsaVia.Net
{
	public enum TlsCertificateAcceptance
	{
		Accept = 0,
		CommonNameMismatch = -1,
		RevocationCheckFailed = -2,
		UnsupportedSignatureAlgorithm = -3,
		Bad = 42,
		Unsupported,
		Revoked,
		Expired,
		UnknownAuthority = 48,
		Other = 46
	}
}
