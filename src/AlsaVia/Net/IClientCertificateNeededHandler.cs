/*
 * A single-method callback that receives the socket and the issuer names and returns a
 * SysCertificateChain.
 */
using AlsaVia.Security;
namespace AlsaVia.Net
{
	public interface IClientCertificateNeededHandler
	{
		SysCertificateChain Request(TlsSocket socket, DistinguishedName[] issuers);
	}
}
