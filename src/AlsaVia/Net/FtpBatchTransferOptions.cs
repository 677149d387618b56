/*
 * Batch transfer flags; XCopy (9) sets Recursive (1) plus bit 8.
 */
namespace AlsaVia.Net
{
    using System;

    [Flags]
    public enum FtpBatchTransferOptions
    {
        Default = 0,
        Recursive = 1,
        SkipLinks = 2,
        ThrowExceptionOnLinks = 4,
        XCopy = 9
    }
}
