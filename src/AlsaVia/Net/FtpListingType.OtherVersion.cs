/*
 * Form of directory listing requested: full, machine-readable or names only.
 */
namespace AlsaVia.Net
{
    public enum FtpListingType
    {
        List,
        MachineProcessingList,
        NameList
    }
}
