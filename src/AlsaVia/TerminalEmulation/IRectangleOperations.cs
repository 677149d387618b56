/*
 * Scrolls the rectangle bounded by left, top, right and bottom by the given number of lines.
 */
namespace AlsaVia.TerminalEmulation
{
	interface IRectangleOperations
	{
		void ScrollRegion(int left, int top, int right, int bottom, int lines);
	}
}
