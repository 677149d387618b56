/*
 * Pairs an ISocket property with an IsActive check.
 */
namespace AlsaVia.Net
{
	internal interface ISocketHolder
	{
		bool IsActive();

		ISocket Socket { get; }
    }
}
