/*
 * Client certificate policies, ordered from NoClientCertificate (0) to RequireClientCertificate
 * (2).
 */
namespace AlsaVia.Net
{
	public enum TlsCertificatePolicy
	{
		NoClientCertificate,
		AllowClientCertificate,
		RequireClientCertificate
	}
}
