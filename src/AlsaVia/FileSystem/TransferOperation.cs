namespace AlsaVia.FileSystem
{
	/// <summary>
	/// The steps of a multi-file operation, reported as it runs. The values are those of
	/// ArchiveOperationStep, which a ZIP archive reports by casting.
	/// </summary>
	internal enum TransferOperation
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
		DirectoryRetrievalStarted = 16,
		DirectoryRetrieved = 17,
		DirectoryRetrievalSkipped = 18,
		DirectoryRetrievalFailed = 19
	}
}
