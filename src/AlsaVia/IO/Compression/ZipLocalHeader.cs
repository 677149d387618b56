/*
 * Models the local file header of one ZIP entry, driven by its paired central directory header. An
 * entry is filled either by Read, which parses and cross-checks it against the central header, or
 * by Create, which copies the central header's fields. Then SetPath, Refresh, the time setters or
 * SetEncryption may edit it, and UpdateSizes copies in the final CRC and sizes. Write or WriteAt
 * serialize the header, and WriteDataDescriptor writes the trailing descriptor. Offset,
 * OriginalOffset and headerLength track whether the header has moved or changed size since it was
 * read.
 */
using System;
using System.IO;
using System.Text;
using AlsaVia.IO.Compression;

namespace AlsaVia.IO.Compression
{
	internal class ZipLocalHeader : IZipHeader
	{
		#region Constants

		public const uint Signature = 0x04034B50;
		/// <summary>
		/// 4 signature + 2 version + 2 flags + 2 method + 4 time + 4 CRC + 4 + 4 sizes + 2 + 2
		/// lengths = 30 bytes before the path.
		/// </summary>
		public const uint FixedLength = 30;

		#endregion

		#region Fields

		private ZipVersion versionNeeded;
		private ZipFlags flags;
		private CompressionMethod compressionMethod;
		private uint dosDateTime;
		private uint crc;
		private long compressedSize;
		private long uncompressedSize;
		private ushort pathLength;
		private ushort extraFieldLength;
		private string path;
		private byte[] pathBytes;
		private ZipExtraFieldList extraFields;
		private ZipDataDescriptor dataDescriptor;
		private ZipCentralHeader centralHeader;
		private long offset;
		private uint headerLength;
		private bool isModified;

		#endregion

		/// <summary>
		/// Bytes after the header: compressed data plus the descriptor, whose Length is 0 when
		/// absent.
		/// </summary>
		public long DataLength { get { return compressedSize + dataDescriptor.Length; } }
		public long Offset { get { return offset; } }
		public uint HeaderLength { get { return headerLength; } }

		public long TotalLength { get { return headerLength + compressedSize + dataDescriptor.Length; } }
		/// <summary>
		/// Header size implied by the current field lengths, e.g. an 8-byte path and 20-byte extra
		/// field give 30+8+20 = 58.
		/// </summary>
		public uint RequiredHeaderLength { get { return FixedLength + pathLength + extraFieldLength; } }
		public long RequiredTotalLength { get { return RequiredHeaderLength + compressedSize + dataDescriptor.Length; } }
		/// <summary>
		/// Absolute position the header had when this object was constructed; IsRelocated compares
		/// against it.
		/// </summary>
		public long OriginalOffset;
		public long DataOffset { get { return offset + headerLength; } }
		public long DataDescriptorOffset { get { return offset + headerLength + compressedSize; } }
		public long EndOffset { get { return offset + headerLength + compressedSize + dataDescriptor.Length; } }
		public long OriginalDataOffset { get { return OriginalOffset + RequiredHeaderLength; } }
		public long TargetDataOffset { get { return OriginalOffset + RequiredHeaderLength; } }
		public long OriginalEndOffset { get { return OriginalOffset + RequiredHeaderLength + compressedSize + dataDescriptor.Length; } }

		/// <summary>
		/// True when the header moved from its original position or its stored size no longer
		/// matches what the current path and extra fields need.
		/// </summary>
		public bool IsRelocated { get { return (offset != OriginalOffset) || (headerLength != RequiredHeaderLength); } }
		public bool IsModified { get { return isModified; } }

		#region Item properties

		private bool HasZip64 { get { return (extraFields != null) && (extraFields.Zip64 != null); } }

		/// <summary>
		/// With a Zip64 field carrying the size, the 32-bit slot holds uint.MaxValue as a marker,
		/// e.g. 5,000,000,000 bytes is stored as 0xFFFFFFFF. Otherwise the value is cast to its low
		/// 32 bits.
		/// </summary>
		private uint /* 32 or 64 */ StoredCompressedSize { get { return (!HasZip64 || (extraFields.Zip64.CompressedSize == null) ? (uint)compressedSize : uint.MaxValue); } }
		private uint /* 32 or 64 */ StoredUncompressedSize { get { return (!HasZip64 || (extraFields.Zip64.UncompressedSize == null) ? (uint)uncompressedSize : uint.MaxValue); } }

		public ushort PathLength { get { return pathLength; } }
		public string Path { get { return path; } }

		public ZipFlags Flags { get { return flags; } }

		public Encoding Encoding { get { return centralHeader.Encoding; } }

		#endregion

		#region Change operations

