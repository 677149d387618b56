/*
 * Byte-sized phase marker for archive operations, grouped into validation, listing and deleting,
 * testing and extraction, adding with its rollback and finalizing steps, and shrinking.
 */
namespace AlsaVia.IO.Compression.Internal
{
    internal enum ZipOperationPhase : byte
    {
        None,
        Validating,

        Listing,
        Deleting,

        Testing,
        Preparing,
        Extracting,

        Adding,
        Adding_Compressing_Finishing,
        Adding_Retry_CopyingExistingData,
        ClearingDeletionFlag,
        ClosingStreams,
        CopyingExistingData,
        CreatingDataDescriptor,
        RollingBack,
        Finalizing,

        Shrinking,
        Shrinking_FindingReusableZone,
        Shrinking_FillingZone,
        Shrinking_MovingItem,
    }
}
