using System;
using System.Globalization;
using System.Text;
using System.Drawing;

namespace AlsaVia.TerminalEmulation
{
	/// <summary>
	/// Defines color palette used to display terminal text. Provides ANSI, DOS, SCO, and PICK color schemes.
	/// </summary>
	public sealed class TerminalPalette
	{
		/// <summary>
		/// Color palette enumeration.
		/// </summary>
        private enum PaletteKind
		{
			/// <summary>
			/// ANSI color palette.
			/// </summary>
			Ansi2,
            /// <summary>
            /// DOS color palette.
            /// </summary>
            Dos2,
			/// <summary>
			/// SCO color palette.
			/// </summary>
			Sco2,
			/// <summary>
			/// Pick color palette.
			/// </summary>
			Pick2
		};

		/// <summary>
		/// Always 256 entries, in 0xAARRGGBB layout.
		/// </summary>
		private uint[] colors;
		private bool readOnly;
		/// <summary>
		/// Incremented on every successful SetColor. A reader can compare this count with an
		/// earlier value to detect palette edits.
		/// </summary>
		private int changesCount;

        /// <summary>
        /// Constructs <see cref="TerminalPalette"/> object.
        /// </summary>
        public TerminalPalette() :
            this(PaletteKind.Ansi2, false)
        {
        }

		/// <summary>
		/// Constructs <see cref="TerminalPalette"/> object.
		/// </summary>
		/// <param name="type">Color palette type.</param>
		/// <param name="readOnly">
		/// <B>true</B> to create read-only instance (such as standard ANSI, DOS, SCO, or PICK palette),
		/// <B>false</B> to create writable instance.
		/// </param>
		private TerminalPalette(PaletteKind type, bool readOnly) 
		{
			// A read-only instance shares its static table. A writable one gets its own clone, so
			// its edits never reach the shared palettes or other instances.
			this.readOnly = readOnly;
			// The type comes only from the enum values listed here, so colors is always assigned
			// before the Clone call.
			switch (type) 
			{
				case PaletteKind.Ansi2:
					colors = ansiColors;
					break;
				case PaletteKind.Dos2:
					colors = dosColors;
					break;
				case PaletteKind.Sco2:
					colors = scoColors;
					break;
				case PaletteKind.Pick2:
					colors = pickColors;
					break;
			}
			if (!readOnly)
				colors = (uint[])colors.Clone();
        }

        /// <summary>
        /// Every table holds 256 entries, so indexes 0 to 255 are always valid. The first 16 are
        /// the basic and bright colors, 16 to 231 form a 6x6x6 cube, and 232 to 255 form a 24-step
        /// gray ramp. Each value is stored as 0xAARRGGBB with alpha at 0xFF.
        /// </summary>
        private static uint[] ansiColors = new uint[] 
		{
			0xFF000000, 0xFFBB0000, 0xFF00BB00, 0xFFBBBB00, 
			0xFF0000BB, 0xFFBB00BB, 0xFF00BBBB, 0xFFBBBBBB, 
			0xFF555555, 0xFFFF5555, 0xFF55FF55, 0xFFFFFF55, 
			0xFF5555FF, 0xFFFF55FF, 0xFF55FFFF, 0xFFFFFFFF, 
			0xFF000000, 0xFF00005F, 0xFF000087, 0xFF0000AF, 
			0xFF0000D7, 0xFF0000FF, 0xFF005F00, 0xFF005F5F, 
			0xFF005F87, 0xFF005FAF, 0xFF005FD7, 0xFF005FFF, 
			0xFF008700, 0xFF00875F, 0xFF008787, 0xFF0087AF, 
			0xFF0087D7, 0xFF0087FF, 0xFF00AF00, 0xFF00AF5F, 
			0xFF00AF87, 0xFF00AFAF, 0xFF00AFD7, 0xFF00AFFF, 
			0xFF00D700, 0xFF00D75F, 0xFF00D787, 0xFF00D7AF, 
			0xFF00D7D7, 0xFF00D7FF, 0xFF00FF00, 0xFF00FF5F, 
			0xFF00FF87, 0xFF00FFAF, 0xFF00FFD7, 0xFF00FFFF, 
			0xFF5F0000, 0xFF5F005F, 0xFF5F0087, 0xFF5F00AF, 
			0xFF5F00D7, 0xFF5F00FF, 0xFF5F5F00, 0xFF5F5F5F, 
			0xFF5F5F87, 0xFF5F5FAF, 0xFF5F5FD7, 0xFF5F5FFF, 
			0xFF5F8700, 0xFF5F875F, 0xFF5F8787, 0xFF5F87AF, 
			0xFF5F87D7, 0xFF5F87FF, 0xFF5FAF00, 0xFF5FAF5F, 
			0xFF5FAF87, 0xFF5FAFAF, 0xFF5FAFD7, 0xFF5FAFFF, 
			0xFF5FD700, 0xFF5FD75F, 0xFF5FD787, 0xFF5FD7AF, 
			0xFF5FD7D7, 0xFF5FD7FF, 0xFF5FFF00, 0xFF5FFF5F, 
			0xFF5FFF87, 0xFF5FFFAF, 0xFF5FFFD7, 0xFF5FFFFF, 
			0xFF870000, 0xFF87005F, 0xFF870087, 0xFF8700AF, 
			0xFF8700D7, 0xFF8700FF, 0xFF875F00, 0xFF875F5F, 
			0xFF875F87, 0xFF875FAF, 0xFF875FD7, 0xFF875FFF, 
			0xFF878700, 0xFF87875F, 0xFF878787, 0xFF8787AF, 
			0xFF8787D7, 0xFF8787FF, 0xFF87AF00, 0xFF87AF5F, 
			0xFF87AF87, 0xFF87AFAF, 0xFF87AFD7, 0xFF87AFFF, 
			0xFF87D700, 0xFF87D75F, 0xFF87D787, 0xFF87D7AF, 
			0xFF87D7D7, 0xFF87D7FF, 0xFF87FF00, 0xFF87FF5F, 
			0xFF87FF87, 0xFF87FFAF, 0xFF87FFD7, 0xFF87FFFF, 
			0xFFAF0000, 0xFFAF005F, 0xFFAF0087, 0xFFAF00AF, 
			0xFFAF00D7, 0xFFAF00FF, 0xFFAF5F00, 0xFFAF5F5F, 
			0xFFAF5F87, 0xFFAF5FAF, 0xFFAF5FD7, 0xFFAF5FFF, 
			0xFFAF8700, 0xFFAF875F, 0xFFAF8787, 0xFFAF87AF, 
			0xFFAF87D7, 0xFFAF87FF, 0xFFAFAF00, 0xFFAFAF5F, 
			0xFFAFAF87, 0xFFAFAFAF, 0xFFAFAFD7, 0xFFAFAFFF, 
			0xFFAFD700, 0xFFAFD75F, 0xFFAFD787, 0xFFAFD7AF, 
			0xFFAFD7D7, 0xFFAFD7FF, 0xFFAFFF00, 0xFFAFFF5F, 
			0xFFAFFF87, 0xFFAFFFAF, 0xFFAFFFD7, 0xFFAFFFFF, 
			0xFFD70000, 0xFFD7005F, 0xFFD70087, 0xFFD700AF, 
			0xFFD700D7, 0xFFD700FF, 0xFFD75F00, 0xFFD75F5F, 
			0xFFD75F87, 0xFFD75FAF, 0xFFD75FD7, 0xFFD75FFF, 
			0xFFD78700, 0xFFD7875F, 0xFFD78787, 0xFFD787AF, 
			0xFFD787D7, 0xFFD787FF, 0xFFD7AF00, 0xFFD7AF5F, 
			0xFFD7AF87, 0xFFD7AFAF, 0xFFD7AFD7, 0xFFD7AFFF, 
			0xFFD7D700, 0xFFD7D75F, 0xFFD7D787, 0xFFD7D7AF, 
			0xFFD7D7D7, 0xFFD7D7FF, 0xFFD7FF00, 0xFFD7FF5F, 
			0xFFD7FF87, 0xFFD7FFAF, 0xFFD7FFD7, 0xFFD7FFFF, 
			0xFFFF0000, 0xFFFF005F, 0xFFFF0087, 0xFFFF00AF, 
			0xFFFF00D7, 0xFFFF00FF, 0xFFFF5F00, 0xFFFF5F5F, 
			0xFFFF5F87, 0xFFFF5FAF, 0xFFFF5FD7, 0xFFFF5FFF, 
			0xFFFF8700, 0xFFFF875F, 0xFFFF8787, 0xFFFF87AF, 
			0xFFFF87D7, 0xFFFF87FF, 0xFFFFAF00, 0xFFFFAF5F, 
			0xFFFFAF87, 0xFFFFAFAF, 0xFFFFAFD7, 0xFFFFAFFF, 
			0xFFFFD700, 0xFFFFD75F, 0xFFFFD787, 0xFFFFD7AF, 
			0xFFFFD7D7, 0xFFFFD7FF, 0xFFFFFF00, 0xFFFFFF5F, 
			0xFFFFFF87, 0xFFFFFFAF, 0xFFFFFFD7, 0xFFFFFFFF, 
			0xFF080808, 0xFF121212, 0xFF1C1C1C, 0xFF262626, 0xFF303030, 
			0xFF3A3A3A, 0xFF444444, 0xFF4E4E4E, 0xFF585858, 0xFF626262, 
			0xFF6C6C6C, 0xFF767676, 0xFF808080, 0xFF8A8A8A, 0xFF949494, 
			0xFF9E9E9E, 0xFFA8A8A8, 0xFFB2B2B2, 0xFFBCBCBC, 0xFFC6C6C6, 
			0xFFD0D0D0, 0xFFDADADA, 0xFFE4E4E4, 0xFFEEEEEE
		};

