/*
 * Turns a daytime-protocol reply into a DateTime. ParseTimeResponse reads one reply from the
 * channel, decodes it as ASCII and hands it to Parse. Parse splits the first line into words at
 * commas and spaces, then sorts each word with small private helpers that recognise numbers, month
 * and weekday names, short dates, clock times, zone names, numeric offsets and fractional seconds.
 * The helpers report failure with a sentinel (-1, 0, null, NaN or int.MinValue) instead of
 * throwing, so Parse can try them one after another on the same word. Apart from skipped empty and
 * "*" words, a word that no helper accepts, or a missing day, month or year, ends in a
 * TimeException.
 */
using System;
using System.Text;
using System.Globalization;

using AlsaVia;

namespace AlsaVia.Net
{
    /// <summary>Retrieves the daytime (CServer format) from the specified server.</summary>
    public class Daytime : TimeBase
    {
        /// <summary>The default port for the daytime protocol.</summary>
        public const int DefaultPort = 13;

        /// <summary>Initializes a new instance of the Daytime class.</summary>
        /// <param name="serverName">The name of the daytime server to retrieve the time from. This can be a DNS name or a dotted IP address.</param>
        public Daytime(string serverName) : this(serverName, DefaultPort)
        { }
        /// <summary>Initializes a new instance of the Daytime class.</summary>
        /// <param name="serverName">The name of the daytime server to retrieve the time from. This can be a DNS name or a dotted IP address.</param>
        /// <param name="serverPort">The port of the daytime server to retrieve the time from.</param>
        public Daytime(string serverName, int serverPort) : base(serverName, serverPort)
        { }

        /// <summary>
        /// Parse keeps only the text before the first of these characters, so a trailing CR/LF or
        /// NUL padding does not become part of the last word.
        /// </summary>
        private static char[] lineTerminators = new char[] { '\r', '\n', '\0' };

        /// <summary>Indicates if the protocol should use TCP or UDP.</summary>
        public bool UseTcp
        {
            // Reads and writes the inherited UseTcp setting, so callers holding a Daytime can
            // choose the transport.
            get { return base.UseTcp; }
            set { base.UseTcp = value; }
        }

        /// <summary>
        /// Only the byte count that ReceivePacket returns is decoded, so the unused part of the
        /// 1024-byte buffer never reaches Parse.
        /// </summary>
        internal override DateTime ParseTimeResponse(SocketChannel channel)
        {
            byte[] timeData = new byte[1024];
            int bytesReceived = ReceivePacket(channel, timeData, null);

            // Assume ASCII encoding, throw away any extraneous data
            string timeString = Encoding.ASCII.GetString(timeData, 0, bytesReceived);

            return Parse(timeString);
        }

