/*
 * Internal enum naming the MD5 and SHA-1 hash kinds, numbered from one.
 */
namespace AlsaVia.Security.Cryptography
{
    internal enum HashKind
    {
        Md5 = 1,
        Sha1 = 2
    }
}
