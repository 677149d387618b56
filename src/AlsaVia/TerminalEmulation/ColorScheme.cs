/*
 * Public scheme choice: Color (0, the default), Monochrome or Custom.
 */
namespace AlsaVia.TerminalEmulation
{
	public enum ColorScheme
	{
		Color,
		Monochrome,
		Custom
	}
}
