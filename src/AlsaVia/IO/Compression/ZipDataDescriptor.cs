/*
 * Reads and writes the ZIP data descriptor, the record after an entry's compressed data that holds
 * its CRC and sizes. The reading constructor skips over the data and parses the record. Write
 * always emits the leading signature.
 */
using System.IO;
using AlsaVia.IO.Compression;

namespace AlsaVia.IO.Compression
{
	internal class ZipDataDescriptor
	{
		/// <summary>
		/// When reading, this signature is optional; the reading constructor accepts the record
		/// with or without it.
		/// </summary>
		public const uint Signature = 0x08074B50;

		public readonly int Length;
		public readonly bool IsZip64;
		public readonly uint Crc;
		public readonly long CompressedSize;
		public readonly long UncompressedSize;

		/// <summary>
		/// Leaves Length at 0, which ZipLocalHeader treats as "no descriptor present".
		/// </summary>
		public ZipDataDescriptor()
		{
		}

		public ZipDataDescriptor(bool isZip64, uint crc, long compressedSize, long uncompressedSize)
		{
			IsZip64 = isZip64;
			Crc = crc;
			CompressedSize = compressedSize;
			UncompressedSize = uncompressedSize;
			// Counts the signature Write always emits: 4+4+8+8 = 24 for Zip64, 4+4+4+4 = 16
			// otherwise.
			Length = (isZip64 ? 24 : 16);
		}

		public ZipDataDescriptor(ArchiveStream stream, bool isZip64, long compressedSize, long endPosition)
		{
			// Minimum record without signature: CRC plus two sizes, 4+8+8 = 20 or 4+4+4 = 12.
			Length = isZip64 ? 20 : 12;
			if ((stream.Position + compressedSize + Length) > endPosition)
				throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Cannot read data descriptor. Compressed size refers beyond the valid position range.", ArchiveProblemType.CorruptedArchive));
			stream.Seek(compressedSize, SeekOrigin.Current);
			Crc = stream.ReadUInt32();
			// If the first word equals the signature and a full record still fits, it is taken as
			// the signature and the real CRC follows.
			if ((Crc == Signature) && ((stream.Position + Length) <= endPosition))
			{
				Crc = stream.ReadUInt32();
				Length += 4;
			}
			if (isZip64)
			{
				CompressedSize = stream.ReadInt64();
				UncompressedSize = stream.ReadInt64();
			}
			else
			{
				CompressedSize = stream.ReadUInt32();
				UncompressedSize = stream.ReadUInt32();
			}
		}

		public void Write(ArchiveStream stream)
		{
			stream.WriteUInt32(Signature);
			stream.WriteUInt32(Crc);
			if (IsZip64)
			{
				stream.WriteInt64(CompressedSize);
				stream.WriteInt64(UncompressedSize);
			}
			else
			{
				stream.WriteUInt32((uint)CompressedSize);
				stream.WriteUInt32((uint)UncompressedSize);
			}
		}
	}
}