        /// <summary>
        /// The DOS table differs from the ANSI table only in the first 16 entries, using 0xAA
        /// intensities. Index 3 is 0xAA5500 rather than a plain 0xAAAA00 yellow.
        /// </summary>
        private static uint[] dosColors = new uint[] 
		{
			0xFF000000, 0xFFAA0000, 0xFF00AA00, 0xFFAA5500, 
			0xFF0000AA, 0xFFAA00AA, 0xFF00AAAA, 0xFFAAAAAA, 
			0xFF555555, 0xFFFF5555, 0xFF55FF55, 0xFFFFFF55, 
			0xFF5555FF, 0xFFFF55FF, 0xFF55FFFF, 0xFFFFFFFF, 
			0xFF000000, 0xFF00005F, 0xFF000087, 0xFF0000AF, 
			0xFF0000D7, 0xFF0000FF, 0xFF005F00, 0xFF005F5F, 
			0xFF005F87, 0xFF005FAF, 0xFF005FD7, 0xFF005FFF, 
			0xFF008700, 0xFF00875F, 0xFF008787, 0xFF0087AF, 
			0xFF0087D7, 0xFF0087FF, 0xFF00AF00, 0xFF00AF5F, 
			0xFF00AF87, 0xFF00AFAF, 0xFF00AFD7, 0xFF00AFFF, 
			0xFF00D700, 0xFF00D75F, 0xFF00D787, 0xFF00D7AF, 
			0xFF00D7D7, 0xFF00D7FF, 0xFF00FF00, 0xFF00FF5F, 
			0xFF00FF87, 0xFF00FFAF, 0xFF00FFD7, 0xFF00FFFF, 
			0xFF5F0000, 0xFF5F005F, 0xFF5F0087, 0xFF5F00AF, 
			0xFF5F00D7, 0xFF5F00FF, 0xFF5F5F00, 0xFF5F5F5F, 
			0xFF5F5F87, 0xFF5F5FAF, 0xFF5F5FD7, 0xFF5F5FFF, 
			0xFF5F8700, 0xFF5F875F, 0xFF5F8787, 0xFF5F87AF, 
			0xFF5F87D7, 0xFF5F87FF, 0xFF5FAF00, 0xFF5FAF5F, 
			0xFF5FAF87, 0xFF5FAFAF, 0xFF5FAFD7, 0xFF5FAFFF, 
			0xFF5FD700, 0xFF5FD75F, 0xFF5FD787, 0xFF5FD7AF, 
			0xFF5FD7D7, 0xFF5FD7FF, 0xFF5FFF00, 0xFF5FFF5F, 
			0xFF5FFF87, 0xFF5FFFAF, 0xFF5FFFD7, 0xFF5FFFFF, 
			0xFF870000, 0xFF87005F, 0xFF870087, 0xFF8700AF, 
			0xFF8700D7, 0xFF8700FF, 0xFF875F00, 0xFF875F5F, 
			0xFF875F87, 0xFF875FAF, 0xFF875FD7, 0xFF875FFF, 
			0xFF878700, 0xFF87875F, 0xFF878787, 0xFF8787AF, 
			0xFF8787D7, 0xFF8787FF, 0xFF87AF00, 0xFF87AF5F, 
			0xFF87AF87, 0xFF87AFAF, 0xFF87AFD7, 0xFF87AFFF, 
			0xFF87D700, 0xFF87D75F, 0xFF87D787, 0xFF87D7AF, 
			0xFF87D7D7, 0xFF87D7FF, 0xFF87FF00, 0xFF87FF5F, 
			0xFF87FF87, 0xFF87FFAF, 0xFF87FFD7, 0xFF87FFFF, 
			0xFFAF0000, 0xFFAF005F, 0xFFAF0087, 0xFFAF00AF, 
			0xFFAF00D7, 0xFFAF00FF, 0xFFAF5F00, 0xFFAF5F5F, 
			0xFFAF5F87, 0xFFAF5FAF, 0xFFAF5FD7, 0xFFAF5FFF, 
			0xFFAF8700, 0xFFAF875F, 0xFFAF8787, 0xFFAF87AF, 
			0xFFAF87D7, 0xFFAF87FF, 0xFFAFAF00, 0xFFAFAF5F, 
			0xFFAFAF87, 0xFFAFAFAF, 0xFFAFAFD7, 0xFFAFAFFF, 
			0xFFAFD700, 0xFFAFD75F, 0xFFAFD787, 0xFFAFD7AF, 
			0xFFAFD7D7, 0xFFAFD7FF, 0xFFAFFF00, 0xFFAFFF5F, 
			0xFFAFFF87, 0xFFAFFFAF, 0xFFAFFFD7, 0xFFAFFFFF, 
			0xFFD70000, 0xFFD7005F, 0xFFD70087, 0xFFD700AF, 
			0xFFD700D7, 0xFFD700FF, 0xFFD75F00, 0xFFD75F5F, 
			0xFFD75F87, 0xFFD75FAF, 0xFFD75FD7, 0xFFD75FFF, 
			0xFFD78700, 0xFFD7875F, 0xFFD78787, 0xFFD787AF, 
			0xFFD787D7, 0xFFD787FF, 0xFFD7AF00, 0xFFD7AF5F, 
			0xFFD7AF87, 0xFFD7AFAF, 0xFFD7AFD7, 0xFFD7AFFF, 
			0xFFD7D700, 0xFFD7D75F, 0xFFD7D787, 0xFFD7D7AF, 
			0xFFD7D7D7, 0xFFD7D7FF, 0xFFD7FF00, 0xFFD7FF5F, 
			0xFFD7FF87, 0xFFD7FFAF, 0xFFD7FFD7, 0xFFD7FFFF, 
			0xFFFF0000, 0xFFFF005F, 0xFFFF0087, 0xFFFF00AF, 
			0xFFFF00D7, 0xFFFF00FF, 0xFFFF5F00, 0xFFFF5F5F, 
			0xFFFF5F87, 0xFFFF5FAF, 0xFFFF5FD7, 0xFFFF5FFF, 
			0xFFFF8700, 0xFFFF875F, 0xFFFF8787, 0xFFFF87AF, 
			0xFFFF87D7, 0xFFFF87FF, 0xFFFFAF00, 0xFFFFAF5F, 
			0xFFFFAF87, 0xFFFFAFAF, 0xFFFFAFD7, 0xFFFFAFFF, 
			0xFFFFD700, 0xFFFFD75F, 0xFFFFD787, 0xFFFFD7AF, 
			0xFFFFD7D7, 0xFFFFD7FF, 0xFFFFFF00, 0xFFFFFF5F,
			0xFFFFFF87, 0xFFFFFFAF, 0xFFFFFFD7, 0xFFFFFFFF,
			0xFF080808, 0xFF121212, 0xFF1C1C1C, 0xFF262626, 0xFF303030, 
			0xFF3A3A3A, 0xFF444444, 0xFF4E4E4E, 0xFF585858, 0xFF626262, 
			0xFF6C6C6C, 0xFF767676, 0xFF808080, 0xFF8A8A8A, 0xFF949494, 
			0xFF9E9E9E, 0xFFA8A8A8, 0xFFB2B2B2, 0xFFBCBCBC, 0xFFC6C6C6, 
			0xFFD0D0D0, 0xFFDADADA, 0xFFE4E4E4, 0xFFEEEEEE
		};

