/*
 * Turns one line of an FTP directory listing into an FtpItem, or null when the line is not an
 * entry. Parse is the entry point. For a machine listing it hands the line to the MLSD fact
 * parser. Any other line is trimmed and offered to the format parsers in a fixed order (EPLF,
 * Unix, VMS, DOS, OS/2, MVS, Tandem, mailbox, AS/400, bare name list), and the first non-null
 * result wins. Each parser signals "not my format" by returning null, and all of them build items
 * through CreateItem, which clamps negative sizes and drops empty names. The shared helpers are
 * the NextToken whitespace tokenizer with a caller-owned cursor, the ParseLong/ParseInt family
 * that returns -1 instead of throwing, and the read-only month table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using AlsaVia.Net;


internal static class FtpListingParser {
    /// <summary>
    /// Three-letter month abbreviations in several languages, laid out so that entry i stands for
    /// month i % 12 + 1. Null entries fill slots that have no abbreviation and never match. The
    /// lookup runs front to back, so a name listed at more than one position takes the month of its
    /// first position.
    /// </summary>
    private static readonly string[] MonthNames = new string[] {
            "jan", "feb", "mar", "apr", "may", "jun", "jul", "aug",
            "sep", "oct", "nov", "dec", // English
            "gen", "fév", "mär", "avr", "mai", "jui", "jui", "aou",
            "set", "okt", null, "dຜ",
            "jän", "fev", "maa", "abr", "maj", "giu", "lug", "ago", null,
            "out", null, "dez", "ene", null, null, null, "mag", null,
            null, "ago", null, "ott", null, "dic", null, null, null, null,
            "mei", null, null, "ag", null, null, null, "des"
            };
    /// <summary>
    /// ESC followed by '[' starts an ANSI terminal control sequence, which some servers emit in
    /// colored listings. ParseUnix cuts each one from here up to the next 'm'.
    /// </summary>
    private static readonly string EscapeSequenceStart = '\x1b' + "[";
    /// <summary>
    /// Picks the year for a Unix entry that shows a time instead of a year. If last year's date for
    /// the month and day lies less than 350 days in the past, last year is used; otherwise the
    /// current year is. Example: it is month 3 now and the entry is month 11, so last year's month
    /// 11 is about 4 months back and last year is chosen. An entry in month 2 would be about 13
    /// months back, so the current year is chosen.
    /// </summary>
    private static int GuessYear(int month, int day) {
        int year;
        try {
            // the listing should never have dates in the future by more
            // than 350 days (should be usually only a few hours) - so it's
            // the year before
            DateTime now = DateTime.Now;
            year = now.Year - 1;
            TimeSpan diff = DateTime.Now - new DateTime(year, month, day);
            if (diff.TotalDays < 350) {
                return year;
            } else {
                return year + 1;
            }
        }
        catch {
            // Constructing last year's date throws when the month or day is invalid for that year,
            // for instance a day from ParseInt that is too large, and the current year is used
            // then.
            return DateTime.Now.Year;
        }
    }
    /// <summary>
    /// Returns the value of a string made only of digits, or -1 for null, any non-digit (including
    /// a sign), an empty string (long.Parse throws on it) or a value that overflows a long. Callers
    /// use -1 as "not a number".
    /// </summary>
    private static long ParseLong(string line) {
        if (line == null) {
            return -1;
        }
        for (int i = 0; i < line.Length; i++) {
            if (!char.IsDigit(line, i)) {
                return -1;
            }
        }
        try {
            return long.Parse(line);
        }
        catch {
            return -1;
        }
    }
    /// <summary>
    /// Parses the part after the first two characters, which callers have checked to be "0x", as
    /// hexadecimal. Returns defaultValue when that part is not valid hex or overflows a uint. The
    /// value must be at least two characters long, or Substring throws.
    /// </summary>
    private static uint ParseHex(string value, uint defaultValue) {
        uint u;
        if (!uint.TryParse(value.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture,
          out u)) {
            return defaultValue;
        }

        return u;
    }
    /// <summary>
    /// True when every character is a digit. This includes an empty string, so an empty input still
    /// reaches the parse in ParseInt, which then turns its failure into -1.
    /// </summary>
    private static bool IsNumeric(string line) {
        if (line == null) {
            return false;
        }
        for (int i = 0; i < line.Length; i++) {
            if (!char.IsDigit(line, i)) {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Same contract as ParseLong but for int: -1 on null, non-digits, empty input or overflow. The
    /// date code relies on that -1 making the DateTime constructor throw, so a bad field turns into
    /// a null date.
    /// </summary>
    private static int ParseInt(string line) {
        if (!IsNumeric(line)) {
            return -1;
        }
        try {
            return int.Parse(line);
        }
        catch {
            return -1;
        }
    }
    /// <summary>
    /// Matches a token of exactly three characters, lowercased with the current culture, against
    /// MonthNames. Example: "Okt" becomes "okt", found at index 21, so 21 % 12 + 1 = 10. Any other
    /// length or no match gives 0, which ParseUnix treats as "not the month column".
    /// </summary>
    private static int ParseMonth(string line) {
        if (line.Length == 3) {
            line = line.ToLower();
            for (int i = 0; i < MonthNames.Length; i++) {
                if (line == MonthNames[i]) {
                    return i % 12 + 1;
                }
            }
        }
        return 0;
    }
    /// <summary>
    /// Whitespace tokenizer over a shared cursor. It skips spaces and tabs starting at position and
    /// returns the run up to the next space, tab or end of line. It returns null and sets position
    /// to -1 when nothing is left, and every later call with that -1 returns null again.
    /// </summary>
    private static string NextToken(string line, ref int position) {
        if (position < 0 || position > line.Length) {
            position = -1;
            return null;
        }
        if (position >= line.Length) {
            position = -1;
            return null;
        }
        while (line[position] == ' ' || line[position] == '\t') {
            position++;
            if (position >= line.Length) {
                position = -1;
                return null;
            }
        }
        int start = position;
        // The cursor ends on the delimiter that closed the token, or at line.Length. The next call
        // skips that delimiter, and callers that take line.Substring(idx) get the remainder with
        // that delimiter still in front.
        while (line[position] != ' ' && line[position] != '\t') {
            position++;
            if (position >= line.Length) {
                break;
            }
        }
        return line.Substring(start, position - start);
    }
    /// <summary>
    /// EPLF entry: '+', then facts each ended by a comma, then a tab, then the name. Example
    /// "+s280,r,\tfile.txt": fact "s280" sets size 280, fact "r" keeps File, and the tab yields the
    /// name "file.txt". Text between the last comma and the tab is not read as a fact.
    /// </summary>
    private static FtpItem ParseEplf(string line) {
        if (line[0] != '+') {
            return null;
        }

        FtpItemType type = FtpItemType.File;
        long size = 0;
        DateTime? date = null;

        // pos holds the index of the first character of the fact currently being read, and moves
        // past each comma.
        int pos = 1;
        for (int i = 1; i < line.Length; i++) {
            // The first tab ends the facts. Everything after it is the name, commas included.
            if (line[i] == '\t') {
                string name = line.Substring(i + 1, line.Length - i - 1);
                return CreateItem(FtpListingStyle.Eplf, name, size, type, date, null);
            }

            if (line[i] == ',') {
                // The first character of a fact selects its meaning and the rest of the fact up to
                // the comma is its value. The letter 'i' and any letter not listed are ignored.
                switch (line[pos]) {
                    case '/':
                        type = FtpItemType.Directory;
                        break;
                    case 'i':
                        break;
                    case 'r':
                        type = FtpItemType.File;
                        break;
                    case 's':
                        size = ParseLong(line.Substring(pos + 1, i - pos - 1));
                        break;
                    case 'm':
                        // date given as a UNIX timestamp
                        try {
                            long unixTimestamp = long.Parse(line.Substring(pos + 1, i - pos - 1));
                            // Seconds between DateTime's zero point and the Unix epoch. Adding it
                            // and multiplying by 10,000,000 ticks per second turns Unix seconds
                            // into DateTime ticks. Example: 0 gives 62135596800 × 10^7 ticks, the
                            // epoch itself, which is then converted from UTC to local time.
                            long unixMillisecondsDiff = 62135596800;
                            unixTimestamp = (unixTimestamp + unixMillisecondsDiff) * 10000000;
                            date = new DateTime(unixTimestamp).ToLocalTime();
                        }
                        catch {
                        }

                        break;
                }

                pos = i + 1;
            }
        }

        return null;
    }
    /// <summary>
    /// Parses an MLSD timestamp "yyyyMMddHHmmss" with an optional fraction, read as UTC and
    /// converted to local time. Returns null when the main part does not match the pattern.
    /// </summary>
    private static DateTime? ParseMlsdTime(string value) {
        // check for fraction digits
        int idxFraction = value.IndexOf('.');
        double mSecFraction = 0;
        if (idxFraction >= 0) {
            // The substring keeps the dot, so ".25" parses as 0.25 and becomes 250 milliseconds.
            // An unparsable fraction leaves 0, and it is still cut off before the main parse.
            string fractionString = value.Substring(idxFraction);

            try {
                mSecFraction = double.Parse(fractionString, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture) * 1000;
            }
            catch (FormatException) {
            }
            value = value.Substring(0, idxFraction);
        }
        try {
            // ParseExact gives an Unspecified kind, which ToLocalTime treats as UTC, so the result
            // is the server's UTC time shifted to the local zone.
            DateTime date = DateTime.ParseExact(value, "yyyyMMddHHmmss", CultureInfo.InvariantCulture).ToLocalTime();
            if (mSecFraction != 0)
                date = date.AddMilliseconds(mSecFraction);
            return date;
        }
        catch (FormatException) {
            return null;
        }
    }
    /// <summary>
    /// Splits an MLSD line into its fact string and its name. The separator is the first "; ";
    /// without one, the first space is used and a ';' is appended to close the last fact. Example:
    /// "type=file;size=10; a b.txt" gives facts "type=file;size=10" and name "a b.txt". Returns
    /// null when there is no space at all, or when the name is "." or "..".
    /// </summary>
    private static string SplitFacts(string line, out string name) {
        name = null;

        string facts;
        int index = line.IndexOf("; ", StringComparison.Ordinal);

        if (index == -1) {
            index = line.IndexOf(' ');
            if (index == -1) {
                return null;
            }

            facts = line.Substring(0, index) + ";";
            name = line.Substring(index + 1, line.Length - index - 1);
        }
        else {
            facts = line.Substring(0, index);
            name = line.Substring(index + 2, line.Length - index - 2);
        }

        if (name == "." || name == "..") {
            return null;
        }

        return facts;
    }
    /// <summary>
    /// Reads the facts of one MLSD line into an item. Each fact runs from pos to the next ';' (or
    /// the end), and its name is the text before the first '='. Link, parent-directory and unknown
    /// types are rejected, and the current directory is accepted only when includeCurrentDirectory
    /// is set. Without a type fact the item defaults to File.
    /// </summary>
    internal static FtpItem ParseMlsdLine(string line, bool includeCurrentDirectory) {
        string name;
        string facts = SplitFacts(line, out name);
        if (facts == null) {
            return null;
        }

        long size = 0;
        FtpItemType type = FtpItemType.File;
        DateTime? modified = null;
        DateTime? created = null;
        uint win32EA = 0;
        FtpItemPermissions? permissions = null;
        string owner = null;
        string group = null;

        int pos = 0;
        while (pos < facts.Length) {
            int idxEquals = facts.IndexOf('=', pos);
            // A fact with no '=' makes the whole line invalid, even if earlier facts were fine.
            if (idxEquals < 0) {
                return null;
            }

            int idxSemicolon = facts.IndexOf(';', idxEquals);
            if (idxSemicolon < 0) {
                idxSemicolon = facts.Length;
            }

            // Fact names are compared case-insensitively; values keep their case except for the
            // type value.
            string factName = facts.Substring(pos, idxEquals - pos).ToLower(CultureInfo.InvariantCulture);
            string factValue = facts.Substring(idxEquals + 1, idxSemicolon - idxEquals - 1);

            pos = idxSemicolon + 1;

            switch (factName) {
                case "size":
                    size = ParseLong(factValue);
                    break;

                case "type":
                    switch (factValue.ToLower(CultureInfo.InvariantCulture)) {
                        case "file":
                            type = FtpItemType.File;
                            break;
                        case "dir":
                            type = FtpItemType.Directory;
                            break;
                        case "link":
                            return null;
                        case "cdir":
                            if (includeCurrentDirectory) {
                                type = FtpItemType.Directory;
                                break;
                            }
                            return null;
                        case "pdir":
                            return null;
                        default:
                            return null;
                    }

                    break;

                case "modify":
                    modified = ParseMlsdTime(factValue);
                    break;

                case "create":
                    created = ParseMlsdTime(factValue);
                    break;

                case "unix.owner":
                    owner = factValue;
                    break;

                case "unix.group":
                    group = factValue;
                    break;

                case "unix.mode":
                    // Accepts only two to four digits with a leading zero, read as octal. Example:
                    // "0644" gives 6×64 + 4×8 + 4 = 420, cast directly to the permission flags.
                    if (factValue.StartsWith("0") && factValue.Length >= 2 && factValue.Length <= 4 && IsNumeric(factValue)) {
                        permissions = (FtpItemPermissions)Convert.ToInt32(factValue, 8);
                    }
                    break;

                case "win32.ea":
                    // Windows attribute value in hex with a "0x" prefix, for example "0x410". A
                    // value that does not parse leaves 0.
                    if (factValue.StartsWith("0x") && factValue.Length >= 3) {
                        win32EA = ParseHex(factValue, 0);
                    }
                    break;
            }
        }

        // 0x400 is the Windows reparse-point attribute bit, so "0x410" marks the item as a reparse
        // point.
        bool reparsePoint = (win32EA & 0x400) != 0;

        return CreateItem(FtpListingStyle.Mlsd, name, size, type, reparsePoint, modified, created, null, permissions, owner, group);
    }

    /// <summary>
    /// Returns only the lowercased, trimmed value of the type fact. Parent and current directory
    /// entries give null, any "os."-prefixed type gives "file", and a line without a type fact, or
    /// with a fact lacking '=', gives null.
    /// </summary>
    internal static string GetMlsdType(string line) {
        string name;
        string facts = SplitFacts(line, out name);
        if (facts == null) {
            return null;
        }

        int pos = 0;
        while (pos < facts.Length) {
            int idxEquals = facts.IndexOf('=', pos);
            if (idxEquals < 0) {
                return null;
            }

            int idxSemicolon = facts.IndexOf(';', idxEquals);
            if (idxSemicolon < 0) {
                idxSemicolon = facts.Length;
            }

            string factName = facts.Substring(pos, idxEquals - pos).ToLower(CultureInfo.InvariantCulture);
            string factValue = facts.Substring(idxEquals + 1, idxSemicolon - idxEquals - 1);

            pos = idxSemicolon + 1;

            switch (factName) {
                case "type":
                    // see https://www.iana.org/assignments/ftp-dir-mlst-type-values/ftp-dir-mlst-type-values.xhtml#ftp-dir-mlst-type-values-1
                    string type = factValue.ToLower(CultureInfo.InvariantCulture).Trim();

                    // skip "." and ".." entries
                    if (type == "pdir" || type == "cdir") {
                        return null;
                    }

                    // Example: "type=OS.unix=slink" splits at the first '=', so the value is
                    // "OS.unix=slink", which is reported as "file".
                    if (type.StartsWith("os.", StringComparison.Ordinal)) {
                        return "file";
                    }

                    return type;
            }
        }

        return null;
    }
    /// <summary>
    /// Parses an "ls -l" style line. It strips color codes, reads the type and permission columns,
    /// collects the columns up to the month name, and chooses size, owner and group from that
    /// collection. It then reads the day, the time or year, and finally the name and any symlink
    /// target.
    /// </summary>
    private static FtpItem ParseUnix(string line) {
        // The first character must be one of the type letters listed here or '-'; anything else is
        // not a Unix line.
        if ("-bcdlpsI".IndexOf(line[0]) < 0) {
            return null;
        }

        // strip terminal escape sequences (colored listings)

        int idx = 0;
        // Each pass removes one sequence from ESC '[' through the next 'm'. Example:
        // "\x1b[01;34mdocs\x1b[0m" becomes "docs". A sequence without an 'm' rejects the line.
        while ((idx = line.IndexOf(EscapeSequenceStart, StringComparison.Ordinal)) >= 0) {
            int idxM = line.IndexOf('m', idx);
            if (idxM < 0) {
                return null;
            }

            line = line.Substring(0, idx) + line.Substring(idxM + 1);
        }

        long size = 0;
        int hour = 0;
        int month = 0;
        int day = 0;
        int year = 0;
        int minute = 0;
        FtpItemType type;
        string owner = null;
        string group = null;

        // Only 'd' and 'l' change the type; the other allowed letters and '-' are treated as plain
        // files.
        switch (line[0]) {
            case 'd':
                type = FtpItemType.Directory;
                break;
            case 'l':
                type = FtpItemType.Symlink;
                break;
            default:
                type = FtpItemType.File;
                break;
        }

        idx = 0;
        string perms = NextToken(line, ref idx);
        if (perms == null) {
            return null;
        }

        FtpItemPermissions permissions = FtpItemPermissions.None;
        // Only a 10-character mode string is read. Each of the nine positions after the type
        // character sets one flag, starting with OwnerRead and moving one bit lower per position,
        // and any character other than '-' counts as set.
        if (perms.Length == 10) {
            FtpItemPermissions permission = FtpItemPermissions.OwnerRead;
            for (int i = 1; i < 10; i++) {
                if (perms[i] != '-') {
                    permissions |= permission;
                }
                permission = (FtpItemPermissions)((int)permission >> 1);
            }
        }

        // The second column, usually the link count. A server may print the word "folder" here
        // instead.
        perms = NextToken(line, ref idx);
        if (perms == null) {
            return null;
        }

        // Slots 0–3 are placeholders. idx0..idx3 form a window over the last four stored tokens
        // before the month, and each non-month token is appended while the window shifts one slot
        // right.
        IList<string> tokens = new List<string>();
        tokens.Add(null);
        tokens.Add(null);
        tokens.Add(null); // user name
        tokens.Add(null); // group

        int idx0 = 0;
        int idx1 = 1;
        int idx2 = 2;
        int idx3 = 3;

        if (perms == null) {
            return null;
        }

        // In the "folder" layout the following token is consumed without being stored, so slots 2
        // and 3 stay null.
        if (perms == "folder") {
            perms = NextToken(line, ref idx);
            if (perms == null) {
                return null;
            }
        }
        else {
            tokens[idx2] = perms;
            tokens[idx3] = NextToken(line, ref idx); // user/group
        }
        // let's apply some heuristic to detect the size
        while (true) {
            // Every token up to the first one ParseMonth accepts is stored. A line that runs out
            // before a month is found is rejected.
            perms = NextToken(line, ref idx); // probably some filler or size
            if (perms == null) {
                return null;
            }

            int m = ParseMonth(perms);
            if (m != 0) {
                month = m;
                break;
            }

            // shift order
            idx0 = idx1;
            idx1 = idx2;
            idx2 = idx3;
            idx3++;

            tokens.Add(perms);
        }
        // The token after the month is the day when it has at most two characters. Otherwise the
        // day came before the month and this token is already the time or year.
        string temp = NextToken(line, ref idx); // day
        if (temp == null) {
            return null;
        }

        // The null appended here shifts the window once more, so idx2 lands on the last token
        // before the month. In the day-first layout idx2 holds the token before the day instead,
        // which keeps idx2 on the size candidate in both layouts.
        if (temp.Length <= 2) {
            day = ParseInt(temp);
            temp = NextToken(line, ref idx);

            if (temp == null) {
                return null;
            }

            // shift order
            idx0 = idx1;
            idx1 = idx2;
            idx2 = idx3;
            idx3++;
            tokens.Add(null);
        }
        else {
            day = ParseInt(tokens[idx3]);
        }

        // ParseInt gives -1 for a non-numeric day, and both that and 0 reject the line.
        if (day <= 0) {
            return null;
        }

        // Example "-rw-r--r-- 1 user staff 1234 Mar 5 12:00 a.txt": the slots end as [2]="1",
        // [3]="user", [4]="staff", [5]="1234", [6]=null with idx0..idx3 = 3..6. size1 = 1234, so
        // the owner comes from slot 3 and the group from slot 4.
        long size1 = ParseLong(tokens[idx2]);

        long size2 = ParseLong(tokens[idx3]);

        int? ofsUserIdx = null;
        int? ofsGroupIdx = null;
        if (size1 >= 0) {
            // A device file shows "major, minor" in place of a size, so a candidate preceded by a
            // token ending in ',' means size 0, and owner and group move one slot left. Example
            // "1, 3": the numeric 3 is preceded by "1,".
            if (tokens[idx1] != null && tokens[idx1].EndsWith(",", StringComparison.Ordinal)) {
                if (idx0 > 0) {
                    ofsUserIdx = idx0 - 1;
                    ofsGroupIdx = idx1 - 1;
                }
                size = 0;
            }
            else {
                ofsUserIdx = idx0;
                ofsGroupIdx = idx1;
                size = size1;
            }
        }
        else if (size2 >= 0) {
            // Fallback when the idx2 token is not numeric: the idx3 token is tried as the size,
            // with the same comma rule applied one slot further right.
            if (tokens[idx2] != null && tokens[idx2].EndsWith(",", StringComparison.Ordinal)) {
                ofsUserIdx = idx1 - 1;
                ofsGroupIdx = idx2 - 1;
                size = 0;
            }
            else {
                ofsUserIdx = idx1;
                ofsGroupIdx = idx2;
                size = size2;
            }
        }
        else {
            // Neither candidate is numeric, so no owner or group offsets are set and both stay
            // null.
            size = 0;
        }

        // An offset of 4 or more means two name columns stood before the size. Slot 3 means only
        // one name column, which is read as the group when it equals "nogroup" and as the owner
        // otherwise.
        if (ofsGroupIdx.HasValue && ofsGroupIdx.Value >= 4) {
            owner = tokens[ofsUserIdx.Value];
            group = tokens[ofsGroupIdx.Value];
        }
        else if (ofsGroupIdx.HasValue && ofsGroupIdx.Value == 3) {
            // The chained assignment sets group to this token in both branches; owner is set as
            // well unless the token is "nogroup".
            string ownerGroup = group = tokens[ofsGroupIdx.Value];
            if (string.CompareOrdinal(ownerGroup, "nogroup") == 0) {
                group = ownerGroup;
            }
            else {
                owner = ownerGroup;
            }
        }

        // "9:05" and "09:05" give hour and minute. Any other token of four or more characters is
        // read as a year, and anything shorter rejects the line.
        if (temp.Length == 4 && temp[1] == ':') {
            hour = ParseInt(temp.Substring(0, 1));
            minute = ParseInt(temp.Substring(2, 2));
        }
        else if (temp.Length == 5 && temp[2] == ':') {
            hour = ParseInt(temp.Substring(0, 2));
            minute = ParseInt(temp.Substring(3, 2));
        }
        else if (temp.Length >= 4) {
            year = ParseInt(temp);
        }
        else {
            return null; // invalid format
        }
        // When a time was given, or the year did not parse, the year is guessed from the month and
        // day.
        if (year <= 0) {
            year = GuessYear(month, day);
        }

        DateTime? date;
        try {
            // If the day does not exist in that month, the date falls back to day 1 of the month.
            // If even that fails, the date is null.
            date = new DateTime(year, month, day, hour, minute, 0);
        }
        catch {
            try {
                date = new DateTime(year, month, 1, hour, minute, 0);
            }
            catch {
                date = null;
            }
        }

        // The cursor stands on the delimiter after the time or year token, so the name is
        // everything after it and may contain spaces. The Trim below removes the leading
        // delimiter.
        string name = line.Substring(idx);
        string link = null;
        if (type == FtpItemType.Symlink) {
            // The last " -> " splits the name from the link target. Example "a -> b" gives name
            // "a" and link "b". A symlink line without an arrow uses the whole text as both name
            // and link.
            idx = name.LastIndexOf(" -> ", StringComparison.Ordinal);
            if (idx > 0) {
                link = name.Substring(idx + 4).Trim();
                name = name.Substring(0, idx);
            }
            else {
                link = name;
            }
        }

        name = name.Trim();

        if (name.Length == 0 || name == "." || name == "..") {
            return null;
        }

        return CreateItem(FtpListingStyle.Unix, name, size, type, false, date, null, link, permissions, owner, group);
    }

    /// <summary>
    /// VMS entry: "NAME.EXT;version", then a size column, a "dd-MMM-yyyy" date and a time. A
    /// missing date gives a partial item, and a missing column after the size gives null.
    /// </summary>
    private static FtpItem ParseVms(string line) {
        int idx = 0;

        string token = NextToken(line, ref idx); // file name;version
        if (token == null) {
            return null;
        }

        int semicolon = token.IndexOf(';');
        if (semicolon < 0) {
            return null; // file name;version is separated by a semicolon
        }

        FtpItemType type = FtpItemType.File;
        string fileName = token.Substring(0, semicolon);
        // The ".DIR" suffix is matched case-sensitively and is removed from the returned name.
        if (fileName.EndsWith(".DIR", StringComparison.Ordinal)) {
            type = FtpItemType.Directory;
            fileName = fileName.Substring(0, fileName.Length - 4);
        }

        token = NextToken(line, ref idx); // number of used blocks of filesize/cluster size + junk
        if (token == null) {
            return null;
        }

        long size = 0;
        // A plain number counts 512-byte blocks, so "12" gives 6144. A "used/allocated" pair fails
        // ParseLong, and then the number after the last slash is used as-is, without multiplying.
        long rawSize = ParseLong(token);

        if (rawSize >= 0) {
            size = rawSize * 512;
        }
        else {
            // take the value after the last slash
            semicolon = token.LastIndexOf('/');
            if (semicolon > 0) {
                rawSize = ParseLong(token.Substring(semicolon + 1));
                if (rawSize > 0) {
                    size = rawSize;
                }
            }
        }

        // A size column starting with '%' gives an entry with only the name and type.
        if (size == 0 && token[0] == '%') {
            return CreateItem(FtpListingStyle.VmsPartial, fileName, 0, type, null, null);
        }

        token = NextToken(line, ref idx); // creation date
        if (token == null) {
            return null;
        }

        // A date that does not split into exactly three '-' parts also gives an item with just the
        // name and type, and size 0.
        string[] tokens = token.Split('-');
        if (tokens.Length != 3) {
            return CreateItem(FtpListingStyle.VmsPartial, fileName, 0, type, null, null);
        }
        int day = ParseInt(tokens[0]);
        int month = ParseMonth(tokens[1]);
        int year = ParseInt(tokens[2]);

        token = NextToken(line, ref idx); // creation time
        if (token == null) {
            return null;
        }

        // The ":00" suffix lets times without seconds split into at least three parts. Example:
        // "12:30" becomes [12, 30, 00], and "12:30:45.12" becomes [12, 30, 45, 12, 00], the
        // maximum of five.
        tokens = (token + ":00").Split(':', '.');
        if (tokens.Length < 3 || tokens.Length > 5) {
            return null;
        }

        int hour = ParseInt(tokens[0]);
        int minute = ParseInt(tokens[1]);
        int seconds = ParseInt(tokens[2]);

        DateTime? date;
        try {
            // The year is used as written, with no two-digit adjustment. Any -1 or 0 field makes
            // the constructor throw, and the date becomes null.
            date = new DateTime(year, month, day, hour, minute, seconds);
        }
        catch {
            date = null;
        }

        return CreateItem(FtpListingStyle.Vms, fileName, size, type, date, null);
    }

    /// <summary>
    /// DOS/IIS entry: "MM-dd-yy", a time with optional AM/PM, then a size or a non-numeric marker
    /// for directories, then the name.
    /// </summary>
    private static FtpItem ParseDos(string line) {
        int idx = 0;

        string token = NextToken(line, ref idx); // date

        if (token == null) {
            return null;
        }

        string[] tokens = token.Split('-');

        if (tokens.Length != 3) {
            return null;
        }

        int month = ParseInt(tokens[0]);
        int day = ParseInt(tokens[1]);
        int year = ParseInt(tokens[2]);
        // Two-digit years below 50 map to 20xx and 50–99 to 19xx; for example "07" gives 2007 and
        // "98" gives 1998. Four-digit years are left unchanged.
        if (year < 50) {
            year += 2000;
        }
        else if (year < 100) {
            year += 1900;
        }

        token = NextToken(line, ref idx); // time

        if (token == null) {
            return null;
        }

        bool pm = false;
        bool afternoon = false;
        // Any token ending in 'M' has its last two characters removed. Only an ending of "PM"
        // counts as afternoon.
        if (token.EndsWith("M", StringComparison.Ordinal)) {
            pm = true;
            afternoon = token.EndsWith("PM", StringComparison.Ordinal);
            token = token.Substring(0, token.Length - 2);
        }

        tokens = (token + ":00").Split(':');

        if (tokens.Length < 3 || tokens.Length > 4) {
            return null;
        }

        int hour = ParseInt(tokens[0]);
        int minute = ParseInt(tokens[1]);
        int seconds = ParseInt(tokens[2]);

        // Converts to a 24-hour clock: "12:15AM" gives 0:15, "12:15PM" gives 12:15 and "03:00PM"
        // gives 15:00.
        if (pm) {
            // adjust hour to 24-clock
            if (hour == 12) {
                hour = 0;
            }

            if (afternoon) {
                hour += 12;
            }
        }

        token = NextToken(line, ref idx);
        if (token == null) {
            return null;
        }

        long rawSize = ParseLong(token);

        FtpItemType type;

        // A size column that is not a number (for example a directory marker) makes the entry a
        // directory with size 0.
        if (rawSize < 0) {
            rawSize = 0;
            type = FtpItemType.Directory;
        }
        else {
            type = FtpItemType.File;
        }

        DateTime? date;

        try {
            date = new DateTime(year, month, day, hour, minute, seconds);
        }
        catch {
            date = null;
        }

        // idx + 1 skips the delimiter after the size column, and the rest, spaces included, is the
        // name.
        string name = line.Substring(idx + 1).Trim();

        return CreateItem(FtpListingStyle.Dos, name, rawSize, type, date, null);
    }

    /// <summary>
    /// OS/2 entry: the size comes first. Tokens are then skipped until a ten-character token splits
    /// into three '-' parts (a "MM-dd-yyyy" date), and a "DIR" token seen along the way marks a
    /// directory. The time and the name follow.
    /// </summary>
    private static FtpItem ParseOs2(string line) {
        int idx = 0;
        string token = NextToken(line, ref idx); // size

        if (token == null) {
            return null;
        }

        long rawSize = ParseLong(token);

        if (rawSize < 0) {
            return null;
        }

        FtpItemType type = FtpItemType.File;

        string[] tokens;
        while (true) {
            token = NextToken(line, ref idx);
            // The "DIR" check comes before the null check, so a "DIR" token anywhere between the
            // size and the date counts.
            if (token == "DIR") {
                type = FtpItemType.Directory;
            }

            if (token == null) {
                return null;
            }

            if (token.Length == 10) {
                tokens = token.Split('-');

                if (tokens.Length == 3) {
                    break;
                }
            }
        }

        int month = ParseInt(tokens[0]);
        int day = ParseInt(tokens[1]);
        int year = ParseInt(tokens[2]);
        // Same year window as the DOS parser. With the ten-character date the year normally has
        // four digits and passes through unchanged.
        if (year < 50) {
            year += 2000;
        }
        else if (year < 100) {
            year += 1900;
        }

        token = NextToken(line, ref idx); // creation time

        if (token == null) {
            return null;
        }

        tokens = (token + ":00").Split(':');

        if (tokens.Length < 3 || tokens.Length > 4) {
            return null;
        }

        int hour = ParseInt(tokens[0]);
        int minute = ParseInt(tokens[1]);
        int seconds = ParseInt(tokens[2]);

        DateTime? date;

        try {
            date = new DateTime(year, month, day, hour, minute, seconds);
        }
        catch {
            date = null;
        }

        // Everything after the delimiter that follows the time is the name.
        string name = line.Substring(idx + 1).Trim();

        return CreateItem(FtpListingStyle.Os2, name, rawSize, type, date, null);
    }
    /// <summary>
    /// Mailbox listing with the columns Sender, ID, St, APRF, SNRF, Service and Ref. isHeader is
    /// set for lines made only of dashes and for the column-title line, so Parse can stop trying
    /// further formats. For data rows the SNRF column is the name and the Service column is the
    /// size.
    /// </summary>
    private static FtpItem ParseMailbox(string line, out bool isHeader) {
        bool junk = true;
        for (int i = 0; i < line.Length; i++) {
            if (line[i] != '-') {
                junk = false;
                break;
            }
        }
        isHeader = false;
        if (junk) {
            isHeader = true;
            return null;
        }

        int idx = 0;
        string token = NextToken(line, ref idx);
        if (token == null) {
            return null;
        }

        string sender = token;
        token = NextToken(line, ref idx);

        if (token == null) {
            return null;
        }

        string id = token;
        token = NextToken(line, ref idx);
        if (token == null) {
            return null;
        }

        string st = token;
        token = NextToken(line, ref idx);
        if (token == null) {
            return null;
        }

        string aprf = token;
        token = NextToken(line, ref idx);
        if (token == null) {
            return null;
        }

        string snrf = token;
        token = NextToken(line, ref idx);
        if (token == null) {
            return null;
        }

        string service = token;
        // The seventh token is optional here. It is read only to recognize the title line and to
        // reject data rows that have one.
        token = NextToken(line, ref idx);

        string referencia = token;

        if (sender == "Sender" &&
            id == "ID" &&
            st == "St" &&
            aprf == "APRF" &&
            snrf == "SNRF" &&
            service == "Service" &&
            referencia == "Ref.") {
            isHeader = true;
            return null;
        }

        // Data rows end after six columns; any seventh token means the line is not a mailbox
        // entry.
        if (referencia != null) {
            return null;
        }

        long size;
        // A non-numeric Service column rejects the row.
        if (!long.TryParse(service, out size)) {
            return null;
        }

        return CreateItem(FtpListingStyle.Mailbox, snrf, size, FtpItemType.File, null, null);
    }
    /// <summary>
    /// Tandem entry: file name, code, end-of-file size, a "dd-MMM-yy" date of 8 or 9 characters and
    /// an 8-character time. The column-title line gives null.
    /// </summary>
    private static FtpItem ParseTandem(string line) {
        int idx = 0;
        string cadena = NextToken(line, ref idx);
        if (cadena == null) {
            return null;
        }
        string filecode = cadena;
        cadena = NextToken(line, ref idx);
        if (cadena == null) {
            return null;
        }
        string code = cadena;
        cadena = NextToken(line, ref idx);
        if (cadena == null) {
            return null;
        }
        string eof = cadena;
        cadena = NextToken(line, ref idx);
        if (cadena == null) {
            return null;
        }
        string last = cadena;
        cadena = NextToken(line, ref idx);
        if (cadena == null) {
            return null;
        }
        string modification = cadena;

        if (filecode == "File" &&
            code == "Code" &&
            eof == "EOF" &&
            last == "Last" &&
            modification == "Modification") {
            return null;
        }

        if (last.Length != 9 && last.Length != 8) {
            return null;
        }
        if (modification.Length != 8) {
            return null;
        }

        FtpItemType type = FtpItemType.File;
        string name = filecode;
        long size = ParseLong(eof);

        // If the date does not split into three parts, the item is returned without a date.
        string[] flast = last.Split('-');
        if (flast.Length != 3) {
            return CreateItem(FtpListingStyle.Tandem, name, size, type, null, null);
        }
        int day = ParseInt(flast[0]);
        int month = ParseMonth(flast[1]);
        int year = ParseInt(flast[2]);
        if (year < 50) {
            year += 2000;
        }
        else if (year < 100) {
            year += 1900;
        }

        DateTime? date;
        string[] fmodification = modification.Split(':');
        // A time that is not three ':' parts gives a date-only value. An invalid date from that
        // still becomes null.
        if (fmodification.Length != 3) {
            try {
                date = new DateTime(year, month, day);
            }
            catch {
                date = null;
            }


            return CreateItem(FtpListingStyle.Tandem, name, size, type, date, null);
        }

        int hour = ParseInt(fmodification[0]);
        int minute = ParseInt(fmodification[1]);
        int seconds = ParseInt(fmodification[2]);
        try {
            date = new DateTime(year, month, day, hour, minute, seconds);
        }
        catch {
            date = null;
        }

        return CreateItem(FtpListingStyle.Tandem, name, size, type, date, null);
    }
    /// <summary>
    /// MVS dataset entry. It needs a 10-character third column starting with "19" or "20", and a
    /// second-to-last column of PS, PO or PO-E. The last token is the name, and no size or date is
    /// set. The title line starting "Volume Unit Referred" gives null.
    /// </summary>
    private static FtpItem ParseMvs(string line) {
        int idx = 0;
        string cadena = NextToken(line, ref idx);
        if (cadena == null) {
            return null;
        }

        string volume = cadena;

        cadena = NextToken(line, ref idx);
        if (cadena == null) {
            return null;
        }

        string unit = cadena;
        cadena = NextToken(line, ref idx);

        if (cadena == null) {
            return null;
        }

        string referred = cadena;

        if (volume == "Volume" &&
            unit == "Unit" &&
            referred == "Referred") {
            return null;
        }

        FtpItemType type = FtpItemType.File;
        long size = 0;

        if (referred.Length != 10) {
            return null;
        }

        string read = null;
        string write = null;
        // Reads to the end of the line, keeping only the last token in read and the one before it
        // in write.
        while (true) {
            cadena = NextToken(line, ref idx);
            if (cadena == null) {
                break;
            }
            write = read;
            read = cadena;
        }

        string orgWrite = write;
        switch (orgWrite) {
            case "PS":
            case "PO":
            case "PO-E":
                break;
            default:
                return null;
        }

        if (!referred.StartsWith("20", StringComparison.Ordinal) && !referred.StartsWith("19", StringComparison.Ordinal)) {
            return null;
        }
        string name = read;
        return CreateItem(FtpListingStyle.Mvs, name, size, type, null, null);
    }


    /// <summary>
    /// AS/400 entry: owner, size, 8-character date, 8-character "HH:mm:ss" time, an object type
    /// starting with '*', then the name. Only the first token after the type is used as the name.
    /// </summary>
    private static FtpItem ParseAs400(string line, FtpSettings settings) {
        int idx = 0;
        string owner = NextToken(line, ref idx); // owner
        if (owner == null) {
            return null;
        }

        string size = NextToken(line, ref idx); // size
        if (size == null) {
            return null;
        }

        string date = NextToken(line, ref idx); // date
        if (date == null) {
            return null;
        }

        string time = NextToken(line, ref idx); // time
        if (time == null) {
            return null;
        }

        string attr = NextToken(line, ref idx); // object type
        if (attr == null) {
            return null;
        }

        string desc = NextToken(line, ref idx); // name
        if (desc == null) {
            return null;
        }

        if (date.Length != 8 || time.Length != 8 || attr.Length == 0 || attr[0] != '*' || desc.Length == 0) {
            return null;
        }

        string[] tokens = date.Split('.', '/', '-');

        if (tokens.Length != 3) {
            return null;
        }

        int day;
        int month;
        int year;

        if (settings == null || settings.As400ListingDateFormat == null) {
            // We just guess the order from the separator
            switch (date[2]) {
                case '.':
                    day = ParseInt(tokens[0]);//dd.mm.yy
                    month = ParseInt(tokens[1]);
                    year = ParseInt(tokens[2]);
                    break;
                case '/':
                    month = ParseInt(tokens[0]);//mm/dd/yy
                    day = ParseInt(tokens[1]);
                    year = ParseInt(tokens[2]);
                    break;
                case '-':
                    year = ParseInt(tokens[0]);//yy-mm-dd
                    month = ParseInt(tokens[1]);
                    day = ParseInt(tokens[2]);
                    break;
                default:
                    return null;
            }
        }
        else {
            // Each character of the configured format names the date part at the same position.
            // Example: "ymd" reads tokens 0, 1 and 2 as year, month and day.
            string format = settings.As400ListingDateFormat.ToLower(CultureInfo.InvariantCulture);

            day = month = year = 0;
            for (int i = 0; i < format.Length; i++) {
                char c = format[i];

                switch (c) {
                    case 'm':
                        month = ParseInt(tokens[i]);
                        break;
                    case 'd':
                        day = ParseInt(tokens[i]);
                        break;
                    case 'y':
                        year = ParseInt(tokens[i]);
                        break;
                    default:
                        // This exception is not caught anywhere in this class, so it leaves Parse
                        // and ends the parse of that line.
                        throw new InvalidOperationException("invalid character in As400ListingDateFormat.");
                }
            }
        }

        tokens = time.Split(':');

        if (tokens.Length != 3) {
            return null;
        }

        int hour = ParseInt(tokens[0]);
        int minute = ParseInt(tokens[1]);
        int seconds = ParseInt(tokens[2]);

        // Two-digit year window: below 80 maps to 20xx, the rest to 19xx. Example: 07 gives 2007
        // and 95 gives 1995.
        if (year < 80) {
            year += 2000;
        }
        else {
            year += 1900;
        }

        DateTime? dt;
        try {
            dt = new DateTime(year, month, day, hour, minute, seconds);
        }
        catch {
            dt = null;
        }

        // ParseInt gives -1 for a non-numeric or int-overflowing size, which CreateItem clamps to
        // 0.
        long rawSize = ParseInt(size);

        FtpItemType typex;
        // Directories have any trailing '/' trimmed from the name and their size forced to 0.
        if (attr == "*DIR") {
            typex = FtpItemType.Directory;
            desc = desc.TrimEnd('/');
            rawSize = 0;
        }
        else {
            typex = FtpItemType.File;
        }

        return CreateItem(FtpListingStyle.As400, desc, rawSize, typex, false, dt, null, null, null, owner, null);
    }

    /// <summary>
    /// Last-resort NLST handling: a line without spaces or any of the listed characters is taken as
    /// a bare file name with size 0.
    /// </summary>
    private static FtpItem ParseNameList(string line) {
        if (line.IndexOfAny(new char[] { ' ', '$', ':', '[', ']', '<', '>' }) >= 0) {
            return null;
        }
        return CreateItem(FtpListingStyle.NameList, line, 0, FtpItemType.File, null, null);
    }
    /// <summary>
    /// Shorthand for items without reparse flag, creation date, permissions, owner or group.
    /// </summary>
    private static FtpItem CreateItem(FtpListingStyle format, string name, long size, FtpItemType type, DateTime? modified, string link) {
        return CreateItem(format, name, size, type, false, modified, null, link, null, null, null);
    }

    /// <summary>
    /// Common exit for every parser. Negative sizes such as ParseLong's -1 become 0, and a null or
    /// empty name yields null, so no item ever has an empty name. The name is passed twice to the
    /// FtpItem constructor.
    /// </summary>
    private static FtpItem CreateItem(FtpListingStyle format, string name, long size, FtpItemType type, bool isReparsePoint, DateTime? modified, DateTime? created, string link, FtpItemPermissions? permissions, string owner, string group) {
        if (size < 0) {
            size = 0;
        }
        if (string.IsNullOrEmpty(name)) {
            return null;
        }
        return new FtpItem(format, name, name, size, type, isReparsePoint, modified, created, link, permissions, owner, group);
    }
    /// <summary>
    /// A null line gives null. MLSD lines skip trimming and are parsed with the current directory
    /// excluded. Every other line is trimmed, must keep at least two characters, and is offered to
    /// each parser in turn until one returns an item.
    /// </summary>
    public static FtpItem Parse(string line, FtpListingType type, FtpSettings settings) {
        if (line == null) {
            return null;
        }

        if (type == FtpListingType.MachineProcessingList) {
            return ParseMlsdLine(line, false);
        }

        // The minimum length guarantees that the parsers which index line[0] directly have a
        // character to read.
        line = line.Trim();
        if (line.Length < 2) {
            return null;
        }

        FtpItem item = null;
        item = ParseEplf(line);
        if (item != null) {
            return item;
        }

        // The order matters because the checks overlap. Unix runs right after EPLF and before the
        // looser VMS, DOS and later parsers, and the bare name list comes last since almost any
        // single word would pass it.
        item = ParseUnix(line);
        if (item != null) {
            return item;
        }

        item = ParseVms(line);
        if (item != null) {
            return item;
        }

        item = ParseDos(line);
        if (item != null) {
            return item;
        }

        item = ParseOs2(line);
        if (item != null) {
            return item;
        }

        item = ParseMvs(line);
        if (item != null) {
            return item;
        }

        item = ParseTandem(line);
        if (item != null) {
            return item;
        }

        bool isHeader;
        item = ParseMailbox(line, out isHeader);
        if (item != null) {
            return item;
        }
        // A recognized mailbox header or separator ends the search, so the AS/400 and name-list
        // parsers never see it.
        if (isHeader) {
            return null;
        }

        item = ParseAs400(line, settings);
        if (item != null) {
            return item;
        }

        // Start of NLST parser

        item = ParseNameList(line);
        if (item != null) {
            return item;
        }

        return null;
    }
}
