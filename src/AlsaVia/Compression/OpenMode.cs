/*
 * Read or Write open mode. Read is the zero default.
 */
using AlsaVia.Compression;

namespace AlsaVia.Compression
{
	public enum OpenMode
	{
		Read,
		Write
	}
}
