using System;

namespace AlsaVia.FileSystem
{
	/// <summary>
	/// Which times of a transferred file are set on its copy.
	/// </summary>
	[Flags]
	public enum FileItemDateTimeType
	{
		None = 0,

		CreationTime = 1,

		LastWriteTime = 2,

		LastAccessTime = 4,

		All = 7
	}
}