        /// <summary>
        /// In the SCO table the red and blue positions in the first 16 entries are swapped compared
        /// with ANSI. For example, index 1 is 0x0000BB and index 4 is 0xBB0000. Entries 16 to 255
        /// match ANSI.
        /// </summary>
        private static uint[] scoColors = new uint[] 
		{
			0xFF000000, 0xFF0000BB, 0xFF00BB00, 0xFF00BBBB,
			0xFFBB0000, 0xFFBB00BB, 0xFFBBBB00, 0xFFBBBBBB,
			0xFF555555, 0xFF5555FF, 0xFF55FF55, 0xFF55FFFF,
			0xFFFF5555, 0xFFFF55FF, 0xFFFFFF55, 0xFFFFFFFF,
			0xFF000000, 0xFF00005F, 0xFF000087, 0xFF0000AF,
			0xFF0000D7, 0xFF0000FF, 0xFF005F00, 0xFF005F5F,
			0xFF005F87, 0xFF005FAF, 0xFF005FD7, 0xFF005FFF,
			0xFF008700, 0xFF00875F, 0xFF008787, 0xFF0087AF,
			0xFF0087D7, 0xFF0087FF, 0xFF00AF00, 0xFF00AF5F,
			0xFF00AF87, 0xFF00AFAF, 0xFF00AFD7, 0xFF00AFFF,
			0xFF00D700, 0xFF00D75F, 0xFF00D787, 0xFF00D7AF,
			0xFF00D7D7, 0xFF00D7FF, 0xFF00FF00, 0xFF00FF5F,
			0xFF00FF87, 0xFF00FFAF, 0xFF00FFD7, 0xFF00FFFF,
			0xFF5F0000, 0xFF5F005F, 0xFF5F0087, 0xFF5F00AF,
			0xFF5F00D7, 0xFF5F00FF, 0xFF5F5F00, 0xFF5F5F5F,
			0xFF5F5F87, 0xFF5F5FAF, 0xFF5F5FD7, 0xFF5F5FFF,
			0xFF5F8700, 0xFF5F875F, 0xFF5F8787, 0xFF5F87AF,
			0xFF5F87D7, 0xFF5F87FF, 0xFF5FAF00, 0xFF5FAF5F,
			0xFF5FAF87, 0xFF5FAFAF, 0xFF5FAFD7, 0xFF5FAFFF,
			0xFF5FD700, 0xFF5FD75F, 0xFF5FD787, 0xFF5FD7AF,
			0xFF5FD7D7, 0xFF5FD7FF, 0xFF5FFF00, 0xFF5FFF5F,
			0xFF5FFF87, 0xFF5FFFAF, 0xFF5FFFD7, 0xFF5FFFFF,
			0xFF870000, 0xFF87005F, 0xFF870087, 0xFF8700AF,
			0xFF8700D7, 0xFF8700FF, 0xFF875F00, 0xFF875F5F,
			0xFF875F87, 0xFF875FAF, 0xFF875FD7, 0xFF875FFF,
			0xFF878700, 0xFF87875F, 0xFF878787, 0xFF8787AF,
			0xFF8787D7, 0xFF8787FF, 0xFF87AF00, 0xFF87AF5F,
			0xFF87AF87, 0xFF87AFAF, 0xFF87AFD7, 0xFF87AFFF,
			0xFF87D700, 0xFF87D75F, 0xFF87D787, 0xFF87D7AF,
			0xFF87D7D7, 0xFF87D7FF, 0xFF87FF00, 0xFF87FF5F,
			0xFF87FF87, 0xFF87FFAF, 0xFF87FFD7, 0xFF87FFFF,
			0xFFAF0000, 0xFFAF005F, 0xFFAF0087, 0xFFAF00AF,
			0xFFAF00D7, 0xFFAF00FF, 0xFFAF5F00, 0xFFAF5F5F,
			0xFFAF5F87, 0xFFAF5FAF, 0xFFAF5FD7, 0xFFAF5FFF,
			0xFFAF8700, 0xFFAF875F, 0xFFAF8787, 0xFFAF87AF,
			0xFFAF87D7, 0xFFAF87FF, 0xFFAFAF00, 0xFFAFAF5F,
			0xFFAFAF87, 0xFFAFAFAF, 0xFFAFAFD7, 0xFFAFAFFF,
			0xFFAFD700, 0xFFAFD75F, 0xFFAFD787, 0xFFAFD7AF,
			0xFFAFD7D7, 0xFFAFD7FF, 0xFFAFFF00, 0xFFAFFF5F,
			0xFFAFFF87, 0xFFAFFFAF, 0xFFAFFFD7, 0xFFAFFFFF,
			0xFFD70000, 0xFFD7005F, 0xFFD70087, 0xFFD700AF,
			0xFFD700D7, 0xFFD700FF, 0xFFD75F00, 0xFFD75F5F,
			0xFFD75F87, 0xFFD75FAF, 0xFFD75FD7, 0xFFD75FFF,
			0xFFD78700, 0xFFD7875F, 0xFFD78787, 0xFFD787AF,
			0xFFD787D7, 0xFFD787FF, 0xFFD7AF00, 0xFFD7AF5F,
			0xFFD7AF87, 0xFFD7AFAF, 0xFFD7AFD7, 0xFFD7AFFF,
			0xFFD7D700, 0xFFD7D75F, 0xFFD7D787, 0xFFD7D7AF,
			0xFFD7D7D7, 0xFFD7D7FF, 0xFFD7FF00, 0xFFD7FF5F,
			0xFFD7FF87, 0xFFD7FFAF, 0xFFD7FFD7, 0xFFD7FFFF,
			0xFFFF0000, 0xFFFF005F, 0xFFFF0087, 0xFFFF00AF,
			0xFFFF00D7, 0xFFFF00FF, 0xFFFF5F00, 0xFFFF5F5F,
			0xFFFF5F87, 0xFFFF5FAF, 0xFFFF5FD7, 0xFFFF5FFF,
			0xFFFF8700, 0xFFFF875F, 0xFFFF8787, 0xFFFF87AF,
			0xFFFF87D7, 0xFFFF87FF, 0xFFFFAF00, 0xFFFFAF5F,
			0xFFFFAF87, 0xFFFFAFAF, 0xFFFFAFD7, 0xFFFFAFFF,
			0xFFFFD700, 0xFFFFD75F, 0xFFFFD787, 0xFFFFD7AF,
			0xFFFFD7D7, 0xFFFFD7FF, 0xFFFFFF00, 0xFFFFFF5F,
			0xFFFFFF87, 0xFFFFFFAF, 0xFFFFFFD7, 0xFFFFFFFF, 
			0xFF080808, 0xFF121212, 0xFF1C1C1C, 0xFF262626, 0xFF303030, 
			0xFF3A3A3A, 0xFF444444, 0xFF4E4E4E, 0xFF585858, 0xFF626262, 
			0xFF6C6C6C, 0xFF767676, 0xFF808080, 0xFF8A8A8A, 0xFF949494, 
			0xFF9E9E9E, 0xFFA8A8A8, 0xFFB2B2B2, 0xFFBCBCBC, 0xFFC6C6C6, 
			0xFFD0D0D0, 0xFFDADADA, 0xFFE4E4E4, 0xFFEEEEEE
		};

