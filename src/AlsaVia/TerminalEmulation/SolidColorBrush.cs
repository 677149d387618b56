using System;
using System.Drawing;
using System.Security;
using System.Security.Permissions;

namespace AlsaVia.TerminalEmulation {
	/// <summary>
	/// Encapsulates the handle to a certain color
	/// </summary>
	internal class SolidColorBrush : GdiObjectHandle {
		private int colorRef;
		private Color color;

		/// <summary>
		/// Creates a new Brush class with a solid type, and
		/// a specified color.
		/// </summary>
		/// <param name="color">the color of this brush</param>
		[SecuritySafeCritical]
		public SolidColorBrush(Color color) {
			this.color = color;
			this.colorRef = ToColorRef(color);
			IntPtr brush;
			// Special handling for win32 systems
			if (NativeMethods.IsWindows) {
				// Off Windows the class keeps a managed SolidBrush in place of a GDI handle.
				brush = NativeMethods.CreateSolidBrush(this.colorRef);
				this.SetHandle(brush);
			} else {
				this.SetBrush(() => new SolidBrush(this.color));
			}
		}

		private static int ToColorRef(Color value) {
			// A COLORREF stores red in the low byte: RGB(0x12, 0x34, 0x56) gives 0x563412, and
			// alpha is dropped.
			return value.R + (value.G << 8) + (value.B << 16);
		}

		public int GetArgb() {
			return this.color.ToArgb();
		}

		/// <summary>
		/// Gets the pixel value.
		/// </summary>
		public int ColorRef {
			get { return this.colorRef; }
		}

		/// <summary>
		/// Gets the color.
		/// </summary>
		public Color Color {
			get { return this.color; }
		}
	}
}
