using System;
using System.Security;
using System.Security.Permissions;

namespace AlsaVia.TerminalEmulation {
	/// <summary>
	/// Encapsulates the handle to a certain brush
	/// </summary>
	internal class PatternBrush : GdiObjectHandle {
		/// <summary>
		/// Internal handle for bitmap used by the pattern brush
		/// </summary>
		private IntPtr bitmapHandle;

		/// <summary>
		/// Creates a new Brush class with a 2-color type, and
		/// a specified colors.
		/// </summary>
		/// <param name="width">Actual number of pixels for the pattern's width</param>
		/// <param name="height">Actual number of pixels for the pattern's height</param>
		/// <param name="brushDotBits">max. 8 bytes to encode 8x8 monochrome displays</param>
		[SecuritySafeCritical]
		public PatternBrush(int width, int height, byte[] brushDotBits) {
			// Special handling for win32 systems
			if (NativeMethods.IsWindows) {
				// Creates a 1-plane, 1-bit monochrome bitmap; the brush depends on it, so both are
				// deleted on release.
				this.bitmapHandle = NativeMethods.CreateBitmap(width, height, 1, 1, brushDotBits);
				IntPtr brush = NativeMethods.CreatePatternBrush(this.bitmapHandle);
				this.SetHandle(brush);
			}
		}

		[SecuritySafeCritical]
		protected override void ReleaseResources(bool disposing) {
			// The brush handle is deleted by the base before its bitmap.
			base.ReleaseResources(disposing);

			// win32 part
			if (this.bitmapHandle != IntPtr.Zero) {
				NativeMethods.DeleteObject(this.bitmapHandle);
				this.bitmapHandle = IntPtr.Zero;
			}
		}
	}
}
