/*
 * Data transfer modes, numbered from 1, so the default zero matches no member.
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
