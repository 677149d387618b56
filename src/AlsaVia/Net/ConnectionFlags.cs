/*
 * Flag bits that combine freely, and All (0xF) sets all four named bits.
 */
namespace AlsaVia.Net;

using System;

[Flags]
internal enum ConnectionFlags
{
	None = 0x0,
	Encrypted = 0x1,
	Compressed = 0x2,
	Authenticated = 0x4,
	Signed = 0x8,
	All = 0xF
}
