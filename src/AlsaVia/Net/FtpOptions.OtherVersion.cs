/*
 * Option bits that change client behavior around signals, aborts, keep-alive, passive mode,
 * buffering, listing and progress. Each member holds its own bit, so any set can be combined with
 * |.
 */
namespace AlsaVia.Net
{
    using System;

    [Flags]
    public enum FtpOptions
    {
        None = 0,
        DoNotSendSignals = 1,
        DoNotSendAbort = 2,
        KeepAliveDuringTransfer = 4,
        ForceSilentCcc = 8,
        /// <summary>
        /// ForceActiveCcc uses bit 0x2000 even though it sits beside ForceSilentCcc; source order
        /// has no effect on flag values.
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
        DisableProgressPercentage = 0x40000
    }
}
