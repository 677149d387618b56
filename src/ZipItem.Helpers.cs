using System;
using System.IO;
using AlsaVia.IO.Compression;
using UShort = System.UInt16;

/// <summary>
/// Class used to store the optinal attributes of an item taken from
/// another item or file system item during addition.
/// </summary>
internal class ItemTimes
{
	public DateTime LastWriteTime;
	public DateTime? LastAccessTime;
	public DateTime? CreationTime;

	/// <summary>
	/// Initializes the last write time by current date and time.
	/// </summary>
	public ItemTimes()
	{
		// Only LastWriteTime is set. The access and creation times stay null, meaning "not known".
		LastWriteTime = DateTime.Now;
	}

	/// <summary>
	/// Initializes the last write time by specified date and time.
	/// </summary>
	public ItemTimes(DateTime lastWriteTime)
	{
		LastWriteTime = lastWriteTime;
		LastAccessTime = null;
		CreationTime = null;
	}

	/// <summary>
	/// Initializes new instance using a file name and an attribute.
	/// Attribute is used to determine whether it is a name of a file
	/// or a directory.
	/// </summary>
	public ItemTimes(string path, bool isFile)
	{
		// A null path yields the current time, as in the parameterless constructor, rather than a
		// file system lookup.
		if (path == null)
		{
			LastWriteTime = DateTime.Now;
			LastAccessTime = null;
			CreationTime = null;
			return;
		}

		if (isFile)
		{
			// These values are in local time. Times outside the ZIP range are clamped later when
			// they are converted.
			LastWriteTime = File.GetLastWriteTime(path);
			LastAccessTime = File.GetLastAccessTime(path);
			CreationTime = File.GetCreationTime(path);
		}
		else
		{
			LastWriteTime = Directory.GetLastWriteTime(path);
			LastAccessTime = Directory.GetLastAccessTime(path);
			CreationTime = Directory.GetCreationTime(path);
		}
	}
}

/// <summary>
/// A helper class for converting DateTime to ZIP date and time values and back.
/// </summary>
internal static class ZipDateTime
{
	/// <summary>
	/// Gets the earliest date and time that ZIP can store.
	/// </summary>
	public static readonly DateTime MinDate
		= new DateTime(1980, 1, 1, 0, 0, 0, 0);

	/// <summary>
	/// Gets the latest date and time that ZIP can store.
	/// </summary>
	public static readonly DateTime MaxDate
		= new DateTime(2107, 12, 31, 23, 59, 58, 0);

	/// <summary>
	/// Converts DateTime to ZIP date and time value.
	/// </summary>
	public static uint ToZipValue(DateTime dateTime)
	{
		// ZIP cannot accept DateTimes before 1980 or after 2107

		if (dateTime < MinDate)
		{
			// Out-of-range dates are clamped instead of rejected. For example, 1975 is stored as
			// 1980-01-01 00:00:00.
			dateTime = MinDate;
		}
		else if (dateTime > MaxDate)
		{
			dateTime = MaxDate;
		}

		// descriptor includes: year - 7 bits, month - 4 bits, day - 5 bits, hour - 5 bits, minute - 6 bits, second - 5 bits
		return (uint)(dateTime.Year - 1980 << 25 | dateTime.Month << 21 | dateTime.Day << 16 | dateTime.Hour << 11 | dateTime.Minute << 5 | dateTime.Second >> 1);

		// 7 + 4 + 5 + 5 + 6 + 5 = 32 bits
	}

