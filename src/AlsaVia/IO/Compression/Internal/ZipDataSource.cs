/*
 * Where item data comes from: the archive itself (0) or an external source (1).
 */
namespace AlsaVia.IO.Compression.Internal
{
    internal enum ZipDataSource
    {
        Archive = 0,
        External = 1,
    }
}
