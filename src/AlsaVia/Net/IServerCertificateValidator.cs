/*
 * A single-method callback that receives the socket, a common name and a certificate chain and
 * returns a TlsCertificateAcceptance.
 */
using AlsaVia.Security;
namespace AlsaVia.Net
{
	public interface IServerCertificateValidator
	{
		TlsCertificateAcceptance Verify(TlsSocket socket, string commonName, SysCertificateChain certificateChain);
	}
}
