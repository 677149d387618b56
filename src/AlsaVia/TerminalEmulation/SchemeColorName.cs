/*
 * Public color slots numbered from Background (0) through DoubleUnderline (6).
 */
namespace AlsaVia.TerminalEmulation
{
	public enum SchemeColorName
	{
		Background,
		Foreground,
		Bold,
		Faint,
		Italic,
		SingleUnderline,
		DoubleUnderline
	}
}
