/*
 * Public wrapping choice: Off is 0 and the default, On is 1, Dos is 2.
 */
namespace AlsaVia.TerminalEmulation
{
	public enum AutoWrapMode
	{
		Off,
		On,
		Dos
	}
}
