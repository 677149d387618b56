/*
 * Defines the options and status codes for archive operations. They cover how an archive is opened
 * and saved, what to do with existing files, links, passwords and unsupported features, and which
 * item kinds to select. They also give the steps and problem codes reported while an operation
 * runs. Three of them carry the Flags attribute, so callers can combine choices with bitwise OR.
 */
using System;

namespace AlsaVia.IO.Compression
{
	public enum ArchiveAccessMode
	{
		Auto = 0,
		Read = 1,
		ReadWrite = 2,
	}

	public enum ArchiveActionOnExistingFile
	{
		ThrowException = 0,
		SkipAll = 1,
		OverwriteAll = 2,
		OverwriteOlder = 3,
		OverwriteDifferentSize = 4,
	}

	/// <summary>
	/// Each value is a single bit equal to its counterpart in ArchiveItemTypes, so a cast lets an
	/// item's type be tested against a mask: Link is 8, and 15 &amp; 8 is nonzero, so All matches
	/// it.
	/// </summary>
	public enum ArchiveItemType
	{
		File = 1,
		Directory = 2,
		Unknown = 4,
		Link = 8,
	}

	[Flags]
	public enum ArchiveItemTypes
	{
		Files = 1,
		Directories = 2,
		Links = 8,
		Unknown = 4,
		/// <summary>
		/// All is 1 | 2 | 4 | 8, with every item bit set.
		/// </summary>
		All = 15,
	}

	public enum ArchiveLinkMode
	{
		FollowLinks = 0,
		SkipLinks = 1,
		ThrowExceptionOnLinks = 2,
	}

	public enum ArchiveOpenMode
	{
		OpenOrCreate = 0,
		CreateNew = 1,
		Create = 2,
		Open = 3,
		Truncate = 5,
	}

	public enum ArchiveOperation
	{
		None = 0,
		Add = 1,
		Extract = 2,
		Delete = 3,
		Save = 4,
		Close = 5,
		GetItems = 6,
	}

	public enum ArchiveOperationStep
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
		DirectoryRetrievalFailed = 19,
	}

	[Flags]
	public enum ArchivePasswordActions
	{
		UsePassword = 1,
		SkipFile = 2,
		Cancel = 4,
	}

	public enum ArchivePasswordReason
	{
		PasswordRequired = 0,
		IncorrectPasswordOrCorruptedData = 1,
	}

	/// <summary>
	/// Every member is a distinct bit, so several answers can be offered together, such as Skip |
	/// Rename | Cancel = 1 + 32 + 256 = 289.
	/// </summary>
	[Flags]
	public enum ArchiveProblemActions
	{
		Skip = 1,
		Overwrite = 4,
		OverwriteIfOlder = 8,
		OverwriteIfDifferentSize = 16,
		OverwriteIfDifferentChecksum = 1024,
		Rename = 32,
		Retry = 64,
		FollowLink = 128,
		Cancel = 256,
		ThrowException = 32768,
	}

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
		/// Codes from 100 up form a range apart from the per-item codes 1 through 17, and
		/// InternalError stands alone at 999.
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
		InternalError = 999,
	}

	public enum ArchiveSaveAction
	{
		Auto = 0,
		None = 1,
		Shrink = 2,
	}

	public enum ArchiveSaveMode
	{
		Immediate = 0,
		Delayed = 1,
	}

	public enum ArchiveStreamCloseMode
	{
		Close = 0,
		LeaveOpen = 1,
	}

	public enum ArchiveTraversalMode
	{
		Recursive = 0,
		NonRecursive = 1,
		DeepMatch = 8,
	}

	public enum ArchiveUnsupportedFeatureExtractMode
	{
		ThrowException = 0,
		SkipAll = 1,
	}

	public enum CompressionMethod
	{
		NoCompression = 0,
		/// <summary>
		/// Deflate 8 and EnhancedDeflate 9 are the method numbers the ZIP format records for these
		/// algorithms.
		/// </summary>
		Deflate = 8,
		EnhancedDeflate = 9,
	}

	public enum EncryptionAlgorithm
	{
		None = 0,
		Unknown = 1,
		Aes128 = 2,
		Aes192 = 3,
		Aes256 = 4,
		Zip20 = 5,
	}

	public enum Zip64Mode
	{
		Auto = 0,
		Never = 1,
		Always = 2,
	}
}
