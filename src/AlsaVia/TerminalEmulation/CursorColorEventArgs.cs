using System;

namespace AlsaVia.TerminalEmulation
{
	/// <summary>
	/// Carries the colors of the cell under the cursor and lets handlers set the colors used to
	/// draw the cursor.
	/// </summary>
	[Serializable]
	public class CursorColorEventArgs : EventArgs
	{
		// Initializes a new instance of the CursorColorEventArgs class.
		internal CursorColorEventArgs(bool cursorBlink, int cellForeColor, int cellBackColor, int foreColor, int backColor)
		{
			// Blink is stored as the inverse of the cursorBlink argument; callers passing true get
			// Blink false.
			Blink = !cursorBlink;
			CellForeColor = cellForeColor;
			CellBackColor = cellBackColor;
			ForeColor = foreColor;
			BackColor = backColor;
		}

		// Gets a value indicating whether the cursor is visible.
		public bool Blink { get; private set; }

		// Gets a foreground color of the cell under the cursor.
		public int CellForeColor { get; private set; }

		// Gets a background color of the cell under the cursor.
		public int CellBackColor { get; private set; }

		// Gets or sets the cursor's foreground color.
		public int ForeColor { get; set; }

		// Gets or sets the cursor's background color.
		public int BackColor { get; set; }
	}
}
