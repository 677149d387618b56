/*
 * Flags; Any (255) covers RSA, DSS and Certificate plus five unassigned bits.
 */
using System;
namespace AlsaVia.Net
{
	[Flags]
	public enum SshHostKeyAlgorithm
	{
		None = 0,
		RSA = 1,
		DSS = 2,
		Certificate = 4,
		Any = 255
	}
}
