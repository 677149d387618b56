/*
 * Whether a listed item is a file, directory or symbolic link.
 */
namespace AlsaVia.Net
{
    public enum FtpItemType
    {
        File,
        Directory,
        Symlink
    }
}
