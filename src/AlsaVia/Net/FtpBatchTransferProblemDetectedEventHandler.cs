/*
 * Signature for handlers told of a problem during a batch transfer.
 */
namespace AlsaVia.Net
{
    public delegate void FtpBatchTransferProblemDetectedEventHandler(object sender, FtpBatchTransferProblemDetectedEventArgs e);
}
