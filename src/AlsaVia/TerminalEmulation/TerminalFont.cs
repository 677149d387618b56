/*
 * Paints terminal character cells from either a raw 256-glyph bitmap font with 8 or 16 rows per
 * glyph, or an outline font family. The bitmap constructor prebuilds one GDI pattern brush per
 * glyph on Windows, or elsewhere a 16×16 glyph atlas whose two-entry palette is rewritten per
 * colour pair; Create builds the styled fonts, GDI font handles and cell metrics. DrawCharacter
 * uses GDI+ when given no device context and GDI otherwise, filling block, shade, quadrant and
 * box-drawing characters as rectangles. FillBlockCharacter repeats that geometry on an
 * IRectangleOperations target. Cached GDI state needs ResetDrawingState before drawing on an
 * unfamiliar context.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using NativeRect = AlsaVia.TerminalEmulation.NativeMethods.NativeRect;

namespace AlsaVia.TerminalEmulation {
	/// <summary>
	/// Each instance owns GDI and GDI+ resources that Dispose or the finalizer release, except the
	/// shared DefaultFont, whose Dispose does nothing.
	/// </summary>
	public sealed class TerminalFont : IDisposable {
		/// <summary>
		/// These equal the System.Drawing FontStyle bits, so masking a style with STYLE_BOLD |
		/// STYLE_ITALIC gives an index 0 to 3 into font and hfonts.
		/// </summary>
		private const int STYLE_BOLD      = 0x1;
		private const int STYLE_ITALIC    = 0x2;
		private const int STYLE_UNDERLINE = 0x4;
		// Normal style must have 0, bold style must have 1.

		private const int ETO_OPAQUE     = 0x2;
		/// <summary>
		/// ExtTextOutW with ETO_OPAQUE first fills the passed rectangle with the DC background
		/// colour; ETO_CLIPPED keeps the glyph inside that rectangle.
		/// </summary>
		private const int ETO_CLIPPED    = 0x4;
		/// <summary>
		/// SetBkMode values; transparent mode lets the extra underscore glyphs draw without erasing
		/// what is already in the cell.
		/// </summary>
		private const int BK_TRANSPARENT = 1;
		private const int BK_OPAQUE      = 2;

		/// <summary>
		/// Cell size in pixels, kept at origin 0,0; every drawing path offsets it by the cell
		/// position x, y.
		/// </summary>
		private Rectangle rectTgt;
		/// <summary>
		/// When true, Dispose returns at once; only the private constructor that creates the shared
		/// default font sets it.
		/// </summary>
		private bool noCopyFont;
		/// <summary>
		/// Column and row boundaries of the 3×3 box-drawing grid: entries 0 and 3 are the cell
		/// edges, entries 1 and 2 enclose a centred line lineWidth pixels thick.
		/// </summary>
		private int[] widths, heights;
		/// <summary>
		/// Selects the bitmap-font paths, where characters are turned into code page 437 glyph
		/// indexes.
		/// </summary>
		private bool dosFont;
		/// <summary>
		/// Four fonts indexed by style bits (0 regular, 1 bold, 2 italic, 3 bold italic); styles
		/// the family info lacks alias an earlier entry, so several slots can hold the same Font.
		/// </summary>
		private Font[] font;
		/// <summary>
		/// Pixel offset added to the text origin, taken from TerminalFontInfo.GetRenderMetrics.
		/// </summary>
		private Point ofs;
		/// <summary>
		/// GDI handles from font[i].ToHfont() with the same indexing, built on Windows only and
		/// deleted in ReleaseResources.
		/// </summary>
		private IntPtr[] hfonts;

		/// <summary>
		/// Cached one-character strings for code points below 0x100, filled on non-Windows so GDI+
		/// text drawing does not allocate per cell.
		/// </summary>
		private string[] charStrings;
		/// <summary>
		/// Windows bitmap-font brushes, one per glyph index 0 to 255.
		/// </summary>
		private GdiObjectHandle[] glyphBrushes;
		/// <summary>
		/// Non-Windows bitmap-font atlas: a 1-bit indexed image holding 16 rows of 16 glyphs.
		/// </summary>
		private Bitmap dosFontImage;
		/// <summary>
		/// GDI+ image pointer of dosFontImage read by reflection; while zero, palette changes go
		/// through the Palette property instead.
		/// </summary>
		private IntPtr nativeImage;
		/// <summary>
		/// Unmanaged GDI+ ColorPalette block: flags 0, count 2, then the background and foreground
		/// ARGB entries at offsets 8 and 12.
		/// </summary>
		private IntPtr paletteBuffer;
		/// <summary>
		/// Colours last written to the atlas palette; the palette is rewritten only when a
		/// requested colour differs from them.
		/// </summary>
		private int paletteForeColor;
		private int paletteBackColor;
		private static FieldInfo nativeImageField;
		/// <summary>
		/// Horizontal pixel distance between glyphs in the atlas: 16 when cells are 9 wide, 8
		/// otherwise.
		/// </summary>
		private int glyphStride;
		private Encoding encoding;
		/// <summary>
		/// One-element buffers reused by DrawCharacter so encoding a character does not allocate.
		/// </summary>
		private char[] charBuffer;
		private byte[] byteBuffer;
		/// <summary>
		/// Shared by all instances, created once by the first Create call and not released by
		/// ReleaseResources.
		/// </summary>
		private static GdiObjectHandle[] shadeBrushes;
		/// <summary>
		/// State last set on the device context, used to skip redundant GDI calls;
		/// ResetDrawingState sets each to -1, and without a reset a value equal to the cached one
		/// is assumed already selected.
		/// </summary>
		private int lastFontStyle;
		private int lastTextColor;
		private int lastBkColor;

		/// <summary>
		/// Builds a font from raw bitmap data, one byte per glyph row, with an optional blank or
		/// extended ninth column when spacing is true.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		private TerminalFont(byte[] fontData, bool spacing) {
			if (fontData == null) throw new ArgumentNullException("font");
			// Exactly 4096 or 2048 bytes are accepted: 256 glyphs of 16 or 8 rows.
			if (fontData.Length != 256 * 16 && fontData.Length != 256 * 8) {
				throw new ArgumentException("Unrecognized font format.", "font");
			}

			this.dosFont = true;

			// Create a graphical font representation.
			this.rectTgt = new Rectangle(0, 0, spacing ? 9 : 8, fontData.Length / 256);
			if (NativeMethods.IsWindows) {
				glyphBrushes = new GdiObjectHandle[256];
				// Each glyph row takes 2 bytes because GDI monochrome bitmap rows are word
				// aligned; the buffer is reused for every glyph.
				byte[] temp = new byte[32];
				for (int j = 0; j < 256; ++j) {
					for (int k = 0; k < rectTgt.Height; ++k) {
						byte value = fontData[j * rectTgt.Height + k];
						// Inverted because a monochrome pattern brush paints 0 bits in the DC text
						// colour and 1 bits in the background colour, which SetTextColors sets to
						// foreground and background.
						temp[k * 2] = (byte)~value;
						if (rectTgt.Width == 9) {
							// Glyphs 0xC0 to 0xDF copy their rightmost pixel into the ninth column
							// so their lines reach the cell edge. Example: row 0xFF gives
							// (byte)(0xFF << 7) = 0x80, inverted 0x7F, so column nine is lit;
							// other glyphs get 0xFF, a background column.
							if ((j & 0xE0) == 0xC0) {
								temp[k * 2 + 1] = (byte)~(value << 7);
							} else {
								temp[k * 2 + 1] = 0xFF;
							}
						}
					}
					glyphBrushes[j] = new PatternBrush(rectTgt.Width, rectTgt.Height, temp);
				}
			} else {
				PixelFormat pixelFormat = PixelFormat.Format1bppIndexed;
				// 16 glyphs across and down; with spacing each glyph takes 2 bytes, the second
				// left zero, so the ninth column stays background.
				Rectangle imageRect = new Rectangle(0, 0, spacing ? 256 : 128, rectTgt.Height * 16);
				dosFontImage = new Bitmap(imageRect.Width, imageRect.Height, pixelFormat);
				BitmapData bitmapData = dosFontImage.LockBits(
					imageRect, ImageLockMode.WriteOnly, pixelFormat
				);
				IntPtr tgt = bitmapData.Scan0;
				int o = 0;
				int incr1 = spacing ? 2 : 1;
				// Stride padding skipped after each scanline's glyph bytes.
				int incr2 = bitmapData.Stride - bitmapData.Width / 8;
				int src_rectTgt_Height = rectTgt.Height;
				int src_rectTgt_Height_1 = src_rectTgt_Height - 1;
				// Shifting by 4 or 3 divides by the glyph height, which works because the height
				// is 16 or 8.
				int rowShift = src_rectTgt_Height == 16 ? 4 : 3;
				this.glyphStride = spacing ? 16 : 8;
				for (int i = 0; i < imageRect.Height; ++i) {
					// q starts at the source byte for the first glyph in this atlas row at the
					// current glyph row. Example, height 16, i = 35: (35 >> 4) << 4 = 32, times 16
					// is 512, plus 35 & 15 = 3, giving glyph 32 row 3; each step right adds 16 to
					// reach the next glyph.
					int q = (i >> rowShift) << 4;
					q *= src_rectTgt_Height;
					q += i & src_rectTgt_Height_1;
					for (int j = 0; j < imageRect.Width; j += this.glyphStride) {
						Marshal.WriteByte(tgt, o, fontData[q]);
						o += incr1;
						q += src_rectTgt_Height;
					}
					o += incr2;
				}
				dosFontImage.UnlockBits(bitmapData);

				// Two field names are tried for the native GDI+ image; if neither exists,
				// nativeImage stays zero and paletteBuffer is never allocated.
				nativeImageField = typeof(Image).GetField("nativeObject", BindingFlags.Instance | BindingFlags.NonPublic);
				if (nativeImageField == null) {
					nativeImageField = typeof(Image).GetField("nativeImage", BindingFlags.Instance | BindingFlags.NonPublic);
				}
				if (nativeImageField != null) {
					object val = nativeImageField.GetValue(dosFontImage);
					if (val is IntPtr) {
						this.nativeImage = (IntPtr)(val);
					}
					paletteBuffer = Marshal.AllocHGlobal(16);
					Marshal.WriteInt32(paletteBuffer, 0, 0);
					Marshal.WriteInt32(paletteBuffer, 4, 2);
				}

				// Start the cached palette colours at -1; DrawCharacter compares requested colours
				// against these.
				paletteBackColor = -1;
				paletteForeColor = -1;
			}

			// Maps characters outside printable ASCII to glyph bytes in DrawCharacter.
			this.encoding = Encoding.GetEncoding("IBM437");
			this.charBuffer = new char[1];
			this.byteBuffer = new byte[1];
		}
		/// <summary>
		/// Used only for the shared default: a 10-point generic monospace font whose noCopyFont
		/// flag keeps Dispose from releasing it.
		/// </summary>
		private TerminalFont(bool spacing) : this(FontFamily.GenericMonospace, 10) {
			this.noCopyFont = spacing;
		}
		/// <summary>
		/// Unlike the public constructors, this one does not check IsSupportedFamily.
		/// </summary>
		internal TerminalFont(Font font) {
			Create(new TerminalFontInfo(font.FontFamily, font.Size));
		}
		public TerminalFont(string familyName, float emSize) {
			// Family lookup is case-insensitive; a missing or unsupported family is rejected
			// before any resources are made.
			FontFamily family = SearchFamily(familyName);
			if (family == null) {
				throw new ArgumentException("Font family not found.", "familyName");
			} else if (!IsSupportedFamily(family)) {
				throw new ArgumentException("Unsupported font family.", "familyName");
			}
			Create(new TerminalFontInfo(family, emSize));
		}
		public TerminalFont(FontFamily family, float emSize) {
			if (!IsSupportedFamily(family)) {
				throw new ArgumentException("Unsupported font family.", "family");
			}
			Create(new TerminalFontInfo(family, emSize));
		}
		public TerminalFont(TerminalFontInfo info) {
			// A null info falls back to a default TerminalFontInfo.
			if (info == null) {
				info = new TerminalFontInfo();
			}
			Create(info);
		}

		private static readonly TerminalFont defaultFont = new TerminalFont(true);
		/// <summary>
		/// Indexed by ch - '▖' (U+2596). Bits select quadrants as the drawing code uses them: 1
		/// upper left, 2 upper right, 4 lower left, 8 lower right. Example: '▙' is 13 = 1 + 4 + 8.
		/// </summary>
		private static byte[] quadrantMasks = { 4, 8, 1, 13, 9, 7, 11, 2, 6, 14 };
		/// <summary>
		/// Indexed by ch - 0x2500; only the low four bits choose grid cells: 1 right arm, 2 upper
		/// arm, 4 left arm, 8 lower arm. Example: '─' at index 0 is 5 (left and right), '│' at
		/// index 2 is 10 (up and down).
		/// </summary>
		private static byte[] boxDrawingMasks = {
			5, 5, 10, 10, 5, 5, 10, 10, 5, 5, 10, 10,
			9, 9, 9, 9, 12, 12, 12, 12, 3, 3, 3, 3,
			6,6,6,6, 11, 11, 11, 11, 11, 11, 11, 11,
			14, 14, 14, 14, 14, 14, 14, 14, 13, 13, 13, 13, 13, 13, 13, 13,
			7, 7, 7, 7, 7, 7, 7, 7, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15,
			5, 5, 10, 10, 85, 170, 25, 137, 153, 76, 140, 204, 19, 35, 51, 70, 38, 86, 27, 171, 187, 78, 174, 238, 93, 141, 221,
			87, 39, 119, 95, 175, 255, 9, 12, 6, 3, 0, 0, 0, 4, 2, 1, 8, 4, 2, 1, 8, 5, 10,
			5, 10
		};
		/// <summary>
		/// One entry per 3×3 grid cell in column-major order (column * 3 + row); the centre entry
		/// 15 lights whenever any arm does, and the corners are always background.
		/// </summary>
		private static byte[] boxDrawingBits = {
			0, 4, 0, 2, 15, 8, 0, 1, 0
		};

		public int Width {
			get { return rectTgt.Width; }
		}
		public int Height {
			get { return rectTgt.Height; }
		}
		internal static TerminalFont DefaultFont {
			get { return defaultFont; }
		}
		/// <summary>
		/// Regular font of an outline font, or null for a bitmap font, where font is never set.
		/// </summary>
		internal Font PrimaryFont {
			get {
				if (font == null) {
					return null;
				} else if (font.Length > 0) {
					return font[0];
				}
				return null;
			}
		}

		/// <summary>
		/// Builds an 8×8 monochrome pattern alternating two row bytes; each row takes 2 bytes for
		/// word alignment, the second left zero.
		/// </summary>
		private static GdiObjectHandle CreatePatternBrush(byte evenRows, byte oddRows) {
			byte[] temp = new byte[16];
			for (int i = 0; i < 8; ++i) {
				if ((i & 1) == 0) {
					temp[i * 2] = evenRows;
				} else {
					temp[i * 2] = oddRows;
				}
			}
			return new PatternBrush(8, 8, temp);
		}

		public static TerminalFont FromDosFont(byte[] font) {
			return new TerminalFont(font, true);
		}
		public static TerminalFont FromDosFont(byte[] font, bool spacing) {
			return new TerminalFont(font, spacing);
		}
		internal static FontFamily SearchFamily(string familyName) {
			if (familyName == null) throw new ArgumentNullException("familyName");
			FontFamily fontFamily;
			// Returns the first installed family whose name matches ignoring case with the
			// invariant culture, or null when none does.
			foreach (FontFamily value in FontFamily.Families) {
				fontFamily = value;
				if (string.Compare(familyName, fontFamily.Name, true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
					return fontFamily;
				}
			}
			return null;
		}
		public static bool IsSupportedFamily(string familyName) {
			FontFamily family = SearchFamily(familyName);
			if (family == null) {
				return false;
			}
			return IsSupportedFamily(family);
		}
		public static bool IsSupportedFamily(FontFamily family) {
			if (family == null) throw new ArgumentNullException("family");
			// Only the Regular style is required because Create always builds font[0] as Regular.
			return family.IsStyleAvailable(FontStyle.Regular);
		}

		/// <summary>
		/// Builds the styled fonts and platform handles, then derives the cell size from a
		/// measurement and the box-drawing grid from that size.
		/// </summary>
		private void Create(TerminalFontInfo info) {
			FontFamily family     = info.Family;
			float      emSize     = info.FontSize;

			SizeF      extra, scale;
			// extra is added to and scale multiplies the measured size below; ofs is kept for text
			// placement.
			info.GetRenderMetrics(out extra, out scale, out this.ofs);

			bool       hasBold   = 0 != (info.Styles & TerminalFontStyles.Bold  );
			bool       hasItalic = 0 != (info.Styles & TerminalFontStyles.Italic);

			this.font = new Font[4];
			this.font[0] = new Font(family, emSize, FontStyle.Regular);

			if (hasBold) {
				this.font[1] = new Font(family, emSize, FontStyle.Bold);
			} else {
				this.font[1] = this.font[0];
			}
			if (hasItalic) {
				this.font[2] = new Font(family, emSize, FontStyle.Italic);
			} else {
				this.font[2] = this.font[0];
			}
			// Slot 3 falls back to bold when only bold exists, otherwise to slot 2, which is
			// italic or the regular font.
			if (hasBold && hasItalic) {
				this.font[3] = new Font(family, emSize, FontStyle.Bold | FontStyle.Italic);
			} else if (hasBold) {
				this.font[3] = this.font[1];
			} else {
				this.font[3] = this.font[2];
			}

			if (NativeMethods.IsWindows) {
				this.hfonts = new IntPtr[4];
				for (int i = 0; i < 4; ++i) {
					hfonts[i] = font[i].ToHfont();
				}
			} else {
				charStrings = new string[256];
				for (int i = 0; i < charStrings.Length; ++i) {
					charStrings[i] = ((char)i).ToString();
				}
			}
			// Mostly-1 patterns show mostly background, so light shade uses 238/187 (one
			// foreground pixel in four), medium 85/170 and dark 17/68.
			if (shadeBrushes == null) {
				shadeBrushes = new GdiObjectHandle[3];
				shadeBrushes[0] = CreatePatternBrush(238, 187);
				shadeBrushes[1] = CreatePatternBrush(85, 170);
				shadeBrushes[2] = CreatePatternBrush(17, 68);
			}

			int    front, frontHeight;
			using (var dw = new Bitmap(32, 32))
			using (var gr = Graphics.FromImage(dw))
			{
				string   M = "WMH";
				// Averages the width of three wide letters in slot 3, the heaviest style
				// available, so no style overflows the cell.
				SizeF mSize = gr.MeasureString(M, this.font[3]);
				front = (int)((mSize.Width / M.Length + extra.Width) * scale.Width);
				frontHeight = (int)((mSize.Height + extra.Height) * scale.Height);
				// Enforce a minimum size.
				front = Math.Max(front, 4);
				frontHeight = Math.Max(frontHeight, 4);
				this.rectTgt = new Rectangle(0, 0, front, frontHeight);
			}
			// Box-drawing line thickness is about a seventh of the smaller side. Example, 8×16
			// cell: lineWidth 1, before 1, after 0, giving widths {0, 3, 4, 8} and heights {0, 7,
			// 8, 16}.
			int lineWidth = Math.Max(1, Math.Min(front, frontHeight) / 7);
			int before = lineWidth / 2 + (lineWidth & 1);
			int after  = lineWidth / 2;
			int half   = front / 2;
			this.widths = new int[4];
			this.widths[0] = 0;
			this.widths[1] = half - before;
			this.widths[2] = half + after;
			this.widths[3] = front;
			half = frontHeight / 2;
			this.heights = new int[4];
			this.heights[0] = 0;
			this.heights[1] = half - before;
			this.heights[2] = half + after;
			this.heights[3] = frontHeight;
		}
		/// <summary>
		/// Call before drawing on a device context whose selected font and colours are unknown, so
		/// the next draw sets them again.
		/// </summary>
		internal void ResetDrawingState() {
			this.lastFontStyle = -1;
			this.lastTextColor = -1;
			this.lastBkColor = -1;
		}
		[System.Security.SecuritySafeCritical]
		private void SetTextColors(IntPtr hdc, int textColor, int bkColor) {
			if (this.lastTextColor != textColor) {
				NativeMethods.SetTextColor(hdc, textColor);
				this.lastTextColor = textColor;
			}
			if (this.lastBkColor != bkColor) {
				NativeMethods.SetBkColor(hdc, bkColor);
				this.lastBkColor = bkColor;
			}
		}

		/// <summary>
		/// Paints one cell at x, y. With a zero hdc it draws through the Graphics object; otherwise
		/// it fills rectangles or calls ExtTextOutW on hdc, which must use the cached state kept by
		/// SetTextColors and lastFontStyle.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		internal void DrawCharacter(Graphics graphics, IntPtr hdc, char ch, int x, int y, FontStyle style, SolidColorBrush foreBrush, SolidColorBrush backBrush) {
			if (foreBrush == null)
				throw new InvalidOperationException("Foreground brush cannot be null.");
			if (backBrush == null)
				throw new InvalidOperationException("Background brush cannot be null.");
			byte drawIndex = 0;
			if (this.dosFont) {
				// Printable ASCII is its own glyph index; other characters go through code page
				// 437.
				if (ch >= ' ' && ch < 127) {
					drawIndex = (byte)ch;
				} else {
					// Cleared first so a character that writes no byte maps to glyph 0.
					byteBuffer[0] = 0;
					charBuffer[0] = ch;
					encoding.GetBytes(charBuffer, 0, 1, byteBuffer, 0);
					drawIndex = byteBuffer[0];
				}
			}
			if (hdc == IntPtr.Zero) {
				if (this.dosFont) {
					int backColor = backBrush.Color.ToArgb();
					int foreColor = foreBrush.Color.ToArgb();
					// Palette is rewritten only for a new colour pair, either straight into the
					// native image or through a copy of the Palette property.
					if (this.paletteBackColor != backColor || this.paletteForeColor != foreColor) {
						this.paletteBackColor = backColor;
						this.paletteForeColor = foreColor;
						if (this.nativeImage != IntPtr.Zero) {
							Marshal.WriteInt32(paletteBuffer, 8, backColor);
							Marshal.WriteInt32(paletteBuffer, 12, foreColor);
							NativeMethods.GdipSetImagePalette(this.nativeImage, paletteBuffer);
						} else {
							var u = dosFontImage.Palette;
							u.Entries[0] = backBrush.Color;
							u.Entries[1] = foreBrush.Color;
							dosFontImage.Palette = u;
						}
					}
					// Source rectangle from the 16×16 atlas: column is the low nibble, row the
					// high nibble. Example, 9-wide 16-tall font, index 0x41: x = 1 * 16 = 16, y =
					// 4 * 16 = 64.
					int h = rectTgt.Height;
					Rectangle r = new Rectangle(
						(drawIndex      & 0x0F) * glyphStride,
						((drawIndex >> 4) & 0x0F) * h,
						rectTgt.Width,
						h
					);
					graphics.DrawImage(dosFontImage, x, y, r, GraphicsUnit.Pixel);
				} else {
					int fontStyleValue = (int)style;
					int fontIndex = fontStyleValue & (STYLE_BOLD | STYLE_ITALIC);
					Font themedFont = this.font[fontIndex];
					RectangleF cellRect = new RectangleF(x, y, rectTgt.Width, rectTgt.Height);
					// The background is cleared only inside the cell, then the clip is dropped
					// before text is drawn.
					graphics.SetClip(cellRect);
					graphics.Clear(backBrush.Color);
					graphics.ResetClip();
					if (ch != ' ') {
						String str;
						if (ch < 0x100) {
							str = charStrings[ch];
						} else {
							str = ch.ToString();
						}
						graphics.DrawString(str, themedFont, foreBrush.Brush, cellRect, StringFormat.GenericTypographic);
					}
				}
				return;
			}
			NativeRect r1 = new NativeRect(x, y, rectTgt.Width, rectTgt.Height);
			// Bitmap glyphs are one brush fill; space and full block (U+2588) fall through to the
			// rectangle code below.
			if (this.dosFont && ch != ' ' && ch != 0x2588) {
				this.SetTextColors(hdc, foreBrush.ColorRef, backBrush.ColorRef);
				NativeMethods.FillRect(hdc, ref r1, glyphBrushes[drawIndex].Handle);
				if ((style & FontStyle.Underline) != 0) {
					// Underline row sits at 14/16 of the cell height: row 14 for 16-row glyphs,
					// row 7 for 8-row.
					r1 = new NativeRect(x, y + rectTgt.Height * 14 / 16, rectTgt.Width, 1);
					NativeMethods.FillRect(hdc, ref r1, foreBrush.Handle);
				}
				return;
			}
			int blockWidth, blockHeight;
			switch (ch) {
				case '_':   // underline
					// In cells under 16 pixels tall an underscore is drawn as a one-pixel bottom
					// line; taller cells fall through to the text path.
					if (rectTgt.Height < 16) {
						NativeMethods.FillRect(hdc, ref r1, backBrush.Handle);
						r1 = new NativeRect(0, rectTgt.Height - 1, rectTgt.Width - 1, 1);
						r1.Offset(x, y);
						NativeMethods.FillRect(hdc, ref r1, foreBrush.Handle);
						return;
					}
					break;
				case ' ':
					NativeMethods.FillRect(hdc, ref r1, backBrush.Handle);
					// A space with underline or strikeout continues to the text path so its
					// underline is drawn.
					if ((style & (FontStyle.Underline | FontStyle.Strikeout)) == 0) {
						return;
					}
					break;
				case '▀':   // upper half block
					r1 = new NativeRect(0, 0, rectTgt.Width, rectTgt.Height / 2);
					r1.Offset(x, y);
					NativeMethods.FillRect(hdc, ref r1, foreBrush.Handle);
					r1 = new NativeRect(0, rectTgt.Height / 2, rectTgt.Width, rectTgt.Height - rectTgt.Height / 2);
					r1.Offset(x, y);
					NativeMethods.FillRect(hdc, ref r1, backBrush.Handle);
					return;
				case '▁':   // lower one eighth block
				case '▂':   // lower one quarter block
				case '▃':   // lower three eighths block
				case '▄':   // lower half block
				case '▅':   // lower five eighths block
				case '▆':   // lower three quarters block
				case '▇':   // lower seven eighths block
					// 9608 is U+2588, so 9608 - ch is the eighths of background above the block.
					// Example, '▂' (U+2582) in a 16-pixel cell: 6 * 16 / 8 = 12 rows background, 4
					// rows foreground.
					blockHeight = 9608 - ch;
					blockHeight = blockHeight * rectTgt.Height / 8;
					r1 = new NativeRect(0, 0, rectTgt.Width, blockHeight);
					r1.Offset(x, y);
					NativeMethods.FillRect(hdc, ref r1, backBrush.Handle);
					r1 = new NativeRect(0, blockHeight, rectTgt.Width, rectTgt.Height - blockHeight);
					r1.Offset(x, y);
					NativeMethods.FillRect(hdc, ref r1, foreBrush.Handle);
					return;
				case '█':   // full block
					NativeMethods.FillRect(hdc, ref r1, foreBrush.Handle);
					return;
				case '▉':   // left seven eighths block
				case '▊':   // left three quarters block
				case '▋':   // left five eighths block
				case '▌':   // left half block
				case '▍':   // left three eighths block
				case '▎':   // left one quarter block
				case '▏':   // left one eighths block
					// 9616 is U+2590, so 9616 - ch is the eighths of foreground from the left.
					// Example, '▎' (U+258E) in a 9-pixel cell: 2 * 9 / 8 = 2 columns.
					blockWidth = 9616 - ch;
					blockWidth = blockWidth * rectTgt.Width / 8;
					r1 = new NativeRect(0, 0, blockWidth, rectTgt.Height);
					r1.Offset(x, y);
					NativeMethods.FillRect(hdc, ref r1, foreBrush.Handle);
					r1 = new NativeRect(blockWidth, 0, rectTgt.Width - blockWidth, rectTgt.Height);
					r1.Offset(x, y);
					NativeMethods.FillRect(hdc, ref r1, backBrush.Handle);
					return;
				case '▐':   // right half block
					r1 = new NativeRect(0, 0, rectTgt.Width / 2, rectTgt.Height);
					r1.Offset(x, y);
					NativeMethods.FillRect(hdc, ref r1, backBrush.Handle);
					r1 = new NativeRect(rectTgt.Width / 2, 0, rectTgt.Width - rectTgt.Width / 2, rectTgt.Height);
					r1.Offset(x, y);
					NativeMethods.FillRect(hdc, ref r1, foreBrush.Handle);
					return;
				case '░':   // light shade
				case '▒':   // medium shade
				case '▓':   // dark shade
					this.SetTextColors(hdc, foreBrush.ColorRef, backBrush.ColorRef);
					// ch - '░' gives 0, 1 or 2 for light, medium and dark shade brushes.
					NativeMethods.FillRect(hdc, ref r1, shadeBrushes[ch - '░'].Handle);
					return;
				case '▔':   // upper one eighth block
					blockHeight = 1;
					blockHeight = blockHeight * rectTgt.Height / 8;
					r1 = new NativeRect(0, 0, rectTgt.Width, blockHeight);
					r1.Offset(x, y);
					NativeMethods.FillRect(hdc, ref r1, foreBrush.Handle);
					r1 = new NativeRect(0, blockHeight, rectTgt.Width, rectTgt.Height - blockHeight);
					r1.Offset(x, y);
					NativeMethods.FillRect(hdc, ref r1, backBrush.Handle);
					return;
				case '▕':   // right one eighth block
					blockWidth = 7;
					blockWidth = blockWidth * rectTgt.Width / 8;
					r1 = new NativeRect(0, 0, blockWidth, rectTgt.Height);
					r1.Offset(x, y);
					NativeMethods.FillRect(hdc, ref r1, backBrush.Handle);
					r1 = new NativeRect(blockWidth, 0, rectTgt.Width - blockWidth, rectTgt.Height);
					r1.Offset(x, y);
					NativeMethods.FillRect(hdc, ref r1, foreBrush.Handle);
					return;
				case '▖':   // quadrant lower left
				case '▗':   // quadrant lower right
				case '▘':   // quadrant upper left
				case '▙':   // quadrant upper left and lower left and lower right
				case '▚':   // quadrant upper left and lower right
				case '▛':   // quadrant upper left and upper right and lower left
				case '▜':   // quadrant upper left and upper right and lower right
				case '▝':   // quadrant upper right
				case '▞':   // quadrant upper right and lower left
				case '▟':   // quadrant upper right and lower left and lower right
					int wb = quadrantMasks[ch - '▖'];
					// Right and lower quadrants take the remaining pixels, so odd cell sizes are
					// fully covered.
					blockWidth = rectTgt.Width / 2;
					blockHeight = rectTgt.Height / 2;
					for (int bit = 1; bit <= 8; bit <<= 1) {
						IntPtr quadrantBrush;
						switch (wb & bit) {
							case 0:
								quadrantBrush = backBrush.Handle;
								break;
							default:
								quadrantBrush = foreBrush.Handle;
								break;
						}
						switch (bit) {
							default:
								break;
							case 8:
								r1 = new NativeRect(blockWidth, blockHeight, rectTgt.Width - blockWidth, rectTgt.Height - blockHeight);
								r1.Offset(x, y);
								NativeMethods.FillRect(hdc, ref r1, quadrantBrush);
								break;
							case 1:
								r1 = new NativeRect(0, 0, blockWidth, blockHeight);
								r1.Offset(x, y);
								NativeMethods.FillRect(hdc, ref r1, quadrantBrush);
								break;
							case 2:
								r1 = new NativeRect(blockWidth, 0, rectTgt.Width - blockWidth, blockHeight);
								r1.Offset(x, y);
								NativeMethods.FillRect(hdc, ref r1, quadrantBrush);
								break;
							case 4:
								r1 = new NativeRect(0, blockHeight, blockWidth, rectTgt.Height - blockHeight);
								r1.Offset(x, y);
								NativeMethods.FillRect(hdc, ref r1, quadrantBrush);
								break;
						}
					}
					return;
				case '■':   // black square
					NativeMethods.FillRect(hdc, ref r1, backBrush.Handle);
					// A centred square half the cell's width and height on a background fill.
					r1 = new NativeRect(rectTgt.Width / 4, rectTgt.Height / 4, rectTgt.Width / 2, rectTgt.Height / 2);
					r1.Offset(x, y);
					NativeMethods.FillRect(hdc, ref r1, foreBrush.Handle);
					return;
			}
			// Characters outside the box-drawing range are drawn as text.
			if (ch < 0x2500 || ch > 0x257F) {
				this.SetTextColors(hdc, foreBrush.ColorRef, backBrush.ColorRef);
				int charWidth = rectTgt.Width;
				// The text origin is the cell's horizontal middle plus the render offset ofs.
				int symbolX = x + ofs.X + charWidth / 2;
				int symbolY = y + ofs.Y;
				int fontStyleValue = (int)style;
				int fontIndex = fontStyleValue & (STYLE_BOLD | STYLE_ITALIC);
				if (ch != ' ') {
					// The font is selected only when the style changed since the last selection.
					if (this.lastFontStyle != fontStyleValue) {
						this.lastFontStyle = fontStyleValue;
						NativeMethods.SelectObject(hdc, this.hfonts[fontIndex]);
					}
					NativeMethods.ExtTextOutW(
						hdc, symbolX, symbolY, (ETO_CLIPPED | ETO_OPAQUE),
						ref r1, ref ch, 1, IntPtr.Zero
					);
				}
				if ((fontStyleValue & STYLE_UNDERLINE) != 0) {
					// Tall outline cells get a wider underline: two regular-font underscores drawn
					// transparently, shifted left and right. Afterwards the font for this style is
					// selected again, matching lastFontStyle.
					if (rectTgt.Height >= 16 && !this.dosFont) {
						this.lastFontStyle = fontStyleValue;
						if (this.lastFontStyle != 0) {
							NativeMethods.SelectObject(hdc, this.hfonts[0]);
						}
						NativeMethods.SetBkMode(hdc, BK_TRANSPARENT);
						ch = '_';
						// Example: a 10-pixel cell gives carretL 2, so the underscores are drawn
						// at -2 and +2 from the text origin.
						var carretL = charWidth / 5;
						symbolX -= carretL;
						NativeMethods.ExtTextOutW(
							hdc, symbolX, symbolY, ETO_CLIPPED,
							ref r1, ref ch, 1, IntPtr.Zero
						);
						symbolX += carretL * 2;
						NativeMethods.ExtTextOutW(
							hdc, symbolX, symbolY, ETO_CLIPPED,
							ref r1, ref ch, 1, IntPtr.Zero
						);
						NativeMethods.SetBkMode(hdc, BK_OPAQUE);
						if (this.lastFontStyle != 0) {
							NativeMethods.SelectObject(hdc, this.hfonts[fontIndex]);
						}
					} else {
						// In short cells and for bitmap fonts, a one-pixel line on the bottom row
						// is used instead.
						r1 = new NativeRect(0, rectTgt.Height - 1, rectTgt.Width, 1);
						r1.Offset(x, y);
						NativeMethods.FillRect(hdc, ref r1, foreBrush.Handle);
					}
				}
			} else {
				// Box drawing characters are painted as a 3x3 grid of rectangles.
				int bitmask = boxDrawingMasks[ch - 0x2500];
				// bitOfs walks boxDrawingBits in column-major order to match the j (column) and k
				// (row) loops.
				int bitOfs = 0;
				for (int j = 0; j < 3; ++j) {
					for (int k = 0; k < 3; ++k) {
						IntPtr cellBrush;
						switch (boxDrawingBits[bitOfs] & bitmask) {
							case 0:
								cellBrush = backBrush.Handle;
								break;
							default:
								cellBrush = foreBrush.Handle;
								break;
						}
						r1 = new NativeRect(this.widths[j], this.heights[k], this.widths[j + 1] - this.widths[j], this.heights[k + 1] - this.heights[k]);
						r1.Offset(x, y);
						NativeMethods.FillRect(hdc, ref r1, cellBrush);
						++bitOfs;
					}
				}
			}
		}

		/// <summary>
		/// Releases fonts, handles, brushes, the atlas and the palette block. Managed Font and
		/// Bitmap objects are disposed only when disposing is true; GDI handles and unmanaged
		/// memory are freed either way, and each slot is cleared so a second call frees nothing
		/// twice.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		private void ReleaseResources(bool disposing) {
			// Iterates four slots even for bitmap fonts, where font and hfonts are null and both
			// checks skip.
			for (int i = 0; i < 4; ++i) {
				if (disposing && this.font != null && this.font[i] != null) {
					this.font[i].Dispose();
					this.font[i] = null;
				}
				if (this.hfonts != null && this.hfonts[i] != IntPtr.Zero) {
					NativeMethods.DeleteObject(hfonts[i]);
					this.hfonts[i] = IntPtr.Zero;
				}
			}
			if (this.glyphBrushes != null) {
				for (int i = 0; i < this.glyphBrushes.Length; ++i) {
					this.glyphBrushes[i].Dispose();
				}
				this.glyphBrushes = null;
			}
			if (disposing && this.dosFontImage != null) {
				this.dosFontImage.Dispose();
				this.dosFontImage = null;
				nativeImage = IntPtr.Zero;
			}
			if (paletteBuffer != IntPtr.Zero) {
				Marshal.FreeHGlobal(paletteBuffer);
				paletteBuffer = IntPtr.Zero;
			}
		}

		// returns whether the character was succesfully drawn
		internal bool FillBlockCharacter(IRectangleOperations target, char ch, int x, int y, SolidColorBrush foreBrush, SolidColorBrush backBrush) {
			// Draws block, shade, quadrant, square, space and box-drawing characters as
			// ScrollRegion calls with ARGB colours, using the same geometry as DrawCharacter's GDI
			// path; returns true when it drew the cell and false otherwise.
			int fgColor = foreBrush.GetArgb();
			int bgColor = backBrush.GetArgb();
			int blockWidth, blockHeight;
			switch (ch) {
				case '▀':   // upper half block
					target.ScrollRegion(x, y, rectTgt.Width, rectTgt.Height / 2, foreBrush.GetArgb());
					target.ScrollRegion(x, y + rectTgt.Height / 2, rectTgt.Width, rectTgt.Height - rectTgt.Height / 2, backBrush.GetArgb());
					return true;
				case '▁':   // lower one eighth block
				case '▂':   // lower one quarter block
				case '▃':   // lower three eighths block
				case '▄':   // lower half block
				case '▅':   // lower five eighths block
				case '▆':   // lower three quarters block
				case '▇':   // lower seven eighths block
					blockHeight = 9608 - ch;
					blockHeight = blockHeight * rectTgt.Height / 8;
					target.ScrollRegion(x, y, rectTgt.Width, blockHeight, backBrush.GetArgb());
					target.ScrollRegion(x, y + blockHeight, rectTgt.Width, rectTgt.Height - blockHeight, foreBrush.GetArgb());
					return true;
				case '█':   // full block
					target.ScrollRegion(x, y, rectTgt.Width, rectTgt.Height, foreBrush.GetArgb());
					return true;
				case '▉':   // left seven eighths block
				case '▊':   // left three quarters block
				case '▋':   // left five eighths block
				case '▌':   // left half block
				case '▍':   // left three eighths block
				case '▎':   // left one quarter block
				case '▏':   // left one eighths block
					blockWidth = 9616 - ch;
					blockWidth = blockWidth * rectTgt.Width / 8;
					target.ScrollRegion(x, y, blockWidth, rectTgt.Height, foreBrush.GetArgb());
					target.ScrollRegion(x + blockWidth, y, rectTgt.Width - blockWidth, rectTgt.Height, backBrush.GetArgb());
					return true;
				case '▐':   // right half block
					target.ScrollRegion(x, y, rectTgt.Width / 2, rectTgt.Height, backBrush.GetArgb());
					target.ScrollRegion(x + rectTgt.Width / 2, y, rectTgt.Width - rectTgt.Width / 2, rectTgt.Height, foreBrush.GetArgb());
					return true;
				case '░':   // light shade
				case '▒':   // medium shade
				case '▓':   // dark shade
					Color shadeColor = foreBrush.Color;
					// Shades are a background fill overlaid by a foreground fill whose alpha is
					// shade quarters of the foreground's own.
					target.ScrollRegion(x, y, rectTgt.Width, rectTgt.Height, backBrush.GetArgb());
					// 0x2590 precedes light shade, so shade is 1, 2 or 3. Example, '▒' with alpha
					// 255: (2 * 255) >> 2 = 127.
					int shade = ch - 0x2590;
					int alpha = ((shade * shadeColor.A) >> 2) << 24;
					int red   = shadeColor.R << 16;
					int green = shadeColor.G <<  8;
					int blue  = shadeColor.B;
					int argb  = alpha + red + green + blue;
					target.ScrollRegion(x, y, rectTgt.Width, rectTgt.Height, argb);
					return true;
				case '▔':   // upper one eighth block
					blockHeight = 1;
					blockHeight = blockHeight * rectTgt.Height / 8;
					target.ScrollRegion(x, y, rectTgt.Width, blockHeight, foreBrush.GetArgb());
					target.ScrollRegion(x, y + blockHeight, rectTgt.Width, rectTgt.Height - blockHeight, backBrush.GetArgb());
					return true;
				case '▕':   // right one eighth block
					blockWidth = 7;
					blockWidth = blockWidth * rectTgt.Width / 8;
					target.ScrollRegion(x, y, blockWidth, rectTgt.Height, backBrush.GetArgb());
					target.ScrollRegion(x + blockWidth, y, rectTgt.Width - blockWidth, rectTgt.Height, foreBrush.GetArgb());
					return true;
				case '▖':   // quadrant lower left
				case '▗':   // quadrant lower right
				case '▘':   // quadrant upper left
				case '▙':   // quadrant upper left and lower left and lower right
				case '▚':   // quadrant upper left and lower right
				case '▛':   // quadrant upper left and upper right and lower left
				case '▜':   // quadrant upper left and upper right and lower right
				case '▝':   // quadrant upper right
				case '▞':   // quadrant upper right and lower left
				case '▟':   // quadrant upper right and lower left and lower right
					int wb = quadrantMasks[ch - '▖'];
					blockWidth  = rectTgt.Width  / 2;
					blockHeight = rectTgt.Height / 2;
					for (int bit = 1; bit <= 8; bit <<= 1) {
						int cargb;
						switch (wb & bit) {
							case 0:
								cargb = bgColor;
								break;
							default:
								cargb = fgColor;
								break;
						}
						switch (bit) {
							default:
								break;
							case 8:
								target.ScrollRegion(x + blockWidth, y + blockHeight, rectTgt.Width - blockWidth, rectTgt.Height - blockHeight, cargb);
								break;
							case 1:
								target.ScrollRegion(x, y, blockWidth, blockHeight, cargb);
								break;
							case 2:
								target.ScrollRegion(x + blockWidth, y, rectTgt.Width - blockWidth, blockHeight, cargb);
								break;
							case 4:
								target.ScrollRegion(x, y + blockHeight, blockWidth, rectTgt.Height - blockHeight, cargb);
								break;
						}
					}
					return true;
				case '■':   // black square
					target.ScrollRegion(x, y, rectTgt.Width, rectTgt.Height, backBrush.GetArgb());
					target.ScrollRegion(x + rectTgt.Width / 4, y + rectTgt.Height / 4, rectTgt.Width / 2, rectTgt.Height / 2, foreBrush.GetArgb());
					return true;
				case ' ':
					target.ScrollRegion(x, y, rectTgt.Width, rectTgt.Height, backBrush.GetArgb());
					return true;
			}
			// this handles characters from the box drawing range
			if (0x2500 <= ch && ch < 0x2580) {
				// Same 3×3 grid as DrawCharacter, with widths and heights giving cell offsets and
				// sizes.
				int bitmask = boxDrawingMasks[ch - 0x2500];
				int bitOfs = 0;
				for (int j = 0; j < 3; ++j) {
					for (int k = 0; k < 3; ++k) {
						int cargb;
						switch (boxDrawingBits[bitOfs] & bitmask) {
							case 0:
								cargb = bgColor;
								break;
							default:
								cargb = fgColor;
								break;
						}
						target.ScrollRegion(x + widths[j], y + heights[k], widths[j + 1] - widths[j], heights[k + 1] - heights[k], cargb);
						++bitOfs;
					}
				}
				return true;
			}
			// Any other character was not drawn.
			return false;
		}

		/// <summary>
		/// The shared default font skips release and stays usable; otherwise resources go now and
		/// finalization is suppressed.
		/// </summary>
		public void Dispose() {
			if (noCopyFont)
				return;
			ReleaseResources(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Finalizer path: managed Font and Bitmap objects are left alone; only handles, brushes
		/// and unmanaged memory are released.
		/// </summary>
		~TerminalFont() {
			ReleaseResources(false);
		}
	}
}
