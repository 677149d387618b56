/*
 * Turns pasted text and single key presses into the character strings sent to the remote host, all
 * driven by the TerminalOptions in KeyOptions, which both translate methods read. TranslateText
 * rewrites line ends and the DEL character in bulk text. TranslateKey first tries a Wyse60
 * terminal-type key table. It then sends F1–F20 to TranslateKeyFunction and Pick-mode navigation
 * keys to a fixed table. Other keys go to a switch that builds cursor, editing, control and
 * Alt-prefixed sequences. TranslateKeyOther and TranslateKeyFunction choose a sequence by
 * FunctionKeysMode and by the VT52, Rxvt and cursor-application flags.
 */
using System;
using System.Text;

namespace AlsaVia.TerminalEmulation {
	/// <summary>
	/// Handles the conversion of incoming key events to the character sequence
	/// that is sent to the remote host.
	/// </summary>
	internal class KeyInputTranslator : IKeyMapper {
		/// <summary>
		/// The function key characters used for the SCO mode.
		/// </summary>
		private const string ScoFunctionKeyChars = "MNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz@[\\]^_`{";
		private const string EscapeText = "\u001B"; // = ESC character
		private const string CsiText = "\u001B["; // = CSI
		private const string OscText = "\u001B]"; // = OSC
		private const string Ss3Text = "\u001BO"; // = SS3
		private const string BackspaceText = "\x08";
		private const string DeleteText = "\x7F";
		private const char NullChar = '\0';
		private const char SohChar = '\x01';
		private const char CarriageReturnChar = '\r';
		private const char Dc1Char = '\x11';
		private const char DeleteChar = '\x7F';
		/// <summary>
		/// Marks a key with no character to send. TranslateKey compares against this value and
		/// returns an empty string, for example when ToControlChar finds no control form for a
		/// digit.
		/// </summary>
		internal const char NoCharacter = '\xFFFF';
		/// <summary>
		/// Indexed by digit value ('0' is 0) in ToControlChar while Control is held. Entries equal
		/// to NoCharacter make TranslateKey send an empty string.
		/// </summary>
		internal static readonly char[] CtrlDigitMap = new char[] { '\xFFFF', '\xFFFF', '\0', '\x1B', '\x1C', '\x1D', '\x1E', '\x1F', '\x7F', '\xFFFF' };
		internal static readonly char[] ShiftDigitSymbols = new char[] { ')', '!', '@', '#', '$', '%', '^', '&', '*', '(' };
		/// <summary>
		/// Gets or sets the terminal options used by the emulation.
		/// </summary>
		private TerminalOptions keyOptions;
		/// <summary>
		/// The field starts out null, so this property must be set before TranslateText or
		/// TranslateKey is called. Setting it to null is rejected.
		/// </summary>
		public TerminalOptions KeyOptions {
			get { return keyOptions; }
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				keyOptions = value;
			}
		}

		/// <see cref="IKeyMapper.TranslateText"/>
		public string TranslateText(string text) {
			if (text == null) {
				throw new ArgumentNullException("text");
			}
			string eol = keyOptions.GetNewLineText();
			string backspace = this.keyOptions.ForceNondestructiveBackspace ? BackspaceText : DeleteText;
			StringBuilder builder = new StringBuilder();

			// Every lone CR, lone LF or CR LF pair becomes one copy of the configured new-line
			// text, so "a\r\nb\nc" yields a, eol, b, eol, c. DEL (0x7F) becomes BS or DEL
			// depending on ForceNondestructiveBackspace.
			for (int i = 0; i < text.Length; i++) {
				if (text[i] == '\r') {
					builder.Append(eol);
				} else if (text[i] == '\n') {
					// An LF directly after a CR was already covered by the CR's eol, so it is
					// dropped. A leading LF, or one after any other character, emits its own eol.
					if ((i == 0) || (text[i - 1] != '\r')) {
						builder.Append(eol);
					}
				} else if (text[i] == '\x007f') {
					builder.Append(backspace);
				} else {
					builder.Append(text[i]);
				}
			}
			return builder.ToString();
		}