		/// <summary>
		/// When the central header preserves layout, a path with a different byte length is ignored
		/// so the header keeps its size. Otherwise the cached bytes are dropped for re-encoding.
		/// </summary>
		public void SetPath(string path, ushort pathLength)
		{
			if (centralHeader.PreserveLayout && (pathLength != this.pathLength))
			{
				return;
			}
			this.path = path;
			pathBytes = null;
			this.pathLength = pathLength;
			isModified = true;
		}
		/// <summary>
		/// Re-syncs the path from the central header when their lengths differ. For a relocated
		/// header, it drops the data descriptor unless Zip20 encryption is used, and removes any
		/// placeholder extra field, shrinking extraFieldLength. Requires Read or Create to have
		/// run, since extraFields is dereferenced.
		/// </summary>
		public bool Refresh()
		{
			if (pathLength != centralHeader.PathLength)
			{
				path = centralHeader.Path;
				pathBytes = null;
				pathLength = centralHeader.PathLength;
				isModified = true;
			}
			if (IsRelocated)
			{
				if (((flags & ZipFlags.DataDescriptor) != 0) && (centralHeader.Encryption != EncryptionAlgorithm.Zip20))
				{
					// The bit is known to be set here, so XOR clears it.
					flags ^= ZipFlags.DataDescriptor;
					dataDescriptor = new ZipDataDescriptor();
					isModified = true;
				}
				if (extraFields.Placeholder != null)
				{
					extraFieldLength -= extraFields.Placeholder.Length;
					extraFields.RemovePlaceholder();
					isModified = true;
				}
			}
			return isModified;
		}

		/// <summary>
		/// Encodes lazily with the central header's encoding; every path change nulls the cache so
		/// the next write re-encodes.
		/// </summary>
		private byte[] PathBytes
		{
			get
			{
				if (pathBytes == null)
				{
					pathBytes = centralHeader.Encoding.GetBytes(path);
				}
				return pathBytes;
			}
		}

		/// <summary>
		/// dosDateTime is always updated; the extended timestamp is changed only if it already
		/// carries a last write time, and no field is added.
		/// </summary>
		public void SetLastWriteTime(DateTime lastWriteTime, uint dosDateTime)
		{
			if ((extraFields.Timestamp != null) && (extraFields.Timestamp.HasLastWriteTime))
			{
				extraFields.Timestamp.LastWriteTime = lastWriteTime;
			}
			this.dosDateTime = dosDateTime;
			isModified = true;
		}
		/// <summary>
		/// Only changes an existing access time in the timestamp field; otherwise nothing is marked
		/// modified.
		/// </summary>
		public void SetLastAccessTime(DateTime? lastAccessTime)
		{
			if ((extraFields.Timestamp != null) && (extraFields.Timestamp.HasLastAccessTime))
			{
				extraFields.Timestamp.LastAccessTime = lastAccessTime;
				isModified = true;
			}
		}
		public void SetCreationTime(DateTime? creationTime)
		{
			if ((extraFields.Timestamp != null) && (extraFields.Timestamp.HasCreationTime))
			{
				extraFields.Timestamp.CreationTime = creationTime;
				isModified = true;
			}
		}

		public ZipLocalHeader(ZipCentralHeader centralHeader)
		{
			this.centralHeader = centralHeader;
			// Absolute position = archive start from the end record plus the relative offset, e.g.
			// 100 + 2000 = 2100.
			offset = OriginalOffset = centralHeader.Archive.EndRecord.ArchiveOffset + centralHeader.LocalHeaderOffset;
		}

