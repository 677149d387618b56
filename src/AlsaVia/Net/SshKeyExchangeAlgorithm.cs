/*
 * Key exchange flags using bits 1, 2, 4 and 8; Any (255) sets all four of these plus the four
 * higher bits.
 */
using System;
namespace AlsaVia.Net
{
	[Flags]
	public enum SshKeyExchangeAlgorithm
	{
		None = 0,
		DiffieHellmanGroup1SHA1 = 1,
		DiffieHellmanGroup14SHA1 = 2,
		DiffieHellmanGroupExchangeSHA1 = 4,
		DiffieHellmanGroupExchangeSHA256 = 8,
		Any = 255
	}
}
