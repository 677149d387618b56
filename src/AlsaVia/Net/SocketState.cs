/*
 * The result type of ISocket.GetConnectionState: NotConnected (0) or Connected (1).
 */
namespace AlsaVia.Net
{
	public enum SocketState
	{
		NotConnected,
		Connected
	}
}
