/*
 * Draws terminal cells through GDI+ onto either a control or a caller-supplied Graphics. When
 * built for a control, it keeps an off-screen 32-bit bitmap that mirrors what was drawn.
 * Characters and scrolls are composed in that bitmap and then copied to the screen, and the bitmap
 * is the pixel source for scrolling. When built from a Graphics or a bitmap, there is no back
 * buffer: drawing goes straight to the target, and ScrollRegion only reports the area to repaint.
 * Drawing, resizing, the size-change handler and the release of owned resources all take syncRoot,
 * so a control resize cannot swap the screen Graphics in the middle of a draw.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
namespace AlsaVia.TerminalEmulation
{
	internal class GraphicsTerminalRenderer : TerminalRenderer
	{
		private readonly Control control;
		/// <summary>
		/// Screen-side Graphics, replaced on each control size change, which is why it is only
		/// touched while syncRoot is held.
		/// </summary>
		private Graphics targetGraphics;
		private readonly bool ownsGraphics;
		private bool disposed;
		/// <summary>
		/// Null when built from a Graphics or bitmap; the other methods test this field to choose
		/// between the back-buffer path and drawing directly.
		/// </summary>
		private Bitmap backBuffer;
		private Graphics backGraphics;
		private object syncRoot;
		public GraphicsTerminalRenderer(Control targetControl)
		{
			this.targetGraphics = targetControl.CreateGraphics();
			// The back buffer is at least 320×240 even when the control is smaller or not yet
			// sized; for example, a 0×0 control gets a 320×240 bitmap.
			this.backBuffer = new Bitmap(Math.Max(targetControl.Width, 320), Math.Max(targetControl.Height, 240), PixelFormat.Format32bppArgb);
			this.backGraphics = Graphics.FromImage(this.backBuffer);
			this.backGraphics.SmoothingMode = SmoothingMode.HighSpeed;
			this.backGraphics.TextRenderingHint = TextRenderingHint.SystemDefault;
			this.control = targetControl;
			// A control-based renderer owns and later disposes the screen Graphics, the
			// back-buffer Graphics and the bitmap.
			this.ownsGraphics = true;
			this.control.SizeChanged += new EventHandler(this.Control_SizeChanged);
			this.syncRoot = new object();
		}
		/// <summary>
		/// The Graphics made from the bitmap is owned, so disposing the renderer disposes that
		/// Graphics, but the bitmap itself is not disposed here.
		/// </summary>
		public GraphicsTerminalRenderer(Bitmap bitmap) : this(Graphics.FromImage(bitmap), true)
		{
		}
		public GraphicsTerminalRenderer(Graphics graphics, bool ownsGraphics)
		{
			base.IsDummy = false;
			this.targetGraphics = graphics;
			this.ownsGraphics = ownsGraphics;
			this.targetGraphics.SmoothingMode = SmoothingMode.HighSpeed;
			this.targetGraphics.TextRenderingHint = TextRenderingHint.SystemDefault;
			this.syncRoot = new object();
		}
		private void Control_SizeChanged(object sender, EventArgs e)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.syncRoot, ref lockTaken);
				// A new screen Graphics is made after each size change; the backBuffer test limits
				// this to control-based renderers, the only ones with a control to ask.
				if (this.backBuffer != null)
				{
					this.targetGraphics.Dispose();
					this.targetGraphics = this.control.CreateGraphics();
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
		}
		public override void Resize(int width, int height)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.syncRoot, ref lockTaken);
				// Replaces the back buffer with a blank bitmap of exactly width×height, so earlier
				// contents are lost and the 320×240 floor does not apply; without a back buffer
				// the call does nothing.
				if (this.backBuffer != null)
				{
					this.backGraphics.Dispose();
					this.backBuffer.Dispose();
					Bitmap image = new Bitmap(width, height, PixelFormat.Format32bppArgb);
					Graphics graphics = Graphics.FromImage(image);
					this.backBuffer = image;
					this.backGraphics = graphics;
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
		}
		protected override void ReleaseResources(bool disposing)
		{
			if (this.disposed)
			{
				return;
			}
			// disposed is set first, so a second call returns at once and the drawing methods stop
			// on their next call; owned resources are freed only when disposing is true, so the
			// finalizer path only sets the flag.
			this.disposed = true;
			if (disposing && this.ownsGraphics)
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(this.syncRoot, ref lockTaken);
					if (this.control != null)
					{
						// Unhooking the handler stops the control from calling into this renderer
						// after disposal.
						this.control.SizeChanged -= new EventHandler(this.Control_SizeChanged);
					}
					this.targetGraphics.Dispose();
					if (this.backBuffer != null)
					{
						this.backGraphics.Dispose();
						this.backBuffer.Dispose();
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(this.syncRoot);
					}
				}
			}
		}
		public override void DrawCharacter(char character, int x, int y, TerminalFont font, FontStyle fontStyle, SolidColorBrush foreground, SolidColorBrush background)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.syncRoot, ref lockTaken);
				if (this.disposed)
				{
					return;
				}
				// With a back buffer, the glyph is drawn off screen first, then the
				// font.Width×font.Height cell at (x, y) is copied to the same place on screen; for
				// example, an 8×16 font at (40, 32) copies the 8×16 block starting at (40, 32).
				font.DrawCharacter(this.backGraphics ?? this.targetGraphics, IntPtr.Zero, character, x, y, fontStyle, foreground, background);
				if (this.backGraphics != null)
				{
					this.FlushGraphics(this.backGraphics);
					Rectangle srcRect = new Rectangle(x, y, font.Width, font.Height);
					this.targetGraphics.DrawImage(this.backBuffer, x, y, srcRect, GraphicsUnit.Pixel);
				}
				this.FlushGraphics(this.targetGraphics);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
		}
		public override void FillBackground(SolidColorBrush brush, int x, int y, int width, int height)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.syncRoot, ref lockTaken);
				if (this.disposed)
				{
					return;
				}
				// The fill goes to both surfaces so the back buffer stays identical to the screen
				// and later scrolls copy the correct pixels.
				this.targetGraphics.FillRectangle(brush.Brush, x, y, width, height);
				this.FlushGraphics(this.targetGraphics);
				if (this.backGraphics != null)
				{
					this.backGraphics.FillRectangle(brush.Brush, x, y, width, height);
					this.FlushGraphics(this.backGraphics);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
		}
		public override Rectangle[] ScrollRegion(int sourceX, int sourceY, int width, int height, int targetX, int targetY)
		{
			bool lockTaken = false;
			Rectangle[] result;
			try
			{
				Monitor.Enter(this.syncRoot, ref lockTaken);
				// Scrolling by copying needs the back buffer as the pixel source, which only a
				// control-based renderer has.
				if (!this.disposed && this.control != null && this.backGraphics != null)
				{
					Rectangle srcRect = new Rectangle(sourceX, sourceY, width, height);
					Rectangle srcRect2 = new Rectangle(targetX, targetY, width, height);
					// The block is first moved inside the back buffer, then the moved block, now
					// at the target, is copied to the screen; for a 16-pixel scroll up, source
					// (0,16,w,h) lands at (0,0), and the screen receives (0,0,w,h) from the
					// buffer.
					this.backGraphics.DrawImage(this.backBuffer, targetX, targetY, srcRect, GraphicsUnit.Pixel);
					this.FlushGraphics(this.backGraphics);
					this.targetGraphics.DrawImage(this.backBuffer, targetX, targetY, srcRect2, GraphicsUnit.Pixel);
					this.FlushGraphics(this.targetGraphics);
					// An empty array tells the caller there is nothing left to repaint.
					result = new Rectangle[0];
				}
				else
				{
					// Without a back buffer, the target area is returned for the caller to redraw;
					// after disposal, nothing is returned.
					result = this.disposed ? new Rectangle[0] : new Rectangle[] { new Rectangle(targetX, targetY, width, height) };
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.syncRoot);
				}
			}
			return result;
		}
		private void FlushGraphics(Graphics graphics)
		{
			graphics.Flush();
		}
	}
}
