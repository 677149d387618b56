/*
 * Stages a batch transfer reports as it runs: hierarchy retrieval, per-file and per-directory
 * processing, deletions and directory retrieval. Every value is set explicitly, so the numbers
 * stay fixed.
 */
namespace AlsaVia.Net
{
    public enum FtpBatchTransferOperation
    {
        HierarchyRetrievalStarted = 1,
        HierarchyRetrieved = 2,
        HierarchyRetrievalFailed = 3,
        FileProcessingStarted = 4,
        FileTransferStarting = 5,
        FileTransferred = 6,
        FileSkipped = 7,
        FileProcessingFailed = 8,
        DirectoryProcessingStarted = 9,
        DirectoryCreated = 10,
        DirectorySkipped = 11,
        DirectoryProcessingFailed = 12,
        FileDeleted = 14,
        DirectoryDeleted = 15,
        /// <summary>
        /// Directory retrieval stages run from 0x10 (16) through 0x13 (19), after the deletion
        /// events at 14 and 15.
        /// </summary>
        DirectoryRetrievalStarted = 0x10,
        DirectoryRetrieved = 0x11,
        DirectoryRetrievalSkipped = 0x12,
        DirectoryRetrievalFailed = 0x13
    }
}
