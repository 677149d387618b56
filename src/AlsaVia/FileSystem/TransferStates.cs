namespace AlsaVia.FileSystem
{
	/// <summary>The steps FileTransferProgressEventArgs reports for one file.</summary>
	public enum FileTransferProgressState
	{
		InitializingTransfer,
		TransferringData,
		Retrying,
		TransferComplete,
		Skipping
	}

	/// <summary>The steps DirectoryTraversingEventArgs reports.</summary>
	public enum DirectoryScanningState
	{
		/// <summary>Listing of a directory starts.</summary>
		StartRecursing,

		/// <summary>The directory has been listed and its items looked at.</summary>
		RecurseBackward,

		Success,

		Failure,

		Cancel
	}

	/// <summary>The steps DeleteProgressChangedEventArgs reports.</summary>
	public enum DeleteProgressState
	{
		StartFile,
		StartDirectoryBackward,
		Retrying,
		DirectoryNotEmpty,
		SkipDirectory,
		Success
	}
}
