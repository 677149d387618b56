using System;
using System.Globalization;

namespace AlsaVia.Net
{
	/// <summary>
	/// A reply read from the SMTP server: its three-digit code and its text. SmtpConnection fills
	/// one instance line by line while the reply is read.
	/// </summary>
	[Serializable]
	public class SmtpResponse
	{
		private int code;
		private string raw;

		internal SmtpResponse()
		{
		}

		public SmtpResponse(int code, string description, string raw)
		{
			this.code = code;
			this.raw = raw;
			this.description = description;
		}

		private string description;

		/// <summary>The reply code, such as 250.</summary>
		public int Code
		{
			get { return this.code; }
		}

		/// <summary>The first digit of the code: 2 success, 3 more input expected, 4 and 5 failures.</summary>
		public int Group
		{
			get { return this.code / 100; }
		}

		public bool Success
		{
			get { return this.code >= 200 && this.code < 400; }
		}

		/// <summary>The reply as received, lines separated by CRLF, without the final CRLF.</summary>
		public string Raw
		{
			get { return this.raw; }
		}

		/// <summary>The reply text without the codes, one line per reply line.</summary>
		public string Description
		{
			get
			{
				if (this.description == null)
				{
					this.description = ResponseTextExtractor.GetResponseText(this);
				}
				return this.description;
			}
		}

		/// <summary>Forgets the previous reply before a new one is read.</summary>
		internal void Reset()
		{
			this.code = 0;
			this.raw = null;
			this.description = null;
		}

		/// <summary>Takes the code from the first line, which ends at lineEnd.</summary>
		internal void SetFirstLine(string text, int lineEnd)
		{
			int value;
			if (!int.TryParse(text.Substring(0, 3), NumberStyles.None, CultureInfo.InvariantCulture, out value) || value < 100)
			{
				throw new SmtpException(SmtpErrorMessages.InvalidCodeMessage, SmtpExceptionStatus.ServerProtocolViolation);
			}
			this.code = value;
			this.raw = text.Substring(0, lineEnd);
			this.description = null;
		}

		/// <summary>Completes a multi-line reply whose last line starts at lastLineStart.</summary>
		internal void SetLastLine(string text, int lastLineStart)
		{
			int end = text.IndexOf("\r\n", lastLineStart, StringComparison.Ordinal);
			this.raw = text.Substring(0, end < 0 ? text.Length : end);
			this.description = null;
		}

		/// <summary>A copy that later reads cannot change.</summary>
		internal SmtpResponse Copy()
		{
			return new SmtpResponse(this.code, this.Description, this.raw);
		}

		public override string ToString()
		{
			return this.raw;
		}
	}
}
