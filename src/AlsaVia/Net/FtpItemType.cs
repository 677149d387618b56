/*
 * Kinds of entry a listing can report: file, directory or symbolic link.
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
