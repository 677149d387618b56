/*
 * Poll modes; SelectRead, value 0, is the only member.
 */
namespace AlsaVia.Net
{
	public enum SocketSelectMode
	{
		SelectRead
	}
}
