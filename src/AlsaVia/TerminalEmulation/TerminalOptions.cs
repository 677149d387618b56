/*
 * Holds the settings of a terminal session (naming, size, keyboard output sequences, wrapping,
 * colors and character encoding) and derives from them the internal answers the emulator asks for
 * while running. Some setters also keep a packed flag word in step, so several internal Is
 * properties read bits instead of the public enum values. Color lookups, key mappings and the
 * reverse byte table for single-byte encodings are built lazily on first use. Clone gives an
 * independent copy, and GetWritableCopy hands out this instance once and fresh clones after that.
 */
namespace AlsaVia.TerminalEmulation
{
	using System;
	using System.Text;
	using System.ComponentModel;
	using System.Drawing;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Serializable for binary persistence, and expandable in a property grid through
	/// ExpandableObjectConverter; _cloned is excluded from serialization, so a deserialized
	/// instance can be handed out once more by GetWritableCopy.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class TerminalOptions : ICloneable
	{
		private const string DefaultTerminalName = "xterm";
		private const TerminalType DefaultTerminalType = TerminalType.Ansi;
		private const AutoWrapMode DefaultAutoWrapMode = AutoWrapMode.On;
		private const AutoWrapMode DefaultBackspaceWrapMode = AutoWrapMode.On;
		private const NewLineSequence DefaultNewLineSequence = NewLineSequence.CR;
		private const BackspaceSequence DefaultBackspaceSequence = BackspaceSequence.Backspace;
		private const CursorKeyMode DefaultCursorKeyMode = CursorKeyMode.Normal;
		private const bool DefaultIgnoreCursorKeyModeChange = false;
		private const HomeEndKeysMode DefaultHomeEndKeysMode = HomeEndKeysMode.Standard;
		private const FunctionKeysMode DefaultFunctionKeysMode = FunctionKeysMode.CommonExtended;
		private const bool DefaultTelnetEscapesCarriageReturn = false;
		private const bool DefaultImplicitCarriageReturnInLinefeed = false;
		private const bool DefaultForceNondestructiveBackspace = false;
		private const bool DefaultIgnoreSubstituteCharacter = false;
		private const bool DefaultPersistColorsOnSgr = false;
		private const BlinkingText DefaultBlinkingText = BlinkingText.LightBackColor;
		private const SelectGraphicRendition1 DefaultSelectGraphicRendition1 = SelectGraphicRendition1.LightColor | SelectGraphicRendition1.Bold;
		private const bool DefaultLocalEcho = false;
		private const ColorScheme DefaultColorScheme = ColorScheme.Color;
		private const BreakSequence DefaultBreakSequence = BreakSequence.Default;
		private string _terminalName = DefaultTerminalName;
		private string _remoteCommand;
		private int? _rows;
		private int? _colums;
		private bool _localEcho;
		private NewLineSequence _newLineSequence;
		private BackspaceSequence _backspaceSequence;
		private CursorKeyMode _cursorKeyMode;
		private bool _ignoreCursorKeyModeChange;
		private HomeEndKeysMode _homeEndKeysMode;
		private FunctionKeysMode _functionKeysMode;
		private bool _telnetEscapesCarriageReturn;
		private TerminalType _terminalType;
		private bool _implicitCarriageReturnInLinefeed;
		private bool _forceNondestructiveBackspace;
		private bool _ignoreSubstituteCharacter;
		private bool _persistColorsOnSgr;
		private ColorScheme _colorScheme;
		/// <summary>
		/// Only the field is initialized here; the matching Option1 and Option2 bits in _mode are
		/// set when the constructor assigns through the AutoWrapMode property.
		/// </summary>
		private AutoWrapMode _autoWrapMode = DefaultAutoWrapMode;
		/// <summary>
		/// Bit set derived from other settings: Option1 and Option2 from AutoWrapMode, Option4 from
		/// CursorKeyMode, and Option3 only through SetModeFlag.
		/// </summary>
		private OptionFlags _mode;
		private AutoWrapMode _backspaceWrapMode = DefaultBackspaceWrapMode;
		private BreakSequence _breakSequence;
		private BlinkingText _blinkingText = DefaultBlinkingText;
		private SelectGraphicRendition1 _selectGraphicRendition1 = DefaultSelectGraphicRendition1;
		[NonSerialized]
		private bool _cloned;

		/// <summary>
		/// The three fields below hold the encoding and two lazy caches; the Encoding setter clears
		/// both caches whenever a different instance is assigned.
		/// </summary>
		private Encoding _encoding;
		private bool? _encodingIsEightBit;
		private Dictionary<char, int> _charToByte;

		/// <summary>
		/// Seven entries, one per SchemeColorName index that SetColorIndex and GetColorIndex
		/// accept; the array is always cloned before use, so the shared default is never written.
		/// </summary>
		private static readonly int[] DefaultSchemeColors = new int[] { 0, 7, 14, 8, 11, 9, 9 };
		private int[] _schemeColors;
		private int _schemeVersion;
		private Hashtable _keyMapping;

		/// <summary>
		/// The setters are called rather than only initializing fields, so the flag bits in _mode
		/// agree with the default wrap and cursor key modes from the start.
		/// </summary>
		public TerminalOptions()
		{
			this.Encoding = Encoding.GetEncoding("iso-8859-1");
			this.AutoWrapMode = DefaultAutoWrapMode;
			this.CursorKeyMode = DefaultCursorKeyMode;
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// MemberwiseClone copies every field, and the encoding, color array and key table are then
		/// cloned so edits to the copy don't reach this instance; the encoding caches are copied as
		/// they stand.
		/// </summary>
		public TerminalOptions Clone()
		{
			TerminalOptions clone = (TerminalOptions)this.MemberwiseClone();
			// The new copy has not been handed out yet, so its first GetWritableCopy call returns
			// it directly.
			clone._cloned = false;

			clone._encoding = (Encoding)this._encoding.Clone();
			clone._schemeColors = this._schemeColors == null ? null : (int[])this._schemeColors.Clone();
			clone._keyMapping = this._keyMapping == null ? null : (Hashtable)this._keyMapping.Clone();

			return clone;
		}

		/// <summary>
		/// The first call marks this instance as taken and returns it; every later call returns a
		/// new Clone, so two callers never share one writable instance.
		/// </summary>
		internal TerminalOptions GetWritableCopy()
		{
			if (this._cloned)
				return this.Clone();
			this._cloned = true;
			return this;
		}

		[DefaultValue(DefaultTerminalName)]
		[Description("Gets or sets the terminal name.")]
		public string TerminalName
		{
			get { return this._terminalName; }
			set
			{
				// An empty name is accepted; only null is refused.
				if (value == null)
					throw new ArgumentNullException("value");
				this._terminalName = value;
			}
		}

		[DefaultValue(null)]
		[Description("Gets or sets the remote command to execute. (Only applies to Ssh.StartScripting(TerminalOptions) and Ssh.StartVirtualTerminal(TerminalOptions) methods.")]
		public string RemoteCommand
		{
			get { return this._remoteCommand; }
			set { this._remoteCommand = value; }
		}

		[Description("Gets or sets the number of character rows. (Only applies to Ssh.StartScripting(TerminalOptions) and Ssh.StartVirtualTerminal(TerminalOptions) methods.")]
		[DefaultValue(null)]
		public int? Rows
		{
			get { return this._rows; }
			set
			{
				// The new row count is checked together with a fixed 80 columns (50 rows when
				// null) before it is stored, so if EnsureSize throws, the old value stays.
				VirtualTerminal.EnsureSize(80, value ?? 50);
				this._rows = value;
			}
		}

		[DefaultValue(null)]
		[Description("Gets or sets the number of character columns. (Only applies to Ssh.StartScripting(TerminalOptions) and Ssh.StartVirtualTerminal(TerminalOptions) methods.")]
		public int? Columns
		{
			get { return this._colums; }
			set
			{
				// Same as Rows: the new column count is checked with a fixed 50 rows, and 80
				// columns stand in for null.
				VirtualTerminal.EnsureSize(value ?? 80, 50);
				this._colums = value;
			}
		}

		[DefaultValue(DefaultTerminalType)]
		[Description("Gets or sets the terminal type.")]
		public TerminalType TerminalType
		{
			get { return this._terminalType; }
			set { this._terminalType = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Encoding Encoding
		{
			get { return this._encoding; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				// Reference comparison: assigning the same instance again keeps the cached
				// eight-bit answer and byte table.
				if (this._encoding == value)
					return;
				this._encoding = value;
				this._encodingIsEightBit = null;
				this._charToByte = null;
			}
		}


		[Description("Gets or sets the auto wrap mode value - defines the behavior of a character received when the cursor is at the last column.")]
		[DefaultValue(DefaultAutoWrapMode)]
		public AutoWrapMode AutoWrapMode
		{
			get { return this._autoWrapMode; }
			set
			{
				this._autoWrapMode = value;
				// Option1 is set for both On and Dos and Option2 only for Dos, so IsDosWrap
				// implies IsAutoWrap.
				this.SetModeFlag(OptionFlags.Option1, value != AutoWrapMode.Off);
				this.SetModeFlag(OptionFlags.Option2, value == AutoWrapMode.Dos);
			}
		}

		[DefaultValue(DefaultBackspaceWrapMode)]
		[Description("Gets or sets the backspace wrap mode value - defines the behavior of backspace when the cursor is at the first column.")]
		public AutoWrapMode BackspaceWrapMode
		{
			get { return this._backspaceWrapMode; }
			set { this._backspaceWrapMode = value; }
		}

		[DefaultValue(DefaultBreakSequence)]
		[Description("Gets or sets which break sequence to use - defines the behavior of the SendBreak method.")]
		public BreakSequence BreakSequence
		{
			get { return this._breakSequence; }
			set { this._breakSequence = value; }
		}

		[DefaultValue(DefaultColorScheme)]
		[Description("Color scheme.")]
		public ColorScheme ColorScheme
		{
			get { return this._colorScheme; }
			set
			{
				// The version is bumped only on a real change; SetColorIndex bumps it on every
				// call, even when the index is unchanged.
				if (this._colorScheme == value)
					return;
				this._colorScheme = value;
				this._schemeVersion++;
			}
		}

		/// <summary>
		/// The uint casts reject negatives as well: paletteIndex -1 becomes 4294967295, which is at
		/// least 256, so it throws. The default table is copied in before validation, so a rejected
		/// call still leaves it allocated.
		/// </summary>
		public void SetColorIndex(SchemeColorName color, int paletteIndex)
		{
			if (this._schemeColors == null)
				this._schemeColors = (int[])DefaultSchemeColors.Clone();
			int i = (int)color;
			if ((uint)i >= this._schemeColors.Length)
				throw new ArgumentOutOfRangeException("color", color, "Argument is out of range of valid values.");
			if ((uint)paletteIndex >= 256)
				throw new ArgumentOutOfRangeException("paletteIndex", paletteIndex, "Argument is out of range of valid values.");
			this._schemeColors[i] = paletteIndex;
			this._schemeVersion++;
		}

		public int GetColorIndex(SchemeColorName color)
		{
			if (this._schemeColors == null)
				this._schemeColors = (int[])DefaultSchemeColors.Clone();
			int i = (int)color;
			if ((uint)i >= this._schemeColors.Length)
				throw new ArgumentOutOfRangeException("color", color, "Argument is out of range of valid values.");
			return this._schemeColors[i];
		}

		internal int SchemeVersion { get { return this._schemeVersion; } }

		/// <summary>
		/// The real attributes set the base style; when blinking, each Italic, Bold or Underline
		/// flag in BlinkingText adds that style too.
		/// </summary>
		internal FontStyle BuildFontStyle(bool italic, ConsoleUnderline underline, bool bold, bool blinking)
		{
			FontStyle fontStyle = FontStyle.Regular;
			if (italic)
				fontStyle |= FontStyle.Italic;
			if (underline != ConsoleUnderline.None)
				fontStyle |= FontStyle.Underline;
			if (bold)
				fontStyle |= FontStyle.Bold;

			if (blinking)
			{
				if ((this.BlinkingText & BlinkingText.Italic) == BlinkingText.Italic)
					fontStyle |= FontStyle.Italic;
				if ((this.BlinkingText & BlinkingText.Bold) == BlinkingText.Bold)
					fontStyle |= FontStyle.Bold;
				if ((this.BlinkingText & BlinkingText.Underline) == BlinkingText.Underline)
					fontStyle |= FontStyle.Underline;
			}
			return fontStyle;
		}

		/// <summary>
		/// Chooses the final foreground and background palette indices and the font style; incoming
		/// indices are read only to decide whether to swap the result.
		/// </summary>
		internal void ResolveColors(TerminalPalette palette,
			bool italic, ConsoleUnderline underline, bool bold, bool blinking,
			ref int foreIndex, ref int backIndex, out FontStyle fontStyle)
		{
			if (this._schemeColors == null)
				this._schemeColors = (int[])DefaultSchemeColors.Clone();

			fontStyle = this.BuildFontStyle(italic, underline, bold, blinking);

			Color fore = palette.GetColor(foreIndex);
			Color back = palette.GetColor(backIndex);
			// Weighted brightness of each color; white (255,255,255) scores 255*310 = 79050 and
			// black scores 0.
			int intensityFore = (fore.R * 100) + (fore.G * 120) + (fore.B * 90);
			int intensityBack = (back.R * 100) + (back.G * 120) + (back.B * 90);
			// Worked case: black text on a white background gives 0 < 79050, so the indices chosen
			// below are swapped at the end; this uses the incoming colors, before they are
			// replaced.
			bool revert = (intensityFore < intensityBack);    // reverse to preserve readablity

			if (this._colorScheme == ColorScheme.Custom)
			{
				backIndex = this._schemeColors[(int)SchemeColorName.Background];
				foreIndex = this._schemeColors[(int)SchemeColorName.Foreground];

				// Later assignments win, so bold overrides any underline color, which overrides
				// italic.
				if (italic)
					foreIndex = this._schemeColors[(int)SchemeColorName.Italic];
				if (underline == ConsoleUnderline.Single)
					foreIndex = this._schemeColors[(int)SchemeColorName.SingleUnderline];
				else if (underline == ConsoleUnderline.Double)
					foreIndex = this._schemeColors[(int)SchemeColorName.DoubleUnderline];
				if (bold)
					foreIndex = this._schemeColors[(int)SchemeColorName.Bold];
			}
			else
			{
				backIndex = 0;
				// Any non-None underline, italic or bold gives white; blinking changes only the
				// font style, never the colors.
				if (!italic && underline == ConsoleUnderline.None && !bold)
					foreIndex = 0x7;        // Light gray
				else
					foreIndex = 0xf;        // White
			}

			if (revert)
			{
				int tmp = foreIndex;
				foreIndex = backIndex;
				backIndex = tmp;
			}
		}

		internal void ClearKeyMappings()
		{
			if (this._keyMapping != null)
				this._keyMapping.Clear();
		}

		/// <summary>
		/// A null string removes the mapping for that key and modifier pair instead of storing
		/// null.
		/// </summary>
		internal void SetKeyMapping(ConsoleKey k, ConsoleModifiers m, string c)
		{
			if (this._keyMapping == null)
				this._keyMapping = new Hashtable();

			if (c == null)
				this._keyMapping.Remove(EncodeKey(k, m));
			else
				this._keyMapping[EncodeKey(k, m)] = c;
		}

		/// <summary>
		/// Returns null when no table exists, when the pair is unmapped, or when the stored value
		/// is not a string.
		/// </summary>
		internal string GetKeyMapping(ConsoleKey k, ConsoleModifiers m)
		{
			if (this._keyMapping == null)
				return null;

			return this._keyMapping[EncodeKey(k, m)] as string;
		}

		/// <summary>
		/// ConsoleModifiers Alt, Shift and Control are 1, 2 and 4, which fit in the three low bits;
		/// ConsoleKey.A (65) with Control gives 65&lt;&lt;3 | 4 = 524.
		/// </summary>
		private int EncodeKey(ConsoleKey k, ConsoleModifiers m)
		{
			return (((int)k) << 3) | ((int)m);
		}

		[DefaultValue(DefaultLocalEcho)]
		[Description("Enables or disables local echo.")]
		public bool LocalEcho
		{
			get { return this._localEcho; }
			set { this._localEcho = value; }
		}

		[DefaultValue(DefaultNewLineSequence)]
		[Description("Gets or sets a new line sequence for outgoing data.")]
		public NewLineSequence NewLineSequence
		{
			get { return this._newLineSequence; }
			set { this._newLineSequence = value; }
		}

		[Description("Gets or sets a Backspace key sequence for outgoing data.")]
		[DefaultValue(DefaultBackspaceSequence)]
		public BackspaceSequence BackspaceSequence
		{
			get { return this._backspaceSequence; }
			set { this._backspaceSequence = value; }
		}

		[DefaultValue(DefaultCursorKeyMode)]
		[Description("Gets or sets an initial cursor key mode.")]
		public CursorKeyMode CursorKeyMode
		{
			get { return this._cursorKeyMode; }
			set
			{
				this._cursorKeyMode = value;
				// Only Application sets Option4; IsCursorKeyApplication also depends on
				// IgnoreCursorKeyModeChange.
				this.SetModeFlag(OptionFlags.Option4, value == CursorKeyMode.Application);
			}
		}

		[DefaultValue(DefaultIgnoreCursorKeyModeChange)]
		[Description("Specifies whether to ignore cursor key mode change requests from the server. True to ignore cursor key mode change requests; false to allow.")]
		public bool IgnoreCursorKeyModeChange
		{
			get { return this._ignoreCursorKeyModeChange; }
			set { this._ignoreCursorKeyModeChange = value; }
		}

		[DefaultValue(DefaultHomeEndKeysMode)]
		[Description("Gets or sets the behavior of Home and End keys. When set to HomeEndKeysMode.Standard, the actual behavior is determined by the FunctionKeysMode property.")]
		public HomeEndKeysMode HomeEndKeysMode
		{
			get { return this._homeEndKeysMode; }
			set { this._homeEndKeysMode = value; }
		}

		[DefaultValue(DefaultFunctionKeysMode)]
		[Description("Gets or sets the behavior of function keys that include F1-F20, Insert, Delete, Home, End, Page Up and Page Down. The HomeEndKeysMode takes precedence for the behavior of Home and End keys unless set to HomeEndKeysMode.Standard.")]
		public FunctionKeysMode FunctionKeysMode
		{
			get { return this._functionKeysMode; }
			set { this._functionKeysMode = value; }
		}

		[DefaultValue(DefaultTelnetEscapesCarriageReturn)]
		[Description("Specifies whether to escape CR character to CR NUL during send in Telnet. True to send CR as CR NUL; false to send CR alone.")]
		public bool TelnetEscapesCarriageReturn
		{
			get { return this._telnetEscapesCarriageReturn; }
			set { this._telnetEscapesCarriageReturn = value; }
		}

		[DefaultValue(DefaultImplicitCarriageReturnInLinefeed)]
		[Description("Gets or sets a value indicating whether a CR character is implied in any received LF.")]
		public bool ImplicitCarriageReturnInLinefeed
		{
			get { return this._implicitCarriageReturnInLinefeed; }
			set { this._implicitCarriageReturnInLinefeed = value; }
		}

		[DefaultValue(DefaultForceNondestructiveBackspace)]
		[Description("Gets or sets a value indicating whether to treat the incoming destructive backspace characters (7F) as non-destructive backspace (08). True to treat destructive backspace as non-destructive, false to allow destructive backspace.")]
		public bool ForceNondestructiveBackspace
		{
			get { return this._forceNondestructiveBackspace; }
			set { this._forceNondestructiveBackspace = value; }
		}

		[DefaultValue(DefaultIgnoreSubstituteCharacter)]
		[Description("Gets or sets a value indicating whether to ignore incoming substitute characters (1A) or replace them with replaced by a question mark.")]
		public bool IgnoreSubstituteCharacter
		{
			get { return this._ignoreSubstituteCharacter; }
			set { this._ignoreSubstituteCharacter = value; }
		}

		[DefaultValue(DefaultPersistColorsOnSgr)]
		[Description("Specifies whether escape sequence of the Select Graphic Rendition also clears the color of the pen. True to persist last set color; false to reset color.")]
		public bool PersistColorsOnSgr
		{
			get { return this._persistColorsOnSgr; }
			set { this._persistColorsOnSgr = value; }
		}

		[DefaultValue(DefaultBlinkingText)]
		[Description("Gets or sets the blinking text appearance.")]
		public BlinkingText BlinkingText
		{
			get { return this._blinkingText; }
			set { this._blinkingText = value; }
		}

		[DefaultValue(DefaultSelectGraphicRendition1)]
		[Description("Gets or sets the appearance of the sequence: CSI 1 m.")]
		public SelectGraphicRendition1 SelectGraphicRendition1
		{
			get { return this._selectGraphicRendition1; }
			set { this._selectGraphicRendition1 = value; }
		}

		internal void SetModeFlag(OptionFlags mode, bool set)
		{
			if (set)
				this._mode |= mode;
			else
				this._mode &= ~mode;
		}

		internal bool IsAutoWrap
		{
			get { return (this._mode & OptionFlags.Option1) != 0; }
		}

		internal bool IsDosWrap
		{
			get { return (this._mode & OptionFlags.Option2) != 0; }
		}

		internal bool IsBackspaceWrap
		{
			// Both On and Dos count as wrapping here; unlike AutoWrapMode, no flag bit is kept for
			// this mode.
			get { return !(this._backspaceWrapMode == AutoWrapMode.Off); }
		}

		internal bool IsRxvt
		{
			get { return this._homeEndKeysMode == HomeEndKeysMode.Rxvt; }
		}

		/// <summary>
		/// Needs "VT5" in any case, then a digit at index 3, then either the end or a non-digit:
		/// "vt52" and "VT52-x" match, "VT520" and "VT5" do not.
		/// </summary>
		private bool IsVT52Name(string terminalName)
		{
			return terminalName.Length >= 4 && terminalName.StartsWith("VT5", StringComparison.OrdinalIgnoreCase)
					 && char.IsNumber(terminalName, 3) && (terminalName.Length == 4 || !char.IsNumber(terminalName, 4));
		}

		internal bool IsVT52
		{
			get
			{
				// A name like "VT52" counts only when the type is Ansi; any other type except VT52
				// ignores the name.
				return (this._mode & OptionFlags.Option3) != 0 ||
					this._terminalType == TerminalType.VT52 ||
					(this._terminalType == TerminalType.Ansi && this.IsVT52Name(this._terminalName));
			}
		}

		internal bool IsVT52KeyMode
		{
			get { return (this._mode & OptionFlags.Option3) != 0 || this._functionKeysMode == FunctionKeysMode.VT52; }
		}

		internal bool IsCursorKeyApplication
		{
			// When IgnoreCursorKeyModeChange is true this is false even if CursorKeyMode was set
			// to Application.
			get { return !this._ignoreCursorKeyModeChange && (this._mode & OptionFlags.Option4) != 0; }
		}

		internal string GetNewLineText()
		{
			// Every value other than CRLF sends a lone carriage return.
			return this._newLineSequence == NewLineSequence.CRLF ? "\r\n" : "\r";
		}

		internal bool EncodingIsEightBit
		{
			get
			{
				// Computed once per encoding and cached until the Encoding setter clears it.
				this._encodingIsEightBit = this._encodingIsEightBit ?? EncodingHelper.IsSingleByte(this._encoding);
				return this._encodingIsEightBit.Value;
			}
		}

		/// <summary>
		/// Maps a character to its byte value in a single-byte encoding; for other encodings, and
		/// for unmapped characters, the character code itself is returned.
		/// </summary>
		internal int ToEightBitChar(char c)
		{
			if (!EncodingIsEightBit) return c;

			if (this._charToByte == null)
			{
				// The loop treats chars[i] as the character for byte i and stores only entries
				// where they differ; for example, if chars[200] is some x other than 200, x maps
				// back to 200. When two bytes give one character, the lower byte wins because
				// later duplicates are skipped.
				this._charToByte = new Dictionary<char, int>();
				var chars = new char[256];
				EncodingHelper.GetEncodingKind(this._encoding, chars);
				for (int i = 0; i < 256; i++)
				{
					char ch = chars[i];
					if (ch != i && !this._charToByte.ContainsKey(ch))
						this._charToByte.Add(ch, i);
				}
			}

			int b;
			// Identity entries were left out of the table, so this fallback to c covers them along
			// with characters the encoding lacks.
			if (!this._charToByte.TryGetValue(c, out b))
				b = c;
			return b;
		}
	}
}