	/// <summary>
	/// Converts ZIP date and time value to DateTime.
	/// </summary>
	public static bool TryFromZipValue(uint value, out DateTime result)
	{
		// A 7-bit year offset gives at most 1980 + 127 = 2107, which matches MaxDate.
		int year = (int)(value >> 25) + 1980;
		int month = (int)(value >> 21 & 15);
		int day = (int)(value >> 16 & 31);
		int hour = (int)(value >> 11 & 31);
		int minute = (int)(value >> 5 & 63);
		// The 5-bit field doubled can reach 62, so the check below rejects values above 59.
		int second = (int)(value & 31) << 1;
		// DaysInMonth rejects impossible dates such as February 30 or February 29 in non-leap
		// years. Bad packed values return false rather than throwing.
		if (month < 1 || month > 12 || day < 1 || day > DateTime.DaysInMonth(year, month) ||
			hour > 23 ||
			minute > 59 ||
			second > 59)
		{
			// On failure the output is DateTime.MinValue, and callers must check the return value.
			result = DateTime.MinValue;
			return false;
		}

		result = new DateTime(year, month, day, hour, minute, second);
		return true;
	}
}

/// <summary>
/// A helper class for converting slash and backslash paths to each other.
/// </summary>
internal static class PathHelper
{
	/// <summary>
	/// An array of delimiters used to separate path components in local file systems.
	/// </summary>
	public static readonly char[] DirectorySeparators
		= new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
	/// <summary>
	/// An array of invalid file name characters.
	/// </summary>
	public static readonly char[] InvalidFileNameChars = Path.GetInvalidFileNameChars();
	/// <summary>
	/// An array of invalid path characters.
	/// </summary>
	public static readonly char[] InvalidPathChars = Path.GetInvalidPathChars();

	public static string NormalizeCase(ZipArchiveOptions options, string path)
	{
		if (!options.___ddMYK)
		{
			// Uses the invariant culture so the same path always maps to the same key, whatever
			// the current culture is.
			return path.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
		}
		return path;
	}

	public static string NormalizePath(ZipArchiveOptions options, string path, char separator, bool keepSpecialChars)
	{
		// One option selects full resolution of "." and ".." segments; otherwise only separators
		// and invalid characters are normalized.
		if (options.___ddOYK)
		{
			return PathHelper.NormalizeRelativePath(options, path, separator, keepSpecialChars);
		}
		return PathHelper.NormalizeSeparators(options, path, separator, keepSpecialChars);
	}

	public static string NormalizePath(ZipArchiveOptions options, string path, bool keepSpecialChars)
	{
		return PathHelper.NormalizePath(options, path, '/', keepSpecialChars);
	}

	public static string NormalizeSeparators(ZipArchiveOptions options, string path, char separator, bool keepSpecialChars)
	{
		if (path.Length == 0)
		{
			return path;
		}
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		// The flag is true after a name character. This is how runs of separators, and separators
		// at the start, are dropped.
		bool flag = false;
		for (int i = 0; i < path.Length; i++)
		{
			char c = path[i];
			if (Array.IndexOf<char>(options.___ddQYK, c) >= 0)
			{
				if (flag)
				{
					stringBuilder.Append(separator);
				}
				flag = false;
			}
			else
			{
				stringBuilder.Append(PathHelper.ReplaceInvalidChar(options, c, keepSpecialChars));
				flag = true;
			}
		}
		// Removes a trailing separator. For example, "//a\\\\b/" with separator '/' becomes "a/b".
		if (!flag && stringBuilder.Length > 0)
		{
			stringBuilder.Length--;
		}
		return stringBuilder.ToString();
	}

	private static char ReplaceInvalidChar(ZipArchiveOptions options, char value, bool keepSpecialChars)
	{
		if (keepSpecialChars && Array.IndexOf<char>(___ddS.___ddJF, value) >= 0)
		{
			return value;
		}
		// A character in this replacement set becomes '_', unless keepSpecialChars has already
		// kept it above.
		if (options.___ddPE.Length > 0 && Array.IndexOf<char>(options.___ddPE, value) >= 0)
		{
			return '_';
		}
		return value;
	}

