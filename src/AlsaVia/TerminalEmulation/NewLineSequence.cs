/*
 * Public line-ending choice: CR (0, the default) or CRLF.
 */
namespace AlsaVia.TerminalEmulation
{
	public enum NewLineSequence
	{
		CR,
		CRLF
	}
}