		/// <see cref="IKeyMapper.TranslateKey"/>
		public string TranslateKey(ConsoleKeyInfo keyInfo) {
			string specialKeyTerminalTypeSequence;
			// Only for the Wyse60 terminal type, a per-key mapping from the options wins over
			// everything else. A null result falls through to the generic handling.
			if (keyOptions.TerminalType == TerminalType.Wyse60) {
				specialKeyTerminalTypeSequence = keyOptions.GetKeyMapping(keyInfo.Key, keyInfo.Modifiers);
				if (specialKeyTerminalTypeSequence != null) {
					return specialKeyTerminalTypeSequence;
				}
			}
			// F1–F20 are contiguous ConsoleKey values, and both this range check and the offset
			// arithmetic in TranslateKeyFunction rely on that.
			if ((keyInfo.Key >= ConsoleKey.F1) && (keyInfo.Key <= ConsoleKey.F20)) {
				return TranslateKeyFunction(keyInfo);
			}
			// In Pick mode the navigation keys get fixed codes and bypass CursorKeyPrefix and
			// TranslateKeyOther. Every other key continues to the shared switch.
			if (keyOptions.FunctionKeysMode == FunctionKeysMode.Pick) {
				switch (keyInfo.Key) {
					case ConsoleKey.PageUp:
						return "\uE087";
					case ConsoleKey.PageDown:
						return "\uE088";
					case ConsoleKey.End:
						return "\uE086";
					case ConsoleKey.Home:
						return "\uE085";
					case ConsoleKey.LeftArrow:
						return "\x0015";
					case ConsoleKey.UpArrow:
						return "\x001a";
					case ConsoleKey.RightArrow:
						return "\x0006";
					case ConsoleKey.DownArrow:
						return "\x000b";
					case ConsoleKey.Insert:
						return "\uE083";
					case ConsoleKey.Delete:
						return "\uE084";
				}
			}
			switch (keyInfo.Key) {
				case ConsoleKey.Escape:
					return "\x001B";
				case ConsoleKey.LeftArrow:
					// An arrow is sent as the prefix plus a letter A–D. For example, Up is ESC [ A
					// normally, ESC O A in cursor application mode and ESC A in VT52 key mode.
					return CursorKeyPrefix + "D";
				case ConsoleKey.UpArrow:
					return CursorKeyPrefix + "A";
				case ConsoleKey.RightArrow:
					return CursorKeyPrefix + "C";
				case ConsoleKey.DownArrow:
					return CursorKeyPrefix + "B";
				default:
					// Other numeric characters depend on keyboard driver and language settings
					char pressedKey = keyInfo.KeyChar;
					// When the console supplies no character, letters and digits are recovered
					// from the key code, because ConsoleKey.A–Z and D0–D9 share their numeric
					// values with 'A'–'Z' and '0'–'9'.
					if (pressedKey == '\xffff') {
						if ((keyInfo.Key >= ConsoleKey.A && keyInfo.Key <= ConsoleKey.Z) ||
							(keyInfo.Key >= ConsoleKey.D0 && keyInfo.Key <= ConsoleKey.D9)) {
							pressedKey = (char) keyInfo.Key;
						}
					}
					// Control is applied before the Alt prefix, so Ctrl+Alt+c sends ESC followed
					// by 0x03 on terminals that take the prefix. A result of 0xFFFF (no control
					// form) sends nothing.
					pressedKey = ApplyControl(keyInfo.Modifiers, pressedKey);
					if (pressedKey == '\xffff') {
						return string.Empty;
					}
					return ApplyAltPrefix(keyInfo.Modifiers, pressedKey.ToString());
				case ConsoleKey.PageUp:
				case ConsoleKey.PageDown:
				case ConsoleKey.End:
				case ConsoleKey.Home:
				case ConsoleKey.Insert:
				case ConsoleKey.Delete:
					return TranslateKeyOther(keyInfo);
				case ConsoleKey.Enter:
					// Enter sends the same new-line text that TranslateText uses, preceded by ESC
					// when Alt applies.
					return ApplyAltPrefix(keyInfo.Modifiers, keyOptions.GetNewLineText());
				case ConsoleKey.Backspace:
					// Shift inverts the configured choice. With BackspaceSequence.Del, Backspace
					// sends DEL and Shift+Backspace sends BS; with any other setting it is the
					// reverse.
					return ((keyOptions.BackspaceSequence == BackspaceSequence.Del)
							^ HasModifier(keyInfo.Modifiers, ConsoleModifiers.Shift))
						? DeleteText
						: BackspaceText;
				case ConsoleKey.Tab:
					if (!HasModifier(keyInfo.Modifiers, ConsoleModifiers.Shift)) {
						return "\t";
					}
					// Shift+Tab sends CSI Z, the back-tab sequence.
					return "\x001b[Z";
			}
		}