        /// <summary>
        /// The PICK table uses the SCO ordering, with red and blue swapped, together with the 0xAA
        /// intensities. Entries 16 to 255 match ANSI.
        /// </summary>
        private static uint[] pickColors = new uint[] 
		{
			0xFF000000, 0xFF0000AA, 0xFF00AA00, 0xFF00AAAA,
			0xFFAA0000, 0xFFAA00AA, 0xFFAAAA00, 0xFFAAAAAA,
			0xFF555555, 0xFF5555FF, 0xFF55FF55, 0xFF55FFFF,
			0xFFFF5555, 0xFFFF55FF, 0xFFFFFF55, 0xFFFFFFFF,
			0xFF000000, 0xFF00005F, 0xFF000087, 0xFF0000AF,
			0xFF0000D7, 0xFF0000FF, 0xFF005F00, 0xFF005F5F,
			0xFF005F87, 0xFF005FAF, 0xFF005FD7, 0xFF005FFF,
			0xFF008700, 0xFF00875F, 0xFF008787, 0xFF0087AF,
			0xFF0087D7, 0xFF0087FF, 0xFF00AF00, 0xFF00AF5F,
			0xFF00AF87, 0xFF00AFAF, 0xFF00AFD7, 0xFF00AFFF,
			0xFF00D700, 0xFF00D75F, 0xFF00D787, 0xFF00D7AF,
			0xFF00D7D7, 0xFF00D7FF, 0xFF00FF00, 0xFF00FF5F,
			0xFF00FF87, 0xFF00FFAF, 0xFF00FFD7, 0xFF00FFFF,
			0xFF5F0000, 0xFF5F005F, 0xFF5F0087, 0xFF5F00AF,
			0xFF5F00D7, 0xFF5F00FF, 0xFF5F5F00, 0xFF5F5F5F,
			0xFF5F5F87, 0xFF5F5FAF, 0xFF5F5FD7, 0xFF5F5FFF,
			0xFF5F8700, 0xFF5F875F, 0xFF5F8787, 0xFF5F87AF,
			0xFF5F87D7, 0xFF5F87FF, 0xFF5FAF00, 0xFF5FAF5F,
			0xFF5FAF87, 0xFF5FAFAF, 0xFF5FAFD7, 0xFF5FAFFF,
			0xFF5FD700, 0xFF5FD75F, 0xFF5FD787, 0xFF5FD7AF,
			0xFF5FD7D7, 0xFF5FD7FF, 0xFF5FFF00, 0xFF5FFF5F,
			0xFF5FFF87, 0xFF5FFFAF, 0xFF5FFFD7, 0xFF5FFFFF,
			0xFF870000, 0xFF87005F, 0xFF870087, 0xFF8700AF,
			0xFF8700D7, 0xFF8700FF, 0xFF875F00, 0xFF875F5F,
			0xFF875F87, 0xFF875FAF, 0xFF875FD7, 0xFF875FFF,
			0xFF878700, 0xFF87875F, 0xFF878787, 0xFF8787AF,
			0xFF8787D7, 0xFF8787FF, 0xFF87AF00, 0xFF87AF5F,
			0xFF87AF87, 0xFF87AFAF, 0xFF87AFD7, 0xFF87AFFF,
			0xFF87D700, 0xFF87D75F, 0xFF87D787, 0xFF87D7AF,
			0xFF87D7D7, 0xFF87D7FF, 0xFF87FF00, 0xFF87FF5F,
			0xFF87FF87, 0xFF87FFAF, 0xFF87FFD7, 0xFF87FFFF,
			0xFFAF0000, 0xFFAF005F, 0xFFAF0087, 0xFFAF00AF,
			0xFFAF00D7, 0xFFAF00FF, 0xFFAF5F00, 0xFFAF5F5F,
			0xFFAF5F87, 0xFFAF5FAF, 0xFFAF5FD7, 0xFFAF5FFF,
			0xFFAF8700, 0xFFAF875F, 0xFFAF8787, 0xFFAF87AF,
			0xFFAF87D7, 0xFFAF87FF, 0xFFAFAF00, 0xFFAFAF5F,
			0xFFAFAF87, 0xFFAFAFAF, 0xFFAFAFD7, 0xFFAFAFFF,
			0xFFAFD700, 0xFFAFD75F, 0xFFAFD787, 0xFFAFD7AF,
			0xFFAFD7D7, 0xFFAFD7FF, 0xFFAFFF00, 0xFFAFFF5F,
			0xFFAFFF87, 0xFFAFFFAF, 0xFFAFFFD7, 0xFFAFFFFF,
			0xFFD70000, 0xFFD7005F, 0xFFD70087, 0xFFD700AF,
			0xFFD700D7, 0xFFD700FF, 0xFFD75F00, 0xFFD75F5F,
			0xFFD75F87, 0xFFD75FAF, 0xFFD75FD7, 0xFFD75FFF,
			0xFFD78700, 0xFFD7875F, 0xFFD78787, 0xFFD787AF,
			0xFFD787D7, 0xFFD787FF, 0xFFD7AF00, 0xFFD7AF5F,
			0xFFD7AF87, 0xFFD7AFAF, 0xFFD7AFD7, 0xFFD7AFFF,
			0xFFD7D700, 0xFFD7D75F, 0xFFD7D787, 0xFFD7D7AF,
			0xFFD7D7D7, 0xFFD7D7FF, 0xFFD7FF00, 0xFFD7FF5F,
			0xFFD7FF87, 0xFFD7FFAF, 0xFFD7FFD7, 0xFFD7FFFF,
			0xFFFF0000, 0xFFFF005F, 0xFFFF0087, 0xFFFF00AF,
			0xFFFF00D7, 0xFFFF00FF, 0xFFFF5F00, 0xFFFF5F5F,
			0xFFFF5F87, 0xFFFF5FAF, 0xFFFF5FD7, 0xFFFF5FFF,
			0xFFFF8700, 0xFFFF875F, 0xFFFF8787, 0xFFFF87AF,
			0xFFFF87D7, 0xFFFF87FF, 0xFFFFAF00, 0xFFFFAF5F,
			0xFFFFAF87, 0xFFFFAFAF, 0xFFFFAFD7, 0xFFFFAFFF,
			0xFFFFD700, 0xFFFFD75F, 0xFFFFD787, 0xFFFFD7AF,
			0xFFFFD7D7, 0xFFFFD7FF, 0xFFFFFF00, 0xFFFFFF5F,
			0xFFFFFF87, 0xFFFFFFAF, 0xFFFFFFD7, 0xFFFFFFFF,
			0xFF080808, 0xFF121212, 0xFF1C1C1C, 0xFF262626, 0xFF303030,
			0xFF3A3A3A, 0xFF444444, 0xFF4E4E4E, 0xFF585858, 0xFF626262,
			0xFF6C6C6C, 0xFF767676, 0xFF808080, 0xFF8A8A8A, 0xFF949494,
			0xFF9E9E9E, 0xFFA8A8A8, 0xFFB2B2B2, 0xFFBCBCBC, 0xFFC6C6C6,
			0xFFD0D0D0, 0xFFDADADA, 0xFFE4E4E4, 0xFFEEEEEE
		};


