/*
 * Public progress stages numbered 0 to 3, running from FileTransferring to TransferCompleted.
 */
namespace AlsaVia.TerminalEmulation
{
	public enum FileTransferProgressState
	{
		FileTransferring,
		DataBlockTransferred,
		FileTransferred,
		TransferCompleted
	}
}