		/// <summary>
		/// Only the Xterm and VT52 terminal types encode Alt as a leading ESC. For all other types
		/// the Alt modifier leaves no trace in the output.
		/// </summary>
		private string ApplyAltPrefix(ConsoleModifiers modifiers, string text) {
			if ((keyOptions.TerminalType == TerminalType.Xterm ||
				 keyOptions.TerminalType == TerminalType.VT52) &&
				HasModifier(modifiers, ConsoleModifiers.Alt)) {
				return "\x001b" + text;
			}
			return text;
		}

		/// <summary>
		/// Converts control characters from typedChar to the actually sent byte.
		/// </summary>
		private char ApplyControl(ConsoleModifiers modifiers, char typedChar) {
			// Control sequences may also ALT.
			if (!HasModifier(modifiers, ConsoleModifiers.Control)) {
				return typedChar;
			}
			return ToControlChar(typedChar);
		}

		/// <summary>
		/// Letters keep only their low five bits, so 'c' and 'C' both become 0x03. Digits are
		/// looked up in CtrlDigitMap, and any other character is returned unchanged.
		/// </summary>
		internal static char ToControlChar(char typedChar) {
			// Map '0'-'9'
			if (typedChar >= '0' && typedChar <= '9') {
				return CtrlDigitMap[typedChar - '0'];
			}
			// Map 'a'-'z' and 'A'-'Z'
			if ((typedChar >= 'a' && typedChar <= 'z') ||
				(typedChar >= 'A' && typedChar <= 'Z')) {
				return (char) (typedChar & 0x1f);
			}
			return typedChar;
		}

		/// <summary>
		/// VT52 key mode takes precedence over cursor application mode (SS3). Without either, the
		/// prefix is CSI.
		/// </summary>
		private string CursorKeyPrefix {
			get {
				if (this.keyOptions.IsVT52KeyMode) {
					return EscapeText;
				}
				if (this.keyOptions.IsCursorKeyApplication) {
					return Ss3Text;
				}
				return CsiText;
			}
		}

		/// <summary>
		/// True when any bit of modifier is present. Callers pass single flags.
		/// </summary>
		private static bool HasModifier(ConsoleModifiers modifiers, ConsoleModifiers modifier) {
			return (modifiers & modifier) > 0;
		}

