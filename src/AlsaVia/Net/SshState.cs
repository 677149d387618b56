/*
 * Session states in which Ready jumps to 4 and Closed follows at 5, leaving value 3 unnamed.
 */
namespace AlsaVia.Net
{
	public enum SshState
	{
		None,
		Connecting,
		KeyExchange,
		Ready = 4,
		Closed
	}
}
