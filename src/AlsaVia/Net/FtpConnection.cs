/*
 * Tells the control connection apart from the data connection; numbering starts at 1, so the
 * default zero matches neither.
 */
namespace AlsaVia.Net
{
    public enum FtpConnection
    {
        Control = 1,
        Data
    }
}
