namespace AlsaVia.TerminalEmulation.Interop
{
	public static class TerminalExtensions
	{
		public static void SetCustomScreen(this ITerminal terminal, IScreen screen)
		{
			// A terminal that is both types receives the screen through both paths; other
			// ITerminal types are ignored.
			if (terminal is VirtualTerminal virtualTerminal) {
				virtualTerminal.SetScreen(screen);
			}

#if NETFRAMEWORK
			if (terminal is TerminalControl terminalControl) {
				terminalControl.SetScreen(screen);
			}
#endif
		}
	}
}
