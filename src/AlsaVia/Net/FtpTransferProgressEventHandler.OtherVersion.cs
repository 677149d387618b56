/*
 * Signature for handlers that receive per-transfer progress.
 */
namespace AlsaVia.Net
{
    public delegate void FtpTransferProgressEventHandler(object sender, FtpTransferProgressEventArgs e);
}
