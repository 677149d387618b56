using System;
using System.Drawing;
using System.Security;
using System.Security.Permissions;

namespace AlsaVia.TerminalEmulation {
	/// <summary>
	/// Base class for Brush classes. Returns the actual, managed
	/// brush on non-win32 platforms. For win32 it contains a pointer
	/// to the unmanaged HBRUSH structure.
	/// </summary>
	/// <remarks>
	/// On Windows, brushes are never reused. If the brush gets
	/// disposed, it gets recreated next time. This has the disadvantage
	/// that GDI handles are not re-used, but it does not require
	/// the brushes to properly implement IDisposable.
	/// </remarks>
	internal class GdiObjectHandle : IDisposable {
		private IntPtr handle;
		private Brush brush;
		// A brush given as a factory is made when first drawn with, so a screen that is never drawn
		// needs no GDI+ (absent off Windows).
		private Func<Brush> createBrush;

		/// <summary>
		/// Access the unmanaged pointer (on win32 only)
		/// </summary>
		public IntPtr Handle {
			get { return this.handle; }
		}

		/// <summary>
		/// Access the managed pointer (on non-win32 only)
		/// </summary>
		public Brush Brush {
			get {
				if (this.brush == null && this.createBrush != null) {
					this.brush = this.createBrush();
					this.createBrush = null;
				}
				return this.brush;
			}
		}

		protected void SetHandle(IntPtr newHandle) {
			this.handle = newHandle;
		}

		protected void SetBrush(Brush newBrush) {
			this.brush = newBrush;
		}

		protected void SetBrush(Func<Brush> factory) {
			this.createBrush = factory;
		}

		~GdiObjectHandle() {
			this.ReleaseResources(false);
		}

		[SecuritySafeCritical]
		protected virtual void ReleaseResources(bool disposing) {
			// Zeroing the handle makes repeated release harmless, so Dispose followed by the
			// finalizer will not delete it twice.
			if (this.handle != IntPtr.Zero) {
				NativeMethods.DeleteObject(this.handle);
				this.handle = IntPtr.Zero;
			}
			// managed part
			if (disposing && this.brush != null) {
				brush.Dispose();
				this.brush = null;
			}
		}

		/// <summary>
		/// After releasing, finalization is suppressed because no native handle is left to free.
		/// </summary>
		public void Dispose() {
			this.ReleaseResources(true);
			GC.SuppressFinalize(this);
		}
	}
}
