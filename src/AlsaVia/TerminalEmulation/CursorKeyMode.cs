/*
 * Public cursor-key setting: Normal (0, the default) or Application.
 */
namespace AlsaVia.TerminalEmulation
{
	public enum CursorKeyMode
	{
		Normal,
		Application
	}
}
