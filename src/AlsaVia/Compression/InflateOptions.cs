/*
 * Flags where Maximum (3) and Custom (5) both include the Fast bit.
 */
using System;

namespace AlsaVia.Compression
{
	[Flags]
	internal enum InflateOptions
	{
		Default = 0,
		Fast = 1,
		Maximum = 3,
		Custom = 5
	}
}
