/*
 * Progress steps numbered 1 to 19, grouped as hierarchy retrieval, file handling, directory
 * creation, data blocks, deletions and directory retrieval.
 */
namespace AlsaVia.Compression
{
	public enum ArchiveOperationStep
	{
		HierarchyRetrieving = 1,
		HierarchyRetrieved = 2,
		HierarchyRetrievalFailed = 3,
		FileChecking = 4,
		FileProcessing = 5,
		FileProcessed = 6,
		FileSkipped = 7,
		FileProcessingFailed = 8,
		DirectoryChecking = 9,
		DirectoryCreated = 10,
		DirectorySkipped = 11,
		DirectoryCreationFailed = 12,
		FileDataBlockProcessed = 13,
		FileDeleted = 14,
		DirectoryDeleted = 15,

		/// <summary>
		/// The directory retrieval steps continue the numbering at 16.
		/// </summary>
		DirectoryRetrievalStarted = 16,
		DirectoryRetrieved = 17,
		DirectoryRetrievalSkipped = 18,
		DirectoryRetrievalFailed = 19
	}
}
