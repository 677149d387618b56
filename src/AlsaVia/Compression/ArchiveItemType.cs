/*
 * Item kinds. Each ArchiveItemType value matches its ArchiveItemTypes flag, and All = 15 covers
 * all four.
 */
using System;
using System.IO;

namespace AlsaVia.Compression
{
	public enum ArchiveItemType
	{
		File = 1,
		Directory = 2,
		Unknown = 4,
		Link = 8
	}

	[Flags]
	public enum ArchiveItemTypes
	{
		Files = 1,
		Directories = 2,
		Links = 8,
		Unknown = 4,
		All = 15
	}
}
