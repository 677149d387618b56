/*
 * Names three checksum algorithms that a server may compute: CRC, MD5 and SHA-1.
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