		/// <summary>
		/// Saves the stream position and restores it in finally, even on a throw, so callers
		/// walking the central directory keep their place. Each variable-length part is
		/// bounds-checked against endPosition before it is read.
		/// </summary>
		public void Read(long endPosition)
		{
			ArchiveStream s = centralHeader.Archive.Stream;
			long P = s.Position;
			try
			{
				s.Seek(offset, SeekOrigin.Begin);
				if ((s.Position + FixedLength) > endPosition)
					throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Local file header refers beyond the valid position range.", ArchiveProblemType.CorruptedArchive));
				if (Signature != s.ReadUInt32())
					throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Offset to a local file header refers to an invalid position.", ArchiveProblemType.CorruptedArchive));
				versionNeeded = (ZipVersion)s.ReadUInt16();
				flags = (ZipFlags)s.ReadUInt16();
				compressionMethod = (CompressionMethod)s.ReadUInt16();
				dosDateTime = s.ReadUInt32();
				crc = s.ReadUInt32();
				// 32-bit sizes here may be replaced below by Zip64 or descriptor values.
				compressedSize = s.ReadUInt32();
				uncompressedSize = s.ReadUInt32();
				pathLength = s.ReadUInt16();
				extraFieldLength = s.ReadUInt16();
				if ((s.Position + pathLength) > endPosition)
					throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("File name length refers beyond the local file header.", ArchiveProblemType.CorruptedArchive));
				path = s.ReadString(out pathBytes, pathLength, centralHeader.Encoding);
				if ((s.Position + extraFieldLength) > endPosition)
					throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Extra field length refers beyond the local file header.", ArchiveProblemType.CorruptedArchive));
				extraFields = new ZipExtraFieldList(this, s, extraFieldLength);
				if ((flags & ZipFlags.DataDescriptor) > 0)
				{
					// Local sizes may be zero when a descriptor is used, so the central header's
					// compressed size is used to skip to it. A Zip64 local field selects 64-bit
					// descriptor sizes.
					dataDescriptor = new ZipDataDescriptor(s, extraFields.Zip64 != null, centralHeader.CompressedSize, endPosition);
					crc = dataDescriptor.Crc;
					compressedSize = dataDescriptor.CompressedSize;
					uncompressedSize = dataDescriptor.UncompressedSize;
				}
				else
				{
					dataDescriptor = new ZipDataDescriptor();
					if (extraFields.Zip64 != null)
					{
						if (extraFields.Zip64.CompressedSize != null)
							compressedSize = (long)extraFields.Zip64.CompressedSize;
						if (extraFields.Zip64.UncompressedSize != null)
							uncompressedSize = (long)extraFields.Zip64.UncompressedSize;
					}
				}
				// Both CRC and compressed size must agree with the central header, or the entry is
				// rejected as corrupt.
				if (crc != centralHeader.Crc)
					throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("CRC32 differs between the local and central headers.", ArchiveProblemType.CorruptedArchive));
				if (compressedSize != centralHeader.CompressedSize)
					throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Compressed length differs between local and central headers.", ArchiveProblemType.CorruptedArchive));
				// Set only after every check passes; Create uses a non-zero headerLength to detect
				// an already filled header.
				headerLength = RequiredHeaderLength;
			}
			finally
			{
				s.Seek(P, SeekOrigin.Begin);
			}
		}

		/// <summary>
		/// Copies identity fields from the central header; CRC and sizes are left for UpdateSizes
		/// once data has been written.
		/// </summary>
		public void Create(bool reserveZip64)
		{
			if (headerLength != 0)
				throw new ZipException("Cannot perform operation. Header is already filled.", ArchiveProblemType.InternalError);
			versionNeeded = centralHeader.VersionNeeded;
			flags = centralHeader.Flags;
			compressionMethod = centralHeader.CompressionMethod;
			dosDateTime = centralHeader.DosDateTime;
			path = centralHeader.Path;
			pathLength = centralHeader.PathLength;
			extraFields = centralHeader.ExtraFields.CreateLocalFields(this, reserveZip64);
			extraFieldLength = extraFields.Length;
			dataDescriptor = new ZipDataDescriptor();
			headerLength = RequiredHeaderLength;
			isModified = true;
		}
		/// <summary>
		/// Call after the entry's data is written. When no Zip64 field exists but a size reaches
		/// 0xFFFFFFFF, a 20-byte placeholder reserved by Create is swapped for a Zip64 field. The
		/// length check then ensures the header did not grow, since it may already precede the
		/// data.
		/// </summary>
		public void UpdateSizes()
		{
			crc = centralHeader.Crc;
			compressedSize = centralHeader.CompressedSize;
			uncompressedSize = centralHeader.UncompressedSize;
			if (extraFields.Zip64 != null)
			{
				extraFields.Zip64.CompressedSize = centralHeader.CompressedSize;
				extraFields.Zip64.UncompressedSize = centralHeader.UncompressedSize;
			}
			else if ((centralHeader.CompressedSize >= 0xFFFFFFFF) || (centralHeader.UncompressedSize >= 0xFFFFFFFF))
			{
				if ((extraFields.Placeholder == null) || (extraFields.Placeholder.Length != 20))
					throw new ZipException("Cannot perform operation. Item should be in Zip64 format.", ArchiveProblemType.InternalError);
				extraFields.RemovePlaceholder();
				extraFields.AddZip64();
				extraFields.Zip64.CompressedSize = centralHeader.CompressedSize;
				extraFields.Zip64.UncompressedSize = centralHeader.UncompressedSize;
				versionNeeded = centralHeader.VersionNeeded;
				if (extraFieldLength != extraFields.Length)
					throw new ZipException("Cannot perform operation. Unexpected extra field length.", ArchiveProblemType.InternalError);
			}
			// Rebuilds the descriptor with the final values, choosing the 64-bit layout when a
			// Zip64 field is present.
			if ((flags & ZipFlags.DataDescriptor) != 0)
			{
				dataDescriptor = new ZipDataDescriptor(extraFields.Zip64 != null, crc, compressedSize, uncompressedSize);
			}
		}

		/// <summary>
		/// Length 0 means no descriptor; otherwise it is written right after the compressed data.
		/// </summary>
		public void WriteDataDescriptor()
		{
			if (dataDescriptor.Length <= 0)
				return;
			centralHeader.Archive.Stream.Seek(DataDescriptorOffset, SeekOrigin.Begin);
			dataDescriptor.Write(centralHeader.Archive.Stream);
		}
		/// <summary>
		/// Rewrites in place at the current offset, so the header size must be unchanged or it
		/// would overwrite the data that follows.
		/// </summary>
		public void Write()
		{
			if (headerLength != RequiredHeaderLength)
				throw new ZipException("Cannot perform operation. Header is corrupted.", ArchiveProblemType.InternalError);
			centralHeader.Archive.Stream.Seek(offset, SeekOrigin.Begin);
			WriteHeader();
		}
		/// <summary>
		/// Moves the header to a new position; the data must start right after it, e.g. offset 500
		/// with a 58-byte header needs dataOffset 558.
		/// </summary>
		public void WriteAt(long offset, long dataOffset)
		{
			if ((offset + RequiredHeaderLength) != dataOffset)
				throw new ZipException("Cannot perform operation. Header is corrupted.", ArchiveProblemType.InternalError);
			this.offset = offset;
			headerLength = RequiredHeaderLength;
			centralHeader.Archive.Stream.Seek(offset, SeekOrigin.Begin);
			WriteHeader();
		}
		private void WriteHeader()
		{
			// The encoded path can differ from pathLength, for example with multi-byte characters,
			// and would shift everything written after it.
			if (pathLength != PathBytes.Length)
				throw new ZipException("Cannot perform operation. Unexpected path length.", ArchiveProblemType.InternalError);
			if (extraFieldLength != extraFields.Length)
				throw new ZipException("Cannot perform operation. Unexpected extra field length.", ArchiveProblemType.InternalError);
			ArchiveStream s = centralHeader.Archive.Stream;
			s.WriteUInt32(Signature);
			s.WriteUInt16((ushort)versionNeeded);
			s.WriteUInt16((ushort)flags);
			s.WriteUInt16((ushort)compressionMethod);
			s.WriteUInt32(dosDateTime);
			// With a data descriptor, CRC and sizes are written as zero here; the real values
			// follow the data.
			if ((flags & ZipFlags.DataDescriptor) > 0)
			{
				s.WriteUInt32(0);
				s.WriteUInt32(0);
				s.WriteUInt32(0);
			}
			else
			{
				s.WriteUInt32(crc);
				s.WriteUInt32(StoredCompressedSize);
				s.WriteUInt32(StoredUncompressedSize);
			}
			s.WriteUInt16(pathLength);
			s.WriteUInt16(extraFieldLength);
			s.Write(PathBytes, 0, pathLength);
			if (extraFieldLength > 0)
			{
				extraFields.Write(s);
			}
			// The header on disk now matches the in-memory fields.
			isModified = false;
		}

		#endregion

		#region Object operations

		public override string ToString()
		{
			return Path;
		}

		#endregion

		/// <summary>
		/// Exposes the local header through the shared interface; sizes use the 32-bit stored form.
		/// Offset and disk number exist only in central headers, so those throw.
		/// </summary>
		bool IZipHeader.IsCentral { get { return false; } }
		uint IZipHeader.CompressedSize { get { return StoredCompressedSize; } }
		uint IZipHeader.UncompressedSize { get { return StoredUncompressedSize; } }
		uint IZipHeader.LocalHeaderOffset { get { throw new ZipException("Cannot perform operation. Local header offset is not present.", ArchiveProblemType.InternalError); } }
		ushort IZipHeader.DiskNumber { get { throw new ZipException("Cannot perform operation. Disk number is not present.", ArchiveProblemType.InternalError); } }

		/// <summary>
		/// Requires a header still consistent with its field lengths. Zip20 encryption forces a
		/// data descriptor. The merged encryption fields grow the extra field, and headerLength is
		/// re-synced so a later WriteAt accepts the new size.
		/// </summary>
		public void SetEncryption(ZipExtraFieldList encryptionFields)
		{
			if (headerLength != RequiredHeaderLength)
				throw new ZipException("Cannot perform operation. Header is corrupted.", ArchiveProblemType.InternalError);
			if (centralHeader.Encryption == EncryptionAlgorithm.Zip20)
			{
				flags |= ZipFlags.DataDescriptor;
			}
			flags |= ZipFlags.Encrypted;
			compressionMethod = centralHeader.CompressionMethod;
			extraFields.Merge(encryptionFields);
			extraFieldLength = extraFields.Length;
			headerLength = RequiredHeaderLength;
		}
	}
}
