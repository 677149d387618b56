/*
 * Proxy socket failure statuses numbered 0 to 12 in declaration order, so ConnectFailure is 0 and
 * Timeout is 12.
 */
namespace AlsaVia.Net
{
	public enum ProxySocketExceptionStatus
	{
		ConnectFailure,
		ConnectionClosed,
		SocketError,
		NameResolutionFailure,
		ProtocolError,
		ProxyNameResolutionFailure,
		ReceiveFailure,
		UnclassifiableError,
		ServerProtocolViolation,
		AsyncError,
		NotConnected,
		SendRetryTimeout,
		Timeout
	}
}
