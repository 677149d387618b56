/*
 * Choice between ASCII and binary data transfer.
 */
namespace AlsaVia.Net
{
    public enum FtpTransferType
    {
        Ascii,
        Binary
    }
}
