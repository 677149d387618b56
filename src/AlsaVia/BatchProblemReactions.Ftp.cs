using System;

namespace AlsaVia
{
    /// <summary>
    /// The bitwise OR operation may be applied to the values of this enumeration.
    /// </summary>
    [Flags]
    internal enum BatchProblemReactions
    {
        Skip = 1,
        Append = 2,
        Overwrite = 4,
        OverwriteIfOlder = 8,
        OverwriteIfDifferentSize = 16,
        Rename = 32,
        Retry = 64,
        FollowLink = 128,
        Cancel = 256,
        Resume = 512,
        OverwriteIfDifferentChecksum = 1024,
        Fail = 32768,
        /// <summary>
        /// Combined values: 33 is Skip and Rename, 65 Skip and Retry, 97 adds Rename, 193 adds
        /// FollowLink.
        /// </summary>
        SkipRename = 33,
        SkipRetry = 65,
        SkipRetryRename = 97,
        SkipRetryFollowLink = 193,
        /// <summary>
        /// 1052 is Overwrite, OverwriteIfOlder, OverwriteIfDifferentSize and
        /// OverwriteIfDifferentChecksum together.
        /// </summary>
        AllOverwrites = 1052
    }
}
