using System;

namespace AlsaVia.TerminalEmulation
{
	// Provides data for the VirtualScreenResize event.
	[Serializable]
	public class ScreenResizeEventArgs : EventArgs
	{
		// Initializes a new instance of the ScreenResizeEventArgs class.
		public ScreenResizeEventArgs()
		{
		}
	}
}
