/*
 * Identifies the stage a multi-file transfer is reporting, covering hierarchy retrieval, per-file
 * and per-directory processing, deletion and directory retrieval.
 */
namespace AlsaVia.Net
{
    /// <summary>
    /// These are sequential codes without [Flags], so OR-ing them yields another member, for
    /// example 0x1 | 0x2 = 0x3, HierarchyRetrievalFailed.
    /// </summary>
    public enum FtpMultiFileTransferOperation
    {
        HierarchyRetrievalStarted = 0x1,
        HierarchyRetrieved = 0x2,
        HierarchyRetrievalFailed = 0x3,
        FileProcessingStarted = 0x4,
        FileTransferStarting = 0x5,
        FileTransferred = 0x6,
        FileSkipped = 0x7,
        FileProcessingFailed = 0x8,
        DirectoryProcessingStarted = 0x9,
        DirectoryCreated = 0xA,
        DirectorySkipped = 0xB,
        DirectoryProcessingFailed = 0xC,
        /// <summary>
        /// No member has 0xD, so the values jump from 0xC to 0xE.
        /// </summary>
        FileDeleted = 0xE,
        DirectoryDeleted = 0xF,
        DirectoryRetrievalStarted = 0x10,
        DirectoryRetrieved = 0x11,
        DirectoryRetrievalSkipped = 0x12,
        DirectoryRetrievalFailed = 0x13
    }
}
