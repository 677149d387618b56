namespace AlsaVia.Net
{
	/// <summary>
	/// Specifies the type of the operation being executed.
	/// </summary>
	public enum SftpBatchTransferOperation : int
	{
        /// <summary>
        /// Specifies that retrieval of the directory hierarchy of the specified directory has started.
        /// </summary>
        HierarchyRetrievalStarted = 1,

        /// <summary>
        /// Specifies that the directory hierarchy of the specified directory has been retrieved.
        /// </summary>
        HierarchyRetrieved = 2,

		/// <summary>
        /// Specifies that the directory hierarchy of the specified directory could not be retrieved.
		/// </summary>
        HierarchyRetrievalFailed = 3,

        /// <summary>
        /// Specifies that processing of the specified file has started.
        /// </summary>
        FileProcessingStarted = 4,
		
        /// <summary>
        /// Specifies that the specified file is being transferred.
        /// </summary>
        FileTransferStarting = 5,
		
        /// <summary>
        /// Specifies that the specified file has been transferred.
        /// </summary>
        FileTransferred = 6,
		
        /// <summary>
        /// Specifies that the transfer of the specified file has been skipped (for example, because the target file already exists).
        /// </summary>
        FileSkipped = 7,
		
		/// <summary>
        /// Specifies that transfering of the specified file has failed.
		/// </summary>
        FileProcessingFailed = 8,
      
        /// <summary>
        /// Specifies that processing of the specified directory has started.
        /// </summary>
        DirectoryProcessingStarted = 9,
		
        /// <summary>
        /// Specifies that the directory has been created on the target file system.
        /// </summary>
        DirectoryCreated = 10,
		
        /// <summary>
        /// Specifies that the directory has been skipped. This can happen if its subdirectories are skipped as well or if the target directory already exists.
        /// </summary>
        DirectorySkipped = 11,
		
		/// <summary>
        /// Specifies that processing of the specified directory has failed.
		/// </summary>
        DirectoryProcessingFailed = 12,

		/// <summary>
        /// Specifies that the specified file has been deleted.
        /// </summary>
		FileDeleted = 14,
		
		/// <summary>
        /// Specifies that the specified directory has been deleted.
		/// </summary>
        DirectoryDeleted = 15,
		
		/// <summary>
        /// Specifies that retrieval of the specified directory contents has started.
		/// </summary>
        DirectoryRetrievalStarted = 16,
		
		/// <summary>
        /// Specifies that the specified directory contents have been retrieved.
		/// </summary>
        DirectoryRetrieved = 17,
		
		/// <summary>
        /// Specifies that retrieval of teh specified directory contents has been skipped. This can be because of the recursion level setting.
		/// </summary>
        DirectoryRetrievalSkipped = 18,
		
		/// <summary>
        /// Specifies that retrieval of the specified directory contents has failed.
		/// </summary>
        DirectoryRetrievalFailed = 19
	}
}
