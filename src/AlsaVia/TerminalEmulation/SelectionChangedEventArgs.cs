using System;

namespace AlsaVia.TerminalEmulation
{
	// Provides data for terminal selection changed events.
	[Serializable]
	public class SelectionChangedEventArgs : EventArgs
	{
		// Initializes a new instance of the SelectionChangedEventArgs class.
		public SelectionChangedEventArgs()
		{
		}
	}
}