		private string TranslateKeyOther(ConsoleKeyInfo keyInfo) {
			// Rxvt overrides End and Home before any function-key mode is considered. Its other
			// keys continue below.
			if (keyOptions.IsRxvt) {
				switch (keyInfo.Key) {
					case ConsoleKey.End:
						return Ss3Text + 'w';
					case ConsoleKey.Home:
						return CsiText + 'H';
				}
			}

			// common keypad caracters
			char b = '\0';

			// Each mode either returns a complete sequence or, for VT400 only, picks the digit b
			// for the CSI n ~ form built at the end.
			if (keyOptions.IsVT52KeyMode) {
				switch (keyInfo.Key) {
					case ConsoleKey.Insert:
						return EscapeText + 'L';
					case ConsoleKey.Delete:
						return EscapeText + 'M';
					case ConsoleKey.PageUp:
						return EscapeText + 'I';
					case ConsoleKey.PageDown:
						return EscapeText + 'G';
					case ConsoleKey.End:
						return EscapeText + 'E';
					case ConsoleKey.Home:
						return EscapeText + 'H';
				}
			} else if (keyOptions.FunctionKeysMode == FunctionKeysMode.Wyse60) {
				if (HasModifier(keyInfo.Modifiers, ConsoleModifiers.Shift)) {
					switch (keyInfo.Key) {
						case ConsoleKey.Insert:
							return EscapeText + 'Q';
						case ConsoleKey.Delete:
							return EscapeText + 'R';
						case ConsoleKey.PageUp:
							return EscapeText + 'J';
						case ConsoleKey.PageDown:
							return EscapeText + 'K';
						case ConsoleKey.End:
							return EscapeText + 'T';
						case ConsoleKey.Home:
							return EscapeText + '{';
					}
				} else {
					switch (keyInfo.Key) {
						case ConsoleKey.Insert:
							return EscapeText + 'E';
						case ConsoleKey.Delete:
							return EscapeText + 'W';
						case ConsoleKey.PageUp:
							return EscapeText + 'J';
						case ConsoleKey.PageDown:
							return EscapeText + 'K';
						case ConsoleKey.End:
							return EscapeText + 'T';
						case ConsoleKey.Home:
							return "\x1E";
					}
				}
			} else if (keyOptions.FunctionKeysMode == FunctionKeysMode.Sco) {
				switch (keyInfo.Key) {
					case ConsoleKey.Insert:
						return CsiText + 'L';
					case ConsoleKey.Delete:
						return DeleteText;
					case ConsoleKey.PageUp:
						return CsiText + 'I';
					case ConsoleKey.PageDown:
						return CsiText + 'G';
					case ConsoleKey.End:
						return CsiText + 'F';
					case ConsoleKey.Home:
						return CsiText + 'H';
				}
			} else if (keyOptions.FunctionKeysMode == FunctionKeysMode.Xterm) {
				// Xterm changes only End and Home. Insert, Delete and the paging keys fall back to
				// the default digits below.
				switch (keyInfo.Key) {
					case ConsoleKey.End:
						return CsiText + 'F';
					case ConsoleKey.Home:
						return CsiText + 'H';
				}
			} else if (keyOptions.FunctionKeysMode == FunctionKeysMode.VT400) {
				// VT400 numbers the six keys differently, so PageUp becomes ESC [ 3 ~ instead of
				// the default ESC [ 5 ~.
				switch (keyInfo.Key) {
					case ConsoleKey.Insert:
						b = '1';
						break;
					case ConsoleKey.Delete:
						b = '4';
						break;
					case ConsoleKey.PageUp:
						b = '3';
						break;
					case ConsoleKey.PageDown:
						b = '6';
						break;
					case ConsoleKey.End:
						b = '5';
						break;
					case ConsoleKey.Home:
						b = '2';
						break;
				}
			} else if (keyOptions.FunctionKeysMode == FunctionKeysMode.HpUx) {
				switch (keyInfo.Key) {
					case ConsoleKey.PageUp:
						return Ss3Text + 'Q';
					case ConsoleKey.PageDown:
						return Ss3Text + 'S';
				}
			}

			// b is still '\0' when no mode chose a digit, so the default layout applies: Home 1,
			// Insert 2, Delete 3, End 4, PageUp 5, PageDown 6.
			if (b == '\0') {
				switch (keyInfo.Key) {
					case ConsoleKey.Insert:
						b = '2';
						break;
					case ConsoleKey.Delete:
						b = '3';
						break;
					case ConsoleKey.PageUp:
						b = '5';
						break;
					case ConsoleKey.PageDown:
						b = '6';
						break;
					case ConsoleKey.End:
						b = '4';
						break;
					case ConsoleKey.Home:
						b = '1';
						break;
				}
			}
			// For example, Delete in the default layout gives ESC [ 3 ~.
			return CsiText + b + '~';
		}

