using AlsaVia.FileSystem;
using System;

namespace AlsaVia
{
	/// <summary>
	/// Specifies how to resolve a problem during directory or file transfer operation.
	/// </summary>
	[Flags]
	internal enum BatchProblemReactions
	{
		/// <summary>
		/// No reaction (yet).
		/// </summary>
		None = 0,

		/// <summary>
		/// Do not process the item, go to the next one.
		/// </summary>
		Skip = 1,

		Append = 2,

		Overwrite = 4,

		/// <summary>
		/// Transfer only if source item is newer (with accuracy limited by <see cref="P:AlsaVia.Net.IFtpClientSettings.TimeComparisonGranularity" />).
		/// </summary>
		OverwriteIfOlder = 8,

		/// <summary>
		/// Transfer only if source item has different size from the destination item.
		/// </summary>
		OverwriteIfDifferentSize = 16,

		Rename = 32,

		Retry = 64,

		FollowLink = 128,

		Cancel = 256,

		Resume = 512,

		OverwriteIfDifferentChecksum = 1024,

		Fail = 32768,

		/// <summary>
		/// Combined values: 33 is Skip|Rename, 65 is Skip|Retry, 97 adds Rename to that, and 193 is
		/// Skip|Retry|FollowLink.
		/// </summary>
		SkipRename = 33,

		SkipRetry = 65,

		SkipRetryRename = 97,

		SkipRetryFollowLink = 193,

		/// <summary>
		/// 1052 is
		/// Overwrite|OverwriteIfOlder|OverwriteIfDifferentSize|OverwriteIfDifferentChecksum, that
		/// is 4+8+16+1024.
		/// </summary>
		AllOverwrites = 1052
	}
}
