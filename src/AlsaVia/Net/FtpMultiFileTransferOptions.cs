/*
 * Flags that control recursion and link handling in multi-file transfers.
 */
using System;


namespace AlsaVia.Net
{
    [Flags]
    public enum FtpMultiFileTransferOptions
    {
        Default = 0,
        Recursive = 0x01,
        SkipLinks = 0x02,
        ThrowExceptionOnLinks = 0x04,
        /// <summary>
        /// XCopy is 0x09, which holds the Recursive bit 0x01 plus 0x08.
        /// </summary>
        XCopy = 0x09
    }
}
