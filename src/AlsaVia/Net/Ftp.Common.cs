/*
 * Turns FTP reply text into values and collects directory-listing lines. The static
 * FtpResponseParser methods parse unique names, quoted paths, sizes, MDTM times, MLST facts,
 * passive endpoints, CRCs and one-time-password challenges, and build PORT or EPRT commands. Most
 * of them start from GetDescription, and malformed replies end as an FtpException with
 * ServerProtocolViolation. FtpListStream is written listing bytes, cuts them at each LF, and
 * passes every decoded line through the client's item event into a caller-owned list. A partial
 * line waits in the stream until the next write or disposal.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using AlsaVia.Security.Cryptography;

#pragma warning disable 1591

namespace AlsaVia.Net {

	internal sealed class FtpResponseParser {

		private FtpResponseParser() {
		}

		/// <summary>
		/// A "FILE:" reply gives the name directly. Otherwise the name is the text after the last "
		/// for ", or else after the last space. For example, "250 Transfer completed. Data stored
		/// as data_4.dat" gives "data_4.dat".
		/// </summary>
		internal static String ParseUniqueFileName(String response) {
			if (response.StartsWith("FILE:", StringComparison.Ordinal)) return response.Substring(5).Trim();

			/***
			 * RFC-1867 unique file name:
			 * 150 File new.TXT has been created for xxx
			 * 
			 * RFC-1123 unique file name:
			 * 150 Transfer starting.
			 * 250-Data transfer was successful.
			 * 250-File data.dat stored as data_4.dat
			 * 250 Transfer completed. Data stored as data_4.dat
			 */

			Int32 pos = response.LastIndexOf(" for ", StringComparison.Ordinal);
			// The test is pos > 0 rather than >= 0, so a match at index 0 counts as no match.
			// Adding 5 skips the " for " itself.
			if (pos > 0) pos += 5;
			else {
				// This reply carries no name, so the caller gets null instead of the word
				// "starting".
				if (response.EndsWith("Transfer starting.", StringComparison.Ordinal)) return null;

				pos = response.LastIndexOf(' ');
				if (pos > 0) pos++;
			}

			// Trimming removes edge dots and spaces, so "stored as x.dat." gives "x.dat".
			if (pos > 0) return response.Substring(pos).Trim(new Char[] { '.', ' ' });

			throw new FtpException(String.Format("Unable to parse server response to {0} command.", "STOU"), FtpExceptionStatus.ServerProtocolViolation);
		}

		internal static String ParsePath(String response) {
			String fileName;
			return ParsePath(response, out fileName);
		}

		/// <summary>
		/// Takes the text between the first and the last double quote and turns each doubled quote
		/// back into one. For example, `257 "/a ""b""" created` gives the path `/a "b"` and sets
		/// fileName to " created", untrimmed. Null means there was no quoted pair.
		/// </summary>
		internal static String ParsePath(String response, out String fileName) {
			Int32 firstQuote, lastQuote;
			String path;

			fileName = String.Empty;

			response = GetDescription(response);
			if (response.Length < 2) return null;

			firstQuote = response.IndexOf('"');
			lastQuote = response.LastIndexOf('"');
			// This covers replies with no quote, where both indexes are -1, and replies with only
			// one quote.
			if (lastQuote <= firstQuote) return null;

			if (lastQuote + 1 < response.Length) fileName = response.Substring(lastQuote + 1);

			path = response.Substring(firstQuote + 1, lastQuote - firstQuote - 1);
			path = path.Replace("\"\"", "\"");

			return path;
		}

		/// <summary>
		/// Skips the code and its separator, the first four characters, and keeps only the first
		/// line, trimmed. "213 1024\r\n" gives "1024". A reply without CR or LF is rejected.
		/// </summary>
		internal static String GetDescription(String response) {
			Int32 pos = response.IndexOfAny(new Char[] { '\n', '\r' });
			if (pos < 0) throw new FtpException(String.Format("Invalid FTP response ({0}).", "C"), FtpExceptionStatus.ServerProtocolViolation);

			String desc = response.Substring(4, pos - 4).Trim();
			return desc;
		}

		/// <summary>
		/// The catch also swallows GetDescription's own exception, so every failure is reported
		/// against SIZE.
		/// </summary>
		internal static Int64 ParseSize(String response) {
			try {
				String size = GetDescription(response);

				// Trailing dots and extra chars aren't an error.
				size = size.TrimEnd(new Char[] { '.' });
				// For example, "1024 bytes." loses its dot and then its "bytes" suffix, leaving
				// "1024".
				if (size.EndsWith("bytes")) size = size.Substring(0, size.Length - 5).TrimEnd(new Char[] { ' ' });

				return Int64.Parse(size);
			}
			catch {
				throw new FtpException(String.Format("Unable to parse server response to {0} command.", "SIZE"), FtpExceptionStatus.ServerProtocolViolation);
			}
		}

		/// <summary>
		/// Accepts 14 digits (YYYYMMDDhhmmss) or those digits plus a separator and 1 to 3 fraction
		/// digits, for 16 to 18 characters.
		/// </summary>
		internal static DateTime ParseModificationTime(String response) {
			String res = GetDescription(response);

			if (res.Length < 14) throw new FtpException(String.Format("Unable to parse server response to {0} command.", "MDTM"), FtpExceptionStatus.ServerProtocolViolation);
			if (res.Length > 18) throw new FtpException(String.Format("Unable to parse server response to {0} command.", "MDTM"), FtpExceptionStatus.ServerProtocolViolation);
			// Length 15 would be a separator with no fraction digits. Length 14 gets ".0" so that
			// both forms share the same layout.
			if (res.Length == 15) throw new FtpException(String.Format("Unable to parse server response to {0} command.", "MDTM"), FtpExceptionStatus.ServerProtocolViolation);
			else if (res.Length == 14) res += ".0";

			// Right-padding makes the fraction into milliseconds. A fraction of ".5" becomes
			// ".500", which is 500 ms. Index 14 is skipped rather than checked.
			res = res.PadRight(18, '0');

			try {
				return new DateTime(Int32.Parse(res.Substring(0, 4)), Int32.Parse(res.Substring(4, 2)), Int32.Parse(res.Substring(6, 2)), Int32.Parse(res.Substring(8, 2)), Int32.Parse(res.Substring(10, 2)), Int32.Parse(res.Substring(12, 2)), Int32.Parse(res.Substring(15, 3)));
			}
			catch {
				throw new FtpException(String.Format("Unable to parse server response to {0} command.", "MDTM"), FtpExceptionStatus.ServerProtocolViolation);
			}
		}

		/// <summary>
		/// The whole reply is lowercased, fact values and names included. The result is the first
		/// line not starting with "250", normally the indented fact line with its space trimmed.
		/// </summary>
		internal static String ParseMlstFacts(String response) {
			response = response.Replace("\r", "").TrimEnd().ToLower();
			String[] lines = response.Split(new Char[] { '\n' });

			// Robust parsing - find either error line or fact line
			for (Int32 i = 0; i < lines.Length; i++) {
				String line = lines[i].Trim();
				if (line.Length == 0) throw new FtpException(String.Format("Unable to parse server response to {0} command.", "MLST"), FtpExceptionStatus.ServerProtocolViolation);

				// An empty line before this point throws. When every line starts with 250, the
				// checks below apply instead.
				if (!line.StartsWith("250", StringComparison.Ordinal)) return line;
			}

			// Implicit file type for FlashFXP reply
			if (lines.Length == 3) {
				String unnamedFact = lines[1].Trim();
				if (unnamedFact.StartsWith("250-", StringComparison.Ordinal) && unnamedFact.IndexOf("type=", StringComparison.Ordinal) >= 0)
					return unnamedFact.Substring(4);
			}

			return "";
		}

		/// <summary>
		/// IPv4 gives "PORT a,b,c,d,hi,lo". Port 50000 splits into 195,80, since 195*256+80 =
		/// 50000. IPv6 gives an EPRT command. Any other address family gets 0,0,0,0.
		/// </summary>
		internal static String FormatPortCommand(EndPoint endPoint) {
			IPEndPoint ep = endPoint as IPEndPoint;
			if (ep == null) throw new FtpException("Unable to transfer data because the FTP control channel is running over a non-TCP socket.", FtpExceptionStatus.OperationFailure);

			Int32 port = ep.Port;

			Byte[] ipParts = ep.Address.GetAddressBytes();
			if (ipParts.Length != 4) {
				if (ep.AddressFamily == AddressFamily.InterNetworkV6) {
					String ip = ep.Address.ToString();
					// Removes the zone suffix after '%', which only has meaning on the local host.
					Int32 pos = ip.IndexOf('%');
					if (pos >= 0) ip = ip.Substring(0, pos);

					return "EPRT |2|" + ip.ToUpper(CultureInfo.InvariantCulture) + "|" + port + "|";
				}
				else ipParts = new Byte[4];
			}

			return String.Format("PORT {0},{1},{2},{3},{4},{5}", new Object[] {
				ipParts[0], ipParts[1], ipParts[2], ipParts[3], (port & 0xFF00) >> 8, port & 0xFF
			});
		}

		/// <summary>
		/// For PASV, digits are kept, '.' and ',' both become '.', runs of spaces collapse to one,
		/// and everything else is dropped. "Entering Passive Mode (127,0,0,1,240,197)" becomes
		/// "127.0.0.1.240.197". That gives port 240*256+197 = 61637.
		/// </summary>
		internal static IPEndPoint ParsePassiveEndPoint(EndPoint controlEndPoint, String command, String response) {
			String data = GetDescription(response);

			if (command == "PASV") {
				/* Supported syntaxes ("num" denotes a number of non-zero length, ") is an optional character) and not case-sensitive
				" (num,num,num,num,num,num")".
				num,num,num,num,num,num
				(account for, don't use) space delimited version of syntax
				
				I.e.
				Entering Passive Mode (127,0,0,1,240,197)
				227 127,0,0,1,240,197
				227 127.0.0.1.240.197
				... and since an example wasn't shown in RFC-959...
				*/

				String ipStr = "";

				for (Int32 i = 0; i < data.Length; i++) {
					Char c = data[i];
					// Skips leading spaces and repeated spaces, so letters that were dropped leave
					// no gaps in the result.
					if (c == ' ' && (ipStr.Length == 0 || ipStr[ipStr.Length - 1] == ' ')) continue;
					if (c >= '0' && c <= '9') ipStr += c;
					else if (c == '.' || c == ',') ipStr += '.';
					else if (c == ' ') ipStr += ' ';
				}

				ipStr = ipStr.Trim(new Char[] { ' ', '.' });

				// Some servers by mistake send back the PASV response
				// where two endpoints are separated by space
				// "127,0,0,1,195,52 127,0,0,1,195,52" 
				// We could calculate data connection IP but let us
				// be nice and support that by parsing the first endpoint
				foreach (String ipPort in ipStr.Split(new Char[] { ' ' })) {
					ipStr = ipPort.Trim(new Char[] { ' ', '.' });
					// 11 is the length of "0.0.0.0.0.0" and 23 the length of six three-digit
					// numbers, so other lengths cannot be six bytes.
					if (ipStr.Length < 11 || ipStr.Length > 23) continue;

					String[] parts = ipStr.Split(new Char[] { '.' });
					if (parts.Length != 6) continue;
					try {
						UInt32 addr = ((UInt32) Byte.Parse(parts[0]) +
							(((UInt32) Byte.Parse(parts[1])) << 8) +
							(((UInt32) Byte.Parse(parts[2])) << 16) +
							(((UInt32) Byte.Parse(parts[3])) << 24));

						Int32 port = (Byte.Parse(parts[4]) << 8) + Byte.Parse(parts[5]);

						return new IPEndPoint(addr, port);
					}
					catch {
					}
				}
			}
			else {
				/* Explicit EPSV syntax processing ("d" denotes number OR one character here).
				" (dddd|")".
				
				PCRE:
				@\(\|{3}(\d+)\|\)$@
				
				Grammar:
				$pasv_response_line_EPSV -> $line_start . '(|||'. $number . '|)' . $line_end
				*/
				Int32 end = data.LastIndexOf("|)", StringComparison.Ordinal);
				// EPSV reuses the control connection's address. In "(|||6446|)", end is the "|)"
				// and start is the "||" before it, so the port text is "6446". Any exception in
				// the try below, the non-TCP one included, ends in the generic error at the
				// bottom.
				if (end >= 0) {
					Int32 start = data.LastIndexOf("||", end, StringComparison.Ordinal);
					if (start >= 0) {
						Int32 length = end - start - 2;
						if (length > 0) {
							String portStr = data.Substring(start + 2, length);
							try {
								// UInt16.Parse limits the port to 0 to 65535.
								Int32 port = UInt16.Parse(portStr);
								IPEndPoint ip = controlEndPoint as IPEndPoint;
								if (ip == null) throw new FtpException("Unable to transfer data because the FTP control channel is running over a non-TCP socket.", FtpExceptionStatus.OperationFailure);
								return new IPEndPoint(ip.Address, port);
							}
							catch {
							}
						}
					}
				}
			}

			// Command failed, i.e. or no support for PASV
			throw new FtpException(String.Format("Unable to parse server response to {0} command.", command), FtpExceptionStatus.ServerProtocolViolation);
		}

		/// <summary>
		/// The whole string must be hex. It is parsed as UInt32 and widened, so "FFFFFFFF" gives
		/// 4294967295, never a negative number.
		/// </summary>
		internal static Int64 ParseCrc(String response) {
			try {
				return Convert.ToUInt32(response, 16);
			}
			catch {
				// Command failed, i.e. or no support for XCRC
				throw new FtpException(String.Format("Unable to parse server response to {0} command.", "XCRC"), FtpExceptionStatus.ServerProtocolViolation);
			}
		}

		/// <summary>
		/// Takes a 331 reply "Response to otp-md5 499 abc12" and gives algorithm MD5, sequence 499
		/// and the returned seed "abc12". It returns null for any other code, an unknown algorithm,
		/// fewer than three words, or a sequence that does not fit in Int16.
		/// </summary>
		internal static String ParseOtpChallenge(FtpResponse response, out ___ddYGA algorithm, out Int32 sequence) {
			algorithm = null;
			sequence = 0;

			const String prefix = "Response to otp-";
			if (response.Code != 331 || !response.Description.StartsWith(prefix, StringComparison.Ordinal)) return null;

			// The text is lowercased, so the seed comes back in lowercase.
			String[] opts = response.Description.Substring(prefix.Length).ToLower(CultureInfo.InvariantCulture).Split(new Char[] { ' ' });
			if (opts.Length < 3) return null;

			switch (opts[0]) {
				case "md4":
					algorithm = new ___ddYGA(HashingAlgorithmId.MD4);
					break;
				case "md5":
					algorithm = new ___ddYGA(HashingAlgorithmId.MD5);
					break;
				default:
					return null;
			}

			try {
				sequence = Convert.ToInt16(opts[1]);
			}
			catch {
				return null;
			}

			return opts[2];
		}

		/// <summary>
		/// Removes, on each line, a leading "code-" or "code " prefix, leading spaces and trailing
		/// spaces, tabs and CR. "250-first\r\n250 last\r\n" becomes "first\nlast\n".
		/// </summary>
		internal static String GetResponseText(FtpResponse response) {
			if (response.Raw == null) return null;

			String pattern = String.Format(CultureInfo.InvariantCulture, @"(?:(?:^{0}(?:-{1}| ))|^\x20*|[ \t\r]*$)", response.Code, "");
			Regex re = new Regex(pattern, RegexOptions.Multiline);
			String text = re.Replace(response.Raw, "");

			return text;
		}
	}


	internal class FtpListStream: MemoryStream {

		public Boolean Stopped { get { return stopped; } }

		/// <summary>
		/// items is the caller's list and receives every accepted line. stopped comes from the
		/// event handler. flushed keeps the remaining buffer from being emitted twice.
		/// </summary>
		private readonly Ftp client;
		private readonly Encoding encoding;
		private readonly FtpListingType listingType;
		private readonly ArrayList items;
		private Boolean stopped;
		private Boolean flushed;

		public FtpListStream(Ftp ftp, FtpListingType listingType, ArrayList items) {
			client = ftp;
			// The cast to Object makes this a plain reference check, with no == overload on Ftp.
			if ((Object) client != null) encoding = client.___ddYV();
			this.listingType = listingType;
			this.items = items;
		}

		/// <summary>
		/// Returns the absolute index of the first LF within count bytes from offset, or -1.
		/// </summary>
		private static Int32 FindLineFeed(Byte[] buffer, Int32 offset, Int32 count) {
			for (Int32 i = 0; i < count; i++) {
				Int32 pos = offset + i;
				if (buffer[pos] == 10) return pos;
			}
			return -1;
		}

		/// <summary>
		/// Returns false once listing has stopped. The call that sets stopped still returns true,
		/// so its own line is kept unless the handler cleared it.
		/// </summary>
		protected Boolean OnItemReceived(ref String line, ref FtpItem item) {
			if (stopped) return false;

			if ((Object) client != null && client.___ddQAD) {
				FtpListItemReceivedEventArgs itemReceivedArgs = new FtpListItemReceivedEventArgs(listingType, line, item);
				client.___ddPAD(itemReceivedArgs);
				stopped = itemReceivedArgs.___ddFGD;

				// Clearing line and item makes AddLine skip storing this entry.
				if (itemReceivedArgs.___ddDQD) {
					line = null;
					item = null;
				}
			}

			return true;
		}

		/// <summary>
		/// Empty lines are never stored or shown to the event.
		/// </summary>
		public virtual void AddLine(String line) {
			if (line.Length == 0) return;

			FtpItem item = null;

			if (!OnItemReceived(ref line, ref item)) return;

			if (line != null) items.Add(line);
		}

		/// <summary>
		/// Trailing CR and LF bytes are stripped, so CRLF and LF listings decode alike. The
		/// encoding and client are used here without a null check.
		/// </summary>
		private void AddLine(Byte[] buffer, Int32 offset, Int32 count) {
			if (stopped) return;

			Boolean good = false;
			while (count > 0 && !good) {
				Byte c = buffer[offset + count - 1];
				if (c == 10 || c == 13) count--;
				else good = true;
			}

			String result = encoding.GetString(buffer, offset, count);
			client.___ddQAC(LogLevel.Command, "Info", "Item: {0}", new Object[] { result });
			AddLine(result);
		}

		/// <summary>
		/// A line started by an earlier write is completed with the bytes up to the first LF and
		/// emitted. Then each full line is emitted straight from the caller's buffer, and the tail
		/// is kept. With "ab" held, writing "c\nde\nf" emits "abc" and "de" and keeps "f".
		/// </summary>
		public override void Write(Byte[] buffer, Int32 offset, Int32 count) {
			if (stopped) return;

			if (Length > 0) {
				Int32 pos = FindLineFeed(buffer, offset, count);

				if (pos < 0) {
					base.Write(buffer, offset, count);
					return;
				}

				Int32 n = pos - offset;

				base.Write(buffer, offset, n);
				count -= n + 1;
				offset = pos + 1;

				// GetBuffer may be longer than the data, so Length limits what is decoded.
				// SetLength(0) then empties the stream for the next partial line.
				AddLine(GetBuffer(), 0, (Int32) Length);
				SetLength(0);
			}

			while (true) {
				Int32 pos = FindLineFeed(buffer, offset, count);
				if (pos < 0) {
					base.Write(buffer, offset, count);
					return;
				}

				Int32 n = pos - offset;

				AddLine(buffer, offset, n);
				count -= n + 1;
				offset = pos + 1;
			}
		}

		/// <summary>
		/// A last line without a final LF is only emitted at disposal.
		/// </summary>
		protected override void Dispose(Boolean disposing) {
			if (disposing) FlushRemaining();
			base.Dispose(disposing);
		}

		private void FlushRemaining() {
			if (stopped || flushed) return;
			// base.Close calls Dispose(true) again, which re-enters FlushRemaining. Setting the
			// flag first stops a second emission. An empty buffer decodes to "", which AddLine
			// ignores.
			flushed = true;

			AddLine(GetBuffer(), 0, (Int32) Length);
			base.Close();
		}
	}
}

#pragma warning restore 1591