	public static string NormalizeRelativePath(ZipArchiveOptions options, string path, char separator, bool keepSpecialChars)
	{
		if (path.Length == 0)
		{
			return path;
		}
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		State state = PathHelper.State.Separator;
		// Each entry holds the builder length just after an appended separator, so ".." can cut
		// back to the previous component.
		System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
		for (int i = 0; i < path.Length; i++)
		{
			char c = path[i];
			bool flag = Array.IndexOf<char>(options.___ddQYK, c) >= 0;
			switch (state)
			{
				case PathHelper.State.Name:
					if (flag)
					{
						if (stringBuilder.Length > 0)
						{
							stringBuilder.Append(separator);
							list.Add(stringBuilder.Length);
						}
						state = PathHelper.State.Separator;
					}
					else
					{
						stringBuilder.Append(PathHelper.ReplaceInvalidChar(options, c, keepSpecialChars));
					}
					break;
				case PathHelper.State.Separator:
					// Repeated separators are skipped, and a segment starting with '.' is held
					// until it is known to be ".", ".." or a name.
					if (!flag)
					{
						switch (c)
						{
							case '.':
								state = PathHelper.State.Dot;
								break;
							default:
								stringBuilder.Append(PathHelper.ReplaceInvalidChar(options, c, keepSpecialChars));
								state = PathHelper.State.Name;
								break;
						}
					}
					break;
				case PathHelper.State.Dot:
					if (flag)
					{
						// A lone "." segment is dropped. For example, "a/./b" becomes "a/b".
						state = PathHelper.State.Separator;
					}
					else
					{
						switch (c)
						{
							case '.':
								state = PathHelper.State.DoubleDot;
								break;
							default:
								// A leading dot followed by other characters is an ordinary name
								// such as ".cfg", so the dot is restored.
								stringBuilder.Append('.');
								stringBuilder.Append(PathHelper.ReplaceInvalidChar(options, c, keepSpecialChars));
								state = PathHelper.State.Name;
								break;
						}
					}
					break;
				case PathHelper.State.DoubleDot:
					if (flag)
					{
						// ".." removes the last component. For example, "a/b/../c" becomes "a/c".
						// Extra ".." at the root are ignored, so "../a" becomes "a".
						if (list.Count == 1)
						{
							stringBuilder.Length = 0;
							list.Clear();
						}
						else if (list.Count > 1)
						{
							stringBuilder.Length = list[list.Count - 2];
							list.RemoveAt(list.Count - 1);
						}
						state = PathHelper.State.Separator;
					}
					else
					{
						// Names such as "..x" are kept literally.
						stringBuilder.Append("..");
						stringBuilder.Append(PathHelper.ReplaceInvalidChar(options, c, keepSpecialChars));
						state = PathHelper.State.Name;
					}
					break;
			}
		}
		if (stringBuilder.Length == 0)
		{
			return string.Empty;
		}
		switch (state)
		{
			case PathHelper.State.Separator:
			case PathHelper.State.Dot:
				// In these states the builder ends with a separator, which is removed.
				stringBuilder.Length--;
				break;
			case PathHelper.State.DoubleDot:
				// A trailing ".." removes the last component. For example, "a/b/.." becomes "a",
				// and "a/.." becomes empty.
				if (list.Count == 1)
				{
					return string.Empty;
				}
				if (list.Count > 1)
				{
					stringBuilder.Length = list[list.Count - 2] - 1;
				}
				break;
		}
		return stringBuilder.ToString();
	}

	public static string GetFileName(string path)
	{
		// These helpers split only on '/', so paths must already be normalized to that separator.
		int num = path.LastIndexOf('/');
		if (num < 0)
		{
			return path;
		}
		return path.Substring(num + 1);
	}

	public static string GetDirectoryName(string path)
	{
		int num = path.LastIndexOf('/');
		if (num < 0)
		{
			return string.Empty;
		}
		return path.Substring(0, num);
	}

	public static string ReplaceFileName(string path, string newName)
	{
		int num = path.LastIndexOf('/');
		if (num < 0)
		{
			return newName;
		}
		return path.Substring(0, num + 1) + newName;
	}

	private enum State
	{
		Name,
		Separator,
		Dot,
		DoubleDot
	}
}

/// <summary>
/// A helper class for saving and reading numbers from byte arrays.
/// </summary>
internal static class BinaryHelper
{
	#region Read