		private string TranslateKeyFunction(ConsoleKeyInfo keyInfo) {
			ConsoleKey key = keyInfo.Key;
			int num = 0;
			string text = "";
			// Without Control, HP-UX numbers F1–F12 from base 17 and skips one value after F5, F9
			// and F11. So F1 is ESC [ 17 ~, F6 is 23, F10 is 28 and F12 is 31. F13–F20 send
			// nothing.
			if (keyOptions.FunctionKeysMode == FunctionKeysMode.HpUx) {
				if (key <= ConsoleKey.F12) {
					if (HasModifier(keyInfo.Modifiers, ConsoleModifiers.Control)) {
						// With Control the base is 23, with gaps after F4 and F6, so Ctrl+F5 is
						// 23+1+4 = 28. F11 and F12 are first moved down ten places, giving the
						// same codes as F1 and F2.
						if (key <= ConsoleKey.F10) {
							if (key >= ConsoleKey.F5) {
								num++;
							}
							if (key >= ConsoleKey.F7) {
								num++;
							}
						} else {
							key -= 10;
						}
						return CsiText + (23 + num + key - ConsoleKey.F1) + '~';
					}
					if (key >= ConsoleKey.F6) {
						num++;
					}
					if (key >= ConsoleKey.F10) {
						num++;
					}
					if (key >= ConsoleKey.F12) {
						num++;
					}
					return CsiText + (17 + num + key - ConsoleKey.F1) + '~';
				}
				return "";
			} else if (keyOptions.FunctionKeysMode == FunctionKeysMode.Sco) {
				// The index into ScoFunctionKeyChars is the key offset (F1 is 0) plus 12 for Shift
				// plus 24 for Control. So F1 gives ESC [ M, Shift+F1 gives ESC [ Y, and
				// Ctrl+Shift+F12 is index 47, the string's last character. F13–F20 fall through to
				// the shared code below.
				if (key <= ConsoleKey.F12) {
					num = key - ConsoleKey.F1;
					if (HasModifier(keyInfo.Modifiers, ConsoleModifiers.Shift)) {
						num += 12;
					}
					if (HasModifier(keyInfo.Modifiers, ConsoleModifiers.Control)) {
						num += 24;
					}
					return CsiText + ScoFunctionKeyChars[num];
				}
			} else if (keyOptions.FunctionKeysMode == FunctionKeysMode.Wyse60) {
				// F1–F16 send SOH, a character counted from '@' (from '`' with Shift), then CR.
				// For example, F1 gives SOH @ CR and Shift+F2 gives SOH a CR. F17 and higher fall
				// through.
				if (key <= ConsoleKey.F16) {
					if (HasModifier(keyInfo.Modifiers, ConsoleModifiers.Shift)) {
						return string.Format("{0}{1}{2}", SohChar, (char) (96 + (key - ConsoleKey.F1)), CarriageReturnChar);
					}
					return string.Format("{0}{1}{2}", SohChar, (char) (64 + (key - ConsoleKey.F1)), CarriageReturnChar);
				}
			} else if (keyOptions.FunctionKeysMode == FunctionKeysMode.Pick) {
				// Unshifted F1–F12 use the first table. Shifted keys and F13–F20 use the second
				// table, where F3–F10 share their codes with F13–F20.
				if ((key >= ConsoleKey.F1) && (key <= ConsoleKey.F12) && !HasModifier(keyInfo.Modifiers, ConsoleModifiers.Shift)) {
					switch (key) {
						case ConsoleKey.F1:
							return "\x0001\x0006";
						case ConsoleKey.F2:
							return "\x0001\x0004";
						case ConsoleKey.F3:
							return "\x0001\x0003";
						case ConsoleKey.F4:
							return "\x0001\x0005";
						case ConsoleKey.F5:
							return "\x0001\x0012";
						case ConsoleKey.F6:
							return "\x0001\x0017";
						case ConsoleKey.F7:
							return "\x0001\x0014";
						case ConsoleKey.F8:
							return "\x0001\x000c";
						case ConsoleKey.F9:
							return "\x0001\x0009";
						case ConsoleKey.F10:
							return "\x0001\x000f";
						case ConsoleKey.F11:
							return "\x0001\x0010";
						case ConsoleKey.F12:
							return "\x0001\x000e";
					}
				} else {
					switch (key) {
						case ConsoleKey.F1:
							return "\x0011p";
						case ConsoleKey.F2:
							return "\x0011q";
						case ConsoleKey.F11:
							return "\x0011z";
						case ConsoleKey.F12:
							return "\x0001\x000b";
						case ConsoleKey.F3:
						case ConsoleKey.F13:
							return "\x0011r";
						case ConsoleKey.F4:
						case ConsoleKey.F14:
							return "\x0011s";
						case ConsoleKey.F5:
						case ConsoleKey.F15:
							return "\x0011t";
						case ConsoleKey.F6:
						case ConsoleKey.F16:
							return "\x0011u";
						case ConsoleKey.F7:
						case ConsoleKey.F17:
							return "\x0001\x0016";
						case ConsoleKey.F8:
						case ConsoleKey.F18:
							return "\x0001\x0002";
						case ConsoleKey.F9:
						case ConsoleKey.F19:
							return "\x0001\x0018";
						case ConsoleKey.F10:
						case ConsoleKey.F20:
							return "\x0011y";
					}
				}
			} else if (keyOptions.FunctionKeysMode == FunctionKeysMode.Xterm || keyOptions.FunctionKeysMode == FunctionKeysMode.ScoAlternative) {
				// modcode == 2; // SHIFT
				// modcode == 3; // ALT+SHIFT
				// modcode == 4; // ALT
				// modcode == 5; // CTRL
				// modcode == 6; // CTRL + SHIFT
				// modcode == 7; // CTRL + ALT
				// modcode == 8; // CTRL + ALT + SHIFT
				int modcode = 0;
				// The computed codes are Shift 2, Alt 3, Shift+Alt 4, Control 5, Shift+Control 6,
				// Alt+Control 7 and all three 8. Each later modifier subtracts one when an earlier
				// one is already counted. A nonzero code becomes the suffix ";n".
				if (HasModifier(keyInfo.Modifiers, ConsoleModifiers.Shift)) {
					modcode += 2;
				}
				if (HasModifier(keyInfo.Modifiers, ConsoleModifiers.Alt)) {
					if (modcode > 0) {
						modcode--;
					}
					modcode += 3;
				}
				if (HasModifier(keyInfo.Modifiers, ConsoleModifiers.Control)) {
					if (modcode > 0) {
						modcode--;
					}
					modcode += 5;
				}
				if (modcode > 0)
					text = ";" + modcode;
				// Xterm F1–F4 use SS3 with P–S plus the suffix, so Shift+F1 is ESC O P ;2.
				// ScoAlternative keys and F5 upward go on to the CSI n ~ form, with the suffix
				// placed before the tilde.
				if ((keyOptions.FunctionKeysMode == FunctionKeysMode.Xterm) && key <= ConsoleKey.F4) {
					return Ss3Text + (char) (80 + (key - ConsoleKey.F1)) + text;
				}
			}
			// handle linux
			if (keyOptions.FunctionKeysMode == FunctionKeysMode.LinuxAlternative) {
				// In LinuxAlternative, Control sends nothing. Shift moves F1–F8 onto F13–F20, and
				// Shift with F9 or higher sends nothing.
				if (HasModifier(keyInfo.Modifiers, ConsoleModifiers.Control)) {
					return "";
				}
				if (HasModifier(keyInfo.Modifiers, ConsoleModifiers.Shift)) {
					if (key <= ConsoleKey.F8)
						key += 12;
					else
						return "";
				}
			} else if ((text.Length == 0) && HasModifier(keyInfo.Modifiers, ConsoleModifiers.Shift) && (key >= ConsoleKey.F1) && (key <= ConsoleKey.F10)) {
				// In other modes Shift moves F1–F10 up to F11–F20, unless an xterm modifier suffix
				// already encodes the Shift.
				key += 10;
			}
			// handle common alternative
			if (keyOptions.FunctionKeysMode == FunctionKeysMode.CommonAlternative) {
				// CommonAlternative sends ESC plus '1'–'9' for F1–F9 and ESC 0 for F10. F11 and
				// higher fall through to the CSI form.
				if (key == ConsoleKey.F10) {
					return EscapeText + '0';
				}
				if ((key >= ConsoleKey.F1) && (key <= ConsoleKey.F9)) {
					return EscapeText + (char) ('1' + (key - ConsoleKey.F1));
				}
			} else {
				// handle vt100
				if ((keyOptions.FunctionKeysMode == FunctionKeysMode.VT100Plus) || keyOptions.IsVT52KeyMode) {
					// num is still 0 on this path, so F1–F12 count upward from 'P': F1 is ESC O P
					// in VT100Plus mode and ESC P in VT52 key mode.
					if (key <= ConsoleKey.F12) {
						if (keyOptions.FunctionKeysMode == FunctionKeysMode.VT100Plus) {
							return Ss3Text + (char) (80 + (key - ConsoleKey.F1 - num));
						}
						// VT52
						return EscapeText + (char) (80 + (key - ConsoleKey.F1 - num));
					}
				}
				// handle linux
				if (keyOptions.FunctionKeysMode == FunctionKeysMode.Linux || keyOptions.FunctionKeysMode == FunctionKeysMode.LinuxAlternative) {
					// The Linux modes send CSI, then '[', then 'A'–'E' for F1–F5, so F1 is ESC [ [
					// A.
					if (key <= ConsoleKey.F5) {
						return CsiText + '[' + (char) (65 + (key - ConsoleKey.F1));
					}
				}
				// handle xterm6
				if ((keyOptions.FunctionKeysMode == FunctionKeysMode.XtermR6) && (key <= ConsoleKey.F4)) {
					return Ss3Text + (char) (80 + (key - ConsoleKey.F1));
				}
			}
			// modify index to receive correct ANSI code
			if (key >= ConsoleKey.F6) {
				num++;
			}
			if (key >= ConsoleKey.F11) {
				num++;
			}
			if (key >= ConsoleKey.F15) {
				num++;
			}
			if (key >= ConsoleKey.F17) {
				num++;
			}
			if (key <= ConsoleKey.F20) {
				// For example, Shift+F2 in the default mode becomes F12 and gives ESC [ 24 ~,
				// while Ctrl+F5 in Xterm mode gives ESC [ 15;5 ~.
				return CsiText + (11 + num + key - ConsoleKey.F1) + text + '~';
			}
			return "";
		}
	}
}
