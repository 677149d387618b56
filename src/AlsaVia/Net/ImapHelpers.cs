/*
 * Static helpers convert between IMAP wire text and .NET values: mailbox names in modified UTF-7,
 * quoted strings, RFC 3501 internal dates, numbers, message flags and UID sets. ParseMessageFlags
 * and GetCustomFlags split a server flag list (ResponseList) into system bits and custom keywords.
 * FormatFlags and FormatFlagsWithKeywords build the parenthesized list in the other direction, and
 * both use AppendSystemFlags so the flag order stays the same. The number parsers return a
 * supplied default instead of throwing, and ParseUidSet builds on ParseUInt, raising ImapException
 * with ParsingError for any bad item. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace AlsaVia.Net
{
    internal sealed class ImapHelpers
    {
        /// <summary>
        /// Besides space, any of these characters makes QuoteIfNeeded wrap the value in quotes,
        /// because IMAP atoms cannot contain them.
        /// </summary>
        const string SpecialChars = "(){%*\"\\]";
        /// <summary>
        /// Fixed English month abbreviations keep FormatMailDate independent of the current
        /// culture; the index is the month minus one.
        /// </summary>
        static readonly string[] MonthNames = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };

        /// <summary>
        /// The private constructor prevents instances; every member is static.
        /// </summary>
        ImapHelpers()
        {
        }

        /// <summary>
        /// Decodes a modified-UTF7 string to unicode.  (described in rfc-3501)
        /// </summary>
        public static string DecodeMailboxName(string name)
        {
            // Characters outside '&'...'-' sections are copied. '&-' yields a literal '&', and any
            // other section is modified base64 of UTF-16 big-endian text. If a '&' has no later
            // '-', or a section is not valid base64, the whole input name is returned unchanged
            // instead of a partial result.
            StringBuilder stringBuilder = new StringBuilder();

            for (int i = 0; i < name.Length; i++)
            {
                if (name[i] == '&')
                {
                    // search for next '-'
                    int end = name.IndexOf('-', i);
                    // IndexOf gives -1 when no '-' follows, so this test also catches an
                    // unterminated section.
                    if (end > i)
                    {
                        if (end == (i + 1))
                        {
                            stringBuilder.Append('&');
                        }
                        else
                        {
                            // got part to decode
                            string encoded = name.Substring(i + 1, (end - i) - 1).Replace(',', '/');
                            // Modified base64 uses ',' for '/' and drops padding, so '/' is
                            // restored above and rounding the length up to a multiple of four
                            // restores the '='. For 'AOk' (length 3), (2|3)+1 = 4 gives 'AOk=',
                            // which decodes to bytes 00 E9, the character é. A length of 6 gives
                            // (5|3)+1 = 8.
                            encoded = encoded.PadRight((encoded.Length - 1 | 3) + 1, '=');

                            try
                            {
                                byte[] bytes = Convert.FromBase64String(encoded);
                                stringBuilder.Append(Encoding.BigEndianUnicode.GetString(bytes, 0, bytes.Length));
                            }
                            catch { return name; }
                        }

                        // Jumping to the '-' lets the loop increment step past it, so the
                        // terminator is never copied.
                        i = end;
                        continue;
                    }
                    else return name;
                }
                else stringBuilder.Append(name[i]);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Encodes a string to modified UTF7, as described in rfc3501.
        /// </summary>
        public static string EncodeMailboxName(string name)
        {
            // Printable ASCII (32 to 126) is copied, with '&' written as '&-'. Each run of other
            // characters becomes '&', then unpadded base64 of its UTF-16 big-endian bytes with ','
            // for '/', then '-'. For example, 'café' becomes 'caf&AOk-'.
            StringBuilder stringBuilder = new StringBuilder();

            for (int i = 0; i < name.Length; i++)
            {
                if ((name[i] >= 32) && (name[i] < 127))
                {
                    stringBuilder.Append(name[i]);

                    // quote
                    if (name[i] == '&') stringBuilder.Append('-');
                    continue;
                }
                // start of encoded section
                int j = i + 1;
                // The run extends to the next printable ASCII character or the end, so adjacent
                // non-ASCII characters share one section, including both halves of a surrogate
                // pair.
                for (; j < name.Length; j++)
                {
                    if ((name[j] >= 32) && (name[j] < 127)) break;
                }

                // encode sub-section to base64
                byte[] bytes = Encoding.BigEndianUnicode.GetBytes(name.Substring(i, j - i));
                string base64 = Convert.ToBase64String(bytes, 0, bytes.Length);

                // set position and append encoded string.
                i = j - 1;
                // Setting i to j - 1 above means the loop increment resumes at the first printable
                // character after the run.
                stringBuilder.Append('&');
                base64 = base64.TrimEnd('=').Replace('/', ',');
                stringBuilder.Append(base64);
                stringBuilder.Append('-');
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Returns the supplied string formatted as quoted-string.
        /// </summary>
        public static string QuoteString(string value)
        {
            // Only backslash and double quote are escaped, each with a preceding backslash; every
            // other character is copied as is. For example, the text a"b becomes "a\"b".
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append('"');

            // for each character
            for (int i = 0; i < value.Length; i++)
            {
                char character = value[i];

                // add quotes
                if ((character == '\\') || (character == '"'))
                    stringBuilder.Append('\\');

                stringBuilder.Append(character);
            }

            stringBuilder.Append('"');

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Converts a mailDateTime to RFC-3501 internal message date format.
        /// </summary>
        public static string FormatMailDate(AlsaVia.Mime.Headers.MailDateTime date)
        {
            // The wall-clock time is rebuilt by adding the zone offset to the universal time. It
            // is written as dd-Mon-yyyy HH:mm:ss followed by a signed four-digit offset. For an
            // offset of -5:30, the negative ticks give the '-' sign and the absolute hours and
            // minutes give 0530.
            TimeSpan timeZone = date.TimeZone;
            DateTime localTime = date.UniversalTime + timeZone;
            char character = '+';

            if (timeZone.Ticks < 0L) character = '-';

            int hours = Math.Abs(timeZone.Hours);
            int minutes = Math.Abs(timeZone.Minutes);
            string str = MonthNames[localTime.Month - 1];

            // The same DateTime is formatted twice, with the month abbreviation from MonthNames
            // placed between the day and the year.
            return string.Format(CultureInfo.InvariantCulture, "{0:dd}-{1}-{0:yyyy HH:mm:ss} {2}{3:00}{4:00}", localTime, str, character, hours, minutes);
        }

        internal static string FormatOmittedBytes(int count)
        {
            // Produces text such as "...120 bytes..." in place of data that is left out.
            return string.Format(CultureInfo.InvariantCulture, "...{0} bytes...", count);
        }

        internal static int ParseInt(string value, int defaultValue)
        {
            // The default integer style accepts a leading sign and surrounding white space.
            // Malformed or out-of-range text returns defaultValue, but a null string is not caught
            // and throws.
            try { return int.Parse(value, CultureInfo.InvariantCulture); }
            catch (FormatException) { }
            catch (OverflowException) { }

            return defaultValue;
        }

        internal static uint ParseUInt(string value, uint defaultValue)
        {
            // NumberStyles.None allows digits only, so signs, white space and separators make the
            // parse fail; "-1" and " 5" both return defaultValue.
            try { return uint.Parse(value, NumberStyles.None, CultureInfo.InvariantCulture); }
            catch (FormatException) { }
            catch (OverflowException) { }

            return defaultValue;
        }

        internal static long ParseLong(string value, long defaultValue)
        {
            // Uses the same digits-only rule as ParseUInt, over the long range.
            try { return long.Parse(value, NumberStyles.None, CultureInfo.InvariantCulture); }
            catch (FormatException) { }
            catch (OverflowException) { }

            return defaultValue;
        }

        /// <summary>
        /// Quotes the specified string if possible.
        /// </summary>
        public static string QuoteIfNeeded(string value)
        {
            // Returns null when any character is a control character or outside 7-bit ASCII.
            // Otherwise the value is quoted if it contains a space or one of SpecialChars, or if
            // it is empty. Any other value is returned bare.
            bool flag = false;

            // validate
            for (int i = 0; i < value.Length; i++)
            {
                if ((value[i] == ' ') || (SpecialChars.IndexOf(value[i]) >= 0)) flag = true;
                // This check runs on every character even after flag is set, so a bad character
                // anywhere gives null even when quoting was already needed.
                if ((value[i] < ' ') || (value[i] >= 127)) return null;
            }

            // quote
            if (flag || (value.Length == 0)) value = ImapHelpers.QuoteString(value);
            return value;
        }

        /// <summary>
        /// Validates an array of keywords
        /// </summary>
        public static void ValidateKeywords(string[] keywords)
        {
            // A null array is accepted. Each character must be printable ASCII other than space. A
            // backslash is refused only as the first character, where it would look like a system
            // flag. The first bad character throws ArgumentException naming the keyword. An empty
            // keyword has no characters to check and passes.
            if (keywords == null) return;

            // for each array
            foreach (string keyword in keywords)
            {
                // for each character
                for (int i = 0; i < keyword.Length; i++)
                {
                    if ((keyword[i] > ' ') && (keyword[i] < 127) && (keyword[i] != '\\' || i != 0))
                        continue;

                    // failure
                    throw new ArgumentException(string.Format("Invalid keyword '{0}'", keyword), "keywords");
                }
            }
        }

        internal static string[] GetCustomFlags(ResponseList list)
        {
            // Collects every item whose text does not start with a backslash, so system flags such
            // as \Seen are skipped and items with null text are ignored. The list is created only
            // when needed, and null rather than an empty array is returned when nothing qualifies.
            System.Collections.ArrayList arrayList = null;

            // for each parameter
            for (int i = 0; i < list.Count; i++)
            {
                string str = list.GetText(i);
                if (str == null || str.StartsWith("\\"))
                    continue;

                if (arrayList == null) arrayList = new System.Collections.ArrayList();
                arrayList.Add(str);
            }

            if (arrayList == null) return null;
            return (string[])arrayList.ToArray(typeof(string));
        }

        internal static ImapMessageFlags ParseMessageFlags(ResponseList list)
        {
            // Matching ignores case through invariant upper-casing, and unknown names are skipped,
            // so \Seen and \answered yield Seen | Answered. The entry \* sets Keywords.
            ImapMessageFlags messageFlags = ImapMessageFlags.None;

            // for each parameter
            for (int i = 0; i < list.Count; i++)
            {
                string flag = list.GetText(i);
                if (flag == null) continue;
                switch (flag.ToUpper(CultureInfo.InvariantCulture))
                {
                    case @"\ANSWERED":
                        messageFlags |= ImapMessageFlags.Answered;
                        break;
                    case @"\FLAGGED":
                        messageFlags |= ImapMessageFlags.Flagged;
                        break;
                    case @"\DELETED":
                        messageFlags |= ImapMessageFlags.Deleted;
                        break;
                    case @"\SEEN":
                        messageFlags |= ImapMessageFlags.Seen;
                        break;
                    case @"\DRAFT":
                        messageFlags |= ImapMessageFlags.Draft;
                        break;
                    case @"\RECENT":
                        messageFlags |= ImapMessageFlags.Recent;
                        break;
                    case @"\*":
                        messageFlags |= ImapMessageFlags.Keywords;
                        break;
                }
            }

            return messageFlags;
        }

        /// <summary>
        /// Writes five system flags in the fixed order Answered, Deleted, Draft, Flagged, Seen,
        /// each followed by a space. The Recent and Keywords bits are never written.
        /// </summary>
        static void AppendSystemFlags(StringBuilder stringBuilder, ImapMessageFlags flags)
        {
            if ((flags & ImapMessageFlags.Answered) != 0)
                stringBuilder.Append(@"\Answered ");

            if ((flags & ImapMessageFlags.Deleted) != 0)
                stringBuilder.Append(@"\Deleted ");

            if ((flags & ImapMessageFlags.Draft) != 0)
                stringBuilder.Append(@"\Draft ");

            if ((flags & ImapMessageFlags.Flagged) != 0)
                stringBuilder.Append(@"\Flagged ");

            if ((flags & ImapMessageFlags.Seen) != 0)
                stringBuilder.Append(@"\Seen ");
        }

        internal static StringBuilder FormatFlags(ImapMessageFlags flags)
        {
            StringBuilder stringBuilder = new StringBuilder("(");

            ImapHelpers.AppendSystemFlags(stringBuilder, flags);

            // Drops the trailing space. When no flag was written the length is 1, so the result is
            // "()". Seen | Deleted gives (\Deleted \Seen).
            if (stringBuilder.Length > 1) stringBuilder.Length--;

            stringBuilder.Append(')');
            return stringBuilder;
        }

        internal static StringBuilder FormatFlagsWithKeywords(ImapMessageFlags flags, string[] keywords)
        {
            StringBuilder stringBuilder = new StringBuilder("(");

            ImapHelpers.AppendSystemFlags(stringBuilder, flags);

            // Keywords follow the system flags as given, with no escaping or checks here. Seen
            // with keyword Work gives (\Seen Work).
            if (keywords != null)
            {
                // for each keyword
                for (int i = 0; i < keywords.Length; i++)
                    stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} ", new object[] { keywords[i] });
            }

            if (stringBuilder.Length > 1) stringBuilder.Length--;

            stringBuilder.Append(')');
            return stringBuilder;
        }

        internal static uint[] ParseUidSet(string value)
        {
            // Accepts a comma-separated list of items, each a number or a from:to range, and
            // expands it into every UID. For example, "3,5:7" gives 3, 5, 6, 7, and overlaps are
            // kept, so "1:2,2" gives 1, 2, 2. Null, empty text or an empty item throws
            // ImapException with ParsingError.
            if (value == null || value.Length == 0)
                throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);

            List<uint> list = new List<uint>();
            string[] parts = value.Split(',');
            long total = 0L;

            // for each part
            foreach (string str in parts)
            {
                if (str.Length == 0)
                    throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);

                // get from and to
                string[] range = str.Split(':');
                // More than one colon, as in 1:2:3, is rejected.
                if (range.Length < 1 || range.Length > 2)
                    throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);

                // Zero is not a valid UID. ParseUInt also returns 0 for anything that is not plain
                // digits, so "*" or "a" fail here too.
                uint from = ImapHelpers.ParseUInt(range[0], 0);
                if (from <= 0)
                    throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);

                uint to;

                if (range.Length == 2)
                {
                    to = ImapHelpers.ParseUInt(range[1], 0);
                    if (to <= 0)
                        throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
                }
                else to = from;

                // Descending ranges such as 7:5 are rejected, not reversed.
                if (from > to)
                    throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);

                // The running count over all items is checked before this range is expanded, so a
                // set of more than int.MaxValue entries fails before its values are added.
                total += ((long)to - from) + 1L;
                if (total > int.MaxValue)
                    throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);

                // Stopping on i == to, instead of testing i <= to, keeps a range that ends at
                // uint.MaxValue from wrapping to 0 and looping forever.
                for (uint i = from; ; i++)
                {
                    list.Add(i);
                    if (i == to) break;
                }
            }

            return list.ToArray();
        }
    }
}
