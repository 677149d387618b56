/*
 * Channel kinds: Session (0), DirectTcpIp (1) and ForwardedTcpIp (2).
 */
namespace AlsaVia.Net
{
	public enum SshSecureChannelType
	{
		Session,
		DirectTcpIp,
		ForwardedTcpIp
	}
}
