using System;

namespace AlsaVia.TerminalEmulation
{
	// Provides data for the RemoteResize event.
	[Serializable]
	public class RemoteResizeEventArgs : EventArgs
	{
		// Number of columns.
		private int _columns;

		// Number of rows.
		private int _rows;

		// Initializes a new instance of the RemoteResizeEventArgs class.
		// Parameters:
		//   columns:
		//     The new width of the virtual screen (characters).
		//
		//   rows:
		//     The new height of the virtual screen (characters).
		public RemoteResizeEventArgs(int columns, int rows)
		{
			// The values are stored without range checks; handlers may overwrite them through the
			// public setters.
			_columns = columns;
			_rows = rows;
		}

		// Gets or sets the new width of the virtual screen (characters).
		public int Columns
		{
			get
			{
				return _columns;
			}

			set
			{
				_columns = value;
			}
		}

		// Gets or sets the new height of the virtual screen (characters).
		public int Rows
		{
			get
			{
				return _rows;
			}

			set
			{
				_rows = value;
			}
		}
	}
}
