/*
 * Option flags: DoNotSplitChannelPackets is bit 0, and the other options occupy bits 16 to 19.
 */
using System;
namespace AlsaVia.Net
{
	[Flags]
	public enum SshOptions
	{
		None = 0,
		DoNotSplitChannelPackets = 1,
		WaitForServerWelcomeMessage = 65536,
		TryPasswordFirst = 131072,
		PostponeChannelClose = 262144,
		EnableSignaturePadding = 524288
	}
}
