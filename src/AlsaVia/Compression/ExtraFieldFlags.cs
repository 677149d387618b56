/*
 * Extra-field flags on four separate bits, combinable with bitwise OR.
 */
using System;

namespace AlsaVia.Compression
{
	[Flags]
	internal enum ExtraFieldFlags
	{
		Encrypted = 1,
		Streamed = 2,
		Strong = 4,
		Masked = 8
	}
}
