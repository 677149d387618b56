/*
 * Bit flags that tune client behaviour: abort signalling, keep-alive during transfers, CCC
 * handling, asynchronous sending, feature detection, passive-mode addressing, buffer size and
 * progress reporting.
 */
using System;

namespace AlsaVia.Net
{
    [Flags]
    public enum FtpOptions
    {
        None = 0,
        DoNotSendSignals = 0x01,
        DoNotSendAbort = 0x02,
        KeepAliveDuringTransfer = 0x04,
        ForceSilentCcc = 0x08,
        /// <summary>
        /// ForceActiveCcc takes 0x2000, so the members are not listed in ascending value order.
        /// </summary>
        ForceActiveCcc = 0x2000,
        SendDataAsynchronously = 0x10,
        TimeoutAsynchronousMethods = 0x20,
        DoNotDetectFeatures = 0x40,
        IgnorePassiveModeAddress = 0x80,
        EnableMultipleBlockingCalls = 0x100,
        PauseBeforeUploadClose = 0x200,
        DisableInvalidPassiveModeAddressWorkaround = 0x400,
        EnableControlConnectionFlushing = 0x800,
        ConnectPassiveLater = 0x1000,
        UseLargeBuffers = 0x4000,
        ReuseControlConnectionSession = 0x10000,
        ForceListHiddenFiles = 0x20000,
        /// <summary>
        /// The bits run from 0x01 to 0x40000, and no member uses 0x8000.
        /// </summary>
        DisableProgressPercentage = 0x40000,
    }
}
