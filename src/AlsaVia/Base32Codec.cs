/*
 * Converts byte arrays to and from Base32 text that uses the letters A-Z, the digits 2-7 and '='
 * padding, and also offers null-checked string wrappers, hex parsers and TryParse helpers.
 * Encoding reads the input in 5-byte chunks and turns each chunk into 8 characters. Full chunks go
 * through EncodeBlock, and a shorter last chunk goes through EncodeFinalBlock, which pads with
 * '='. Decoding requires a length that is a multiple of 8 and has DecodeBlock turn each
 * 8-character group back into 1 to 5 bytes, judged by where its padding starts. The AllowNull
 * option lets a null array round-trip as the single character "0".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace AlsaVia
{
	internal static class Base32Codec
	{
		public static int LastIndexOf(string str, char value)
		{
			if (str == null)
			{
				throw new ArgumentNullException("str", "String cannot be null.");
			}
			return str.LastIndexOf(value);
		}

		public static int LastIndexOfAny(string str, params char[] anyOf)
		{
			if (str == null)
			{
				throw new ArgumentNullException("str", "String cannot be null.");
			}
			return str.LastIndexOfAny(anyOf);
		}

		public static int IndexOfAny(string str, params char[] anyOf)
		{
			if (str == null)
			{
				throw new ArgumentNullException("str", "String cannot be null.");
			}
			return str.IndexOfAny(anyOf);
		}

		public static bool Contains(string str, string value)
		{
			if (str == null)
			{
				throw new ArgumentNullException("str", "String cannot be null.");
			}
			return str.Contains(value);
		}

		/// <summary>
		/// With no arguments the format text is returned untouched and its braces are not parsed,
		/// so Format("{0}") returns "{0}" instead of throwing.
		/// </summary>
		public static string Format(string format, params object[] args)
		{
			if (args == null || args.Length == 0)
			{
				return format;
			}
			return string.Format(format, args);
		}

		public static string ReplaceAll(string str, string oldValue, string newValue)
		{
			if (str == null)
			{
				throw new ArgumentNullException("str", "String cannot be null.");
			}
			return str.Replace(oldValue, newValue);
		}

		public static char ToLowerInvariant(char c)
		{
			return char.ToLower(c, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static byte[] SpacedHexToBytes(string data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data", "String cannot be null.");
			}
			if (data.Length == 0)
			{
				return new byte[0];
			}
			// Each byte takes two hex digits and a separator, except the last, which has no
			// trailing separator; "0A 1B" (length 5) gives 5/3+1 = 2 bytes, read at offsets 0 and
			// 3.
			byte[] array = new byte[data.Length / 3 + 1];
			int i = 0;
			int num = 0;
			while (i < array.Length)
			{
				array[i] = Convert.ToByte(data.Substring(num, 2), 16);
				i++;
				num += 3;
			}
			return array;
		}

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
			int i = 0;
			int num = 0;
			while (i < array.Length)
			{
				array[i] = Convert.ToByte(data.Substring(num, 2), 16);
				i++;
				num += 2;
			}
			return array;
		}

		public static bool TryParseInt32(string s, out int result)
		{
			return int.TryParse(s, out result);
		}

		public static bool TryParseInt64(string s, out long result)
		{
			return long.TryParse(s, out result);
		}

		public static bool TryParseDateTime(string s, out DateTime result)
		{
			return DateTime.TryParse(s, out result);
		}

		internal static bool TryParseEnum<T>(string value, bool ignoreCase, out T result) where T : struct
		{
		    return Enum.TryParse<T>(value, ignoreCase, out result);
		}

		/// <summary>
		/// An empty string, or a string whose value does not fit in a byte, returns false.
		/// </summary>
		public static bool TryParseHexByte(string s, out byte result)
		{
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				// Only 0-9, a-f and A-F pass, so signs, spaces and a "0x" prefix are rejected
				// before parsing.
				if ((c < '0' || c > '9') && (c < 'a' || c > 'f') && (c < 'A' || c > 'F'))
				{
					result = 0;
					return false;
				}
			}
			return byte.TryParse(s, System.Globalization.NumberStyles.AllowHexSpecifier, System.Globalization.CultureInfo.InvariantCulture, out result);
		}

		public static string EncodeBase32(byte[] data)
		{
			return Base32Codec.EncodeBase32(data, Base32Codec.Base32Options.None);
		}

		public static string EncodeBase32(byte[] data, Base32Codec.Base32Options options)
		{
			if (data == null)
			{
				if ((options & Base32Codec.Base32Options.AllowNull) == Base32Codec.Base32Options.None)
				{
					throw new ArgumentNullException("data");
				}
				// A null array encodes as "0", which DecodeBase32 with AllowNull turns back into
				// null; no real encoding has length 1.
				return "0";
			}
			else
			{
				StringBuilder stringBuilder = new StringBuilder();
				MemoryStream memoryStream = new MemoryStream(data);
				for (;;)
				{
					byte[] array = new byte[5];
					int num = memoryStream.Read(array, 0, array.Length);
					if (num == 0)
					{
						break;
					}
					if (num == array.Length)
					{
						Base32Codec.EncodeBlock(array, stringBuilder);
					}
					else
					{
						Base32Codec.EncodeFinalBlock(array, num, stringBuilder);
					}
				}
				return stringBuilder.ToString();
			}
		}

		private static void EncodeBlock(byte[] block, StringBuilder output)
		{
			long num = (long)((ulong)block[0]);
			for (int i = 1; i < 5; i++)
			{
				num <<= 8;
				num += (long)((ulong)block[i]);
			}
			// The shift starts at 35 so the first character takes the top five of the 40 bits.
			// Each mask isolates the group that its shift moves down to the range 0-31, which is
			// an index into Alphabet.
			int num2 = 35;
			for (int j = 0; j < 8; j++)
			{
				int value = (int)((num & Base32Codec.Masks[j]) >> num2);
				output.Append(Base32Codec.Alphabet[value]);
				num2 -= 5;
			}
		}

		private static void EncodeFinalBlock(byte[] block, int count, StringBuilder output)
		{
			long num = 0L;
			// Missing bytes stay zero, but the shift runs for all five positions so the real bytes
			// sit where EncodeBlock would put them.
			for (int i = 0; i < 5; i++)
			{
				if (i > 0)
				{
					num <<= 8;
				}
				if (i < count)
				{
					num += (long)((ulong)block[i]);
				}
			}
			// count << 3 is the number of real bits, and characters are emitted while they cover
			// fewer bits than that. Count 1 gives 8 bits, two characters (bits 0-9) and six '=';
			// counts 2, 3 and 4 give 4, 5 and 7 characters.
			int num2 = count << 3;
			int num3 = 0;
			int num4 = 35;
			for (int j = 0; j < 8; j++)
			{
				if (num3 < num2)
				{
					int value = (int)((num & Base32Codec.Masks[j]) >> num4);
					output.Append(Base32Codec.Alphabet[value]);
					num3 += 5;
					num4 -= 5;
				}
				else
				{
					output.Append(Base32Codec.PaddingChar);
				}
			}
		}

		public static byte[] DecodeBase32(string data)
		{
			return Base32Codec.DecodeBase32(data, Base32Codec.Base32Options.None);
		}

		public static byte[] DecodeBase32(string data, Base32Codec.Base32Options options)
		{
			if (data == null)
			{
				if ((options & Base32Codec.Base32Options.AllowNull) == Base32Codec.Base32Options.None)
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
				// A single character is valid only as the null marker: without AllowNull it
				// throws, "0" returns null, and any other character reaches the length check and
				// throws.
				if (data.Length == 1)
				{
					if ((options & Base32Codec.Base32Options.AllowNull) == Base32Codec.Base32Options.None)
					{
						throw new FormatException("Data are not base32 encoded.");
					}
					if (data[0] == '0')
					{
						return null;
					}
				}
				if ((data.Length & 7) > 0)
				{
					throw new FormatException("Data are not base32 encoded.");
				}
				List<byte> list = new List<byte>();
				for (int i = 0; i < data.Length; i += 8)
				{
					Base32Codec.DecodeBlock(data.Substring(i, 8), list);
				}
				return list.ToArray();
			}
		}

		private static void DecodeBlock(string block, List<byte> output)
		{
			long num = 0L;
			int num3;
			// The position of the first '=' sets how many bytes the block holds, mirroring
			// EncodeFinalBlock: index 2 means 1 byte, 4 means 2, 5 means 3, 7 means 4, and no '='
			// means 5. Any other position is rejected.
			switch (block.IndexOf(Base32Codec.PaddingChar))
			{
			case -1:
				num3 = 5;
				break;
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
			default:
				throw new FormatException("Padding does not match base32 encoding.");
			}
			for (int i = 0; i < block.Length; i++)
			{
				if (i > 0)
				{
					num <<= 5;
				}
				// Letters map by subtracting 65, so 'A' becomes 0, and digits by subtracting 24,
				// so '2' becomes 26. '=' matches neither, so padding adds zero bits.
				if (char.IsLetter(block[i]))
				{
					num += (long)block[i] - (long)Base32Codec.LetterOffset;
				}
				else
				{
					if (char.IsDigit(block[i]))
					{
						num += (long)block[i] - (long)Base32Codec.DigitOffset;
					}
				}
			}
			// Bytes are taken from the top of the 40-bit value downward, so a 1-byte block reads
			// only bits 32-39 and skips the zero padding bits below them.
			int num4 = 32;
			for (int j = 0; j < num3; j++)
			{
				output.Add((byte)(num >> num4 & 255L));
				num4 -= 8;
			}
		}

		private static char[] Alphabet = new char[]
		{
			'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J',
			'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T',
			'U', 'V', 'W', 'X', 'Y', 'Z', '2', '3', '4', '5',
			'6', '7', '='
		};

		private static long[] Masks = new long[]
		{
			1065151889408L, 33285996544L, 1040187392L, 32505856L, 1015808L, 31744L, 992L, 31L
		};

		private static int LetterOffset = 65;

		private static int DigitOffset = 24;

		private static char PaddingChar = '=';

		[Flags]
		public enum Base32Options : int
		{
			None = 0,
			AllowNull = 1
		}
	}
}
