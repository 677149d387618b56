/*
 * Turns one line of an FTP directory listing into an FtpItem, or null when the line is not
 * recognised. ParseListingLine is the entry point: machine-readable (MLSD) lines go straight to
 * the fact parser, and every other line is trimmed and offered to a fixed chain of format parsers
 * (EPLF, Unix, VMS, DOS, VxWorks, MVS, Tandem, mailbox, AS/400, bare name), where the first
 * non-null result wins. The format parsers share small helpers: NextToken walks
 * whitespace-separated columns through a ref position, ParseInt and ParseLong return -1 for
 * anything that is not all digits, and ParseMonth reads three-letter month names from the shared
 * monthNames table. Every parser builds its result through CreateItem, which clamps negative sizes
 * to zero and rejects empty names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace AlsaVia.Net
{
	/// <summary>
	/// Stateless: the only fields are the read-only month table and escape prefix, so calls from
	/// several threads do not interfere.
	/// </summary>
	static class ListingParser 
	{
		/// <summary>
		/// Month abbreviations laid out in rows of twelve: ParseMonth maps a match at index i to
		/// month i % 12 + 1, so an entry's column fixes its month. For example "feb" at index 1
		/// gives 2 and "mai" at index 16 gives 16 % 12 + 1 = 5. Null slots never match because
		/// ParseMonth always compares a non-null string, and the first matching entry wins.
		/// </summary>
		static readonly string[] monthNames = new string[] {
			"jan", "feb", "mar", "apr", "may", "jun", "jul", "aug", "sep", "oct", "nov", "dec",
			"gen", "fév", "mär", "avr", "mai", "jui", "jui", "aou", "set", "okt", null, "dຜ", "jän",
			"fev", "maa", "abr", "maj",
			"giu", "lug", "ago", null, "out",
			null, "dez", "ene", null, null, null, "mag",
			null, null, "ago", null, "ott",
			null, "dic", null, null, null,
			null, "mei", null, null, "ag", null, null, null, "des"
		};

		// Special characters in DATA messages are sometimes delimited by
		// ESC + '[' + char + 'm'. As we are just interested in stripping
		// the sequence from the resulting string, not give it any meaning,
		// we do a very simple search and remove.
		static readonly string escapeStart = (char)27 + "[";

		/// <summary>
		/// Picks a year for Unix entries that show only month and day. The date is placed in last
		/// year; if that lies fewer than 350 days back, last year is used, otherwise the current
		/// year. So a day 300 days back in last year gives last year, while a day earlier this year
		/// (around 380 days back when placed in last year) gives the current year.
		/// </summary>
		static int GuessYear(int month, int day)
		{
			try
			{
				int lastYear = DateTime.Now.Year - 1;
				TimeSpan timeSpan = DateTime.Now - new DateTime(lastYear, month, day);
				if (timeSpan.TotalDays < 350.0)
					return lastYear;
				return lastYear + 1;
			}
			catch
			{
				return DateTime.Now.Year;
			}
		}

		/// <summary>
		/// Returns -1 for null, for any non-digit character, and for digit strings that long.Parse
		/// rejects (overflow or digits outside ASCII), so callers can test "&lt; 0" for "not a
		/// size".
		/// </summary>
		static long ParseLong(string value)
		{
			if (value == null)
				return -1L;
			for (int index = 0; index < value.Length; ++index)
			{
				if (!char.IsDigit(value[index]))
					return -1L;
			}
			long result;
			try
			{
				result = long.Parse(value);
			}
			catch
			{
				result = -1L;
			}
			return result;
		}

		/// <summary>
		/// Precondition: value has at least two characters and starts with a two-character prefix
		/// such as "0x", which Substring(2) drops; the only caller checks this first.
		/// </summary>
		static uint ParseHex(string value, uint defaultValue)
		{
			uint result;
			if (!uint.TryParse(value.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
				result = defaultValue;
			return result;
		}

		/// <summary>
		/// An empty string counts as all digits and returns true, but null returns false.
		/// </summary>
		static bool IsAllDigits(string value)
		{
			if (value == null)
				return false;
			for (int index = 0; index < value.Length; ++index)
			{
				if (!char.IsDigit(value[index]))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Like ParseLong, it uses -1 as the "not a number" result. Since -1 is never a valid day,
		/// month or time part, a bad field later makes the DateTime constructor throw and the
		/// caller falls back to no date.
		/// </summary>
		static int ParseInt(string value)
		{
			if (!IsAllDigits(value))
				return -1;
			try
			{
				return int.Parse(value);
			}
			catch
			{
				return -1;
			}
		}

		/// <summary>
		/// Only three-character tokens are looked up, lower-cased with the current culture; 0 means
		/// "not a month". ParseUnix relies on this to spot the date column.
		/// </summary>
		static int ParseMonth(string value)
		{
			if (value.Length == 3)
			{
				value = value.ToLower();
				for (int index = 0; index < monthNames.Length; ++index)
				{
					if (value == monthNames[index])
						return index % 12 + 1;
				}
			}
			return 0;
		}

		/// <summary>
		/// Accepts exactly ten characters in yyyy-MM-dd form, as some Unix listings print; the
		/// default date written to the out value on failure is never read by the caller.
		/// </summary>
		static bool TryParseIsoDate(string value, out DateTime date)
		{
			date = new DateTime(2000, 1, 1);
			if (value.Length != 10)
				return false;
			bool result;
			try
			{
				date = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
				result = true;
			}
			catch (FormatException)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Skips spaces and tabs from position, then returns the run of characters up to the next
		/// space or tab. Afterwards position points just past the token, either at the separator or
		/// at line.Length, so the caller can take the rest of the line as a file name. When no
		/// token remains, position becomes -1 and every later call returns null.
		/// </summary>
		private static string NextToken(string line, ref int position)
		{
			if (position < 0 || position > line.Length)
			{
				position = -1;
				return null;
			}
			if (position == line.Length)
			{
				position = -1;
				return null;
			}
			while (line[position] == ' ' || line[position] == '\t')
			{
				++position;
				if (position == line.Length)
				{
					position = -1;
					return null;
				}
			}
			int start = position;
			while (line[position] != ' ' && line[position] != '\t')
			{
				++position;
				if (position == line.Length)
					break;
			}
			return line.Substring(start, position - start);
		}

		/// <summary>
		/// EPLF lines look like "+fact,fact,...&lt;TAB&gt;name": each fact starts with a letter and
		/// ends with a comma, and the name follows the first tab. Without a tab the line is
		/// rejected.
		/// </summary>
		static FtpItem ParseEplf(string line)
		{
			if (line[0] != '+')
				return null;
			FtpItemType itemType = FtpItemType.File;
			long size = 0L;
			DateTime? modified = new DateTime?();
			int factStart = 1;
			int index = 1;
			while (index < line.Length)
			{
				if (line[index] == '\t')
				{
					string name = line.Substring(index + 1, line.Length - index - 1);
					return CreateItem(FtpItemType2.Eplf, name, size, itemType, modified, null);
				}
				// A comma closes the fact that began at factStart; its first character selects the
				// meaning and the rest is the value, e.g. "s1024," gives size 1024.
				if (line[index] == ',')
				{
					switch (line[factStart])
					{
						case '/':
							itemType = FtpItemType.Directory;
							break;
						case 's':
							size = ParseLong(line.Substring(factStart + 1, index - factStart - 1));
							break;
						case 'm':
							// The value counts seconds since the Unix epoch; adding 62135596800
							// (the seconds between year 1 and the epoch) and multiplying by 10^7
							// gives DateTime ticks. ToLocalTime treats the Unspecified result as
							// UTC. A bad number just leaves the date unset.
							try
							{
								long seconds = long.Parse(line.Substring(factStart + 1, index - factStart - 1));
								long ticks = (seconds + 62135596800L) * 10000000L;
								modified = new DateTime?(new DateTime(ticks).ToLocalTime());
							}
							catch
							{
							}
							break;
						case 'r':
							itemType = FtpItemType.File;
							break;
					}
					factStart = index + 1;
				}
				++index;
			}
			return null;
		}

		/// <summary>
		/// Parses an MLSD time "yyyyMMddHHmmss" with an optional fraction, e.g. "20240105123456.5":
		/// the fraction ".5" is parsed as 0.5, scaled to 500 ms and cut off before the exact parse.
		/// The value is read as UTC and converted to local time, and a malformed value yields null
		/// instead of throwing.
		/// </summary>
		static DateTime? ParseMlsdTime(string value)
		{
			int dotIndex = value.IndexOf('.');
			double milliseconds = 0.0;
			if (dotIndex >= 0)
			{
				string fraction = value.Substring(dotIndex);
				try
				{
					milliseconds = double.Parse(fraction, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
					milliseconds *= 1000.0;
				}
				catch (FormatException)
				{
				}
				value = value.Substring(0, dotIndex);
			}
			try
			{
				DateTime dateTime = DateTime.ParseExact(value, "yyyyMMddHHmmss", CultureInfo.InvariantCulture).ToLocalTime();
				if (milliseconds != 0.0)
					dateTime = dateTime.AddMilliseconds(milliseconds);
				return new DateTime?(dateTime);
			}
			catch (FormatException)
			{
				return new DateTime?();
			}
		}

		/// <summary>
		/// Splits an MLSD line into its fact string and name. The usual separator is "; ", the end
		/// of the last fact plus the space before the name, e.g. "type=file;size=12; a.txt" gives
		/// facts "type=file;size=12" and name "a.txt". Without it, the first space splits the line
		/// and a ';' is appended so the facts end the same way. Entries named "." or ".." are
		/// dropped.
		/// </summary>
		private static string SplitMlsdLine(string line, out string name)
		{
			name = null;
			int separator = line.IndexOf("; ", StringComparison.Ordinal);
			string facts;
			if (separator == -1)
			{
				int space = line.IndexOf(' ');
				if (space == -1)
					return null;
				facts = line.Substring(0, space) + ";";
				name = line.Substring(space + 1, line.Length - space - 1);
			}
			else
			{
				facts = line.Substring(0, separator);
				name = line.Substring(separator + 2, line.Length - separator - 2);
			}
			if (name == "." || name == "..")
				return null;
			return facts;
		}

		/// <summary>
		/// Walks the facts as name=value pairs separated by ';', with case-insensitive fact names.
		/// A fact without '=' rejects the whole line, unknown facts are ignored, and an unknown
		/// type value also rejects the line. "cdir" (the listed directory itself) is kept only when
		/// includeCurrentDirectory is true.
		/// </summary>
		internal static FtpItem ParseMlsdLine(string line, bool includeCurrentDirectory)
		{
			string name;
			string facts = SplitMlsdLine(line, out name);
			if (facts == null)
				return null;
			long size = 0L;
			FtpItemType itemType = FtpItemType.File;
			DateTime? modified = new DateTime?();
			DateTime? created = new DateTime?();
			uint attributes = 0;
			FtpItemPermissions? permissions = new FtpItemPermissions?();
			string owner = null;
			string group = null;
			int startIndex = 0;
			while (startIndex < facts.Length)
			{
				int equalsIndex = facts.IndexOf('=', startIndex);
				if (equalsIndex < 0)
					return null;
				int endIndex = facts.IndexOf(';', equalsIndex);
				if (endIndex < 0)
					endIndex = facts.Length;
				string factName = facts.Substring(startIndex, equalsIndex - startIndex).ToLower(CultureInfo.InvariantCulture);
				string value = facts.Substring(equalsIndex + 1, endIndex - equalsIndex - 1);
				// Moves past the ';' so the next pass starts at the next fact name; when the last
				// fact has no ';', this goes past facts.Length and ends the loop.
				startIndex = endIndex + 1;
				switch (factName)
				{
					case "create":
						created = ParseMlsdTime(value);
						continue;
					case "modify":
						modified = ParseMlsdTime(value);
						continue;
					case "size":
						size = ParseLong(value);
						continue;
					case "type":
						// Folds "os.unix=slink:<target>" into the plain symlink case; the target
						// text after the colon is not kept.
						if (value.StartsWith("os.unix=slink:", StringComparison.OrdinalIgnoreCase))
							value = "os.unix=symlink";
						switch (value.ToLower(CultureInfo.InvariantCulture))
						{
							case "file":
								itemType = FtpItemType.File;
								continue;
							case "dir":
								itemType = FtpItemType.Directory;
								continue;
							case "os.unix=symlink":
							case "link":
								itemType = FtpItemType.Symlink;
								continue;
							case "cdir":
								if (!includeCurrentDirectory)
									return null;
								itemType = FtpItemType.Directory;
								continue;
							default:
								return null;
						}
					case "unix.group":
						group = value;
						continue;
					case "unix.mode":
						// Only a leading-zero octal string of two to four characters is accepted,
						// e.g. "0755" becomes 493, whose bits are cast straight to
						// FtpItemPermissions.
						if (value.StartsWith("0") && value.Length >= 2 && (value.Length <= 4 && IsAllDigits(value)))
							permissions = new FtpItemPermissions?((FtpItemPermissions)Convert.ToInt32(value, 8));
						continue;
					case "unix.owner":
						owner = value;
						continue;
					case "win32.ea":
						if (!value.StartsWith("0x") || value.Length < 3)
							continue;
						attributes = ParseHex(value, 0U);
						continue;
					default:
						continue;
				}
			}
			// Bit 0x400 of the Windows attributes is the reparse-point flag, which marks the entry
			// as a symlink even when the type fact said file or dir.
			if ((attributes & 1024) != 0)
				itemType = FtpItemType.Symlink;
			return CreateItem(FtpItemType2.Mlsd, name, size, itemType, itemType == FtpItemType.Symlink, modified, created, null, permissions, owner, group);
		}

		/// <summary>
		/// Reads only the "type" fact, lower-cased and trimmed, so callers can check an entry's
		/// kind without building an item. It stops at the first fact without '='.
		/// </summary>
		internal static string GetMlsdTypeFact(string line)
		{
			string name;
			string facts = SplitMlsdLine(line, out name);
			if (facts == null)
				return null;
			int startIndex = 0;
			while (startIndex < facts.Length)
			{
				int equalsIndex = facts.IndexOf('=', startIndex);
				if (equalsIndex >= 0)
				{
					int endIndex = facts.IndexOf(';', equalsIndex);
					if (endIndex < 0)
						endIndex = facts.Length;
					string factName = facts.Substring(startIndex, equalsIndex - startIndex).ToLower(CultureInfo.InvariantCulture);
					string value = facts.Substring(equalsIndex + 1, endIndex - equalsIndex - 1);
					startIndex = endIndex + 1;
					if (factName == "type")
						return value.ToLower(CultureInfo.InvariantCulture).Trim();
				}
				else
					break;
			}
			return null;
		}

		/// <summary>
		/// Parses "ls -l" style lines. The first character must be a known file-type letter, and
		/// 'l' and 'd' select symlink and directory. Columns between the link count and the date
		/// vary by server, so the tokens read before the date are collected and the size, owner and
		/// group are found by position relative to the date.
		/// </summary>
		static FtpItem ParseUnix(string line)
		{
			if (("-bcdlpsI").IndexOf(line[0]) < 0)
				return null;
			int position = 0;
			// Removes each ESC '[' ... 'm' sequence; an unclosed sequence rejects the line.
			while ((position = line.IndexOf(escapeStart, StringComparison.Ordinal)) >= 0)
			{
				int end = line.IndexOf('m', position);
				if (end < 0)
					return null;
				else
					line = line.Substring(0, position) + line.Substring(end + 1);
			}
			position = 0;
			long size = 0;
			int year = 0;
			int month = 0;
			int day = 0;
			FtpItemType itemType = FtpItemType.File;
			switch (line[0])
			{
				case 'l':
					itemType = FtpItemType.Symlink;
					break;
				case 'd':
					itemType = FtpItemType.Directory;
					break;
			}
			string token = NextToken(line, ref position);
			if (token == null)
				return null;
			FtpItemPermissions permissions = FtpItemPermissions.None;
			// A ten-character mode such as "drwxr-xr-x" is read from index 1. Each of the nine
			// positions that is not '-' sets one flag, starting at OwnerRead and shifting one bit
			// lower for each position.
			if (token.Length == 10)
			{
				FtpItemPermissions permission = FtpItemPermissions.OwnerRead;
				for (int index = 1; index < 10; ++index)
				{
					if (token[index] != '-')
						permissions |= permission;
					permission = (FtpItemPermissions)((int)permission >> 1);
				}
			}
			if ((token = NextToken(line, ref position)) == null)
				return null;
			
			// fields keeps every token before the month column, with four leading placeholders so
			// that the lastN indexes are always valid. last1 to last4 point at the newest to the
			// fourth-newest collected token. Index 2 holds the link count and index 3 the token
			// after it.
			IList<string> fields = new List<string>();
			{
				fields.Add(null);
				fields.Add(null);
				fields.Add(null);
				fields.Add(null);
			}
			int last4 = 0;
			int last3 = 1;
			int last2 = 2;
			int last1 = 3;
			// Some servers print "folder" in place of link count and owner; its next token is read
			// and not kept, and no fields are filled.
			if (token == "folder")
			{
				if ((token = NextToken(line, ref position)) == null)
					return null;
			}
			else
			{
				fields[last2] = token;
				fields[last1] = NextToken(line, ref position);
			}
			// Collects columns until one is a month name or an ISO date, shifting the lastN window
			// by one for each token. For "-rw-r--r-- 1 user group 1234 Jan 5 12:34 f.txt", "group"
			// and "1234" are collected at indexes 4 and 5 before "Jan" stops the loop.
			while (true)
			{
				if ((token = NextToken(line, ref position)) == null)
					return null;
				if ((month = ParseMonth(token)) != 0)
					break;
				DateTime date;
				if (TryParseIsoDate(token, out date))
				{
					year = date.Year;
					month = date.Month;
					day = date.Day;
					break;
				}
				last4 = last3;
				last3 = last2;
				last2 = last1;
				++last1;
				fields.Add(token);
			}
			string timeToken;
			if ((timeToken = NextToken(line, ref position)) == null)
				return null;
			// Without an ISO date, a token of at most two characters after the month is the day,
			// and the token after it is the time or year. The shift adds a null slot so that last2
			// and last3 point at the same columns in both layouts. A longer token means the day
			// was written before the month, so it is the last collected field.
			if (year == 0)
			{
				if (timeToken.Length <= 2)
				{
					day = ParseInt(timeToken);
					if ((timeToken = NextToken(line, ref position)) == null)
						return null;
					last4 = last3;
					last3 = last2;
					last2 = last1;
					++last1;
					fields.Add(null);
				}
				else
					day = ParseInt(fields[last1]);
			}
			if (day <= 0)
				return null;
			// In the example, after the day shift last2 is "1234" (the size), last3 is "group" and
			// last4 is "user". If last2 is not a number, the layout is taken as one column shorter
			// and the size comes from last1.
			long sizeCandidate = ParseLong(fields[last2]);
			long lastSizeCandidate = ParseLong(fields[last1]);
			int? ownerIndex = new int?();
			int? groupIndex = new int?();
			if (sizeCandidate >= 0L)
			{
				// A preceding token ending in ',' marks a device entry written as "major, minor".
				// The number is then a device number, so the size is zero and owner and group move
				// one column back.
				if (fields[last3] != null && fields[last3].EndsWith(",", StringComparison.Ordinal))
				{
					if (last4 > 0)
					{
						ownerIndex = new int?(last4 - 1);
						groupIndex = new int?(last3 - 1);
					}
					size = 0L;
				}
				else
				{
					ownerIndex = new int?(last4);
					groupIndex = new int?(last3);
					size = sizeCandidate;
				}
			}
			else if (lastSizeCandidate >= 0L)
			{
				if (fields[last2] != null && fields[last2].EndsWith(",", StringComparison.Ordinal))
				{
					ownerIndex = new int?(last3 - 1);
					groupIndex = new int?(last2 - 1);
					size = 0L;
				}
				else
				{
					ownerIndex = new int?(last3);
					groupIndex = new int?(last2);
					size = lastSizeCandidate;
				}
			}
			else
				size = 0L;
			string owner = null;
			string group = null;
			// Index 4 or more means two name columns were collected, so they are owner and group.
			// With only index 3 there is a single name column: group always receives it, and owner
			// also does unless it is "nogroup".
			if (groupIndex.HasValue && groupIndex.Value >= 4)
			{
				owner = fields[ownerIndex.Value];
				group = fields[groupIndex.Value];
			}
			else
			{
				string single;
				if (groupIndex.HasValue && groupIndex.Value == 3)
				{
					single = group = fields[groupIndex.Value];
					if (string.CompareOrdinal(single, "nogroup") == 0)
						group = single;
					else
						owner = single;
				}
			}
			int hour = 0;
			int minute = 0;
			// The column after the date is either a time ("1:05" or "12:34") or, when it has no
			// colon at index 1 or 2 and is four or more characters long, a year. Anything shorter
			// rejects the line.
			if (timeToken.Length == 4 && timeToken[1] == ':')
			{
				hour = ParseInt(timeToken.Substring(0, 1));
				minute = ParseInt(timeToken.Substring(2, 2));
			}
			else if (timeToken.Length == 5 && timeToken[2] == ':')
			{
				hour = ParseInt(timeToken.Substring(0, 2));
				minute = ParseInt(timeToken.Substring(3, 2));
			}
			else if (timeToken.Length >= 4)
				year = ParseInt(timeToken);
			else
				return null;
			if (year <= 0)
				year = GuessYear(month, day);
			DateTime? modified;
			// An impossible day, such as 31 in a 30-day month, is retried as the first of the
			// month. If that also fails, the item is kept without a date.
			try
			{
				modified = new DateTime?(new DateTime(year, month, day, hour, minute, 0));
			}
			catch
			{
				try
				{
					modified = new DateTime?(new DateTime(year, month, 1, hour, minute, 0));
				}
				catch
				{
					modified = new DateTime?();
				}
			}
			// position sits right after the time or year token, so the name is the rest of the
			// line and keeps any inner spaces.
			string name = line.Substring(position);
			string target = null;
			if (itemType == FtpItemType.Symlink)
			{
				// The last " -> " splits a symlink into name and target. Without an arrow, the
				// whole name doubles as the target.
				int arrowIndex = name.LastIndexOf(" -> ", StringComparison.Ordinal);
				if (arrowIndex > 0)
				{
					target = name.Substring(arrowIndex + 4).Trim();
					name = name.Substring(0, arrowIndex);
				}
				else
					target = name;
			}
			name = name.Trim();
			if (name.Length != 0 && !(name == "..") && name != ".")
				return CreateItem(FtpItemType2.Unix, name, size, itemType, false, modified, new DateTime?(), target, new FtpItemPermissions?(permissions), owner, group);
			return null;
		}

		/// <summary>
		/// Parses VMS listings such as "FILE.TXT;1 12 5-JAN-2020 12:34:56". The first token must
		/// contain ';', which starts the version number and is cut off, and a ".DIR" suffix marks a
		/// directory and is removed.
		/// </summary>
		static FtpItem ParseVms(string line)
		{
			int position = 0;
			string token;
			if ((token = NextToken(line, ref position)) == null)
				return null;
			int index = token.IndexOf(';');
			if (index < 0)
				return null;
			long blocks;
			FtpItemType itemType = FtpItemType.File;
			string name = token.Substring(0, index);
			if (name.EndsWith(".DIR", StringComparison.Ordinal))
			{
				itemType = FtpItemType.Directory;
				name = name.Substring(0, name.Length - 4);
			}
			if ((token = NextToken(line, ref position)) == null)
				return null;
			long size = 0;
			// A plain number is a count of 512-byte blocks, e.g. 12 gives 6144 bytes. In the
			// "used/allocated" form, the number after the last '/' becomes the size as it stands.
			blocks = ParseLong(token);
			if (blocks >= 0L)
				size = blocks * 512L;
			else if ((index = token.LastIndexOf('/')) > 0)
			{
				blocks = ParseLong(token.Substring(index + 1));
				if (blocks > 0L)
					size = blocks;
			}
			// A second column starting with '%' that gave no size, and a date column that is not
			// day-month-year, both produce a VmsPartial item with just the name.
			if (size == 0L && token[0] == '%')
				return CreateItem(FtpItemType2.VmsPartial, name, 0L, itemType, new DateTime?(), null);
			if ((token = NextToken(line, ref position)) == null)
				return null;
			string[] dateParts = token.Split('-');
			if (dateParts.Length != 3)
				return CreateItem(FtpItemType2.VmsPartial, name, 0L, itemType, new DateTime?(), null);
			int day = ParseInt(dateParts[0]);
			int month = ParseMonth(dateParts[1]);
			int year = ParseInt(dateParts[2]);
			if ((token = NextToken(line, ref position)) == null)
				return null;
			string[] timeParts;
			// Appending ":00" lets "12:34" become three parts with zero seconds. Splitting on '.'
			// as well turns "12:34:56.78" into five parts, still within the accepted range.
			if ((timeParts = (token + ":00").Split(':', '.')).Length >= 3 && timeParts.Length <= 5)
			{
				int hour = ParseInt(timeParts[0]);
				int minute = ParseInt(timeParts[1]);
				int second = ParseInt(timeParts[2]);
				DateTime? modified;
				try
				{
					modified = new DateTime?(new DateTime(year, month, day, hour, minute, second));
				}
				catch
				{
					modified = new DateTime?();
				}
				return CreateItem(FtpItemType2.Vms, name, size, itemType, modified, null);
			}
			return null;
		}

		/// <summary>
		/// Parses Windows/IIS style lines such as "01-05-20 12:34PM &lt;DIR&gt; name":
		/// month-day-year, then a 12- or 24-hour time, then a size or a non-numeric marker that
		/// makes the entry a directory.
		/// </summary>
		static FtpItem ParseDos(string line)
		{
			int position = 0;
			string token;
			if ((token = NextToken(line, ref position)) == null)
				return null;
			string[] dateParts;
			if ((dateParts = token.Split('-')).Length != 3)
				return null;
			int month = ParseInt(dateParts[0]);
			int day = ParseInt(dateParts[1]);
			int year = ParseInt(dateParts[2]);
			// Two-digit years pivot at 50, so 20 becomes 2020 and 75 becomes 1975, while
			// four-digit years are left as they are.
			if (year < 50)
				year += 2000;
			else if (year < 100)
				year += 1900;
			if ((token = NextToken(line, ref position)) == null)
				return null;
			bool hasMeridiem = false;
			bool isPm = false;
			// A trailing "M" is taken as an AM/PM suffix and both letters are removed.
			if (token.EndsWith("M", StringComparison.Ordinal))
			{
				hasMeridiem = true;
				isPm = token.EndsWith("PM", StringComparison.Ordinal);
				token = token.Substring(0, token.Length - 2);
			}
			string[] timeParts;
			if ((timeParts = (token + ":00").Split(':')).Length >= 3 && timeParts.Length <= 4)
			{
				int hour = ParseInt(timeParts[0]);
				int minute = ParseInt(timeParts[1]);
				int second = ParseInt(timeParts[2]);
				if (hasMeridiem)
				{
					// 12 AM becomes hour 0 and 12 PM stays 12 (0 + 12), while 1 PM becomes 13.
					if (hour == 12)
						hour = 0;
					if (isPm)
						hour += 12;
				}
				if ((token = NextToken(line, ref position)) == null)
					return null;
				long size = ParseLong(token);
				FtpItemType itemType;
				if (size < 0L)
				{
					size = 0L;
					itemType = FtpItemType.Directory;
				}
				else
					itemType = FtpItemType.File;
				DateTime? modified;
				try
				{
					modified = new DateTime?(new DateTime(year, month, day, hour, minute, second));
				}
				catch
				{
					modified = new DateTime?();
				}
				// position is just past the size column; skipping one separator character and
				// trimming gives the name with any inner spaces.
				string name = line.Substring(position + 1).Trim();
				return CreateItem(FtpItemType2.Dos, name, size, itemType, modified, null);
			}
			return null;
		}

		/// <summary>
		/// Parses lines that start with a numeric size. The parser then scans forward to a
		/// ten-character date split by '-' into three parts, and any "DIR" token seen on the way
		/// marks a directory. The date is read as month-day-year, followed by the time and the
		/// name.
		/// </summary>
		static FtpItem ParseVxWorks(string line)
		{
			int position = 0;
			string token;
			if ((token = NextToken(line, ref position)) == null)
				return null;
			long size = ParseLong(token);
			if (size < 0L)
				return null;
			FtpItemType itemType = FtpItemType.File;
			string[] dateParts;
			token = NextToken(line, ref position);
			while (true)
			{
				if (token == null)
					return null;
				if (token.Length == 10 && (dateParts = token.Split('-')).Length == 3)
					break;
				if (token == "DIR")
					itemType = FtpItemType.Directory;
				token = NextToken(line, ref position);
			}
			int month = ParseInt(dateParts[0]);
			int day = ParseInt(dateParts[1]);
			int year = ParseInt(dateParts[2]);
			if (year < 50)
				year += 2000;
			else if (year < 100)
				year += 1900;
			if ((token = NextToken(line, ref position)) == null)
				return null;
			string[] timeParts;
			if ((timeParts = (token + ":00").Split(':')).Length >= 3 && timeParts.Length <= 4)
			{
				int hour = ParseInt(timeParts[0]);
				int minute = ParseInt(timeParts[1]);
				int second = ParseInt(timeParts[2]);
				DateTime? modified;
				try
				{
					modified = new DateTime?(new DateTime(year, month, day, hour, minute, second));
				}
				catch
				{
					modified = new DateTime?();
				}
				string name = line.Substring(position + 1).Trim();
				return CreateItem(FtpItemType2.VxWorks, name, size, itemType, modified, null);
			}
			return null;
		}

		/// <summary>
		/// Handles a mailbox-style listing with a fixed header. isHeader is set for a dash-only
		/// rule line or the column-title row so that ParseListingLine drops the line without trying
		/// the later parsers. A data row must have exactly six tokens, the fifth being the name and
		/// the sixth a numeric size.
		/// </summary>
		private static FtpItem ParseMailbox(string line, out bool isHeader)
		{
			bool allDashes = true;
			for (int index = 0; index < line.Length; ++index)
			{
				if (line[index] != '-')
				{
					allDashes = false;
					break;
				}
			}
			isHeader = false;
			if (allDashes)
			{
				isHeader = true;
				return null;
			}
			int position = 0;
			string column1 = NextToken(line, ref position);
			if (column1 == null)
				return null;
			string column2 = NextToken(line, ref position);
			if (column2 == null)
				return null;
			string column3 = NextToken(line, ref position);
			if (column3 == null)
				return null;
			string column4 = NextToken(line, ref position);
			if (column4 == null)
				return null;
			string name = NextToken(line, ref position);
			if (name == null)
				return null;
			string sizeText = NextToken(line, ref position);
			if (sizeText == null)
				return null;
			string column7 = NextToken(line, ref position);
			if (column1 == "Sender" && column2 == "ID" && (column3 == "St" && column4 == "APRF") && (name == "SNRF" && sizeText == "Service" && column7 == "Ref."))
			{
				isHeader = true;
				return null;
			}
			if (column7 != null)
				return null;
			long size;
			if (!long.TryParse(sizeText, out size))
				return null;
			return CreateItem(FtpItemType2.Mailbox, name, size, FtpItemType.File, new DateTime?(), null);
		}

		/// <summary>
		/// Parses Tandem lines "name code eof date time", e.g. a date "5-JAN-20" (eight characters)
		/// or "15-JAN-20" (nine) and a time "12:34:56". The column-title row, and lines whose date
		/// or time columns have other lengths, are rejected. The EOF column is used as the size.
		/// </summary>
		static FtpItem ParseTandem(string line)
		{
			int position = 0;
			string name = NextToken(line, ref position);
			if (name == null)
				return null;
			string code = NextToken(line, ref position);
			if (code == null)
				return null;
			string eof = NextToken(line, ref position);
			if (eof == null)
				return null;
			string date = NextToken(line, ref position);
			if (date == null)
				return null;
			string time = NextToken(line, ref position);
			if (time == null)
				return null;
			if (name == "File" && code == "Code" && (eof == "EOF" && date == "Last") && time == "Modification" || date.Length != 9 && date.Length != 8 || time.Length != 8)
				return null;
			long size = ParseLong(eof);
			string[] dateParts;
			// A date that does not split into three parts still gives an item, without a date. A
			// time that does not split into three parts gives an item dated at midnight.
			if ((dateParts = date.Split('-')).Length != 3)
				return CreateItem(FtpItemType2.Tandem, name, size, FtpItemType.File, new DateTime?(), null);
			int day = ParseInt(dateParts[0]);
			int month = ParseMonth(dateParts[1]);
			int year = ParseInt(dateParts[2]);
			if (year < 50)
				year += 2000;
			else if (year < 100)
				year += 1900;
			string[] timeParts;
			if ((timeParts = time.Split(':')).Length != 3)
			{
				DateTime? dateOnly;
				try
				{
					dateOnly = new DateTime?(new DateTime(year, month, day));
				}
				catch
				{
					dateOnly = new DateTime?();
				}
				return CreateItem(FtpItemType2.Tandem, name, size, FtpItemType.File, dateOnly, null);
			}
			int hour = ParseInt(timeParts[0]);
			int minute = ParseInt(timeParts[1]);
			int second = ParseInt(timeParts[2]);
			DateTime? modified;
			try
			{
				modified = new DateTime?(new DateTime(year, month, day, hour, minute, second));
			}
			catch
			{
				modified = new DateTime?();
			}
			return CreateItem(FtpItemType2.Tandem, name, size, FtpItemType.File, modified, null);
		}

		/// <summary>
		/// Parses MVS dataset rows. The third column must be a ten-character date beginning with
		/// "19" or "20", and the second-to-last token must be a dataset organisation of PS, PO or
		/// PO-E. The last token is the dataset name. The column-title row is rejected, and the size
		/// is always zero.
		/// </summary>
		static FtpItem ParseMvsDataset(string line)
		{
			int position = 0;
			string volume;
			if ((volume = NextToken(line, ref position)) == null)
				return null;
			string unit;
			if ((unit = NextToken(line, ref position)) == null)
				return null;
			string referred;
			if ((referred = NextToken(line, ref position)) == null)
				return null;
			if (volume == "Volume" && unit == "Unit" && referred == "Referred" || referred.Length != 10)
				return null;
			string last = null;
			string previous = null;
			string token;
			// Only the last two tokens matter, so the columns in between may vary in number.
			while ((token = NextToken(line, ref position)) != null)
			{
				previous = last;
				last = token;
			}
			if (previous == "PS" || previous == "PO" || previous == "PO-E")
			{
				if (!referred.StartsWith("20", StringComparison.Ordinal) && !referred.StartsWith("19", StringComparison.Ordinal))
					return null;
				return CreateItem(FtpItemType2.MvsDataset, last, 0L, FtpItemType.File, new DateTime?(), null);
			}
			return null;
		}

		/// <summary>
		/// Parses AS/400 lines "owner size date time *TYPE name". The date and time must each be
		/// eight characters, and the object type must start with '*'.
		/// </summary>
		static FtpItem ParseAs400(string line, FtpSettings settings)
		{
			int position = 0;
			string owner;
			if ((owner = NextToken(line, ref position)) == null)
				return null;
			string sizeText;
			if ((sizeText = NextToken(line, ref position)) == null)
				return null;
			string date;
			if ((date = NextToken(line, ref position)) == null)
				return null;
			string time;
			if ((time = NextToken(line, ref position)) == null)
				return null;
			string objectType;
			if ((objectType = NextToken(line, ref position)) == null)
				return null;
			string name = NextToken(line, ref position);
			if (name == null)
				return null;
			if (date.Length == 8 && time.Length == 8 && (objectType.Length != 0 && objectType[0] == '*' && name.Length != 0))
			{
				char[] separators = new char[3] { '.', '/', '-' };
				string[] dateParts;
				if ((dateParts = date.Split(separators)).Length != 3)
					return null;
				int year;
				int month;
				int day;
				// A configured format gives one letter per date part in order, e.g. "dmy" reads
				// day, month, year. Any other letter throws, so an invalid setting shows up as an
				// error instead of wrong dates.
				if (settings != null && settings.As400ListingDateFormat != null)
				{
					string dateFormat = settings.As400ListingDateFormat.ToLower(CultureInfo.InvariantCulture);
					year = 0;
					month = 0;
					day = 0;
					for (int index = 0; index < dateFormat.Length; ++index)
					{
						char ch = dateFormat[index];
						switch (ch)
						{
							case 'd':
								day = ParseInt(dateParts[index]);
								continue;
							case 'm':
								month = ParseInt(dateParts[index]);
								continue;
							case 'y':
								year = ParseInt(dateParts[index]);
								continue;
							default:
								throw new InvalidOperationException("invalid character in As400ListingDateFormat.");
						}
					}
				}
				else
				{
					// Without a setting, the separator at index 2 picks the order: '-' means
					// year-month-day, '.' day-month-year, '/' month-day-year.
					switch (date[2])
					{
						case '-':
							year = ParseInt(dateParts[0]);
							month = ParseInt(dateParts[1]);
							day = ParseInt(dateParts[2]);
							break;
						case '.':
							day = ParseInt(dateParts[0]);
							month = ParseInt(dateParts[1]);
							year = ParseInt(dateParts[2]);
							break;
						case '/':
							month = ParseInt(dateParts[0]);
							day = ParseInt(dateParts[1]);
							year = ParseInt(dateParts[2]);
							break;
						default:
							return null;
					}
				}
				string[] timeParts;
				if ((timeParts = time.Split(':')).Length != 3)
					return null;
				int hour = ParseInt(timeParts[0]);
				int minute = ParseInt(timeParts[1]);
				int second = ParseInt(timeParts[2]);
				// Years are treated as two-digit with a pivot at 80, so 20 becomes 2020 and 95
				// becomes 1995.
				if (year < 80)
					year += 2000;
				else
					year += 1900;
				DateTime? modified;
				try
				{
					modified = new DateTime?(new DateTime(year, month, day, hour, minute, second));
				}
				catch
				{
					modified = new DateTime?();
				}
				int length = ParseInt(sizeText);
				FtpItemType itemType;
				// Directories are reported with size 0 and with any trailing '/' removed from the
				// name.
				if (objectType == "*DIR")
				{
					itemType = FtpItemType.Directory;
					char[] trimChars = new char[1] { '/' };
					name = name.TrimEnd(trimChars);
					length = 0;
				}
				else
					itemType = FtpItemType.File;
				return CreateItem(FtpItemType2.As400, name, length, itemType, false, modified, new DateTime?(), null, new FtpItemPermissions?(), owner, null);
			}
			return null;
		}

		/// <summary>
		/// Last resort for plain name lists: the whole line is a file name as long as it contains
		/// no space or any of the characters that mark the structured formats above.
		/// </summary>
		static FtpItem ParseNameOnly(string line)
		{
			if (line.IndexOfAny(new char[7] { ' ', '$', ':', '[', ']', '<', '>' }) < 0)
				return CreateItem(FtpItemType2.NameOnly, line, 0L, FtpItemType.File, new DateTime?(), null);
			return null;
		}

		/// <summary>
		/// Shorthand for formats that carry no creation time, permissions, owner or group.
		/// </summary>
		static FtpItem CreateItem(FtpItemType2 format, string name, long size, FtpItemType itemType, DateTime? modified, string target)
		{
			return CreateItem(format, name, size, itemType, false, modified, new DateTime?(), target, new FtpItemPermissions?(), null, null);
		}

		/// <summary>
		/// Shared by every parser: a negative size, such as the -1 from ParseLong, becomes 0, and a
		/// null or empty name returns null so that the entry is skipped. The name is passed twice,
		/// filling two name parameters of FtpItem.
		/// </summary>
		static FtpItem CreateItem(FtpItemType2 format, string name, long size, FtpItemType itemType, bool isSymlink, DateTime? modified, DateTime? created, string target, FtpItemPermissions? permissions, string owner, string group)
		{
			if (size < 0L)
				size = 0L;
			if (string.IsNullOrEmpty(name))
				return null;
			return new FtpItem(format, name, name, size, itemType, isSymlink, modified, created, target, permissions, owner, group);
		}

		/// <summary>
		/// MLSD lines skip trimming and the guessing chain because their format is known. Other
		/// lines must have at least two characters after trimming, which also lets the parsers read
		/// line[0] without a check. The order matters: looser parsers such as name-only come last
		/// so that they cannot claim lines a stricter format would parse.
		/// </summary>
		public static FtpItem ParseListingLine(string line, FtpListingType listingType, FtpSettings settings)
		{
			if (line == null)
				return null;
			if (listingType == FtpListingType.MachineProcessingList)
				return ParseMlsdLine(line, false);
			line = line.Trim();
			if (line.Length < 2)
				return null;
			FtpItem ftpItem;
			if ((ftpItem = ParseEplf(line)) != null)
				return ftpItem;
			if ((ftpItem = ParseUnix(line)) != null)
				return ftpItem;
			if ((ftpItem = ParseVms(line)) != null)
				return ftpItem;
			if ((ftpItem = ParseDos(line)) != null)
				return ftpItem;
			if ((ftpItem = ParseVxWorks(line)) != null)
				return ftpItem;
			if ((ftpItem = ParseMvsDataset(line)) != null)
				return ftpItem;
			if ((ftpItem = ParseTandem(line)) != null)
				return ftpItem;

			bool isHeader;
			if ((ftpItem = ParseMailbox(line, out isHeader)) != null)
				return ftpItem;
			// A mailbox header line is neither an item nor worth offering to the AS/400 or
			// name-only parsers, which might accept it.
			if (isHeader)
				return null;
			if ((ftpItem = ParseAs400(line, settings)) != null)
				return ftpItem;
			if ((ftpItem = ParseNameOnly(line)) != null)
				return ftpItem;
			return null;
		}
	}
}
