/*
 * Mode flags; Any (3) is exactly CBC combined with CTR.
 */
using System;
namespace AlsaVia.Net
{
	[Flags]
	public enum SshEncryptionMode
	{
		None = 0,
		CBC = 1,
		CTR = 2,
		Any = 3
	}
}
