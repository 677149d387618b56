namespace AlsaVia.Net
{
	/// <summary>
	/// The problem behind a failed multi-file operation (FtpException.ProblemType); the values are
	/// those of FileTransferIssueType, which the exception carries.
	/// </summary>
	public enum FtpMultiFileTransferProblemType
	{
		None = -1,
		FileExists = 0,
		FileProcessingProblem = 1,
		LinkFound = 2,
		ItemNotSupported = 3,
		TransferAborted = 4
	}
}
