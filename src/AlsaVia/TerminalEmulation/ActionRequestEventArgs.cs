using System;

namespace AlsaVia.TerminalEmulation
{
	// Provides data for the ActionRequest event.
	[Serializable]
	public class ActionRequestEventArgs : EventArgs
	{
		// Action.
		private RequestedAction _action;

		// Text.
		private string _text;

		// Numeric value.
		private int _number;

		// Numeric value.
		private int _number2;

		// Initializes a new instance of the ActionRequestEventArgs class.
		internal ActionRequestEventArgs(RequestedAction action)
		{
			// Text stays null and both numbers stay 0 unless a longer constructor supplies them.
			_action = action;
		}

		// Initializes a new instance of the ActionRequestEventArgs class.
		internal ActionRequestEventArgs(RequestedAction action, string text)
			:
			this(action)
		{
			_text = text;
		}

		// Initializes a new instance of the ActionRequestEventArgs class.
		internal ActionRequestEventArgs(RequestedAction action, string text, int number, int number2)
			:
			this(action)
		{
			// Number and Number2 have no meaning on their own; their use depends on the requested
			// action.
			_text = text;
			_number = number;
			_number2 = number2;
		}

		// Gets a value indicating the type of action being requested.
		public RequestedAction Action
		{
			get
			{
				return _action;
			}
		}

		// Gets the text that is associated with the action request.
		public string Text
		{
			get
			{
				return _text;
			}
		}

		// Gets the numeric value that is associated with the action request.
		public int Number
		{
			get
			{
				return _number;
			}
		}

		// Gets an additional numeric value that is associated with the action request.
		public int Number2
		{
			get
			{
				return _number2;
			}
		}
	}
}
