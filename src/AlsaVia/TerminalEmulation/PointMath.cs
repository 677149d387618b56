using System.Drawing;

namespace AlsaVia.TerminalEmulation
{
	internal static class PointMath
	{
		// Adds specified size to specified point.
		public static Point Offset(Point point, Size size)
		{
			// The point is moved by the size's width and height; the arguments are not modified.
			return new Point(point.X + size.Width, point.Y + size.Height);
		}
	}
}
