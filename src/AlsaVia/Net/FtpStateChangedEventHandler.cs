/*
 * Delegate signature for handlers that are notified when the client state changes.
 */
namespace AlsaVia.Net
{
    public delegate void FtpStateChangedEventHandler(object sender, FtpStateChangedEventArgs e);
}
