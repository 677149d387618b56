/*
 * Option bits for Process calls; Trailer (3) and Raw (5) both include the Header bit 1, so a
 * HasFlag(Header) test is true for either.
 */
using System;
namespace AlsaVia.Compression
{
	[Flags]
	internal enum DeflateOptions
	{
		None,
		Header = 1,
		Trailer = 3,
		Raw = 5
	}
}
