/*
 * Signature for handlers involved in parsing a listed item.
 */
namespace AlsaVia.Net
{
    public delegate void FtpItemParseEventHandler(object sender, FtpItemParseEventArgs e);
}
