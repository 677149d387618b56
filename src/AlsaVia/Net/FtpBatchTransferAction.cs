/*
 * Flag values for how a batch transfer responds to a detected problem; each has a distinct bit, so
 * they can be combined.
 */
namespace AlsaVia.Net
{
    using System;

    [Flags]
    public enum FtpBatchTransferAction
    {
        Skip = 1,
        Overwrite = 4,
        OverwriteIfOlder = 8,
        OverwriteIfDifferentSize = 0x10,
        Rename = 0x20,
        Retry = 0x40,
        FollowLink = 0x80,
        Resume = 0x200,
        ThrowException = 0x8000
    }
}
