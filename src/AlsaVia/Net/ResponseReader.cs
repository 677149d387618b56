/*
 * Moves a cursor over one response string for ResponseList. Each Read method consumes its token
 * and leaves the position just past it, and SkipSpaces skips only the space character. Malformed
 * input throws ImapException with ParsingError. CurrentChar does no bounds check, so callers test
 * IsAtEnd first.
 */
using System;
using System.Text;

namespace AlsaVia.Net
{
	/// <summary>
	/// ImapSsl IMAP parameters parser.
	/// </summary>
	internal class ResponseReader
	{
		private readonly string text;
		private int position;

		public ResponseReader(string text)
		{
			this.text = text;
		}

		public char CurrentChar
		{
			get
			{
				return text[position];
			}
		}

		public void Skip()
		{
			if (IsAtEnd)
				throw new ImapException(ErrorMessages.ResponseParseFailed, ImapExceptionStatus.ParsingError);

			position++;
		}

		/// <summary>
		/// Expects the cursor on the opening quote and copies the character after each backslash as
		/// it is, so "a\"b" in quotes yields a"b. A missing closing quote or a trailing backslash
		/// throws and leaves the position unchanged.
		/// </summary>
		public string ReadQuotedString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			int index = position + 1;
			while (index < this.text.Length)
			{
				char c = this.text[index];
				if (c != '"')
				{
					if (c == '\\')
					{
						if (this.text.Length <= index + 1)
						{
							throw new ImapException(ErrorMessages.ResponseParseFailed, ImapExceptionStatus.ParsingError);
						}
						stringBuilder.Append(this.text[index + 1]);
						index++;
					}
					else
					{
						stringBuilder.Append(this.text[index]);
					}
				}
				else
				{
					this.position = index + 1;
					return stringBuilder.ToString();
				}
				index++;
			}

			// If we got here, it means there's no string terminator.
			throw new ImapException(ErrorMessages.ResponseParseFailed, ImapExceptionStatus.ParsingError);
		}

		/// <summary>
		/// char.IsNumber accepts any Unicode numeric character, not only ASCII digits; the text is
		/// handed to ImapHelpers.ParseInt with -1 as the second argument, and ReadLiteralLength
		/// rejects any negative result.
		/// </summary>
		private int ReadNumber()
		{
			int end = position;
			while (end < this.text.Length)
			{
				if (!char.IsNumber(this.text, end))
				{
					break;
				}
				end++;
			}

			int result = ImapHelpers.ParseInt(this.text.Substring(position, 
				end - position), -1);
			this.position = end;

			return result;
		}

		public bool IsAtEnd
		{
			get
			{
				return this.position >= this.text.Length;
			}
		}

		public void SkipSpaces()
		{
			while (this.position < this.text.Length && this.text[this.position] == ' ')
			{
				this.position++;
			}
		}

		/// <summary>
		/// Expects the cursor on '{'. For example, "{12}" at position 0 skips '{', reads 12,
		/// requires '}', leaves the position at 4 and returns 12.
		/// </summary>
		public int ReadLiteralLength()
		{
			this.position++;
			if (this.position >= this.text.Length)
			{
				throw new ImapException(ErrorMessages.ResponseParseFailed, ImapExceptionStatus.ParsingError);
			}
			int result = this.ReadNumber();
			if (this.position >= this.text.Length)
			{
				throw new ImapException(ErrorMessages.ResponseParseFailed, ImapExceptionStatus.ParsingError);
			}
			if (this.text[this.position] != '}')
			{
				throw new ImapException(ErrorMessages.ResponseParseFailed, ImapExceptionStatus.ParsingError);
			}
			this.position++;
			if (result < 0)
			{
				throw new ImapException(ErrorMessages.ResponseParseFailed, ImapExceptionStatus.ParsingError);
			}

			return result;
		}

		/// <summary>
		/// Reads up to a space, '(', ')' or '{', or to the end of the text; a quote does not end an
		/// atom. For example, "\Seen)" returns "\Seen" and leaves the cursor on ')'.
		/// </summary>
		public string ReadAtom()
		{
			int end = text.IndexOfAny(new char[] {
				' ',
				')',
				'{',
				'('
			}, position);
			if (end < 0)
			{
				end = text.Length;
			}
			string result = text.Substring(position, end - position);
			position = end;

			return result;
		}
	}
}
