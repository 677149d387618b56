/*
 * Static helpers that use regular expressions to pull a sequence number plus a length or a unique
 * ID out of a POP3 response line, throwing a ServerProtocolViolation Pop3Exception when the
 * pattern is not found.
 */
namespace AlsaVia.Net {
    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;

    internal sealed class Pop3ResponseParser {

        private Pop3ResponseParser() {}

        public static void ParseNumberAndLength(
            string response,
            out int sequenceNumber,
            out long length) {
            Match match = NumberAndLengthRegex.Match(response);
            if (!match.Success) {
                throw new Pop3Exception("Unable to parse server response.", Pop3ExceptionStatus.ServerProtocolViolation);
            }
            sequenceNumber = Convert.ToInt32(match.Groups[1].Value, CultureInfo.InvariantCulture);
            length = Convert.ToInt64(match.Groups[2].Value, CultureInfo.InvariantCulture);
        }

        public static void ParseNumberAndUniqueId(
            string response,
            out int sequenceNumber,
            out string uniqueId) {
            Match match = NumberAndUniqueIdRegex.Match(response);
            if (!match.Success) {
                throw new Pop3Exception("Unable to parse server response.", Pop3ExceptionStatus.ServerProtocolViolation);
            }
            sequenceNumber = Convert.ToInt32(match.Groups[1].Value, CultureInfo.InvariantCulture);
            uniqueId = match.Groups[2].Value;
        }

        /// <summary>
        /// The digit caps keep the conversions in range: 9 digits reach at most 999,999,999, which
        /// fits Int32, and 18 digits fit Int64. The pattern is unanchored, so "+OK 2 320" yields 2
        /// and 320.
        /// </summary>
        private static Regex NumberAndLengthRegex = new Regex(@"([0-9]{1,9})\s{1,8}([0-9]{1,18})");
        /// <summary>
        /// The ID group is \S*, so it may be empty and it stops at the first whitespace.
        /// </summary>
        private static Regex NumberAndUniqueIdRegex = new Regex(@"([0-9]{1,9})\s{1,8}(\S*)");
    }
}
