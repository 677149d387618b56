/*
 * Option3, Option4 and Option5 are the masks 3, 7 and 15, which overlap the lower bits.
 */
using System;

namespace AlsaVia.Compression
{
	[Flags]
	internal enum GeneralPurposeFlags
	{
		Option1 = 1,
		Option2 = 2,
		Option3 = 3,
		Option4 = 7,
		Option5 = 15,
		Option6 = 256,
		Option7 = 16384
	}
}
