/*
 * Single-flag contract that reports whether the transfer is finished.
 */
namespace AlsaVia.TerminalEmulation
{
	interface ITransferStatus
	{
		bool IsFinished { get; }
	}
}