		/// <summary>
		/// Gets ANSI color palette.
		/// </summary>
		public static TerminalPalette Ansi 
		{
			get { return ansiPalette; }
		}

        /// <summary>
		/// Gets DOS color palette.
		/// </summary>
		public static TerminalPalette Dos
		{
            get { return dosPalette; }
        }

		/// <summary>
		/// Gets SCO color palette.
		/// </summary>
		public static TerminalPalette Sco 
		{
            get { return scoPalette; }
        }

		/// <summary>
		/// Gets PICK color palette.
		/// </summary>
        public static TerminalPalette Pick
		{
            get { return pickPalette; }
        }
        
		/// <summary>
		/// Gets color used for the specified palette index.
		/// </summary>
		/// <param name="index">
		/// Palette index. Must be a value between 0 and 255.
		/// </param>
		public Color this [int index] 
		{
			get { return GetColor(index); }
		}

		/// <summary>
		/// The four shared palettes are read-only and point straight at the static tables without
		/// copying them. The readOnly check in SetColor is the only thing that stops those tables
		/// from being changed.
		/// </summary>
		private static readonly TerminalPalette ansiPalette = new TerminalPalette(PaletteKind.Ansi2, true);
		private static readonly TerminalPalette dosPalette = new TerminalPalette(PaletteKind.Dos2, true);
		private static readonly TerminalPalette scoPalette = new TerminalPalette(PaletteKind.Sco2, true);
		private static readonly TerminalPalette pickPalette = new TerminalPalette(PaletteKind.Pick2, true);

        /// <summary>
        /// Rises with each change and never resets, so it can only grow until it overflows.
        /// </summary>
        internal int ChangeCount
		{
			get { return changesCount; }
		}
		
		/// <summary>
		/// Gets color used for the specified palette index.
		/// </summary>
		/// <param name="index">Palette index. Must be a value between 0 and 255.</param>
		/// <returns>Color used for the specified palette index.</returns>
		public Color GetColor(int index) 
		{
			// The table length is 256, so this range check matches the array bounds exactly.
			if (index < 0 || index >= 256)
				throw new ArgumentOutOfRangeException("index", index, ErrorMessages.PaletteIndexOutOfRange);
			// The stored layout is 0xAARRGGBB, but the shifts here read the top byte as r and the
			// low byte as a. The result is handed to Color.FromArgb, whose four-argument order is
			// alpha, red, green, blue.
			uint v = colors[index];
            byte r = (byte)(v >> 24);
            byte g = (byte)((v >> 16) & 255);
            byte b = (byte)((v >> 8) & 255);
            byte a = (byte)(v & 255);
            Color color = Color.FromArgb(r, g, b, a);
            return color;
		}
		
