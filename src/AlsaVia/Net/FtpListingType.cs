/*
 * Chooses the listing style: a full list, a machine-processing list, or names only.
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
