/*
 * Static helpers that turn FTP server replies into values (file paths, quoted names, sizes,
 * modification times, passive endpoints, CRC values and OTP challenges) and that build PORT/EPRT
 * commands from a local endpoint. Several of them first call GetResponseText, which drops the
 * reply code and keeps only the first line. The throwing parsers report bad replies as
 * FtpException with ServerProtocolViolation, while ParseQuoted, TryParseModifiedTime and
 * ParseOtpChallenge signal failure through null or false. No state is shared between calls, and
 * the private constructor prevents instances.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using AlsaVia.Security;

namespace AlsaVia.Net
{
    internal sealed class FtpResponseParser
    {
        private FtpResponseParser()
        {
        }

        /// <summary>
        /// Takes the name after a "FILE:" prefix, otherwise the text after the last " for ",
        /// otherwise the text after the last space, then trims dots and spaces; for example
        /// "Storing as abc.tmp." yields "abc.tmp". A reply ending in "Transfer starting." without "
        /// for " yields null.
        /// </summary>
        public static string ParseFilePath(string response)
        {
            if (response.StartsWith("FILE:", StringComparison.Ordinal))
            {
                return response.Substring(5).Trim();
            }
            int num = response.LastIndexOf(" for ", StringComparison.Ordinal);
            if (num > 0)
            {
                num += 5;
            }
            else
            {
                if (response.EndsWith("Transfer starting.", StringComparison.Ordinal))
                {
                    return null;
                }
                num = response.LastIndexOf(' ');
                if (num > 0)
                {
                    num++;
                }
            }
            // Reached when no separator sits past index 0, for example a reply with no space at
            // all.
            if (num <= 0)
            {
                throw new FtpException(string.Format("Unable to parse server response to {0} command.", "STOU"), FtpExceptionStatus.ServerProtocolViolation);
            }
            string text = response.Substring(num);
            return text.Trim(new char[]
            {
                '.',
                ' '
            });
        }

        public static string ParseQuoted(string response)
        {
            string remainder;
            return FtpResponseParser.ParseQuotedWithRemainder(response, out remainder);
        }

        /// <summary>
        /// Returns the text between the first and last double quote with doubled quotes unescaped;
        /// for the text "/a ""b""" created. it returns /a "b" and sets remainder to " created.". It
        /// returns null when the text has fewer than two characters or fewer than two quotes.
        /// </summary>
        public static string ParseQuotedWithRemainder(string response, out string remainder)
        {
            remainder = string.Empty;
            response = FtpResponseParser.GetResponseText(response);
            if (response.Length < 2)
            {
                return null;
            }
            int num = response.IndexOf('"');
            int num2 = response.LastIndexOf('"');
            if (num2 <= num)
            {
                return null;
            }
            if (num2 + 1 < response.Length)
            {
                remainder = response.Substring(num2 + 1);
            }
            string value = response.Substring(num + 1, num2 - num - 1);
            value = value.Replace("\"\"", "\"");
            return value;
        }

        /// <summary>
        /// Skips the first four characters (the three-digit code and its separator) and returns the
        /// trimmed text up to the first CR or LF; "213 1024\r\n" gives "1024". A reply without any
        /// CR or LF throws.
        /// </summary>
        public static string GetResponseText(string response)
        {
            string value = response;
            char[] array = new char[]
            {
                '\n',
                '\r'
            };
            int num = value.IndexOfAny(array);
            if (num < 0)
            {
                throw new FtpException(string.Format("Invalid FTP response ({0}).", "C"), FtpExceptionStatus.ServerProtocolViolation);
            }
            return response.Substring(4, num - 4).Trim();
        }

        /// <summary>
        /// Accepts a bare number optionally followed by "bytes" and trailing dots, so "1234 bytes."
        /// becomes "1234" before parsing; any failure, including overflow, is rethrown as
        /// FtpException naming SIZE.
        /// </summary>
        public static long ParseFileSize(string response)
        {
            long result;
            try
            {
                string text = FtpResponseParser.GetResponseText(response);
                string text2 = ".";
                text = text.TrimEnd(new char[]
                {
                    text2[0]
                });
                if (text.EndsWith("bytes"))
                {
                    string value = text.Substring(0, text.Length - 5);
                    string text3 = " ";
                    text = value.TrimEnd(new char[]
                    {
                        text3[0]
                    });
                }
                result = long.Parse(text);
            }
            catch
            {
                throw new FtpException(string.Format("Unable to parse server response to {0} command.", "SIZE"), FtpExceptionStatus.ServerProtocolViolation);
            }
            return result;
        }

        /// <summary>
        /// Expects 14 digits of year, month, day, hour, minute and second, optionally followed by a
        /// fraction; the fraction is normalized to a dot plus three digits of milliseconds, so a
        /// text length of 14 to 18 is required.
        /// </summary>
        public static bool TryParseModifiedTime(string response, out DateTime? time)
        {
            time = null;
            string text = FtpResponseParser.GetResponseText(response);
            if (text.Length < 14)
            {
                return false;
            }
            if (text.Length > 18)
            {
                return false;
            }
            // A 15-character text without a dot treats the extra digit as tenths by inserting the
            // dot; one that already contains a dot is rejected.
            if (text.Length == 15)
            {
                if (text.IndexOf(".") >= 0)
                {
                    return false;
                }
                text = text.Insert(14, ".");
            }
            if (text.Length == 14)
            {
                text += ".0";
            }
            // Right-pads the fraction to three digits: ".5" becomes ".500" (500 ms) and ".12"
            // becomes ".120" (120 ms), read from positions 15 to 17.
            text = text.PadRight(18, '0');
            bool result;
            try
            {
                time = new DateTime?(new DateTime(int.Parse(text.Substring(0, 4)), int.Parse(text.Substring(4, 2)), int.Parse(text.Substring(6, 2)), int.Parse(text.Substring(8, 2)), int.Parse(text.Substring(10, 2)), int.Parse(text.Substring(12, 2)), int.Parse(text.Substring(15, 3))));
                result = true;
            }
            catch
            {
                // Non-numeric fields or out-of-range values such as a month of 13 make the
                // DateTime constructor or int.Parse throw, which is turned into false.
                result = false;
            }
            return result;
        }

        public static DateTime ParseModifiedTime(string response)
        {
            DateTime? time;
            if (!FtpResponseParser.TryParseModifiedTime(response, out time))
            {
                throw new FtpException(string.Format("Unable to parse server response to {0} command.", "MDTM"), FtpExceptionStatus.ServerProtocolViolation);
            }
            return time.Value;
        }

        /// <summary>
        /// Lowercases the reply, removes CRs and splits it into lines, then returns the first
        /// trimmed line that does not start with "250"; any blank line in between throws.
        /// </summary>
        public static string ParseMachineListing(string response)
        {
            string[] array2 = response.Replace("\r", "").TrimEnd().ToLower().Split(new char[]
            {
                '\n'
            });
            for (int i = 0; i < array2.Length; i++)
            {
                string text2 = array2[i].Trim();
                if (text2.Length == 0)
                {
                    throw new FtpException(string.Format("Unable to parse server response to {0} command.", "MLST"), FtpExceptionStatus.ServerProtocolViolation);
                }
                if (!text2.StartsWith("250", StringComparison.Ordinal))
                {
                    return text2;
                }
            }
            // Reached only when every line starts with "250": a three-line reply whose middle
            // "250-" line contains "type=" yields that line without its prefix, and any other
            // shape yields an empty string.
            if (array2.Length == 3)
            {
                string text3 = array2[1].Trim();
                if (text3.StartsWith("250-", StringComparison.Ordinal) && text3.IndexOf("type=", StringComparison.Ordinal) >= 0)
                {
                    return text3.Substring(4);
                }
            }
            return "";
        }

        /// <summary>
        /// Builds a PORT command for IPv4 by splitting the port into high and low bytes (port 1025
        /// gives ",4,1"), an EPRT |1| command for IPv4 when useExtended is set, and an EPRT |2|
        /// command for IPv6.
        /// </summary>
        public static string GetPortCommand(EndPoint endPoint, bool useExtended)
        {
            IPEndPoint ipendPoint = endPoint as IPEndPoint;
            if (ipendPoint == null)
            {
                throw new FtpException("Unable to transfer data because the FTP control channel is running over a non-TCP socket.", FtpExceptionStatus.OperationFailure);
            }
            int port = ipendPoint.Port;
            byte[] addressBytes = ipendPoint.Address.GetAddressBytes();
            if (addressBytes.Length != 4)
            {
                if (ipendPoint.AddressFamily == AddressFamily.InterNetworkV6)
                {
                    string text = ipendPoint.Address.ToString();
                    // The IPv6 scope suffix after '%' is removed before the address is placed in
                    // the command.
                    int num = text.IndexOf('%');
                    if (num >= 0)
                    {
                        text = text.Substring(0, num);
                    }
                    return string.Format("EPRT |2|{0}|{1}|", text.ToUpper(CultureInfo.InvariantCulture), port);
                }
                // A non-IPv4, non-IPv6 address falls through to a PORT command with address
                // 0,0,0,0.
                addressBytes = new byte[4];
            }
            else if (useExtended)
            {
                return string.Format("EPRT |1|{0}|{1}|", ipendPoint.Address, port);
            }
            return string.Format("PORT {0},{1},{2},{3},{4},{5}", new object[]
            {
                addressBytes[0],
                addressBytes[1],
                addressBytes[2],
                addressBytes[3],
                port >> 8 & 255,
                port & 255
            });
        }

        /// <summary>
        /// For PASV, scans whitespace-separated tokens for six dot- or comma-separated numbers; any
        /// other command is read in the EPSV form "(|||port|)", taking only the port and reusing
        /// the control connection's address.
        /// </summary>
        public static IPEndPoint ParsePassiveEndPoint(EndPoint controlEndPoint, string command, string response)
        {
            string text = FtpResponseParser.GetResponseText(response);
            if (command == "PASV")
            {
                string text2 = "";
                for (int i = 0; i < text.Length; i++)
                {
                    char c = text[i];
                    // Keeps digits, maps ',' and '.' to '.', and keeps a space only after a
                    // non-space; letters and brackets are dropped, so "Entering Passive Mode
                    // (192,168,1,2,4,1)." reduces to "192.168.1.2.4.1".
                    if (c != ' ' || (text2.Length != 0 && text2[text2.Length - 1] != ' '))
                    {
                        if (c >= '0' && c <= '9')
                        {
                            text2 += c;
                        }
                        else if (c == '.' || c == ',')
                        {
                            text2 += '.';
                        }
                        else if (c == ' ')
                        {
                            text2 += ' ';
                        }
                    }
                }
                string value = text2;
                char[] array = new char[]
                {
                    ' ',
                    '.'
                };
                text2 = value.Trim(array);
                string value2 = text2;
                char[] trimChars = new char[]
                {
                    ' '
                };
                foreach (string text3 in value2.Split(trimChars))
                {
                    string value3 = text3;
                    char[] array2 = new char[]
                    {
                        ' ',
                        '.'
                    };
                    text2 = value3.Trim(array2);
                    // 11 to 23 characters is the span from "0.0.0.0.0.0" to six three-digit
                    // fields.
                    if (text2.Length >= 11 && text2.Length <= 23)
                    {
                        string value4 = text2;
                        char[] separator = new char[]
                        {
                            '.'
                        };
                        string[] array3 = value4.Split(separator);
                        if (array3.Length == 6)
                        {
                            IPEndPoint result;
                            try
                            {
                                uint num = (uint)(byte.Parse(array3[0]) + ((uint)byte.Parse(array3[1]) << 8) + ((uint)byte.Parse(array3[2]) << 16) + ((uint)byte.Parse(array3[3]) << 24));
                                int port = (int)((ushort)((byte.Parse(array3[4]) << 8) + byte.Parse(array3[5])));
                                IPEndPoint ipendPoint = new IPEndPoint((long)((ulong)num), port);
                                result = ipendPoint;
                            }
                            catch (Exception)
                            {
                                // A token whose fields do not fit in a byte is skipped and the
                                // search moves on to the next token.
                                continue;
                            }
                            return result;
                        }
                    }
                }
            }
            else
            {
                int num2 = text.LastIndexOf("|)", StringComparison.Ordinal);
                if (num2 >= 0)
                {
                    // In "(|||6446|)", "|)" is found at index 8 and "||" at index 2, so the port
                    // text starts at index 4 with length 8-2-2 = 4, giving "6446".
                    int num3 = text.LastIndexOf("||", num2, StringComparison.Ordinal);
                    if (num3 >= 0)
                    {
                        int num4 = num2 - num3 - 2;
                        if (num4 > 0)
                        {
                            string s = text.Substring(num3 + 2, num4);
                            IPEndPoint result2;
                            try
                            {
                                int port2 = (int)ushort.Parse(s);
                                IPEndPoint ipendPoint2 = controlEndPoint as IPEndPoint;
                                if (ipendPoint2 == null)
                                {
                                    // A control endpoint that is not an IPEndPoint leaves the host
                                    // as IPAddress.None, so only the port is meaningful.
                                    result2 = new IPEndPoint(IPAddress.None, port2);
                                }
                                else
                                {
                                    result2 = new IPEndPoint(ipendPoint2.Address, port2);
                                }
                            }
                            catch (Exception)
                            {
                                throw new FtpException(string.Format("Unable to parse server response to {0} command.", command), FtpExceptionStatus.ServerProtocolViolation);
                            }
                            return result2;
                        }
                    }
                }
            }
            throw new FtpException(string.Format("Unable to parse server response to {0} command.", command), FtpExceptionStatus.ServerProtocolViolation);
        }

        /// <summary>
        /// Parses the whole response string as hexadecimal into an unsigned 32-bit value, so the
        /// result lies between 0 and 0xFFFFFFFF; any prefix text or overflow is rethrown as
        /// FtpException naming XCRC.
        /// </summary>
        public static long ParseCrc(string response)
        {
            long result;
            try
            {
                result = Convert.ToUInt32(response, 16);
            }
            catch (Exception)
            {
                throw new FtpException(string.Format("Unable to parse server response to {0} command.", "XCRC"), FtpExceptionStatus.ServerProtocolViolation);
            }
            return result;
        }

        /// <summary>
        /// Only a 331 reply whose description starts with "Response to otp-" is parsed; the rest,
        /// such as "md5 499 seed1", is lowercased and gives the algorithm, sequence and returned
        /// seed. Any shortfall returns null, and algorithm may already be set when the sequence
        /// fails to parse.
        /// </summary>
        public static string ParseOtpChallenge(FtpResponse response, out HashingAlgorithm algorithm, out int sequence)
        {
            algorithm = null;
            sequence = 0;
            string text = "Response to otp-";
            if (response.Code == 331 && response.Description.StartsWith(text, StringComparison.Ordinal))
            {
                string[] array = response.Description.Substring(text.Length).ToLower(CultureInfo.InvariantCulture).Split(new char[]
                {
                    ' '
                });
                if (array.Length < 3)
                {
                    return null;
                }
                string a = array[0];
                if (a == "md4")
                {
                    algorithm = new HashingAlgorithm(HashingAlgorithmId.Md4);
                }
                else if (a == "md5")
                {
                    algorithm = new HashingAlgorithm(HashingAlgorithmId.Md5);
                }
                else
                {
                    return null;
                }
                try
                {
                    // Convert.ToInt16 restricts the sequence to -32768..32767; larger values fail
                    // and the method returns null.
                    sequence = Convert.ToInt16(array[1]);
                }
                catch (Exception)
                {
                    return null;
                }
                return array[2];
            }
            return null;
        }

        /// <summary>
        /// Returns the raw reply with each line's leading "code-" or "code " removed, leading
        /// spaces removed and trailing spaces, tabs and CRs stripped, so "211-Features:\r\n211 End"
        /// becomes "Features:\nEnd"; a null raw text returns null.
        /// </summary>
        public static string RemoveResponseCodes(FtpResponse response)
        {
            if (response.Raw == null)
            {
                return null;
            }
            string pattern = string.Format(CultureInfo.InvariantCulture, "(?:(?:^{0}(?:-{1}| ))|^\\x20*|[ \t\r]*$)", response.Code, "");
            Regex regex = new Regex(pattern, RegexOptions.Multiline);
            return regex.Replace(response.Raw, "");
        }
    }
}
