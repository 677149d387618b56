using System;

namespace AlsaVia.TerminalEmulation
{
	// Represents a region of the virtual terminal screen.
	[Serializable]
	public class TerminalScreenRegion
	{
		// Text cells.
		private TerminalCell[] _cells;

		// Region width.
		private int _width;

		// Region height.
		private int _height;

		// Initializes a new instance of the TerminalScreenRegion class.
		internal TerminalScreenRegion(int width, int height)
		{
			_width = width;
			_height = height;
			// Cells are stored row-major, so cell (column, row) sits at row * width + column; a
			// 3x2 region holds cell (1,1) at index 4.
			_cells = new TerminalCell[width * height];
		}

		// Gets the region's cells.
		internal TerminalCell[] Cells
		{
			get
			{
				return _cells;
			}
		}

		// Gets the region width.
		public int Width
		{
			get
			{
				return _width;
			}
		}

		// Gets the region height.
		public int Height
		{
			get
			{
				return _height;
			}
		}

		// Gets the cell at specified location.
		public TerminalCell this[int column, int row]
		{
			get
			{
				return GetCell(column, row);
			}
		}

		// Gets the cell at specified location.
		public TerminalCell GetCell(int column, int row)
		{
			// Both coordinates are checked separately, so a column past the width cannot wrap into
			// the next row.
			VerifyCoordinates(column, row);
			return _cells[row * _width + column];
		}

		// Verifies the arguments.
		private void VerifyCoordinates(int column, int row)
		{
			if (column < 0 || column >= _width) {
				throw ArgumentHelper.CreateOutOfRangeException("column", column, "Argument is out of range of valid values.");
			}

			if (row < 0 || row >= _height) {
				throw ArgumentHelper.CreateOutOfRangeException("row", row, "Argument is out of range of valid values.");
			}
		}
	}
}
