/*
 * Whether a transfer is running, and in which direction.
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
