using System;
using System.Drawing;
#if NETFRAMEWORK
using System.Windows.Forms;
#endif
namespace AlsaVia.TerminalEmulation
{
	/// <summary>
	/// Base for drawing back ends; coordinates are in pixels of the drawing surface.
	/// </summary>
	internal abstract class TerminalRenderer : IDisposable
	{
		private bool isDummy;
		public abstract Rectangle[] ScrollRegion(int sourceX, int sourceY, int width, int height, int targetX, int targetY);
		public abstract void FillBackground(SolidColorBrush brush, int x, int y, int width, int height);
		public abstract void DrawCharacter(char character, int x, int y, TerminalFont font, FontStyle fontStyle, SolidColorBrush foreground, SolidColorBrush background);
		protected TerminalRenderer()
		{
		}
		internal bool IsDummy
		{
			get
			{
				return this.isDummy;
			}
			set
			{
				this.isDummy = value;
			}
		}
		public virtual void Resize(int width, int height)
		{
		}
		public virtual void BeginFrame()
		{
		}
		public virtual void EndFrame()
		{
		}
		public virtual void Reset()
		{
		}
		public static TerminalRenderer CreateDummy()
		{
			return new DummyTerminalRenderer();
		}
#if NETFRAMEWORK
		/// <summary>
		/// On Windows the accelerated renderer is chosen; anywhere else GraphicsTerminalRenderer
		/// draws through GDI+.
		/// </summary>
		public static TerminalRenderer CreateForControl(Control control)
		{
			if (control == null)
			{
				throw new ArgumentNullException("control");
			}
			if (NativeMethods.IsWindows)
			{
				return new AcceleratedTerminalRenderer(control);
			}
			return new GraphicsTerminalRenderer(control);
		}
		public static TerminalRenderer CreateForBitmap(Bitmap bitmap)
		{
			if (bitmap == null)
			{
				throw new ArgumentNullException("bitmap");
			}
			if (NativeMethods.IsWindows)
			{
				return new AcceleratedTerminalRenderer(bitmap);
			}
			return new GraphicsTerminalRenderer(bitmap);
		}
		/// <summary>
		/// When ownsGraphics is true, disposing the renderer also disposes the Graphics passed in.
		/// </summary>
		internal static TerminalRenderer CreateForGraphics(Graphics graphics, bool ownsGraphics)
		{
			if (graphics == null)
			{
				throw new ArgumentNullException("graphics");
			}
			if (NativeMethods.IsWindows)
			{
				return new AcceleratedTerminalRenderer(graphics, ownsGraphics);
			}
			return new GraphicsTerminalRenderer(graphics, ownsGraphics);
		}
#endif
		public void Dispose()
		{
			this.ReleaseResources(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// The finalizer passes false, so subclasses must not touch other managed objects on that
		/// path.
		/// </summary>
		~TerminalRenderer()
		{
			this.ReleaseResources(false);
		}
		protected virtual void ReleaseResources(bool disposing)
		{
		}
	}
}
