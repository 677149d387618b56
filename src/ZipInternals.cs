/*
 * Holds the internal ZIP vocabulary: header bit flags and version numbers, item and operation
 * states, and an interface exposing an entry header's sizes, checksum, flags and name encoding.
 */
using System;
using System.Text;

[Flags]
internal enum ZipGeneralPurposeFlags: ushort
{
	Encrypted = 1,
	CompressionOption1 = 2,
	CompressionOption2 = 4,
	DataDescriptor = 8,
	EnhancedDeflate = 16,
	PatchedData = 32,
	StrongEncryption = 64,
	/// <summary>
	/// Bit 11 marks entry names and comments as UTF-8.
	/// </summary>
	Utf8Encoding = 2048,
	CentralDirectoryEncrypted = 8192,
}

internal enum ZipVersion: ushort
{
	Default = 10,
	VolumeLabel = 11,
	Directory = 20,
	/// <summary>
	/// Deflate shares value 20 with Directory, and Zip64Extended shares 45 with Zip64, so each pair
	/// compares equal and ToString may print either name.
	/// </summary>
	Deflate = 20,
	EnhancedDeflate = 21,
	DclImplode = 25,
	PatchData = 27,
	Zip64 = 45,
	CentralDirectoryEncryption = 62,
	Zip64Extended = 45,
}

internal enum ZipItemState
{
	Unchanged = 0,
	Modified = 1,
	New = 2,
}

internal enum OperationState
{
	Idle = 0,
	Running = 1,
	Finished = 2,
}

[Flags]
internal enum StreamCapabilities
{
	Read = 1,
	Write = 2,
	Seek = 4,
	Append = 8,
}

internal enum LinkKind
{
	Symbolic = 1,
	Hard = 2,
	Junction = 3,
}

internal enum ZipRecordField
{
	Signature = 1,
	VersionMadeBy = 2,
	VersionNeeded = 3,
	Flags = 4,
	CompressionMethod = 5,
	LastModifiedTime = 6,
	LastModifiedDate = 7,
	Crc32 = 8,
	CompressedSize = 9,
	UncompressedSize = 10,
	FileNameLength = 11,
	ExtraFieldLength = 12,
	CommentLength = 13,
	DiskNumberStart = 14,
	InternalAttributes = 15,
	ExternalAttributes = 16,
	LocalHeaderOffset = 17,
	FileName = 18,
	ExtraField = 19,
	Comment = 20,
}

internal enum ExtendedOperationState
{
	Idle = 0,
	Running = 1,
	Finished = 2,
	Failed = 3,
}

internal enum HostSystem
{
	MsDos = 0,
	Amiga = 1,
	Unix = 3,
	VmCms = 4,
	AtariSt = 5,
	Os2Hpfs = 6,
	AlternateMvs = 15,
}

internal interface IZipEntryHeader
{
	bool IsZip64
	{
		get;
	}

	uint CompressedSize
	{
		get;
	}

	uint UncompressedSize
	{
		get;
	}

	uint Crc32
	{
		get;
	}

	/// <summary>
	/// Typed ushort, the underlying type of ZipGeneralPurposeFlags, so it casts straight to that
	/// enum.
	/// </summary>
	ushort Flags
	{
		get;
	}

	Encoding Encoding
	{
		get;
	}
}
