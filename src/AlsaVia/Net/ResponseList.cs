/*
 * Parses an IMAP parenthesized list from one response line into an ArrayList whose items are
 * strings for atoms and quoted strings, byte arrays for literals taken from the ImapResponse, null
 * for NIL, and nested ResponseList objects for sublists. Parse builds the top level over the whole
 * text, and the private constructor calls itself for each '(' using the same ResponseReader, so
 * the position moves past each sublist. The getters turn items into text with the encoding given
 * at parse time.
 */
using System.Collections;
using System.Text;

using AlsaVia.Mime;

namespace AlsaVia.Net
{
	internal class ResponseList
	{
		private readonly ArrayList items;
		private readonly Encoding encoding;

		/// <summary>
		/// At the top level, input ends at the end of the text and a ')' is an error, while a
		/// nested list must start at '(' and end at ')'. For example, "FLAGS (\Seen) NIL" gives
		/// "FLAGS", a sublist holding "\Seen", and null.
		/// </summary>
		private ResponseList(ResponseReader reader, ImapResponse response, bool nested, Encoding encoding)
		{
			if (nested)
			{
				if (reader.CurrentChar != '(')
				{
					throw new ImapException(ErrorMessages.ResponseParseFailed, ImapExceptionStatus.ParsingError);
				}
				reader.Skip();
			}

			reader.SkipSpaces();
			items = new ArrayList();
			this.encoding = encoding;
			while (!reader.IsAtEnd)
			{
				switch (reader.CurrentChar)
				{
				case ')':
					if (!nested)
						throw new ImapException(ErrorMessages.ResponseParseFailed, ImapExceptionStatus.ParsingError);

					reader.Skip();
					return;

				case '{':
					{
						// The reader consumes "{n}" and the response then supplies n raw bytes,
						// which are stored undecoded.
						int length = reader.ReadLiteralLength();
						byte[] value = response.GetLiteral(length);
						items.Add(value);
						break;
					}

				case '(':
					{
						ResponseList sublist = new ResponseList(reader, response, true, this.encoding);
						items.Add(sublist);
						break;
					}

				case '"':
					{
						string value = reader.ReadQuotedString();
						items.Add(value);
						break;
					}

				default:
					{
						string text = reader.ReadAtom();
						// The comparison is case-sensitive, so "nil" stays an ordinary atom
						// string.
						if (string.Compare(text, "NIL") == 0)
						{
							items.Add(null);
						}
						else
						{
							items.Add(text);
						}
						break;
					}
				}

				reader.SkipSpaces();
			}

			if (nested)
				throw new ImapException(ErrorMessages.ResponseParseFailed, ImapExceptionStatus.ParsingError);
		}

		public int Count
		{
			get
			{
				return items.Count;
			}
		}

		/// <summary>
		/// Returns a string, a byte array, a nested ResponseList or null.
		/// </summary>
		public object GetRaw(int index)
		{
			return items[index];
		}

		public string GetText(int index)
		{
			return ToText(items[index], encoding);
		}

		public string GetDecodedText(int index, bool decode)
		{
			string text = GetText(index);
			if (decode && text != null)
			{
				text = MimeHeader.DecodeMimeHeader(text);
			}

			return text;
		}

		/// <summary>
		/// Returns null for null and for ResponseList items, since only strings and byte arrays are
		/// converted.
		/// </summary>
		public static string ToText(object value, Encoding encoding)
		{
			string text = value as string;
			if (text != null)
				return text;

			byte[] array = value as byte[];
			if (array != null)
			{
				return encoding.GetString(array, 0, array.Length);
			}

			return null;
		}

		public static ResponseList Parse(string text, ImapResponse response, Encoding encoding)
		{
			return new ResponseList(new ResponseReader(text), response, false, encoding);
		}
	}
}