        // Return -1 if invalid
        private static int ParseNumber(string value)
        {
            // Accepts only 1 to 4 characters that are all digits, so int.Parse never sees more
            // than 9999. For example, "2024" gives 2024, while "12345", "+5" and "1a" give -1.
            if (value.Length >= 1 && value.Length <= 4)
            {
                for (int i = 0; i < value.Length; ++i)
                {
                    if (!char.IsDigit(value[i]))
                        return -1;
                }

                return int.Parse(value, CultureInfo.InvariantCulture);
            }
            return -1;
        }
        // Returns null if time zone cannot be proccessed
        private static TimeSpan? ParseTimeZoneOffset(string value)
        {
            // Expects exactly a sign and four digits in hhmm form. "+0130" yields 1:30 and "-0500"
            // yields minus five hours, while "0500", "+5" and "+2460" give null.
            if (value.Length != 5)
                return null;

            bool negative = false;

            if (value[0] == '-')
                negative = true;
            else if (value[0] != '+')
                return null;

            int hours = ParseNumber(value.Substring(1, 2));
            int minutes = ParseNumber(value.Substring(3, 2));

            if (hours >= 0 && hours <= 23)
            {
                if (minutes >= 0 && minutes <= 59)
                {
                    TimeSpan ts = new TimeSpan(hours, minutes, 0);

                    if (negative)
                        ts = ts.Negate();

                    return ts;
                }
                else
                    return null;
            }
            else
                return null;
        }
        // Returns 0 if invalid
        private static int ParseDayOfWeek(string value)
        {
            if (value.Length < 3)
                return 0;

            // Only the first three letters count, compared without regard to case, so "Thursday"
            // and "THU" both give 5. Parse uses the result only to tell a weekday word from an
            // unknown one.
            value = CommonExtensions.ToLowerCulture(value.Substring(0, 3), CultureInfo.InvariantCulture);

            switch (value)
            {
                case "sun": return 1;
                case "mon": return 2;
                case "tue": return 3;
                case "wed": return 4;
                case "thu": return 5;
                case "fri": return 6;
                case "sat": return 7;

                default: return 0;
            }
        }
        // Returns 0 if invalid
        private static int ParseMonth(string value)
        {
            if (value.Length < 3)
                return 0;

            // As with weekdays, the first three letters decide, so "March" and "MAR" both give 3.
            // The number becomes Parse's month directly.
            value = CommonExtensions.ToLowerCulture(value.Substring(0, 3), CultureInfo.InvariantCulture);

            switch (value)
            {
                case "jan": return 1;
                case "feb": return 2;
                case "mar": return 3;
                case "apr": return 4;
                case "may": return 5;
                case "jun": return 6;
                case "jul": return 7;
                case "aug": return 8;
                case "sep": return 9;
                case "oct": return 10;
                case "nov": return 11;
                case "dec": return 12;

                default: return 0;
            }
        }
        // Returns null if invalid
        private static DateTime? ParseShortDate(string value)
        {
            // Handles only the yy-mm-dd form. "24-03-15" becomes 15 March 2024, because two-digit
            // years here always map to 2000–2099.
            if (value.Length != 8)
                return null;

            string[] numbers = value.Split('-');

            if (numbers.Length != 3)
                return null;

            int year = ParseNumber(numbers[0]);   // yy
            int month = ParseNumber(numbers[1]);  // mm
            int day = ParseNumber(numbers[2]);    // dd

            if (year >= 0 && year <= 99)
            {
                if (month >= 1 && month <= 12)
                {
                    if (day >= 1 && day <= 31)
                    {
                        return new DateTime(2000 + year, month, day);
                    }
                    else
                        return null;
                }
                else
                    return null;
            }
            else
                return null;
        }
        // Returns NaN if not valid
        private static double ParseSeconds(string value)
        {
            // Needs exactly one dot with 1 to 4 digits on each side. "56.25" returns 56.25, while
            // "56" and "1.2.3" give NaN. The whole string, not its two pieces, is parsed into the
            // returned value.
            string[] seconds = value.Split('.');

            if (seconds.Length != 2)
                return double.NaN;

            int ss = ParseNumber(seconds[0]);
            int ff = ParseNumber(seconds[1]);

            if (ss >= 0 && ss <= 999)
            {
                if (ff < 0)
                    return double.NaN;

                return double.Parse(value, CultureInfo.InvariantCulture);
            }
            else
                return double.NaN;
        }
        /// <summary>
        /// Splits on both ':' and '-', so "14:05:09-UTC" gives the time 14:05:09 and the zonePart
        /// "UTC". With three pieces zonePart is null. Hours must be 0–23 and minutes and seconds
        /// 0–59. zonePart is set from the piece count before the range checks, and Parse ignores it
        /// whenever false is returned.
        /// </summary>
        private static bool TryParseTime(string value, out TimeSpan time, out string zonePart)
        {
            time = TimeSpan.Zero;

            string[] t = value.Split(new char[] { ':', '-' });

            if (t.Length == 4) // hh:mm:ss-z
                zonePart = t[3];
            else
                zonePart = null;

            if (t.Length >= 3 && t.Length <= 4) // hh:mm:ss
            {
                int h = ParseNumber(t[0]), m = ParseNumber(t[1]), s = ParseNumber(t[2]);

                if (h >= 0 && h <= 23)
                {
                    if (m >= 0 && m <= 59)
                    {
                        if (s >= 0 && s <= 59)
                        {
                            time = new TimeSpan(h, m, s);
                            return true;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            else
                return false;
        }
        // Returns int.MinValue if not found
        private static int GetTimeZoneHours(string value)
        {
            // Anything from '(' onward is dropped, so "UTC(NIST)" matches as UTC. The whole hours
            // returned here are later subtracted in Parse; for example, EST gives -5.
            int i = value.IndexOf('(');

            if (i >= 0)
                value = value.Substring(0, i);

            switch (CommonExtensions.ToUpperCulture(value, CultureInfo.InvariantCulture))
            {
                case "UT":
                case "UTC":
                case "GMT": return 0;
                case "AST": return -4;
                case "ADT": return -3;
                case "EST": return -5;
                case "EDT": return -4;
                case "CST": return -6;
                case "CDT": return -5;
                case "MST": return -7;
                case "MDT": return -6;
                case "PST": return -8;
                case "PDT": return -7;
                case "CET": return +1;
                case "CEST": return +2;

                default: return int.MinValue;
            }
        }

        /// <summary>Parse a daytime (CServer format) string into a DateTime value.</summary>
        /// <param name="daytime">The daytime (CServer format) string to parse</param>
        /// <returns>The parsed time</returns>
        /// <remarks>This method doesn't understand all possible time formats. It is designed to work with all known Daytime servers and might not be able to handle all formats from all DateTime servers.</remarks>
        public static DateTime Parse(string daytime)
        {
            // A terminator at index 0 leaves the string unchanged, and a string with no terminator
            // is used as it is.
            int nNewline = daytime.IndexOfAny(lineTerminators);
            if (nNewline == 0)
            {
                if (daytime.Length == 0)
                    throw new Exception("Empty daytime value.");
            }
            else if (nNewline > 0)
                daytime = daytime.Substring(0, nNewline);

            // Splitting on both commas and spaces produces empty words wherever ", " appears; the
            // loop skips them.
            string[] timeWords = daytime.Split(new char[] { ',', ' ' });
            // Each component is filled at most once. A null value means "not seen yet", which is
            // how the loop decides what a bare number means.
            int? day = null, month = null, year = null;
            TimeSpan? time = null;
            double frac = 0;
            TimeSpan? timeZone = null;
            bool parseError = false;

            foreach (string timeWord in timeWords)
            {
                string word = timeWord;

                if (word.Length == 0)
                    continue;

                int i;

                if (word.StartsWith("\n"))
                    continue;

                if (word == "*")
                    continue;

                // Numbers are assigned in order of appearance: the first is the day (1–31), the
                // second is the year, and any later number up to 99 is ignored, while a larger one
                // is an error. In "Thursday, March 14, 2024 12:34:56-UTC", 14 becomes the day and
                // 2024 the year.
                if ((i = ParseNumber(word)) >= 0) // Day of month or year
                {
                    if (day == null)
                    {
                        if (i >= 1 && i <= 31)
                            day = i;
                        else
                        {
                            parseError = true;
                            break;
                        }
                    }
                    else if (year == null)
                    {
                        // Year rules: 3000 or more fails, and two digits pivot at 50, so "24"
                        // becomes 2024 and "99" becomes 1999. Values 100–1949 fail, and 1950–2999
                        // are kept as they are.
                        if (i >= 3000)
                        {
                            parseError = true;
                            break;
                        }
                        else if (i < 100)
                        {
                            if (i < 50)
                                i += 2000;
                            else
                                i += 1900;
                        }
                        else if (i < 1950)
                        {
                            parseError = true;
                            break;
                        }
                        year = i;
                    }
                    else if (i < 0 || i > 99)
                    {
                        parseError = true;
                        break;
                    }
                }
                else if (month == null && (i = ParseMonth(word)) > 0)
                    month = i;
                else if (month == null && year == null && day == null && ParseShortDate(word) is DateTime date)
                {
                    year = date.Year;
                    month = date.Month;
                    day = date.Day;
                }
                else
                {
                    // Only the first clock time is taken. A zone attached after '-' is passed to
                    // the zone checks below as if it were a separate word.
                    if (time == null && TryParseTime(word, out TimeSpan parsedTime, out string zonePart))
                    {
                        time = parsedTime;

                        if (zonePart == null)
                            continue;

                        word = zonePart;
                    }

                    // These checks run in order: zone name, then signed hhmm offset, then
                    // fractional seconds. A word that matches none of them must be a weekday name,
                    // which is accepted and ignored; otherwise parsing stops with an error.
                    if (timeZone == null && (i = GetTimeZoneHours(word)) > int.MinValue)
                        timeZone = new TimeSpan(i, 0, 0);
                    else if (timeZone == null && ParseTimeZoneOffset(word) is TimeSpan offset)
                        timeZone = offset;
                    else if (!double.IsNaN(ParseSeconds(word)))
                        frac = ParseSeconds(word);
                    else if (ParseDayOfWeek(word) <= 0)
                    {
                        parseError = true;
                        break;
                    }
                }
            }

            // The time of day is optional, but a missing day, month or year is always an error.
            if (year == null || month == null || day == null)
                parseError = true;

            if (parseError)
                throw new TimeException(string.Format(CultureInfo.InvariantCulture, "Unsupported daytime format ('{0}').", daytime.Replace("\n", @"\n").Replace("\r", @"\r")));

            if (timeZone == null)
            {
                // Without a zone, the result has DateTimeKind.Unspecified and holds the server's
                // wall-clock time unchanged; a missing time leaves midnight.
                DateTime res = new DateTime(year.Value, month.Value, day.Value);

                if (time != null)
                    res = res.Add(time.Value);

                // frac is passed to AddMilliseconds, so a word such as "56.25" adds 56.25 ms.
                res = res.AddMilliseconds(frac);

                return res;
            }
            else
            {
                // With a zone, the wall-clock time is built as UTC and the offset is then
                // subtracted. For example, 12:00:00 with EST (-5 hours) becomes 17:00 UTC, which
                // ToLocalTime converts to the machine's local zone.
                DateTime res = new DateTime(year.Value, month.Value, day.Value, 0, 0, 0, DateTimeKind.Utc);

                if (time != null)
                    res = res.Add(time.Value);

                res = res.Add(-timeZone.Value);
                res = res.AddMilliseconds(frac);

                return res.ToLocalTime();
            }
        }
    }
}
