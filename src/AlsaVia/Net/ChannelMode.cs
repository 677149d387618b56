/*
 * Three channel modes: Sequential (0), Interleaved (1) and Parallel (2).
 */
namespace AlsaVia.Net
{
	internal enum ChannelMode
	{
		Sequential,
		Interleaved,
		Parallel
	}
}
