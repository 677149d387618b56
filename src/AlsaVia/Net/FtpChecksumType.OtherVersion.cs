/*
 * Hash or checksum algorithms that can be chosen for a file.
 */
namespace AlsaVia.Net
{
    public enum FtpChecksumType
    {
        Crc,
        MD5,
        SHA1
    }
}
