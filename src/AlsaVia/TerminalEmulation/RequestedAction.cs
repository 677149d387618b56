/*
 * Public request kinds numbered 0 to 5, from DisconnectRequest to WindowTitle.
 */
namespace AlsaVia.TerminalEmulation
{
	public enum RequestedAction
	{
		DisconnectRequest,
		RingBell,
		ResizeScreen,
		ExecuteCommand,
		IconName,
		WindowTitle
	}
}
