namespace AlsaVia.Net
{
    /// <summary>
    /// Specifies the type of the operation being executed.
    /// </summary>
	public enum ScpBatchTransferOperation : int
	{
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
        /// Specifies that processing of the specified directory has started.
        /// </summary>
        DirectoryProcessingStarted = 9,

        /// <summary>
        /// Specifies that the directory has been created on the target file system.
        /// </summary>
        DirectoryCreated = 10
	}
}
