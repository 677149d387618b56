/*
 * Public mode None (0, the default) or Automatic, matching DataProcessingMode member for member.
 */
namespace AlsaVia.TerminalEmulation
{
	public enum TerminaProcessingMode
	{
		None,
		Automatic
	}
}
