/*
 * Plain enumerations for a level, a run state, and file options; the mode, access and share values
 * equal System.IO's FileMode, FileAccess and FileShare numbers.
 */
namespace AlsaVia
{
	internal enum Level
	{
		Low = 0,
		Medium = 1,
		High = 2
	}

	internal enum RunState
	{
		Idle = 0,
		Running = 1,
		Paused = 2,
		Stopped = 3
	}

	internal enum StorageFileMode : int
	{
		CreateNew = 1,
		Create = 2,
		Open = 3,
		OpenOrCreate = 4,
		Truncate = 5,
		Append = 6
	}

	internal enum StorageFileAccess
	{
		Read = 1,
		Write = 2,
		ReadWrite = 3
	}

	internal enum StorageFileShare
	{
		None = 0,
		Read = 1,
		Write = 2,
		ReadWrite = 3
	}
}
