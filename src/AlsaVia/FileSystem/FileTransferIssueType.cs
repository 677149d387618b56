namespace AlsaVia.FileSystem
{
	/// <summary>
	/// The kind of problem a multi-file operation reports.
	/// </summary>
	public enum FileTransferIssueType
	{
		/// <summary>The destination file exists.</summary>
		FileExists = 0,

		/// <summary>An item could not be read, written, listed or deleted.</summary>
		FileProcessingProblem = 1,

		/// <summary>A symbolic link was met where links are not wanted.</summary>
		LinkFound = 2,

		/// <summary>An item is of a kind the operation cannot handle.</summary>
		ItemNotSupported = 3,

		/// <summary>The transfer of an item was aborted.</summary>
		TransferAborted = 4
	}
}
