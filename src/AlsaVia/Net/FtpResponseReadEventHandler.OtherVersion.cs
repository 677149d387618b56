/*
 * Signature for handlers notified after a server response is read.
 */
namespace AlsaVia.Net
{
    public delegate void FtpResponseReadEventHandler(object sender, FtpResponseReadEventArgs e);
}
