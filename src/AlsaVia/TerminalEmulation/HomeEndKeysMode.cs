/*
 * Public Home/End key setting: Standard (0, the default) or Rxvt.
 */
namespace AlsaVia.TerminalEmulation
{
	public enum HomeEndKeysMode
	{
		Standard,
		Rxvt
	}
}
