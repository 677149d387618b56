/*
 * Provides small string and parsing helpers plus a base32 codec over the letters A to Z, the
 * digits 2 to 7 and '=' padding. Encoding reads the input in 5-byte blocks, packs each into a
 * 40-bit value and emits eight 5-bit characters. A short final block is padded with '=', so the
 * output for non-null input is a multiple of eight characters. Decoding checks that length, undoes
 * the packing for each 8-character block and uses the position of the first '=' to decide how many
 * bytes the block yields. With AllowNull, a null array encodes to "0", and "0" decodes back to
 * null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace AlsaVia {
	internal static class Base32Util {
		/// <summary>
		/// Indices 0 to 31 are the 5-bit values the encoders look up; the '=' at index 32 is never
		/// selected by a mask, since padding is appended through PaddingChar.
		/// </summary>
		private static char[] Alphabet = new char[] { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z', '2', '3', '4', '5', '6', '7', '=' };
		/// <summary>
		/// Each mask is 31 shifted left by 35, 30, 25 and so on down to 0, so Masks[i] selects the
		/// i-th 5-bit group of a 40-bit block, most significant first.
		/// </summary>
		private static long[] Masks = new long[] { 1065151889408L, 33285996544L, 1040187392L, 32505856L, 1015808L, 31744L, 992L, 31L };
		/// <summary>
		/// Subtracting this maps 'A' (65) to 0 and 'Z' to 25.
		/// </summary>
		private static int LetterOffset = 65;
		/// <summary>
		/// Subtracting this maps '2' (50) to 26 and '7' to 31, continuing after the letters.
		/// </summary>
		private static int DigitOffset = 24;
		private static char PaddingChar = '=';

		public static int LastIndexOfChar(string str, char value) {
			if (str == null) {
				throw new ArgumentNullException("str", "String cannot be null.");
			}
			return str.LastIndexOf(value);
		}

		public static int LastIndexOfAnyChar(string str, params char[] values) {
			if (str == null) {
				throw new ArgumentNullException("str", "String cannot be null.");
			}
			return str.LastIndexOfAny(values);
		}

		public static int IndexOfAnyChar(string str, params char[] values) {
			if (str == null) {
				throw new ArgumentNullException("str", "String cannot be null.");
			}
			return str.IndexOfAny(values);
		}

		public static bool ContainsText(string str, string value) {
			if (str == null) {
				throw new ArgumentNullException("str", "String cannot be null.");
			}
			return str.Contains(value);
		}

		/// <summary>
		/// With no arguments the format text is returned as is, so braces in it are never
		/// interpreted and cannot raise a FormatException.
		/// </summary>
		public static string FormatOrDefault(string format, params object[] args) {
			if (args != null && args.Length != 0) {
				return string.Format(format, args);
			}
			return format;
		}

		public static string ReplaceText(string str, string oldValue, string newValue) {
			if (str == null) {
				throw new ArgumentNullException("str", "String cannot be null.");
			}
			return str.Replace(oldValue, newValue);
		}

		public static char ToLowerInvariant(char c) {
			return char.ToLower(c, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Expects two hex digits per byte with one separator character between pairs; for example
		/// "0A:FF" has length 5, giving 5 / 3 + 1 = 2 bytes read at positions 0 and 3.
		/// </summary>
		public static byte[] ParseColonHex(string data) {
			if (data == null) {
				throw new ArgumentNullException("data", "String cannot be null.");
			}
			if (data.Length == 0) {
				return new byte[0];
			}
			byte[] result = new byte[data.Length / 3 + 1];
			for (int i = 0, pos = 0; i < result.Length; i++, pos += 3) {
				result[i] = Convert.ToByte(data.Substring(pos, 2), 16);
			}
			return result;
		}

		/// <summary>
		/// Reads consecutive digit pairs, for example "0AFF" gives { 0x0A, 0xFF }; the byte count
		/// is Length / 2 rounded down, so an odd trailing digit is not read.
		/// </summary>
		public static byte[] ParseHex(string data) {
			if (data == null) {
				throw new ArgumentNullException("data", "String cannot be null.");
			}
			if (data.Length == 0) {
				return new byte[0];
			}
			byte[] result = new byte[data.Length / 2];
			for (int i = 0, pos = 0; i < result.Length; i++, pos += 2) {
				result[i] = Convert.ToByte(data.Substring(pos, 2), 16);
			}
			return result;
		}

		public static bool TryParseInt32(string text, out int value) {
			return int.TryParse(text, out value);
		}

		public static bool TryParseInt64(string text, out long value) {
			return long.TryParse(text, out value);
		}

		public static bool TryParseDateTime(string text, out DateTime value) {
			return DateTime.TryParse(text, out value);
		}

		internal static bool TryParseEnum<T>(string text, bool ignoreCase, out T value) where T : struct {
			return Enum.TryParse<T>(text, ignoreCase, out value);
		}

		/// <summary>
		/// An empty string passes the character loop and reaches the final parse, which returns
		/// false. Longer text that overflows a byte also returns false there.
		/// </summary>
		public static bool TryParseHexByte(string text, out byte value) {
			// A null text throws NullReferenceException from this foreach before any parsing.
			foreach (char c in text) {
				bool isHex = (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
				if (!isHex) {
					value = 0;
					return false;
				}
			}
			return byte.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value);
		}

		public static string ToBase32(byte[] data) {
			return ToBase32WithOptions(data, Base32Options.None);
		}

		/// <summary>
		/// A null array encodes to "0" only when AllowNull is set, and an empty array yields an
		/// empty string because the first Read returns 0.
		/// </summary>
		public static string ToBase32WithOptions(byte[] data, Base32Options options) {
			if (data == null) {
				if ((options & Base32Options.AllowNull) == 0) {
					throw new ArgumentNullException("data");
				}
				return "0";
			}
			StringBuilder result = new StringBuilder();
			MemoryStream stream = new MemoryStream(data);
			while (true) {
				// A MemoryStream returns fewer than five bytes only when it reaches its end, so a
				// short read always marks the final partial block.
				byte[] block = new byte[5];
				int read = stream.Read(block, 0, block.Length);
				if (read == 0) {
					break;
				}
				if (read != block.Length) {
					EncodePartialBlock(block, read, result);
					break;
				}
				EncodeBlock(block, result);
			}
			return result.ToString();
		}

		/// <summary>
		/// Packs the five bytes big-endian so block[0] ends up in bits 39 to 32; each mask isolates
		/// one group and the shift, starting at 35 and dropping by 5, moves it down to the range 0
		/// to 31.
		/// </summary>
		private static void EncodeBlock(byte[] block, StringBuilder output) {
			long bits = block[0];
			for (int i = 1; i < 5; i++) {
				bits <<= 8;
				bits += block[i];
			}
			int shift = 35;
			for (int i = 0; i < 8; i++) {
				int index = (int)((bits & Masks[i]) >> shift);
				output.Append(Alphabet[index]);
				shift -= 5;
			}
		}

		/// <summary>
		/// Missing bytes still take their 8-bit slots as zeros, so the groups line up as in a full
		/// block. Characters are emitted while fewer than count*8 bits have been used: 1 byte gives
		/// 2 characters, 2 give 4, 3 give 5 and 4 give 7, and '=' fills the rest up to eight.
		/// </summary>
		private static void EncodePartialBlock(byte[] block, int count, StringBuilder output) {
			long bits = 0L;
			for (int i = 0; i < 5; i++) {
				if (i > 0) {
					bits <<= 8;
				}
				if (i < count) {
					bits += block[i];
				}
			}
			int totalBits = count << 3;
			int usedBits = 0;
			int shift = 35;
			for (int i = 0; i < 8; i++) {
				if (usedBits < totalBits) {
					int index = (int)((bits & Masks[i]) >> shift);
					output.Append(Alphabet[index]);
					usedBits += 5;
					shift -= 5;
				} else {
					output.Append(PaddingChar);
				}
			}
		}

		public static byte[] FromBase32(string data) {
			return FromBase32WithOptions(data, Base32Options.None);
		}

		/// <summary>
		/// Null becomes an empty array only with AllowNull, and empty text always decodes to an
		/// empty array.
		/// </summary>
		public static byte[] FromBase32WithOptions(string data, Base32Options options) {
			if (data == null) {
				if ((options & Base32Options.AllowNull) == 0) {
					throw new ArgumentNullException("data");
				}
				return new byte[0];
			}
			if (data.Length == 0) {
				return new byte[0];
			}
			// A single character is valid only as the "0" null marker under AllowNull; any other
			// single character still fails the multiple-of-eight check below.
			if (data.Length == 1) {
				if ((options & Base32Options.AllowNull) == 0) {
					throw new FormatException("Data are not base32 encoded.");
				}
				if (data[0] == '0') {
					return null;
				}
			}
			// Every encoded block is exactly eight characters, so a length that isn't a multiple
			// of eight cannot be split into blocks.
			if ((data.Length & 7) > 0) {
				throw new FormatException("Data are not base32 encoded.");
			}
			List<byte> result = new List<byte>();
			for (int i = 0; i < data.Length; i += 8) {
				DecodeBlock(data.Substring(i, 8), result);
			}
			return result.ToArray();
		}

		/// <summary>
		/// The first '=' sits at index 2, 4, 5 or 7 for 1, 2, 3 or 4 data bytes, mirroring
		/// EncodePartialBlock; any other position, including 0 or 1, is rejected.
		/// </summary>
		private static void DecodeBlock(string block, List<byte> output) {
			long bits = 0L;
			int byteCount;
			switch (block.IndexOf(PaddingChar)) {
			case -1:
				byteCount = 5;
				break;
			case 2:
				byteCount = 1;
				break;
			case 4:
				byteCount = 2;
				break;
			case 5:
				byteCount = 3;
				break;
			case 7:
				byteCount = 4;
				break;
			default:
				throw new FormatException("Padding does not match base32 encoding.");
			}
			for (int i = 0; i < block.Length; i++) {
				if (i > 0) {
					bits <<= 5;
				}
				// Each character adds its 5-bit value after the 5-bit shift, so eight characters
				// fill 40 bits; '=' is neither letter nor digit and contributes zeros.
				if (char.IsLetter(block[i])) {
					bits += block[i] - LetterOffset;
				} else if (char.IsDigit(block[i])) {
					bits += block[i] - DigitOffset;
				}
			}
			// A shift of 32 takes the top byte of the 40-bit value first, and each step moves down
			// 8 bits, so only the first byteCount bytes are output.
			int shift = 32;
			for (int i = 0; i < byteCount; i++) {
				output.Add((byte)((bits >> shift) & 255L));
				shift -= 8;
			}
		}

		/// <summary>
		/// Marked as flags so options are tested with a bitwise AND against AllowNull.
		/// </summary>
		[Flags]
		public enum Base32Options {
			None = 0,
			AllowNull = 1,
		}
	}
}
