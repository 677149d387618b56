using System;
using System.Drawing;
using System.Globalization;

namespace AlsaVia.TerminalEmulation
{
	// Provides information for a terminal font style.
	public class TerminalFontInfo
	{
		// Font family.
		private FontFamily _family;

		// Font size.
		private float _fontSize;

		// Extra font size.
		private Size _extraSize;

		// Offet from the standard character position.
		private Point _characterPosition;

		// Font styles.
		private TerminalFontStyles _styles;

		// Initializes a new instance of the TerminalFontInfo class.
		public TerminalFontInfo()
		{
			// GenericMonospace is the fallback family; both family setters also reset to it when
			// given null instead of throwing.
			_family = FontFamily.GenericMonospace;
			FontSize = 10;
			// Bold and Italic are both enabled by default; the two-argument constructor keeps
			// these styles because it chains to this one.
			Styles = TerminalFontStyles.Bold | TerminalFontStyles.Italic;
		}

		// Initializes a new instance of the TerminalFontInfo class.
		internal TerminalFontInfo(FontFamily family, float fontSize)
			:
			this()
		{
			_family = family;
			FontSize = fontSize;
		}

		// Gets or sets the name of the font's family.
		// Returns:
		//     The name of a font family.
		// Exceptions:
		//   System.ArgumentException:
		//     Value does not match the name of any installed font.
		public string FamilyName
		{
			get
			{
				return _family.Name;
			}

			set
			{
				if (value == null) {
					_family = FontFamily.GenericMonospace;
					return;
				}

				// A null result means no installed family matched the name, so the current family
				// is left unchanged and the setter throws.
				FontFamily fontFamily = TerminalFont.SearchFamily(value);
				if (fontFamily == null) {
					throw new ArgumentException("Font family not found.", "value");
				}

				_family = fontFamily;
			}
		}

		// Gets or sets the instance of the font family.
		public FontFamily Family
		{
			get
			{
				return _family;
			}

			set
			{
				if (value == null) {
					_family = FontFamily.GenericMonospace;
					return;
				}

				// Only families accepted by TerminalFont.IsSupportedFamily are stored; anything
				// else throws and keeps the previous family.
				if (!TerminalFont.IsSupportedFamily(value)) {
					throw new ArgumentException("Unsupported font family.", "value");
				}

				_family = value;
			}
		}

		// Gets or sets the size of a font.
		// Returns:
		//     A float which gives the font size.
		public float FontSize
		{
			get
			{
				return _fontSize;
			}

			set
			{
				_fontSize = value;
			}
		}

		// Gets or sets the additional font size in pixels by which the font should
		// be increased.
		public Size ExtraSize
		{
			get
			{
				return _extraSize;
			}

			set
			{
				_extraSize = value;
			}
		}

		// Gets or sets the offset from the standard character position in pixels
		// by which the character should be displayed.
		public Point CharacterPosition
		{
			get
			{
				return _characterPosition;
			}

			set
			{
				_characterPosition = value;
			}
		}

		// Gets or sets the styles applyable to the font.
		public TerminalFontStyles Styles
		{
			get
			{
				return _styles;
			}

			set
			{
				_styles = value;
			}
		}

		/// <summary>
		/// Derives per-font drawing adjustments; off Windows it returns ExtraSize,
		/// CharacterPosition and a scale of 1 unchanged.
		/// </summary>
		internal void GetRenderMetrics(out SizeF extraSize, out SizeF scale, out Point offset)
		{
			extraSize = new SizeF(ExtraSize.Width, ExtraSize.Height);
			offset = CharacterPosition;
			scale = new SizeF(1, 1);
			if (NativeMethods.IsWindows) {
				string text = FamilyName.ToLower(CultureInfo.InvariantCulture);
				switch (text) {
					case "lucida console":
						if ((Styles & TerminalFontStyles.Bold) != TerminalFontStyles.Bold) {
							if (FontSize < 10) {
								offset.X++;
							}

							// The ratio is clamped to 0..1 across sizes 4 to 19, so the width
							// scale runs from 1 down to 0.8; for size 10, ratio 0.4 gives scale
							// 0.92.
							float ratio = Math.Max(0, Math.Min(1, (FontSize - 4) / 15));
							scale.Width = 1 - ratio + 0.8f * ratio;
						}

						break;
					case "consolas":
						if (FontSize < 10) {
							offset.X++;
						}

						break;
				}

				// The half-pixel reduction applies on Windows to every family, not only the two
				// named above.
				extraSize.Width -= 0.5f;
				extraSize.Height -= 0.5f;
			}
		}
	}
}
