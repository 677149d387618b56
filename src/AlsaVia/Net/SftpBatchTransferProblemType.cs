namespace AlsaVia.Net
{
    /// <summary>
    /// Specifies the transfer problem that has been detected.
    /// </summary>
    public enum SftpBatchTransferProblemType : int
	{
		/// <summary>
        /// Specifies that a file exists on the target file system.
		/// </summary>
		FileExists = 1,
		
        /// <summary>
        /// Specifies that a link has been detected at the source.
        /// </summary>
		LinkDetected = 2,
		
        /// <summary>
        /// Specifies that an infinite loop has been detected during the hierarchy retrieval.
        /// </summary>
        InfiniteLoopDetected = 3,

		/// <summary>
        /// Specifies that a directory could not be created.
		/// </summary>
        CannotCreateDirectory = 4,
		
		/// <summary>
        /// Specifies that a file could not be transferred.
		/// </summary>
        CannotTransferFile = 5,
		
		/// <summary>
        /// Specifies that a source directory could not be read.
		/// </summary>
        CannotReadFromDirectory = 6,
		
		/// <summary>
        /// Specifies that a source file could not be found.
		/// </summary>
        CannotFindFile = 7,
		
		/// <summary>
        /// Specifies that a file name is invalid on the target file system.
		/// </summary>
        FileNameIsInvalidOnTargetFileSystem = 8,
		
		/// <summary>
        /// Specifies that a directory name is invalid on the target file system.
		/// </summary>
        DirectoryNameIsInvalidOnTargetFileSystem = 9,
		
		/// <summary>
        /// Specifies that a source directory could not be found.
		/// </summary>
        CannotFindDirectory = 10,
		
		/// <summary>
        /// Specifies that a source link could not be found.
		/// </summary>
        CannotFindLink = 11,
		
		/// <summary>
		/// Specifies that a source link could not be resolved.
		/// </summary>
        CannotResolveLink = 12,
		
		/// <summary>
        /// Specifies that a source is neither a file nor a directory.
		/// </summary>
        NotFileOrDirectory = 13,
		
		/// <summary>
		/// Specifies that the operation has been cancelled.
		/// </summary>
        OperationCanceled = 14,
		
		/// <summary>
		/// Specifies that a file could not be deleted on the target file system.
		/// </summary>
        CannotDeleteFile = 16,
		
		/// <summary>
		/// Specifies that a directory could not be deleted on the target file system.
		/// </summary>
        CannotDeleteDirectory = 17
	}
}
