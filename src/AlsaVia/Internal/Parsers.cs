using System;

namespace AlsaVia.Internal
{
    /// <summary>
    /// Parses our data for us. This should be prefered to write as less code as possible in our
    /// parsing routines.
    /// 
    /// We don't expect any failure. We expect the input to be parsed.
    /// 
    /// This means that parsing routines are as closed as possible.
    /// </summary>
    internal static class Parsers
    {
        /// <summary>
        /// Last Index Of a char within a string.
        /// </summary>
        /// <param name="str">String.</param>
        /// <param name="ch">Character.</param>
        /// <returns>-1 if it does not exist, otherwise it's index.</returns>
        public static int LastIndexOf(string str, char ch)
        {
            if (str == null)
            {
                throw new ArgumentNullException("str", "String cannot be null.");
            }

            return str.LastIndexOf(ch);
        }

        /// <summary>
        /// Last index of any of the given <c>chars</c>.
        /// </summary>
        /// <param name="str">String.</param>
        /// <param name="chars">Array of chars to look for.</param>
        /// <returns>-1 if it does not exist, otherwise it's index.</returns>
        public static int LastIndexOf(string str, params char[] chars)
        {
            if (str == null)
            {
                throw new ArgumentNullException("str", "String cannot be null.");
            }

            // A null chars array makes LastIndexOfAny throw ArgumentNullException.
            return str.LastIndexOfAny(chars);
        }

        /// <summary>
        /// Finds the first index of one of these characters.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <param name="chars">The characters.</param>
        /// <returns>The first index of any of seeked form the left to the right.</returns>
        public static int IndexOfAny(string str, params char[] chars)
        {
            if (str == null)
            {
                throw new ArgumentNullException("str", "String cannot be null.");
            }

            return str.IndexOfAny(chars);
        }

        /// <summary>
        /// Does str contains sub string.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <param name="str2">The other string.</param>
        /// <returns>True if it contains it; false if it does not.</returns>
        public static bool Contains(string str, string str2)
        {
            if (str == null)
            {
                throw new ArgumentNullException("str", "String cannot be null.");
            }

            // A null str2 throws ArgumentNullException; an empty str2 returns true.
            return str.Contains(str2);
        }

        /// <summary>
        /// Replaces all instances of the old string by the new string.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <param name="oldStr">The old string.</param>
        /// <param name="newStr">The new string.</param>
        /// <returns>str with replaced old by new strings.</returns>
        public static string Replace(string str, string oldStr, string newStr)
        {
            if (str == null)
            {
                throw new ArgumentNullException("str", "String cannot be null.");
            }

            // A null or empty oldStr throws; a null newStr removes every match.
            return str.Replace(oldStr, newStr);
        }

        /// <summary>
        /// Parses a string into hex data. Since it is common enough.
        /// </summary>
        /// <param name="data">Data</param>
        public static byte[] ParseColonDelimitedHexDigits(string data)
        {
            // Expects two-digit pairs separated by single colons with no trailing colon:
            // "0A:FF:10" has 8 chars, giving 8 / 3 + 1 = 3 bytes. A trailing colon or a lone digit
            // makes Substring throw ArgumentOutOfRangeException, and a non-hex pair makes
            // Convert.ToByte throw FormatException.
            if (data == null)
            {
                throw new ArgumentNullException("data", "String cannot be null.");
            }

            if (data.Length == 0)
            {
                return new byte[0];
            }

            // Create an array of byte that is as long as the number of hex digits will be required.
            byte[] nx = new byte[data.Length / 3 + 1];

            // idx for byte array
            int i = 0;

            // idx for string (colon allowed)
            int j = 0;

            // Iterate throughout bytes.
            while (i < nx.Length)
            {
                // Parse hex digit now..
                nx[i] = Convert.ToByte(data.Substring(j, 2), 16);
                i++;

                // Jump by 3 if we have not reached the end yet.
                j += 3;
            }

            return nx;
        }

        /// <summary>
        /// Parses hex digits from a string.
        /// </summary>
        /// <param name="data">The data.</param>
        public static byte[] ParseColonLessHexDigits(string data)
        {
            // "0AFF" gives 2 bytes. With an odd length the last character is dropped, so "ABC"
            // gives the single byte 0xAB. Non-hex pairs throw FormatException.
            if (data == null)
            {
                throw new ArgumentNullException("data", "String cannot be null.");
            }

            if (data.Length == 0)
            {
                return new byte[0];
            }

            // Create an array of byte that is as long as the number of hex digits will be required.
            byte[] nx = new byte[data.Length / 2];

            // idx for byte array
            int i = 0;

            // idx for string
            int j = 0;

            // Iterate throughout bytes.
            while (i < nx.Length)
            {
                // Parse hex digit now..
                nx[i] = Convert.ToByte(data.Substring(j, 2), 16);
                i++;

                // Jump by 2 on each byte occurrence
                j += 2;
            }

            return nx;
        }

        /// <summary>
        /// Parses an integer.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="output">The output.</param>
        public static bool ParseInt(string data, out int output)
        {
            // Uses the current culture. Returns false with output 0 on null, invalid or
            // out-of-range input.
            return int.TryParse(data, out output);
        }

        /// <summary>
        /// Parses a datetime.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="output">The output.</param>
        public static bool ParseDateTime(string data, out DateTime output)
        {
            // uses system defaults
            return DateTime.TryParse(data, out output);
        }

        /// <summary>
        /// Parses a byte (must be in hex digit format). (not decimal / octet).
        /// </summary>
        /// <param name="input">The data.</param>
        /// <param name="retVal">The output.</param>
        /// <returns>True if no error occured.</returns>
        public static bool ParseHexDigit(string input, out byte retVal)
        {
            // A null input throws NullReferenceException here. Checking every character first
            // rejects a "0x" prefix, which Convert.ToByte would otherwise accept.
            for (int i = 0; i < input.Length; i++)
            {
                char ch = input[i];
                if ((ch < '0' || ch > '9')
                    && (ch < 'a' || ch > 'f')
                    && (ch < 'A' || ch > 'F'))
                {
                    retVal = default(byte);
                    return false;
                }
            }

            // Only the characters are checked, not the length: "1FF" passes the loop, but 511 does
            // not fit a byte, so it returns false, as does an empty input.
            return byte.TryParse(input, System.Globalization.NumberStyles.AllowHexSpecifier, System.Globalization.CultureInfo.InvariantCulture, out retVal);
        }
    }
}
