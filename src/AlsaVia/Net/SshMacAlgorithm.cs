/*
 * Long-backed MAC flags; Any (255) covers the four defined bits plus four unassigned ones.
 */
using System;
namespace AlsaVia.Net
{
	[Flags]
	public enum SshMacAlgorithm : long
	{
		None = 0L,
		MD5 = 1L,
		SHA1 = 2L,
		SHA256 = 4L,
		SHA512 = 8L,
		Any = 255L
	}
}
