/*
 * Selects which property of a listing item a comparison orders by.
 */
namespace AlsaVia.Net
{
    public enum FtpItemComparerType
    {
        Name,
        Size,
        Date,
        FileType
    }
}
