/*
 * A flag set of reactions to batch problems. Single-bit members can be OR-combined, and the
 * composite members name common mixes; for example, SkipRetry is 1 | 64 = 65.
 */
using System;

namespace AlsaVia
{
	[Flags]
	internal enum BatchProblemReactions
	{
		Skip          = 1 << 0,
		Append        = 1 << 1,
		Overwrite     = 1 << 2,

		OverwriteIfOlder = 1 << 3,
		OverwriteIfDifferentSize = 1 << 4,
		/// <summary>
		/// 1024 is 1 &lt;&lt; 10, a bit that no other member uses.
		/// </summary>
		OverwriteIfDifferentChecksum = 1024,

		Rename = 1 << 5,

		Retry = 1 << 6,
		SkipRetry = Skip | Retry,

		FollowLink = 1 << 7,
		SkipRetryFollowLink = Skip | Retry | FollowLink,

		Cancel = 1 << 8,
		Resume = 1 << 9,
		Fail = 1 << 15,

		SkipRename = Skip | Rename,
		SkipRetryRename = Skip | Retry | Rename,

		AllOverwrites = Overwrite | OverwriteIfOlder | OverwriteIfDifferentSize | OverwriteIfDifferentChecksum,
	}
}
