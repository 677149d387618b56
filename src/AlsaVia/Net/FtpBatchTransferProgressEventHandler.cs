/*
 * Signature for handlers that receive batch transfer progress reports.
 */
namespace AlsaVia.Net
{
    public delegate void FtpBatchTransferProgressEventHandler(object sender, FtpBatchTransferProgressEventArgs e);
}
