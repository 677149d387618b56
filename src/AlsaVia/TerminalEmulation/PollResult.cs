/*
 * Public poll outcome: NoData (0), DataAvailable (1) or Closed (2).
 */
namespace AlsaVia.TerminalEmulation
{
	public enum PollResult
	{
		NoData,
		DataAvailable,
		Closed
	}
}
