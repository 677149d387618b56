/*
 * A read-only view of entry header fields. The offset and sizes are 32-bit uint, which caps each
 * at 4,294,967,295.
 */
using System.Text;

namespace AlsaVia.Compression
{
	internal interface IZipHeaderFields
	{
		bool IsCentralHeader
		{
			get;
		}

		uint LocalHeaderOffset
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

		ushort DiskStart
		{
			get;
		}

		Encoding NameEncoding
		{
			get;
		}
	}
}
