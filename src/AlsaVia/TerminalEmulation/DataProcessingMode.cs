/*
 * Public mode None (0, the default) or Automatic, with the same members as TerminaProcessingMode.
 */
namespace AlsaVia.TerminalEmulation
{
	public enum DataProcessingMode
	{
		None,
		Automatic
	}
}
