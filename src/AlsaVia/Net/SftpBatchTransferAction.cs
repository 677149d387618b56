namespace AlsaVia.Net
{
    /// <summary>
    /// Specifies the action to take when a transfer problem is detected.
    /// </summary>
	[System.Flags]
	public enum SftpBatchTransferAction : int
	{
        /// <summary>
        /// Skips the operation.
        /// </summary>
        Skip = 0x00000001,
        
        /// <summary>
        /// Forces an overwrite of the existing file.
        /// </summary>
        Overwrite = 0x00000004,
        
        /// <summary>
        /// Forces an overwrite of the existing file if its timestamp is older than the timestamp of the source file.
        /// </summary>
        OverwriteIfOlder = 0x00000008,
        
        /// <summary>
        /// Forces an overwrite of the existing file if its size is different from the size of the source file.
        /// </summary>
        OverwriteIfDifferentSize = 0x00000010,
        
        /// <summary>
        /// Creates a new name for the target file or directory. The new name is specified in <see cref="SftpBatchTransferProblemDetectedEventArgs.NewName"/>.
        /// </summary>
        Rename = 0x00000020,
        
        /// <summary>
        /// Retries the failed operation.
        /// </summary>
        Retry = 0x00000040,
		
		/// <summary>
		/// Forces to follow a symbolic link instead of copying the link itself.
		/// </summary>
		FollowLink = 0x00000080,
        
        /// <summary>
        /// Resumes the transfer.
        /// </summary>
        Resume = 0x00000200,
		
        /// <summary>
        /// Specifies that transfer should be aborted by throwing an appropriate exception.
        /// </summary>
		ThrowException = 0x00008000
	}
}
