/*
 * Change state of an archive item; Deleted uses the separate high bit 0x8000.
 */
namespace AlsaVia.IO.Compression.Internal
{
    internal enum ZipItemState
    {
        Unchanged = 0,
        Modified = 1,
        Added = 2,
        Deleted = 0x8000,
    }
}
