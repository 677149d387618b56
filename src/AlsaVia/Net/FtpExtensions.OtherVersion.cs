/*
 * Server extensions as bits of a long, so any set of them fits in one value.
 */
namespace AlsaVia.Net
{
    using System;

    [Flags]
    public enum FtpExtensions : long
    {
        MachineProcessingList = 1L,
        ModifyFileModificationTime = 4L,
        PreTransferCommand = 8L,
        SetSecuredClientNegotiation = 0x10L,
        CrcChecksum = 0x20L,
        MD5Hash = 0x40L,
        SHA1Hash = 0x80L,
        ModeZlib = 0x100L,
        Host = 0x200L,
        UTF8 = 0x400L,
        /// <summary>
        /// 0x7ff sets every bit from 0x1 through 0x400.
        /// </summary>
        All = 0x7ffL
    }
}
