/*
 * Signature for handlers notified after a command is sent.
 */
namespace AlsaVia.Net
{
    public delegate void FtpCommandSentEventHandler(object sender, FtpCommandSentEventArgs e);
}
