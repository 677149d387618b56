/*
 * Tells whether a transfer is idle, uploading or downloading; None is the zero default.
 */
namespace AlsaVia.Net
{
    public enum FtpTransferState
    {
        None,
        Uploading,
        Downloading
    }
}
