/*
 * Link handling choices. An unset value defaults to FollowLinks, which is numbered 0.
 */
namespace AlsaVia.Compression
{
	public enum ArchiveLinkMode
	{
		FollowLinks,
		SkipLinks,
		ThrowExceptionOnLinks
	}
}
