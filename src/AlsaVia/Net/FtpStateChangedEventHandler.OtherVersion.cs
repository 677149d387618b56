/*
 * Signature for handlers told when the client state changes.
 */
namespace AlsaVia.Net
{
    public delegate void FtpStateChangedEventHandler(object sender, FtpStateChangedEventArgs e);
}
