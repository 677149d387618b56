/*
 * Stream state where Closed is 0, so an unset value reads as Closed.
 */
namespace AlsaVia.Compression
{
	internal enum StreamState
	{
		Closed,
		Open
	}
}
