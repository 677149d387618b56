using System;
using System.Globalization;
using System.Text;

namespace AlsaVia
{
	/// <summary>
	/// Writes a directory entry as "ls" shows it: format 0 the name only, 1 the long form
	/// ("-rw-r--r-- 1 user users 42 Dec 13 10:22 name", the year instead of the time for entries
	/// over half a year old, and always for WinSCP, which reads that form), 2 the long form with the
	/// full time.
	/// </summary>
	internal static class EntryFormatter
	{
		public static string Format(global::FileSystem.FileEntry entry, DateTime now, bool isWinScp, string userName, int format)
		{
			StringBuilder line = new StringBuilder();
			AppendEntry(line, entry, now, isWinScp, userName, format);
			return line.ToString();
		}

		public static void AppendEntry(StringBuilder line, global::FileSystem.FileEntry entry, DateTime now, bool isWinScp, string userName, int format)
		{
			if (format != 0)
			{
				bool directory = entry.Kind == global::FileSystem.ItemKind.Directory;
				bool readOnly = (entry.Attributes & global::FileSystem.ItemAttributes.ReadOnly) != 0;
				line.Append(directory ? 'd' : '-');
				line.Append(directory ? (readOnly ? "r-x" : "rwx") : (readOnly ? "r--" : "rw-"));
				line.Append(directory ? "r-xr-x" : "r--r--");
				line.Append(" 1 ").Append(userName).Append(" users ");
				line.Append(entry.Size.ToString(CultureInfo.InvariantCulture).PadLeft(10)).Append(' ');
				DateTime time = entry.LastWriteTime;
				if (format == 2)
					line.Append(time.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss.fffffff '+0000'", CultureInfo.InvariantCulture));
				else if (isWinScp || Math.Abs((now - time).TotalDays) > 182)
					line.Append(time.ToString("MMM dd  yyyy", CultureInfo.InvariantCulture));
				else
					line.Append(time.ToString("MMM dd HH:mm", CultureInfo.InvariantCulture));
				line.Append(' ');
			}
			line.Append(entry.Name);
		}
	}
}
