/*
 * Flags that say how a multi-file transfer handles a conflict or problem on an item.
 */
using System;
namespace AlsaVia.Net
{
    [Flags]
    public enum FtpMultiFileTransferAction
    {
        Skip = 0x01,
        Overwrite = 0x04,
        OverwriteIfOlder = 0x08,
        OverwriteIfDifferentSize = 0x10,
        Rename = 0x20,
        Retry = 0x40,
        FollowLink = 0x80,
        Resume = 0x200,
        /// <summary>
        /// ThrowException sits at 0x8000, well apart from the other bits.
        /// </summary>
        ThrowException = 0x8000
    }
}
