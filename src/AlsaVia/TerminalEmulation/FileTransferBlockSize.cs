/*
 * Block size choice where Default is 0 and OneKilobyte's value equals its 1024-byte size.
 */
namespace AlsaVia.TerminalEmulation
{
	public enum FileTransferBlockSize
	{
		Default = 0,
		OneKilobyte = 1024,
	}
}
