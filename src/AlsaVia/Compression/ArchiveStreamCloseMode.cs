/*
 * Whether a stream is closed or left open. Close is 0, the default.
 */
namespace AlsaVia.Compression
{
	public enum ArchiveStreamCloseMode
	{
		Close = 0,
		LeaveOpen = 1
	}
}
