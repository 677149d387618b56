/*
 * Static helpers for strings and byte encodings: null-checked wrappers around string search and
 * replace, parsers for hex text and numbers, and a Base32 encoder and decoder. ToBase32 splits
 * input into 5-byte groups and turns each into 8 characters, padding a short last group with '='.
 * FromBase32 checks that the length is a multiple of 8 and decodes each 8-character block, using
 * the padding position to learn how many bytes it holds. With AllowEmpty, a null array and the
 * text "0" map to each other.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace AlsaVia
{
	internal static class PathSplitter
	{
		[Flags]
		public enum Base32Options
		{
			None = 0,
			AllowEmpty = 1
		}

		/// <summary>
		/// 32 symbols, each chosen by a 5-bit value, followed by the padding character.
		/// </summary>
		private static char[] Base32Alphabet = new char[]
		{
			'A',
			'B',
			'C',
			'D',
			'E',
			'F',
			'G',
			'H',
			'I',
			'J',
			'K',
			'L',
			'M',
			'N',
			'O',
			'P',
			'Q',
			'R',
			'S',
			'T',
			'U',
			'V',
			'W',
			'X',
			'Y',
			'Z',
			'2',
			'3',
			'4',
			'5',
			'6',
			'7',
			'='
		};

		private static long[] Base32Masks = new long[]
		{
			1065151889408L,
			33285996544L,
			1040187392L,
			32505856L,
			1015808L,
			31744L,
			992L,
			31L
		};

		private static int LetterOffset = 65;

		private static int DigitOffset = 24;

		private static char PaddingChar = '=';

		public static int LastIndexOfChar(string str, char value)
		{
			if (str == null)
			{
				throw new ArgumentNullException("str", "String cannot be null.");
			}
			return str.LastIndexOf(value);
		}

		public static int LastIndexOfAnyChar(string str, params char[] values)
		{
			if (str == null)
			{
				throw new ArgumentNullException("str", "String cannot be null.");
			}
			return str.LastIndexOfAny(values);
		}

		public static int IndexOfAnyChar(string str, params char[] values)
		{
			if (str == null)
			{
				throw new ArgumentNullException("str", "String cannot be null.");
			}
			return str.IndexOfAny(values);
		}

		public static bool ContainsText(string str, string value)
		{
			if (str == null)
			{
				throw new ArgumentNullException("str", "String cannot be null.");
			}
			return str.Contains(value);
		}

		/// <summary>
		/// Without arguments the format is returned as is, so braces in plain text are not read as
		/// placeholders and cannot cause a FormatException.
		/// </summary>
		public static string FormatIfArgs(string format, params object[] args)
		{
			if (args != null && args.Length != 0)
			{
				return string.Format(format, args);
			}
			return format;
		}

		public static string ReplaceAll(string str, string oldValue, string newValue)
		{
			if (str == null)
			{
				throw new ArgumentNullException("str", "String cannot be null.");
			}
			return str.Replace(oldValue, newValue);
		}

		public static char ToLowerInvariantChar(char c)
		{
			return char.ToLower(c, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Ordinal, character-by-character comparison. Returns false when value would run past the
		/// end of text.
		/// </summary>
		private static bool MatchesAt(string text, int index, string value)
		{
			if (index + value.Length > text.Length)
			{
				return false;
			}
			for (int i = 0; i < value.Length; i++)
			{
				if (text[index + i] != value[i])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Expects two hex digits per byte, each pair followed by one separator, as in "0A-1B" from
		/// BitConverter.ToString. The length gives the count: 5 characters give 5/3+1 = 2 bytes,
		/// read from positions 0 and 3.
		/// </summary>
		public static byte[] HexBytesSeparated(string data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data", "String cannot be null.");
			}
			if (data.Length == 0)
			{
				return new byte[0];
			}
			byte[] array = new byte[data.Length / 3 + 1];
			int num = 0;
			int num2 = 0;
			while (num < array.Length)
			{
				array[num] = Convert.ToByte(data.Substring(num2, 2), 16);
				num++;
				num2 += 3;
			}
			return array;
		}

		/// <summary>
		/// Two hex digits per byte, with a trailing odd character ignored, so "ABC" yields one
		/// byte. A non-hex digit makes Convert.ToByte throw.
		/// </summary>
		public static byte[] HexToBytes(string data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data", "String cannot be null.");
			}
			if (data.Length == 0)
			{
				return new byte[0];
			}
			byte[] array = new byte[data.Length / 2];
			int num = 0;
			int num2 = 0;
			while (num < array.Length)
			{
				array[num] = Convert.ToByte(data.Substring(num2, 2), 16);
				num++;
				num2 += 2;
			}
			return array;
		}

		/// <summary>
		/// This method and the next two parse with the current culture's settings.
		/// </summary>
		public static bool TryParseInt(string text, out int value)
		{
			return int.TryParse(text, out value);
		}

		public static bool TryParseLong(string text, out long value)
		{
			return long.TryParse(text, out value);
		}

		public static bool TryParseDate(string text, out DateTime value)
		{
			return DateTime.TryParse(text, out value);
		}

		internal static bool TryParseEnum<T>(string text, bool ignoreCase, out T value) where T : struct
		{
			return Enum.TryParse<T>(text, ignoreCase, out value);
		}

		/// <summary>
		/// Only the characters are checked, not their count. A value above FF, or empty text,
		/// returns false.
		/// </summary>
		public static bool TryParseHexByte(string text, out byte value)
		{
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if ((c < '0' || c > '9') && (c < 'a' || c > 'f') && (c < 'A' || c > 'F'))
				{
					value = 0;
					return false;
				}
			}
			return byte.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value);
		}

		public static string ToBase32(byte[] data)
		{
			return PathSplitter.ToBase32(data, PathSplitter.Base32Options.None);
		}

		public static string ToBase32(byte[] data, PathSplitter.Base32Options options)
		{
			if (data == null)
			{
				if ((options & PathSplitter.Base32Options.AllowEmpty) == PathSplitter.Base32Options.None)
				{
					throw new ArgumentNullException("data");
				}
				return "0";
			}
			else
			{
				StringBuilder stringBuilder = new StringBuilder();
				MemoryStream memoryStream = new MemoryStream(data);
				for (;;)
				{
					byte[] array = new byte[5];
					// Each pass reads a fresh 5-byte group, and only the last group can be short.
					// An empty array returns an empty string.
					int num = memoryStream.Read(array, 0, array.Length);
					if (num == 0)
					{
						break;
					}
					if (num == array.Length)
					{
						PathSplitter.EncodeFullBlock(array, stringBuilder);
					}
					else
					{
						PathSplitter.EncodePartialBlock(array, num, stringBuilder);
					}
				}
				return stringBuilder.ToString();
			}
		}

		/// <summary>
		/// Packs the 5 bytes big-endian into a 40-bit value, then takes eight 5-bit groups from the
		/// top down (shifts 35, 30, ... 0) as alphabet indexes.
		/// </summary>
		private static void EncodeFullBlock(byte[] block, StringBuilder builder)
		{
			long num = (long)((ulong)block[0]);
			for (int i = 1; i < 5; i++)
			{
				num <<= 8;
				num += (long)((ulong)block[i]);
			}
			int j = 35;
			for (int k = 0; k < 8; k++)
			{
				int num2 = (int)((num & PathSplitter.Base32Masks[k]) >> j);
				builder.Append(PathSplitter.Base32Alphabet[num2]);
				j -= 5;
			}
		}

		private static void EncodePartialBlock(byte[] block, int length, StringBuilder builder)
		{
			long num = 0L;
			for (int i = 0; i < 5; i++)
			{
				if (i > 0)
				{
					num <<= 8;
				}
				if (i < length)
				{
					num += (long)((ulong)block[i]);
				}
			}
			// Writes characters only while bits of real data remain, rounding up to whole 5-bit
			// groups, then pads to 8. One byte (8 bits) gives 2 characters and 6 '=', two bytes
			// give 4 characters, three give 5 and four give 7.
			int num2 = length << 3;
			int num3 = 0;
			int j = 35;
			for (int k = 0; k < 8; k++)
			{
				if (num3 < num2)
				{
					int num4 = (int)((num & PathSplitter.Base32Masks[k]) >> j);
					builder.Append(PathSplitter.Base32Alphabet[num4]);
					num3 += 5;
					j -= 5;
				}
				else
				{
					builder.Append(PathSplitter.PaddingChar);
				}
			}
		}

		public static byte[] FromBase32(string data)
		{
			return PathSplitter.FromBase32(data, PathSplitter.Base32Options.None);
		}

		public static byte[] FromBase32(string data, PathSplitter.Base32Options options)
		{
			if (data == null)
			{
				if ((options & PathSplitter.Base32Options.AllowEmpty) == PathSplitter.Base32Options.None)
				{
					throw new ArgumentNullException("data");
				}
				return new byte[0];
			}
			else
			{
				if (data.Length == 0)
				{
					return new byte[0];
				}
				// A single character is valid only with AllowEmpty. "0" then decodes to null, and
				// any other single character falls through to the length check and throws.
				if (data.Length == 1)
				{
					if ((options & PathSplitter.Base32Options.AllowEmpty) == PathSplitter.Base32Options.None)
					{
						throw new FormatException("Data are not base32 encoded.");
					}
					if (data[0] == '0')
					{
						return null;
					}
				}
				// The length must be a multiple of 8, since each 8-character block is decoded on
				// its own.
				if ((data.Length & 7) > 0)
				{
					throw new FormatException("Data are not base32 encoded.");
				}
				List<byte> list = new List<byte>();
				for (int i = 0; i < data.Length; i += 8)
				{
					PathSplitter.DecodeBlock(data.Substring(i, 8), list);
				}
				return list.ToArray();
			}
		}

		private static void DecodeBlock(string block, List<byte> output)
		{
			long num = 0L;
			// The first '=' tells how many bytes the block carries, matching the padding
			// EncodePartialBlock writes: index 2 means one byte, 4 means two, 5 three, 7 four, and
			// no padding means five. Any other position is rejected.
			int num2 = block.IndexOf(PathSplitter.PaddingChar);
			int num3;
			switch (num2)
			{
			case -1:
				num3 = 5;
				break;
			default:
				throw new FormatException("Padding does not match base32 encoding.");
			case 2:
				num3 = 1;
				break;
			case 4:
				num3 = 2;
				break;
			case 5:
				num3 = 3;
				break;
			case 7:
				num3 = 4;
				break;
			}
			// Each character adds 5 bits, with letters and digits mapped back to alphabet indexes
			// by subtracting their offsets. Padding adds zero bits but still shifts.
			for (int i = 0; i < block.Length; i++)
			{
				if (i > 0)
				{
					num <<= 5;
				}
				if (char.IsLetter(block[i]))
				{
					num += (long)block[i] - (long)PathSplitter.LetterOffset;
				}
				else if (char.IsDigit(block[i]))
				{
					num += (long)block[i] - (long)PathSplitter.DigitOffset;
				}
			}
			// Bytes are taken from the top of the 40-bit value downward, so only the first num3
			// bytes, the real data, are output.
			int num4 = 32;
			for (int j = 0; j < num3; j++)
			{
				output.Add((byte)(num >> num4 & 255L));
				num4 -= 8;
			}
		}
	}
}
