/*
 * Renderer that draws nothing: it marks itself as a dummy, ignores fills and characters, and
 * returns null from ScrollRegion instead of an array of rectangles.
 */
using System.Drawing;
namespace AlsaVia.TerminalEmulation
{
	internal class DummyTerminalRenderer : TerminalRenderer
	{
		public DummyTerminalRenderer()
		{
			base.IsDummy = true;
		}
		public override Rectangle[] ScrollRegion(int sourceX, int sourceY, int width, int height, int targetX, int targetY)
		{
			return null;
		}
		public override void FillBackground(SolidColorBrush brush, int x, int y, int width, int height)
		{
		}
		public override void DrawCharacter(char character, int x, int y, TerminalFont font, FontStyle fontStyle, SolidColorBrush foreground, SolidColorBrush background)
		{
		}
	}
}
