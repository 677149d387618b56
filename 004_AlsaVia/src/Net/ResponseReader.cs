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

		public string ReadQuotedString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			int num = position + 1;
			while (num < this.text.Length)
			{
				char c = this.text[num];
				if (c != '"')
				{
					if (c == '\\')
					{
						if (this.text.Length <= num + 1)
						{
							throw new ImapException(ErrorMessages.ResponseParseFailed, ImapExceptionStatus.ParsingError);
						}
						stringBuilder.Append(this.text[num + 1]);
						num++;
					}
					else
					{
						stringBuilder.Append(this.text[num]);
					}
				}
				else
				{
					this.position = num + 1;
					return stringBuilder.ToString();
				}
				num++;
			}

			// If we got here, it means there's no string terminator.
			throw new ImapException(ErrorMessages.ResponseParseFailed, ImapExceptionStatus.ParsingError);
		}

		private int ReadNumber()
		{
			int num = position;
			while (num < this.text.Length)
			{
				if (!char.IsNumber(this.text, num))
				{
					break;
				}
				num++;
			}

			int result = ImapHelpers.ParseInt(this.text.Substring(position, 
				num - position), -1);
			this.position = num;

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

		public string ReadAtom()
		{
			int num = text.IndexOfAny(new char[] {
				' ',
				')',
				'{',
				'('
			}, position);
			if (num < 0)
			{
				num = text.Length;
			}
			string result = text.Substring(position, num - position);
			position = num;

			return result;
		}
	}
}
