/*
 * Three-way choice, defaulting to KnownData (0), of which sizes apply to encrypted items.
 */
namespace AlsaVia.IO.Compression.Internal
{
    internal enum ZipUseUnknownEncryptedSizesOf
    {
        KnownData = 0,

        CompressedData = 1,
        RawDataSize = 2,
    }
}
