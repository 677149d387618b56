/*
 * Choices for handling existing files. The default value, 0, is ThrowException.
 */
namespace AlsaVia.Compression
{
	public enum ArchiveActionOnExistingFile
	{
		ThrowException,
		SkipAll,
		OverwriteAll,
		OverwriteOlder,
		OverwriteDifferentSize
	}
}
