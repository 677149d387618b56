/*
 * Holds the types the client builds from server output: a connection state, single parsed response
 * lines and a whole command response. The ImapResponse constructor takes the raw untagged lines,
 * the final status line, already parsed data and a list of literal byte arrays. It splits the
 * status line into a status word, an optional bracketed code and a description, and maps the word
 * to a response code. It then runs every raw line through one regular expression to make the
 * ImapResponseLine objects, which FindLine scans in order.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;

namespace AlsaVia.Net
{
    /// <summary>
	/// <para>Represents connection state of an ImapClient instance.</para>
	/// </summary>
	/// <remarks>
	/// <para>Instances of this class are immutable and can not be created by a user code, only by and <see cref="ImapClient"/> instances.</para>
	/// </remarks>
	[Serializable]
	public class ImapConnectionState
	{
		private readonly bool connection;
		private readonly int nativeErrorCode;
        public bool Connection { get { return connection; } }
        public int NativeErrorCode { get { return nativeErrorCode; } }

		internal ImapConnectionState(bool isConnected, int errorCode)
		{
			connection = isConnected;
			nativeErrorCode = errorCode;
		}

		/// <summary>
		/// Shared instance for a live connection with an error code of zero.
		/// </summary>
		internal static readonly ImapConnectionState Connected = new ImapConnectionState(true, 0);
	}

	[Serializable]
	public class ImapResponseLine
    {
		private readonly string raw;
		private readonly string code;
		private readonly string optionalCode;
		private string parameters;
		private string description;

		public string Raw
		{
			get
			{
				return raw;
			}
		}

		public string Code
		{
			get
			{
				return code;
			}
		}

		public string OptionalCode
		{
			get
			{
				return optionalCode;
			}
		}

		public string Parameters
		{
			get
			{
				return parameters;
			}
		}

		public string Description
		{
			get
			{
				return description;
			}
		}

		internal ImapResponseLine(string rawLine, string lineCode, string lineOptionalCode, string lineParameters, string lineDescription)
		{
			raw = rawLine;
			code = lineCode;
			if (lineOptionalCode == null)
			{
				optionalCode = "";
			}
			else
			{
				optionalCode = lineOptionalCode;
			}
			parameters = lineParameters;
			description = lineDescription;
		}

		/// <summary>
		/// Acts only when the parameters do not end with ")" and the greeting begins with "Gimap ".
		/// Everything up to the last ")] " in the description moves to the parameters, and the text
		/// after it becomes the description. Example: parameters "A (B" and description "C)] done"
		/// give index 1, then 2, so parameters become "A (B] C)" and the description becomes
		/// "done".
		/// </summary>
		internal void FixGmailParameters(string greeting)
		{
			if (!parameters.EndsWith(")") && greeting.StartsWith("Gimap "))
			{
				int index = description.LastIndexOf(")] ");
				if (index >= 0)
				{
					index++;
					parameters = parameters + "] " + description.Substring(0, index);
					description = description.Substring(index + 2);
				}
			}
		}
	}

	/// <summary>
	/// <para>Represents responses of the IMAP server to client commands.</para>
	/// </summary>
	/// <remarks>
	/// <para>Instances of this class are immutable and can not be created by a user code, only by and <see cref="ImapClient"/> instances.</para>
	/// </remarks>
	[Serializable]
	public class ImapResponse
	{
		private readonly string description;
		private readonly string status;
		private readonly ImapResponseCode code;
		private readonly ImapResponseLine[] lines;
		private readonly ExpungeMode responseData;
		private readonly byte[][] literals;

		/// <summary>
		/// <para>Gets the human-readable textual description of server response.</para>
		/// </summary>
		public string Description
		{
			get
			{
				return description;
			}
		}

		/// <summary>
		/// <para>Gets generalized response code as returned by a server.</para>
		/// </summary>
		public ImapResponseCode Code
		{
			get
			{
				return code;
			}
		}

		internal string Status
		{
			get
			{
				return status;
			}
		}

        public ImapResponseLine[] GetLines()
        {
            return lines;
        }

		internal ImapResponseLine[] GetResponseLines()
		{
			return lines;
        }

		internal ExpungeMode Data
		{
			get
			{
				return responseData;
			}
		}


		internal byte[] GetLiteral(int index)
		{
			if (index < 0 || index >= literals.Length)
			{
				throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
			}
			return literals[index];
		}

		internal ImapResponse(ArrayList rawLines, string statusLine, ExpungeMode parsedData, ArrayList literalList)
		{
			// With no status line, the response counts as unsolicited and has an empty status and
			// description.
			if (statusLine == null)
			{
				status = "";
				description = "";
				code = ImapResponseCode.Unsolicited;
			}
			else
			{
				int spaceIndex = statusLine.IndexOf(' ');
				if (spaceIndex < 0)
				{
					status = statusLine;
					description = "";
				}
				else
				{
					status = statusLine.Substring(0, spaceIndex);
					string rest = statusLine.Substring(spaceIndex + 1);
					int closingIndex;
					// Handles a bracketed code such as "[READ-ONLY] text", with at least one
					// character between the brackets. The description starts two characters past
					// "]" to skip it and the space. The bracket part is added to the caller's
					// rawLines list as a "* STATUS [...]" line, so ParseLine turns it into a line
					// like any untagged status.
					if (rest.Length >= 3 && rest[0] == '[' && (closingIndex = rest.IndexOf(']')) > 1)
					{
						if (rest.Length > closingIndex + 1)
						{
							description = rest.Substring(closingIndex + 2);
						}
						else
						{
							description = "";
						}
						rawLines.Add(string.Format(CultureInfo.InvariantCulture, "* {0} {1}", status, rest.Substring(0, closingIndex + 1)));
					}
					else
					{
						description = rest;
					}
				}
				// The status word is compared case-insensitively, "+" marks a continuation
				// request, and any other word gives Unknown.
				switch (status.ToUpper(CultureInfo.InvariantCulture))
				{
					case "OK":
						code = ImapResponseCode.Ok;
						break;
					case "NO":
						code = ImapResponseCode.No;
						break;
					case "BAD":
						code = ImapResponseCode.Bad;
						break;
					case "+":
						code = ImapResponseCode.ContinuationRequest;
						break;
					default:
						code = ImapResponseCode.Unknown;
						break;
				}
			}
			responseData = parsedData;
			literals = (byte[][])literalList.ToArray(typeof(byte[]));
			ArrayList parsedLines = new ArrayList();
			for (int index = 0; index < rawLines.Count; index++)
			{
				// Lines for which ParseLine returns null, which are unmatched lines that start
				// with "*", are dropped.
				ImapResponseLine line = ParseLine((string)rawLines[index]);
				if (line != null)
				{
					parsedLines.Add(line);
				}
			}
			lines = (ImapResponseLine[])parsedLines.ToArray(typeof(ImapResponseLine));
		}

		private static ImapResponseLine ParseLine(string rawLine)
		{
			// The pattern skips the first two characters of the line. It then matches either the
			// status form "OK|NO|BAD [CODE ...]" or the data form: an optional number, a word and
			// optional trailing text.
			string statusPattern = "(OK|NO|BAD) \\[(\\w*)(?:\\]|\\x20([^\\]]*)(.*))";
			string dataPattern = "(?:(\\d+)\\x20)?(\\w*)(?:\\x20(.*))?";
			string pattern = string.Format(CultureInfo.InvariantCulture, "^..(?:" + statusPattern + "|" + dataPattern + ")$");
			Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
			Match match = regex.Match(rawLine);
			if (!match.Success)
			{
				if (rawLine.StartsWith("*"))
				{
					return null;
				}
				throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
			}
			// Groups 1 to 4 come from the status form and groups 5 to 7 from the data form, so
			// only one of the two sets is filled.
			string lineCode = match.Groups[1].Value;
			string optionalCode = match.Groups[2].Value;
			string statusParameters = match.Groups[3].Value;
			string lineDescription = match.Groups[4].Value;
			string number = match.Groups[5].Value;
			string word = match.Groups[6].Value;
			string lineParameters = match.Groups[7].Value;
			// Example: "* OK [UIDVALIDITY 42] ready" gives code "OK", optional code "UIDVALIDITY",
			// parameters "42" and, after trimming "] ", description "ready".
			if (lineCode.Length > 0)
			{
				lineCode = lineCode.ToUpper(CultureInfo.InvariantCulture);
				optionalCode = optionalCode.ToUpper(CultureInfo.InvariantCulture);
				lineParameters = statusParameters;
				lineDescription = lineDescription.TrimStart(new char[]
				{
					']',
					' '
				});
			}
			else
			{
				// Example: "* 5 EXISTS" gives code "EXISTS" and parameters "5". The null optional
				// code is stored as "" by the ImapResponseLine constructor.
				lineCode = word.ToUpper(CultureInfo.InvariantCulture);
				optionalCode = null;
				if (number.Length > 0)
				{
					if (lineParameters.Length > 0)
					{
						lineParameters = number + " " + lineParameters;
					}
					else
					{
						lineParameters = number;
					}
				}
			}
			return new ImapResponseLine(rawLine, lineCode, optionalCode, lineParameters, lineDescription);
		}

		internal ImapResponseLine FindLine(string lineCode)
		{
			for (int index = 0; index < lines.Length; index++)
			{
				if (lines[index].Code == lineCode)
				{
					return lines[index];
				}
			}
			return null;
		}

		internal ImapResponseLine FindLine(string lineCode, string optionalCode)
		{
			// A null optional code is treated as empty to match how lines store a missing one.
			if (optionalCode == null)
			{
				optionalCode = "";
			}
			for (int index = 0; index < lines.Length; index++)
			{
				if (lines[index].Code == lineCode && lines[index].OptionalCode == optionalCode)
				{
					return lines[index];
				}
			}
			return null;
		}
	}
}