		/// <summary>
		/// Modifies color used for the specified index.
		/// </summary>
		/// <param name="index">Palette index. Must be a value between 0 and 255.</param>
		/// <param name="color">New color</param>
		public void SetColor(int index, Color color) 
		{
			if (index < 0 || index >= 256)
				throw new ArgumentOutOfRangeException("index", index, ErrorMessages.PaletteIndexOutOfRange);
			// The range check runs first, so a bad index reports ArgumentOutOfRangeException even
			// on a read-only palette.
			if (readOnly)
				throw new TerminalException(TerminalExceptionStatus.OperationFailure, ErrorMessages.ReadOnlyPalette);
            // This packs into 0xAARRGGBB: alpha in bits 24 to 31, red in 16 to 23, green in 8 to
            // 15, blue in 0 to 7. For example, opaque red (255,255,0,0) becomes 0xFFFF0000.
            uint v = ((uint)color.R << 16) | ((uint)color.G << 8) | color.B | ((uint)color.A << 24);
            colors[index] = v;

			// The count is bumped only after the write succeeds, so a failed call leaves it
			// unchanged.
			changesCount++;
		}

		/// <summary>
		/// Gets SGR attribute sequence that can be used to set either foreground or 
		/// background color for the specified palette index.
		/// </summary>
		/// <param name="index">
		/// Palette index. Must be a value between 0 and 255.
		/// </param>
		/// <param name="isForegroundIndex">
		/// Determines whether foreground (true) or background (false) index needs to be generated.
		/// </param>
		/// <returns>SGR sequence that can be used to set the foreground or background
		/// color to the specified palette index.</returns>
		internal static string FormatSgrColor(int index, bool isForegroundIndex) 
		{
			// Indexes 0 to 7 map to SGR 30 to 37 for foreground or 40 to 47 for background.
			// Indexes 8 to 15 map to 90 to 97 or 100 to 107; for example, 9 as foreground gives
			// "91". Higher indexes use the 256-color form; for example, 200 as background gives
			// "48;5;200". Negative indexes are not rejected and fall into the first branch.
			if (index < 8)
				return (index + (isForegroundIndex ? 30 : 40)).ToString(CultureInfo.InvariantCulture);
			else if (index < 16)
				return (index - 8 + (isForegroundIndex ? 90 : 100)).ToString(CultureInfo.InvariantCulture);
			else
				return (isForegroundIndex ? "38" : "48") + ";5;" + index;
		}
	}

	/// <summary>
	/// Represents viewable area of a terminal. Contains cells with alphanumeric text and text attributes.
	/// </summary>
	public class TerminalScreen
	{
		/// <summary>
		/// These messages are built into this class rather than taken from ErrorMessages.
		/// </summary>
		private const string OutOfRange = "Argument is out of range of valid values.";
		private const string OutOfRangeWidth = "Sum of the column and width refers beyond the screen border.";
		private const string OutOfRangeHeight = "Sum of the row and height refers beyond the screen border.";

		/// <summary>
		/// Holds the same object as the screen passed to the constructor, read through the
		/// ITerminalBuffer interface.
		/// </summary>
		private readonly ITerminalBuffer buffer;
		private readonly SynchronizedTerminalProxy proxy;
		private readonly ICharacterSink sink;

		internal TerminalScreen(TerminalScreen2 screen, SynchronizedTerminalProxy terminalProxy) 
		{
			buffer = screen;
			proxy = terminalProxy;
			// The display writes its responses to a handler that discards everything, so text
			// written through this screen never produces outgoing data.
			sink = new TerminalDisplay(proxy, new TerminalScreen.NullTerminalHandler());
		}
						
		/// <summary>
		/// Replaces the options used by the display that interprets text written through Write and
		/// WriteLine.
		/// </summary>
		internal void ApplyOptions(TerminalOptions options) 
		{
			sink.ActiveOptions = options;
		}
				
		/// <summary>
		/// Gets number of columns in the screen buffer.
		/// </summary>
		public int Columns 
		{
            // Column count comes from BottomMargin. CheckPosition and the other checks read the
            // same member, so they stay consistent with this value.
            get { return buffer.BottomMargin; }
		}

		/// <summary>
		/// Gets number of rows in the screen buffer.
		/// </summary>
		public int Rows 
		{
            // Row count comes from Width, the same member the range checks use.
            get { return buffer.Width; }
		}
		
		/// <summary>
		/// Gets the horizontal position (zero-based) of a virtual terminal cursor.
		/// </summary>
		public int CursorLeft 
		{
			// The value is read before FlushRefresh, so the flush cannot change the result being
			// returned.
			get
			{
				int result = proxy.RightMargin;
                proxy.FlushRefresh();
				return result;
			}
		}

		/// <summary>
		/// Gets the vertical position (zero-based) of a virtual terminal cursor.
		/// </summary>
		public int CursorTop 
		{
			// The value is read before FlushRefresh, for the same reason as CursorLeft.
			get 
			{
				int result = proxy.TopMargin;
                proxy.FlushRefresh();
				return result;
			}
		}

		/// <summary>
		/// Checks row and column arguments.
		/// </summary>
		private int CheckPosition(int column, int row)
		{
			// The column count is returned so callers can compute a flat index as row * columns +
			// column. For example, with 80 columns, cell (5, 2) is at 165.
			int columns = buffer.BottomMargin;
			int rows = buffer.Width;
            if (column < 0 || column >= columns)
                throw new ArgumentOutOfRangeException("column", column, OutOfRange);
            if (row < 0 || row >= rows)
                throw new ArgumentOutOfRangeException("row", row, OutOfRange);
			return columns;
		}

		/// <summary>
		/// Checks column, row, width and height arguments.
		/// </summary>
		private int CheckArea(int column, int row, int width, int height)
		{
			// Also requires that the start cell lie on screen. A zero width or height is allowed
			// only when that start cell is valid.
			int result = CheckPosition(column, row);
			if (width < 0)
                throw new ArgumentOutOfRangeException("width", width, OutOfRange);
			if (height < 0)
                throw new ArgumentOutOfRangeException("height", height, OutOfRange);
			// The end is exclusive: column 70 with width 10 on an 80-column screen passes, but
			// width 11 fails.
			if (column + width > result)
                throw new ArgumentOutOfRangeException("width", width, OutOfRangeWidth);
			if (row + height > buffer.Width)
                throw new ArgumentOutOfRangeException("height", height, OutOfRangeHeight);
			return result;
		}

        /// <summary>
        /// Checks column, row, width and height arguments, allowing rows within the terminal history.
        /// </summary>
        private int CheckHistoryArea(int column, int row, int width, int height)
        {
            // Rows may be negative down to -PageNumber, which addresses history lines. Row -1 is
            // the newest history line.
            int columns = buffer.BottomMargin;
            int rows = buffer.Width;
            if (column < 0 || column >= columns)
                throw new ArgumentOutOfRangeException("column", column, OutOfRange);
            if (row >= rows)
                throw new ArgumentOutOfRangeException("row", row, OutOfRange);
            if (width < 0)
                throw new ArgumentOutOfRangeException("width", width, OutOfRange);
            if (height < 0)
                throw new ArgumentOutOfRangeException("height", height, OutOfRange);
            // This check comes after the width and height checks, so a negative size is reported
            // before a history row that is too deep.
            if (row < -buffer.PageNumber)
                throw new ArgumentOutOfRangeException("row", row, OutOfRange);
            if (column + width > columns)
                throw new ArgumentOutOfRangeException("width", width, OutOfRangeWidth);
            // Row plus height cannot pass the bottom of the screen, but a range may run from
            // history into the visible screen.
            if (row + height > buffer.Width)
                throw new ArgumentOutOfRangeException("height", height, OutOfRangeHeight);
            return columns;
        }

