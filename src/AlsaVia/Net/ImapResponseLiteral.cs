/*
 * Turns one IMAP response line into a nested list of items. Quoted and bare atoms become strings,
 * upper-case NIL becomes null, each {n} literal marker is replaced by n bytes fetched from the
 * ImapResponse, and each parenthesised group becomes a child ImapResponseLiteral. Create parses a
 * whole line, and the private constructor calls itself for every '(' it meets. All levels share
 * one Parser cursor, so a child consumes its own closing ')' before the parent continues.
 */
using System;
using System.Text;
using System.Collections;

namespace AlsaVia.Net
{
	internal class ImapResponseLiteral
	{
		ArrayList list;
		Encoding encoding;
		public int Count
		{
			get
			{
				return list.Count;
			}
		}
		public object Value(int index)
		{
			return list[index];
		}
		/// <summary>
		/// Strings are returned as they are, and byte arrays are decoded with the encoding given at
		/// creation; a null item or a nested list yields null.
		/// </summary>
		public string StringItem(int index)
		{
			return ToString(list[index], encoding);
		}
		/// <summary>
		/// With decodeSpecial set, a non-null item is also passed through MIME header decoding.
		/// </summary>
		public string StringItem(int index, bool decodeSpecial)
		{
			string item = StringItem(index);
			if(decodeSpecial && item != null)
			{
				item = AlsaVia.Mime.MimeHeader.DecodeMimeHeader(item);
			}
			return item;
		}
		public static string ToString(object obj, Encoding encoding)
		{
			string s = obj as string;
			if(s != null)
			{
				return s;
			}
			byte[] buffer = obj as byte[];
			if(buffer != null)
			{
				return encoding.GetString(buffer, 0, buffer.Length);
			}
			return null;
		}
		public static ImapResponseLiteral Create(string str, ImapResponse imapResponse, Encoding encoding)
		{
			return new ImapResponseLiteral(new Parser(str), imapResponse, false, encoding);
		}
		/// <summary>
		/// A nested call must start on '('. A ')' is accepted only inside a nested list, so an
		/// unmatched ')' at top level, or a '(' still open at the end of the text, raises a parsing
		/// ImapException. For example, FLAGS (A B) {3} yields FLAGS, a child list holding A and B,
		/// and a three-byte array.
		/// </summary>
		private ImapResponseLiteral(Parser str, ImapResponse imapResponse, bool subResponse, Encoding encoding)
		{
			if(subResponse)
			{
				if(str.FirstCharacter != '(')
				{
					throw new ImapException(ImapMessages.CANNOT_PARSE, ImapExceptionStatus.ParsingError);
				}
				str.Advance();
			}
			str.SkipWhiteSpace();
			list = new ArrayList();
			this.encoding = encoding;
			while(!str.IsEnd)
			{
				switch(str.FirstCharacter)
				{
				case ')':
					if(!subResponse)
					{
						throw new ImapException(ImapMessages.CANNOT_PARSE, ImapExceptionStatus.ParsingError);
					}
					str.Advance();
					return;
				case '(':
				{
					ImapResponseLiteral subList = new ImapResponseLiteral(str, imapResponse, true, this.encoding);
					list.Add(subList);
					break;
				}
				case '{':
					// The literal's bytes are not in this text; they are pulled from the response
					// right here, so literals are consumed in the order they appear.
					int bytes = str.ReadLiteral();
					byte[] buffer = imapResponse.ReceiveBuffer(bytes);
					list.Add(buffer);
					break;
				case '\"':
					string qStr = str.ReadQuotedString();
					list.Add(qStr);
					break;
				default:
					string unqStr = str.ReadUnQuotedString();
					// String.Compare here is case-sensitive, so only upper-case NIL maps to null.
					if(String.Compare(unqStr, "NIL") == 0)
					{
						list.Add(null);
					}
					else
					{
						list.Add(unqStr);
					}
					break;
				}
				str.SkipWhiteSpace();
			}
			if(subResponse)
			{
				throw new ImapException(ImapMessages.CANNOT_PARSE, ImapExceptionStatus.ParsingError);
			}
		}
		sealed class Parser
		{
			readonly string str;
			int index;
			public Parser(string str)
			{
				this.str = str;
			}
			public char FirstCharacter
			{
				get
				{
					return str[index];
				}
			}
			public void Advance()
			{
				if (IsEnd)
				{
					throw new ImapException(ImapMessages.CANNOT_PARSE, ImapExceptionStatus.ParsingError);
				}
				index++;
			}
			/// <summary>
			/// Starts after the opening quote and copies characters up to the next unescaped quote,
			/// then leaves the cursor past that quote. A backslash makes the following character
			/// literal, so a\"b yields a"b. Reaching the end of the text without a closing quote
			/// throws.
			/// </summary>
			public string ReadQuotedString()
			{
				int s = index + 1;
				StringBuilder builder = new StringBuilder();
				do
				{
					if (s >= str.Length)
					{
						throw new ImapException(ImapMessages.CANNOT_PARSE, ImapExceptionStatus.ParsingError);
					}
					char c = str[s];
					if (c != '\"')
					{
						if (c == '\\' && str.Length > (s + 1))
						{
							builder.Append(str[s + 1]);
							s++;
						}
						else
						{
							builder.Append(str[s]);
						}
						s++;
					}
					else
					{
						this.index = s + 1;
						return builder.ToString();
					}
				}
				while (true);
			}
			int ReadNumber2()
			{
				int s;
				for (s = index; s < str.Length; s++)
				{
					if (!Char.IsNumber(str, s))
					{
						break;
					}
				}
				int ret = NumberUtil.ParseInt32(str.Substring(index, (s) - (index)), -1);
				index = s;
				return ret;
			}
			public bool IsEnd
			{
				get
				{
					return index >= str.Length;
				}
			}
			public void SkipWhiteSpace()
			{
				while (index < str.Length && str[index] == '\x20')
				{
					index++;
				}
			}
			public int ReadLiteral()
			{
				index++;
				if (index >= str.Length)
				{
					throw new ImapException(ImapMessages.CANNOT_PARSE, ImapExceptionStatus.ParsingError);
				}
				int bytes = ReadNumber2();
				if (index >= str.Length)
				{
					throw new ImapException(ImapMessages.CANNOT_PARSE, ImapExceptionStatus.ParsingError);
				}
				if (str[index] != '}')
				{
					throw new ImapException(ImapMessages.CANNOT_PARSE, ImapExceptionStatus.ParsingError);
				}
				index++;
				if (bytes < 0)
				{
					throw new ImapException(ImapMessages.CANNOT_PARSE, ImapExceptionStatus.ParsingError);
				}
				return bytes;
			}
			/// <summary>
			/// Reads up to the next space, parenthesis or '{', or to the end of the text; a quote
			/// character does not stop it.
			/// </summary>
			public string ReadUnQuotedString()
			{
				int s = str.IndexOfAny(new char[] {'\x20', ')', '{', '('}, index);
				if (s < 0)
				{
					s = str.Length;
				}
				string tmp = str.Substring(index, s - index);
				index = s;
				return tmp;
			}
		}
	}
}
