/*
 * Signature for handlers that receive TLS debug information.
 */
namespace AlsaVia.Net
{
    public delegate void FtpTlsDebugEventHandler(object sender, FtpTlsDebugEventArgs e);
}
