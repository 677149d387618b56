/*
 * Signature for handlers given each item as a listing arrives.
 */
namespace AlsaVia.Net
{
    public delegate void FtpListItemReceivedEventHandler(object sender, FtpListItemReceivedEventArgs e);
}
