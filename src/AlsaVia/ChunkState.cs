/*
 * Lists the chunk states Idle, Active and Done; Idle is value 0 and so the default.
 */
namespace AlsaVia
{
	internal enum ChunkState
	{
		Idle,
		Active,
		Done
	}
}
