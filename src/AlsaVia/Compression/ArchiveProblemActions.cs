/*
 * Problem-handling flags. OverwriteIfDifferentChecksum is 1 << 10 and ThrowException is 1 << 15.
 */
using System;

namespace AlsaVia.Compression
{
	[Flags]
	public enum ArchiveProblemActions
	{
		Skip = 1,
		Overwrite = 4,
		OverwriteIfOlder = 8,
		OverwriteIfDifferentSize = 16,
		OverwriteIfDifferentChecksum = 1024,
		Rename = 32,
		Retry = 64,
		FollowLink = 128,
		Cancel = 256,
		ThrowException = 32768
	}
}
