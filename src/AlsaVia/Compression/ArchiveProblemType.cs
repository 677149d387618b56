/*
 * Problem codes grouped by range: 1 to 17 for conditions met on single items, links and
 * directories, 100 to 109 for archive-level failures, and 999 and 1000 standing alone.
 */
namespace AlsaVia.Compression
{
	public enum ArchiveProblemType
	{
		FileExists = 1,
		LinkDetected = 2,
		InfiniteLoopDetected = 3,
		CannotCreateDirectory = 4,
		CannotProcessFile = 5,
		CannotReadFromDirectory = 6,
		CannotFindFile = 7,
		FileNameIsInvalid = 8,
		DirectoryNameIsInvalid = 9,
		CannotFindDirectory = 10,
		CannotFindLink = 11,
		CannotResolveLink = 12,
		NotFileOrDirectory = 13,
		OperationCanceled = 14,
		UnsupportedFeature = 15,
		CannotDeleteFile = 16,
		CannotDeleteDirectory = 17,

		/// <summary>
		/// From here the codes jump to 100, and no member uses the numbers 18 to 99.
		/// </summary>
		OperationFailure = 100,
		AnotherOperationPending = 101,
		CorruptedArchive = 102,
		CrcCheckFailed = 103,
		ItemNotFound = 104,
		InvalidPath = 105,
		CannotDeleteNotEmptyDirectory = 106,
		CannotOpenArchiveForWriting = 107,
		IncorrectPasswordOrCorruptedData = 108,
		PasswordInconsistence = 109,

		InternalError = 999,
		DemoExpired = 1000
	}
}
