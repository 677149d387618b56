/*
 * Engine status codes starting at Running = 1, so default(StreamStatus), which is 0, matches no
 * named member.
 */
namespace AlsaVia.Compression
{
	internal enum StreamStatus
	{
		Running = 1,
		Finished,
		Failed
	}
}
