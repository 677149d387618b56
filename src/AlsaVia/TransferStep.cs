namespace AlsaVia
{
	/// <summary>
	/// The steps of a multi-file run that FileSystemHelpers turns into the framework's traversing,
	/// delete and transfer states. Written from its callers; it stands nowhere in the parts.
	/// </summary>
	internal enum TransferStep
	{
		StartRecursing,
		RecurseBackward,
		Success,
		Failure,
		Cancel,
		StartFile,
		StartDirectoryBackward,
		Retry,
		DirectoryNotEmpty,
		Skip,
		TransferData,
		CompleteFile
	}
}
