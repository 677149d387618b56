/*
 * Produces ISocket instances through its single CreateSocket method.
 */
namespace AlsaVia.Net
{
	public interface ISocketFactory
	{
		ISocket CreateSocket();
	}
}
