using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using NativeRect = AlsaVia.TerminalEmulation.NativeMethods.NativeRect;

namespace AlsaVia.TerminalEmulation
{
	/// <summary>
	/// The Windows renderer (TerminalRenderer picks it where NativeMethods.IsWindows): draws with
	/// GDI on the target's device context (FillRect, the font's GDI glyph path) and scrolls a
	/// control's window with ScrollWindowEx. Elsewhere GraphicsTerminalRenderer draws through GDI+.
	/// </summary>
	internal class AcceleratedTerminalRenderer : TerminalRenderer
	{
		private readonly Control control;
		private Graphics targetGraphics;
		private readonly bool ownsGraphics;
		private bool disposed;
		private readonly object syncRoot = new object();

		public AcceleratedTerminalRenderer(Control targetControl)
		{
			this.control = targetControl;
			this.targetGraphics = targetControl.CreateGraphics();
			this.ownsGraphics = true;
			this.control.SizeChanged += new EventHandler(this.Control_SizeChanged);
		}

		public AcceleratedTerminalRenderer(Bitmap bitmap) : this(Graphics.FromImage(bitmap), true)
		{
		}

		public AcceleratedTerminalRenderer(Graphics graphics, bool ownsGraphics)
		{
			this.targetGraphics = graphics;
			this.ownsGraphics = ownsGraphics;
		}

		// A Graphics made by CreateGraphics keeps the control's old size, so it is made again.
		private void Control_SizeChanged(object sender, EventArgs e)
		{
			lock (this.syncRoot)
			{
				if (this.disposed)
					return;
				this.targetGraphics.Dispose();
				this.targetGraphics = this.control.CreateGraphics();
			}
		}

		public override void DrawCharacter(char character, int x, int y, TerminalFont font, FontStyle fontStyle, SolidColorBrush foreground, SolidColorBrush background)
		{
			lock (this.syncRoot)
			{
				if (this.disposed)
					return;
				IntPtr hdc = this.targetGraphics.GetHdc();
				try
				{
					font.DrawCharacter(this.targetGraphics, hdc, character, x, y, fontStyle, foreground, background);
					NativeMethods.GdiFlush();
				}
				finally
				{
					this.targetGraphics.ReleaseHdc(hdc);
				}
			}
		}

		public override void FillBackground(SolidColorBrush brush, int x, int y, int width, int height)
		{
			lock (this.syncRoot)
			{
				if (this.disposed)
					return;
				IntPtr hdc = this.targetGraphics.GetHdc();
				try
				{
					NativeRect rect = new NativeRect(x, y, width, height);
					NativeMethods.FillRect(hdc, ref rect, brush.Handle);
					NativeMethods.GdiFlush();
				}
				finally
				{
					this.targetGraphics.ReleaseHdc(hdc);
				}
			}
		}

		/// <summary>
		/// Moves the window's pixels; without a control (bitmap or Graphics targets) nothing is
		/// moved, so the target area is reported for repainting.
		/// </summary>
		public override Rectangle[] ScrollRegion(int sourceX, int sourceY, int width, int height, int targetX, int targetY)
		{
			lock (this.syncRoot)
			{
				if (!this.disposed && this.control != null && this.control.IsHandleCreated)
				{
					NativeRect clip = new NativeRect(Rectangle.Union(new Rectangle(sourceX, sourceY, width, height), new Rectangle(targetX, targetY, width, height)));
					NativeMethods.ScrollWindowEx(this.control.Handle, targetX - sourceX, targetY - sourceY, IntPtr.Zero, ref clip, IntPtr.Zero, IntPtr.Zero, 0);
				}
				else if (!this.disposed && this.control == null)
				{
					return new Rectangle[] { new Rectangle(targetX, targetY, width, height) };
				}
				return new Rectangle[0];
			}
		}

		protected override void ReleaseResources(bool disposing)
		{
			lock (this.syncRoot)
			{
				if (this.disposed)
					return;
				this.disposed = true;
				if (this.control != null)
					this.control.SizeChanged -= new EventHandler(this.Control_SizeChanged);
				if (disposing && this.ownsGraphics)
					this.targetGraphics.Dispose();
			}
		}
	}
}
