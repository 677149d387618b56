/*
 * Long-backed flags; Any (255) covers the five defined bits plus three unassigned ones.
 */
using System;
namespace AlsaVia.Net
{
	[Flags]
	public enum SshEncryptionAlgorithm : long
	{
		None = 0L,
		RC4 = 1L,
		TripleDES = 2L,
		AES = 4L,
		Blowfish = 8L,
		Twofish = 16L,
		Any = 255L
	}
}