		/// <summary>
		/// Move area of text cells to another location.
		/// </summary>
		/// <param name="sourceLeft">Source column.</param>
		/// <param name="sourceTop">Source row.</param>
		/// <param name="sourceWidth">Source area width.</param>
		/// <param name="sourceHeight">Source area height.</param>
		/// <param name="targetLeft">Target column.</param>
		/// <param name="targetTop">Target row.</param>
		/// <exception cref="TerminalException">Operation failed (component disposed or not bound to a channel).</exception>
		/// <exception cref="SystemException">Screen is locked and cannot be used before the lock is released.</exception>
		/// <exception cref="ArgumentOutOfRangeException">At least one of the passed arguments is out of range.</exception>
        public void MoveBufferArea(int sourceLeft, int sourceTop, int sourceWidth, int sourceHeight, int targetLeft, int targetTop)
		{
			// Both the source and the target rectangle must fit wholly on screen, using the same
			// size for each.
			CheckArea(sourceLeft, sourceTop, sourceWidth, sourceHeight);
			CheckArea(targetLeft, targetTop, sourceWidth, sourceHeight);
			// Overlap between source and target is left to CopyRegion.
			proxy.CopyRegion(sourceLeft, sourceTop, sourceWidth, sourceHeight, targetLeft, targetTop);
            proxy.FlushRefresh();
		}

		/// <summary>
		/// Clears screen buffer.
		/// </summary>
		/// <exception cref="TerminalException">Operation failed (component disposed or not bound to a channel).</exception>
		/// <exception cref="SystemException">Screen is locked and cannot be used before the lock is released.</exception>
		public void Clear()
		{
			// The no-argument form uses the same mode as Clear(false), so history is kept.
			proxy.ClearScreen(ClearMode.Cursor);
            proxy.FlushRefresh();
		}

		/// <summary>
		/// Clears screen buffer.
		/// </summary>
		/// <param name="clearHistory">Also clears terminal history if true.</param>
		/// <exception cref="TerminalException">Operation failed (component disposed or not bound to a channel).</exception>
		/// <exception cref="SystemException">Screen is locked and cannot be used before the lock is released.</exception>
		public void Clear(bool clearHistory)
		{
			// true selects ClearMode.Line and false selects ClearMode.Cursor. Only the true case
			// is meant to clear history as well.
			ClearMode mode = clearHistory ? ClearMode.Line : ClearMode.Cursor;
			proxy.ClearScreen(mode);
            proxy.FlushRefresh();
		}

		/// <summary>
		/// Sets cursor position on the terminal.
		/// </summary>
		/// <exception cref="TerminalException">Operation failed (component disposed or not bound to a channel).</exception>
		/// <exception cref="SystemException">Screen is locked and cannot be used before the lock is released.</exception>
		/// <exception cref="ArgumentOutOfRangeException">Column or row value is out of range.</exception>
        public void SetCursorPosition(int column, int row)
		{
			// The position is validated against the screen size before it is passed to the proxy.
			CheckPosition(column, row);
			// SetScrollRegion receives the validated column and row.
			proxy.SetScrollRegion(column, row);
            proxy.FlushRefresh();
		}

		/// <summary>
		/// Gets information about display cell on the terminal screen.
		/// </summary>
		/// <returns>Cell and its attributes at the specifies position.</returns>
		/// <param name="column">Column of the cell.</param>
		/// <param name="row">Row of the cell.</param>
		/// <exception cref="ArgumentOutOfRangeException">Column or row value is out of range.</exception>
        public TerminalCell GetCell(int column, int row)
		{
            int columns = CheckPosition(column, row);
			// This returns a copy of the cell struct, so changing the result does not change the
			// screen.
			return buffer.Cells[row * columns + column];
		}

		/// <summary>
		/// Deep copies display region cells.
		/// </summary>
		/// <returns>Display region.</returns>
		/// <param name="column">Starting column of a display region.</param>
		/// <param name="row">Starting row of a display region.</param>
		/// <param name="width">Width of a display region.</param>
		/// <param name="height">Height of a display region.</param>
		/// <exception cref="ArgumentOutOfRangeException">At least one of the parameters is out of range.</exception>
        public TerminalScreenRegion GetRegion(int column, int row, int width, int height) 
		{
			// Each row of the region is copied as a block of width cells. For example, with 80
			// columns, row 2 at column 5 starts at source offset 165.
			int columns = CheckArea(column, row, width, height);
			var result = new TerminalScreenRegion(width, height);
			for (int i = 0; i < height; i++)
				Array.Copy(buffer.Cells, ((row + i) * columns) + column, result.Cells, i * width, width);
			return result;
		}
		
		/// <summary>
		/// Provides text-only region within the display.
		/// </summary>
		/// <returns>Array containing regional textual information, one line per item.</returns>
		/// <param name="column">Starting column of the requested region.</param>
		/// <param name="row">Starting row of the requested region. Negative values refer to the terminal history.</param>
		/// <param name="width">Width of the requested region.</param>
		/// <param name="height">Height of the requested region.</param>
		/// <exception cref="ArgumentOutOfRangeException">At least one of the parameters is out of range.</exception>
        public string[] GetRegionText(int column, int row, int width, int height)
		{
			// Returns exactly height strings. Rows below zero are read from history.
			int columns = CheckHistoryArea(column, row, width, height);
			StringBuilder stringBuilder = new StringBuilder();
			string[] lines = new string[height];
            // i runs from row to row + height - 1. Line i goes into lines[i - row], so the output
            // always starts at index 0.
            for (int i = row; i < row + height; i++) 
			{
				TerminalCell[] historyCells = null;
                // Row -1 maps to history line 0 and row -2 to line 1, so history line = -i - 1.
                if (i < 0)
                    historyCells = buffer.GetLineCells(-i - 1);
				// The builder is reused for every line, so it must be emptied each time.
				stringBuilder.Length = 0;
				for (int j = column; j < column + width; j++)
				{
                    if (i >= 0)
                        stringBuilder.Append(buffer.Cells[i * columns + j].Character);
					else 
					{
						// If no history cells come back, the line is left empty.
						if (historyCells == null)
							break;
						// History lines may be shorter than the screen width, so any missing
						// columns are padded with spaces to keep each string width characters
						// long.
						if (j < historyCells.Length)
							stringBuilder.Append(historyCells[j].Character);
						else
							stringBuilder.Append(' ');
					}
				}
                lines[i - row] = stringBuilder.ToString();
			}
			return lines;
		}
        
