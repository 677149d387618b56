/*
 * ReadWrite 3 and ReadExecute 5 each contain the Read bit 0x1 plus one more bit.
 */
namespace BinaryFraming;

using System;

[Flags]
internal enum SegmentOptions
{
	None,
	Read,
	ReadWrite = 3,
	ReadExecute = 5
}