	/// <summary>
	/// Gets the UShort value located in [index, index + 1].
	/// </summary>
	public static UShort ReadUInt16(byte[] buffer, ref int index)
	{
		// Reads in little-endian order and advances index by 2. It throws IndexOutOfRangeException
		// if fewer bytes remain.
		return (UShort)(buffer[index++]
			| buffer[index++] << 8);
	}

	/// <summary>
	/// Gets the UInt32 value located in [index, index + 3].
	/// </summary>
	public static uint ReadUInt32(byte[] buffer, ref int index)
	{
		return (uint)buffer[index++]
			| (uint)buffer[index++] << 8
			| (uint)buffer[index++] << 16
			| (uint)buffer[index++] << 24;
	}

	/// <summary>
	/// Gets the Int64 value located in [index, index + 7].
	/// </summary>
	public static long ReadInt64(byte[] buffer, ref int index)
	{
		// C# evaluates operands left to right, so the low word is read first. This is what makes
		// the value little-endian.
		return (long)ReadUInt32(buffer, ref index)
			| (long)ReadUInt32(buffer, ref index) << 32;
	}

	#endregion

	#region Write

	/// <summary>
	/// Writes the UShort value in [index, index + 1].
	/// </summary>
	public static void WriteUInt16(UShort value, byte[] buffer, ref int index)
	{
		// Writes in little-endian order and advances index. The buffer must have room, or
		// IndexOutOfRangeException is thrown partway through the write.
		buffer[index++] = (byte)value;
		buffer[index++] = (byte)(value >> 8);
	}

	/// <summary>
	/// Writes the UInt32 value in [index, index + 3].
	/// </summary>
	public static void WriteUInt32(uint value, byte[] buffer, ref int index)
	{
		buffer[index++] = (byte)value;
		buffer[index++] = (byte)(value >> 8);
		buffer[index++] = (byte)(value >> 16);
		buffer[index++] = (byte)(value >> 24);
	}

	/// <summary>
	/// Writes the Int64 value in [index, index + 7].
	/// </summary>
	public static void WriteInt64(long value, byte[] buffer, ref int index)
	{
		buffer[index++] = (byte)value;
		buffer[index++] = (byte)(value >> 8);
		buffer[index++] = (byte)(value >> 16);
		buffer[index++] = (byte)(value >> 24);
		buffer[index++] = (byte)(value >> 32);
		buffer[index++] = (byte)(value >> 40);
		buffer[index++] = (byte)(value >> 48);
		buffer[index++] = (byte)(value >> 56);
	}

	#endregion

	#region Zero write

	private static byte[] _zeroes;

	/// <summary>
	/// Writes the specified count of zeroes.
	/// </summary>
	public static void WriteZeroes(int count, byte[] buffer, ref int index)
	{
		byte[] zeroes;
		if (null == (zeroes = _zeroes))
		{
			// One zero buffer of 64 to 1024 bytes is shared and reused, so small writes do not
			// allocate.
			zeroes = _zeroes = new byte[Math.Max(64, Math.Min(count, 1024))];
		}
		else if (count > zeroes.Length << 1 && zeroes.Length < 1024)
		{
			zeroes = _zeroes = new byte[Math.Min(count, 1024)];
		}
		while (count > 0)
		{
			int copy = Math.Min(count, zeroes.Length);
			// Array.Copy throws ArgumentException if the target lacks room for the chunk, and in
			// that case index is not advanced.
			Array.Copy(zeroes, 0, buffer, index, copy);
			index += copy;
			count -= copy;
		}
	}

	#endregion

	#region Strings

	#region ReadString

	internal static string ReadString(byte[] buffer, ref int index, int length, System.Text.Encoding encoding)
	{
		string result = encoding.GetString(buffer, index, length);
		// The index always advances by the byte length, whatever number of characters the decoding
		// produced.
		index += length;
		return result;
	}

	#endregion

	#endregion
}
