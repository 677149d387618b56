using System;

namespace AlsaVia.TerminalEmulation
{
	// Provides data for the ClipboardRead and ClipboardWrite events.
	public class ClipboardOperationEventArgs : EventArgs
	{
		// Text included in the operation.
		private string _text;

		// Initializes a new instance of the ClipboardOperationEventArgs class.
		internal ClipboardOperationEventArgs(string text)
		{
			// The text is stored through the public setter; handlers may replace it.
			Text = text;
		}

		// Gets or sets the text included in the operation.
		public string Text
		{
			get
			{
				return _text;
			}

			set
			{
				_text = value;
			}
		}
	}
}
