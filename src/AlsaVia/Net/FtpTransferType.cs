/*
 * ASCII or binary representation for transferred data; Ascii is the zero default.
 */
namespace AlsaVia.Net
{
    public enum FtpTransferType
    {
        Ascii,
        Binary
    }
}
