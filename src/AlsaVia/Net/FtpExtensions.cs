/*
 * Bit flags for optional server features, held in a 64-bit value so that several can be combined.
 */
using System;

namespace AlsaVia.Net
{
    [Flags]
    public enum FtpExtensions : long
    {
        None = 0L,
        MachineProcessingList = 1L,
        ModifyFileModificationTime = 4L,
        PreTransferCommand = 8L,
        SetSecuredClientNegotiation = 16L,
        CrcChecksum = 32L,
        MD5Hash = 64L,
        SHA1Hash = 128L,
        ModeZlib = 256L,
        Host = 512L,
        UTF8 = 1024L,
        /// <summary>
        /// All is 2047, which sets every bit from 1 to 1024, including bit 2, which has no name of
        /// its own.
        /// </summary>
        All = 2047L
    }
}
