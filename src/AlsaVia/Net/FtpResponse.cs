/*
 * Holds one FTP reply: a code from 100 to 599, its trimmed text, and the raw text. Raw is rebuilt
 * as code, space, description and CRLF when none was set. Group is the first digit, so 550 gives
 * 5.
 */
using System;

#pragma warning disable 1591

namespace AlsaVia.Net {
	[Serializable]
	public class FtpResponse {

		public String Raw {
			get {
				if (raw == null)
					raw = Code + " " + description + "\r\n";
				return raw;
			}
		}
		public String Description { get { return description; } }
		public Int32 Code { get { return code; } }
		public Int32 Group { get { return Code / 100; } }

		private Int32 code;
		private String description;
		private String raw;

		/// <summary>
		/// Any failure to read the code or the text becomes "Invalid FTP code". The range check
		/// comes after the catch, so it raises its own message.
		/// </summary>
		internal void Parse(String line, Int32 length) {
			try {
				code = Int32.Parse(line.Substring(0, 3));
				description = line.Substring(4, length - 4).Trim();
				raw = null;
			}
			catch {
				throw new FtpException("Invalid FTP code.", FtpExceptionStatus.ServerProtocolViolation);
			}
			if (code < 100 || code >= 600)
				throw new FtpException(String.Format("Invalid FTP response ({0}).", "D"), FtpExceptionStatus.ServerProtocolViolation);
		}

		internal void SetRaw(String response, Int32 offset) {
			// Skips the code and separator after offset and drops the last two characters, the
			// line ending.
			description = response.Substring(offset + 4, response.Length - offset - 6);
			raw = response;
		}

		/// <summary>Sets the code of a reply whose text lacks it (a passive-mode reply sent without its first digit).</summary>
		internal void SetCode(Int32 code) {
			this.code = code;
		}

		internal FtpResponse Copy() {
			// Passing 200 gets through the constructor's range check. Setting the real code
			// afterwards lets a reset response, whose code is 0, be copied too.
			return new FtpResponse(200, description, raw) { code = code };
		}

		internal FtpResponse() {
		}

		internal void Reset() {
			code = 0;
			description = null;
			raw = null;
		}

		public FtpResponse(Int32 code, String description, String raw) {
			if (code < 100 || code >= 600) throw ArgumentChecks.CreateArgumentOutOfRange("code", code, "Argument is out of range of valid values.");
			this.code = code;
			this.description = description;
			this.raw = raw;
		}

	}

}

#pragma warning restore 1591
