/*
 * Data transfer modes, numbered from Stream at 1.
 */
namespace AlsaVia.Net
{
    public enum FtpTransferMode
    {
        Stream = 1,
        Zlib,
        Block
    }
}
