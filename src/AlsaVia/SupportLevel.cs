
/*
 * Internal support scale: files only, all items, unknown or unsupported.
 */
namespace AlsaVia
{
    internal enum SupportLevel
    {
        FilesOnly,
        AllItems,
        Unknown,
        Unsupported
    }
}
