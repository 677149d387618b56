/*
 * Declares the user32, gdi32 and GDI+ entry points used for terminal drawing, a rectangle struct
 * laid out for those calls, and a cached platform check. When IsWindows is true, the brush classes
 * create native brushes through CreateSolidBrush, CreateBitmap and CreatePatternBrush and free
 * them with DeleteObject. Otherwise SolidColorBrush falls back to a managed brush.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace AlsaVia.TerminalEmulation {
	/// <summary>
	/// Internal pinvoke class to access low-level GDI information.
	/// </summary>
	internal class NativeMethods {
		/// <summary>
		/// One mouse-wheel notch, measured in Windows wheel units.
		/// </summary>
		public const int WheelDelta = 120;
		public const int PaddingPixels = 15;
		public const int SelectionMargin = 20;
		public const int BufferSizeLimit = 0x100;
		public const int MaxChunkSize = 0x0400;
		public const int NoFlags = 0;
		public const int FlagOne = 1;
		public const int FlagTwo = 2;
		public const int FlagThree = 3;
		public const int ModeOne = 1;
		public const int ModeTwo = 2;
		public const int ModeTwoAlt = 2;
		public const int ModeFour = 4;
		public const int ZeroMode = 0;
		public const int ModeTwoB = 2;
		public const int ModeSix = 6;
		public const int ZeroOption = 0;
		public const int OptionEight = 8;
		public const int OptionTwentyFour = 24;
		/// <summary>
		/// Null until IsWindows first runs; after that it holds the cached result for the life of
		/// the process.
		/// </summary>
		private static bool? isWindows;

		[DllImport("user32.dll", EntryPoint = "PostMessage")]
		public static extern int PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll", EntryPoint = "ScrollWindowEx")]
		public static extern int ScrollWindowEx(IntPtr hWnd, int dx, int dy, IntPtr scrollRect, ref NativeRect clipRect, IntPtr updateRegion, IntPtr updateRect, uint flags);

		[DllImport("user32.dll", EntryPoint = "FillRect")]
		public static extern int FillRect(IntPtr hdc, ref NativeRect rect, IntPtr brush);

		[DllImport("gdi32.dll", EntryPoint = "SelectObject")]
		public static extern IntPtr SelectObject(IntPtr hdc, IntPtr obj);

		/// <summary>
		/// GdiObjectHandle and PatternBrush zero each handle after passing it here, so a second
		/// release skips the call. PatternBrush deletes its brush before the bitmap the brush was
		/// made from.
		/// </summary>
		[DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
		public static extern int DeleteObject(IntPtr obj);

		/// <summary>
		/// text is passed by reference to its first character, so callers must supply the first
		/// element of a char buffer holding at least count characters. SetLastError lets a failure
		/// be read through Marshal.GetLastWin32Error.
		/// </summary>
		[DllImport("gdi32.dll", EntryPoint = "ExtTextOutW", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int ExtTextOutW(IntPtr hdc, int x, int y, int options, ref NativeRect rect, ref char text, int count, IntPtr spacing);

		[DllImport("gdi32.dll", EntryPoint = "GdiFlush")]
		public static extern int GdiFlush();

		[DllImport("gdi32.dll", EntryPoint = "CreatePatternBrush")]
		public static extern IntPtr CreatePatternBrush(IntPtr bitmap);

		/// <summary>
		/// PatternBrush passes one plane and one bit per pixel, which makes a monochrome bitmap for
		/// CreatePatternBrush.
		/// </summary>
		[DllImport("gdi32.dll", EntryPoint = "CreateBitmap")]
		public static extern IntPtr CreateBitmap(int width, int height, int planes, int bitsPerPixel, byte[] bits);

		[DllImport("gdi32.dll", EntryPoint = "SetTextColor")]
		public static extern int SetTextColor(IntPtr hdc, int color);

		[DllImport("gdi32.dll", EntryPoint = "SetBkColor")]
		public static extern int SetBkColor(IntPtr hdc, int color);

		[DllImport("gdi32.dll", EntryPoint = "SetBkMode")]
		public static extern int SetBkMode(IntPtr hdc, int mode);

		[DllImport("gdi32.dll", EntryPoint = "SetTextAlign")]
		public static extern int SetTextAlign(IntPtr hdc, int align);

		/// <summary>
		/// color is a COLORREF with red in the low byte, built by SolidColorBrush.ToColorRef as R +
		/// (G &lt;&lt; 8) + (B &lt;&lt; 16).
		/// </summary>
		[DllImport("gdi32.dll", EntryPoint = "CreateSolidBrush")]
		public static extern IntPtr CreateSolidBrush(int color);

		[DllImport("user32.dll", EntryPoint = "GetUpdateRgn")]
		public static extern int GetUpdateRgn(IntPtr hWnd, IntPtr region, [MarshalAs(UnmanagedType.Bool)] bool erase);

		[DllImport("gdi32.dll", EntryPoint = "CreateRectRgn")]
		public static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);

		[DllImport("gdiplus.dll", EntryPoint = "GdipSetImagePalette")]
		internal static extern int GdipSetImagePalette(IntPtr image, IntPtr palette);

		/// <summary>
		/// The class has only static members, and the private constructor prevents instances.
		/// </summary>
		private NativeMethods() {
		}

		/// <summary>
		/// Returns if the win32 api is supported.
		/// </summary>
		public static bool IsWindows {
			get {
				if (!isWindows.HasValue) {
					// Only PlatformID.Win32NT counts as Windows. The test runs once and its result
					// is reused.
					isWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
				}
				return isWindows.Value;
			}
		}

		/// <summary>
		/// The fields are declared left, top, right, bottom, and the struct uses the default
		/// sequential layout. This matches the Win32 RECT that FillRect and ScrollWindowEx receive
		/// by reference, so reordering the fields would break those calls.
		/// </summary>
		public struct NativeRect {
			/// <summary>
			/// X coordinate for left side.
			/// </summary>
			private int left;

			/// <summary>
			/// Y coordinate for top side.
			/// </summary>
			private int top;

			/// <summary>
			/// X coordinate for right side.
			/// </summary>
			private int right;

			/// <summary>
			/// Y coordinate for bottom side.
			/// </summary>
			private int bottom;

			/// <summary>
			/// Initializes a new instance of the RECT structure
			/// specifying a point and a size.
			/// </summary>
			public NativeRect(int x, int y, int width, int height) {
				this.left = x;
				this.top = y;
				// Width and height become right and bottom edges, so x 10 with width 5 gives left
				// 10 and right 15.
				this.right = x + width;
				this.bottom = y + height;
			}

			/// <summary>
			/// Initializes a new instance of the RECT structure
			/// from a rectangle.
			/// </summary>
			public NativeRect(System.Drawing.Rectangle rectangle)
				: this(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height) {
			}

			/// <summary>
			/// Adds the desired offset to this structure.
			/// </summary>
			public void Offset(int dx, int dy) {
				// Moving all four edges by the same amount keeps the width and height unchanged.
				this.left += dx;
				this.top += dy;
				this.right += dx;
				this.bottom += dy;
			}
		}
	}
}
