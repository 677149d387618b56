/*
 * Proxy protocol kinds; None is value 0 and so the default.
 */
namespace AlsaVia.Net
{
	public enum NetProxyType
	{
		None,
		Socks4,
		Socks4a,
		Socks5,
		HttpConnect
	}
}
