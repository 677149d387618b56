/*
 * Keys by which listed items can be compared or sorted.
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
