/*
 * Proxy authentication schemes: Basic (0), Ntlm (1) and Digest (2).
 */
namespace AlsaVia.Net
{
	public enum ProxyAuthenticationType
	{
		Basic,
		Ntlm,
		Digest
	}
}