		/// <summary>
		/// Sets information about the single cell in the display.
		/// </summary>
		/// <param name="column">Column of the changed cell.</param>
		/// <param name="row">Row of the changed cell.</param>
		/// <param name="cell">New cell details and attributes. Control characters are replaced with a space.</param>
		/// <exception cref="ArgumentOutOfRangeException">At least one of the parameters is out of range.</exception>
        public void SetCell(int column, int row, TerminalCell cell)
        {
            // Control and C1 characters are replaced with a space so the cell cannot hold a
            // character the display would treat as a control. Here cell is a copy, so the caller's
            // value is not changed.
            int columns = CheckPosition(column, row);
            char character = cell.Character;
            // The ranges are below space, DEL (0x7F), 0x84 to 0x97, and 0x9B to 0x9F.
            if (character < ' ' || character == '\x007f' || (character >= '\x0084' && character <= '\x0097') || (character >= '\x009b' && character <= '\x009f'))
                cell.Character = ' ';
            // Writes straight into the cell array through a ref. This path does not go through the
            // display or the proxy.
            ref TerminalCell ptr = ref buffer.Cells[row * columns + column];
            ptr = cell;
        }
        
		/// <summary>
		/// Writes line of text to the terminal.
		/// </summary>
		/// <param name="value">Text to write. If null then nothing is written, only line terminator operation gets executed.</param>
		/// <exception cref="TerminalException">Operation failed (component disposed or not bound to a channel).</exception>
		/// <exception cref="SystemException">Screen is locked and cannot be used before the lock is released.</exception>
        public void WriteLine(string value) 
		{
			// A null value still writes the CR LF pair, so the line break always happens.
			StringBuilder text = new StringBuilder();
			if (value != null)
				text.Append(value);
			// Sends CR and LF in that order: return to column 0, then move down one line.
			text.Append("\r\n");
			WriteCharacters(text);
		}
		
		/// <summary>
		/// Writes text to the terminal.
		/// </summary>
		/// <param name="value">Text to write. If null then the method has no effect.</param>
		/// <remarks>The method does not send CR/LF sequence that marks end of line.</remarks>
		/// <exception cref="TerminalException">Operation failed (component disposed or not bound to a channel).</exception>
		/// <exception cref="SystemException">Screen is locked and cannot be used before the lock is released.</exception>
        public void Write(string value) 
		{
			// A null value writes nothing and does not flush.
			if (value == null)
				return;
			StringBuilder text = new StringBuilder(value);
			WriteCharacters(text);
		}

        /// <summary>
        /// Every character goes through the display one at a time, so escape sequences in the text
        /// are interpreted rather than shown. A single FlushAll call follows the whole text.
        /// </summary>
        private void WriteCharacters(StringBuilder text)
        {
            for (int i = 0; i < text.Length; i++)
                sink.AppendCharacter(text[i]);
            proxy.FlushAll();
        }

		/// <summary>
		/// Writes text to the terminal and formats it with arguments (same as <see cref="string.Format(string, object[])"/>).
		/// </summary>
		/// <param name="format">Format of the text to write. Must not be null.</param>
		/// <param name="args">Array of arguments. Must not be null.</param>
		/// <remarks>The method does not send CR/LF sequence that marks end of line.</remarks>
		/// <exception cref="ArgumentNullException">Format or arguments are null.</exception>
		/// <exception cref="TerminalException">Operation failed (component disposed or not bound to a channel).</exception>
		/// <exception cref="SystemException">Screen is locked and cannot be used before the lock is released.</exception>
        public void Write(string format, params object[] args) 
		{
			// Both arguments are checked before formatting so the exception names the right
			// argument.
			if (format == null)
				throw new ArgumentNullException("format");
			if (args == null)
				throw new ArgumentNullException("args");
			// Formatting uses the current culture, so numbers and dates follow the user's
			// settings.
			Write(string.Format(CultureInfo.CurrentCulture, format, args));
		}
		
		/// <summary>
		/// Writes line of text to the terminal and formats it with arguments (same as <see cref="string.Format(string, object[])"/>).
		/// </summary>
		/// <param name="format">Format of the text to write. Must not be null.</param>
		/// <param name="args">Array of arguments. Must not be null.</param>
		/// <remarks>The method sends CR/LF sequence that marks end of line.</remarks>
		/// <exception cref="ArgumentNullException">Format or arguments are null.</exception>
		/// <exception cref="TerminalException">Operation failed (component disposed or not bound to a channel).</exception>
		/// <exception cref="SystemException">Screen is locked and cannot be used before the lock is released.</exception>
        public void WriteLine(string format, params object[] args)
		{
			if (format == null)
				throw new ArgumentNullException("format");
			if (args == null)
				throw new ArgumentNullException("args");
			WriteLine(string.Format(CultureInfo.CurrentCulture, format, args));
        }
                
		/// <summary>
		/// Writes textual representation of the specified object to the terminal.
		/// </summary>
		/// <param name="value">Object to format and send to the terminal. If null then the method has no effect.</param>
		/// <exception cref="TerminalException">Operation failed (component disposed or not bound to a channel).</exception>
		/// <exception cref="SystemException">Screen is locked and cannot be used before the lock is released.</exception>
        public void Write(object value) 
		{
			if (value != null)
				Write(value.ToString());
		}

		/// <summary>
		/// Writes line of textual representation of the specified object to the terminal.
		/// </summary>
		/// <param name="value">Object to format and send to the terminal. If null then only line terminator is written.</param>
		/// <exception cref="TerminalException">Operation failed (component disposed or not bound to a channel).</exception>
		/// <exception cref="SystemException">Screen is locked and cannot be used before the lock is released.</exception>
        public void WriteLine(object value) 
		{
			// A null value writes only the line terminator.
			if (value == null)
				WriteLine();
			else
				WriteLine(value.ToString());
		}
		
		/// <summary>
		/// Writes line terminator to the terminal.
		/// </summary>
		/// <exception cref="TerminalException">Operation failed (component disposed or not bound to a channel).</exception>
		/// <exception cref="SystemException">Screen is locked and cannot be used before the lock is released.</exception>
        public void WriteLine() 
		{
			// An empty string writes just CR LF.
			WriteLine("");
		}
	
		/// <summary>
		/// Discards all outgoing data for text written locally through this screen.
		/// </summary>
		private class NullTerminalHandler : IOutgoingStream 
		{
            void IOutgoingStream.SendText(string text)
            {
            }

            void IOutgoingStream.SendBytes(byte[] data, int offset, int count)
            {
            }

            void IOutgoingStream.SendCode(int code)
            {
            }

            void IOutgoingStream.FlushOutput()
            {
            }

            /// <summary>
            /// Always reports open, so callers never treat this handler as closed.
            /// </summary>
            bool IOutgoingStream.IsOpen
            {
                get { return true; }
            }
            /// <summary>
            /// Always reports true.
            /// </summary>
            bool IOutgoingStream.IsEncrypted
            {
                get { return true; }
            }

		}
	}
}
