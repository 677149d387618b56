/*
 * How extraction reacts to unsupported features. ThrowException is the zero default.
 */
namespace AlsaVia.Compression
{
	public enum ArchiveUnsupportedFeatureExtractMode
	{
		ThrowException = 0,
		SkipAll = 1
	}
}
