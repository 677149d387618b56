using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using AlsaVia.Mime.Headers;
using MK = MimeKit;

namespace AlsaVia.Mime
{
	/// <summary>
	/// One header field. Raw is the field's text as it stands in the message (unfolded, encoded
	/// words kept); Value is that text parsed by the field's name: MailDateTime, MailAddressCollection,
	/// MailAddress, MessageId, MessageIdCollection, ContentType, ContentTransferEncoding, or the decoded
	/// text for unstructured fields. A value that does not parse leaves Value as the raw text.
	/// </summary>
	public class MimeHeader
	{
		internal readonly MK.Header header;

		internal MimeHeader(MK.Header header)
		{
			this.header = header;
		}

		public MimeHeader(string name, string raw)
		{
			// Parsed, not made with a value: MimeKit's Header(name, value) parses Content-Type and
			// throws on the empty placeholder.
			MK.Header parsed;
			this.header = MK.Header.TryParse(name + ":\r\n", out parsed) ? parsed : new MK.Header(name, string.Empty);
			SetRaw(this.header, raw);
		}

		public MimeHeader(string name, object value) : this(name, Encode(name, value))
		{
		}

		public string Name
		{
			get { return this.header.Field; }
		}

		public string Raw
		{
			get
			{
				string text = Encoding.UTF8.GetString(this.header.RawValue);
				return text.Replace("\r", "").Replace("\n", "").Trim();
			}
		}

		public object Value
		{
			get
			{
				object value;
				return TryParse(out value) ? value : this.Raw;
			}
		}

		internal bool IsUnparsable
		{
			get
			{
				object value;
				return !TryParse(out value);
			}
		}

		/// <summary>Decodes the encoded words (RFC 2047) in a header text.</summary>
		public static string DecodeMimeHeader(string text)
		{
			if (text == null)
			{
				return null;
			}
			return MK.Utils.Rfc2047.DecodeText(Encoding.UTF8.GetBytes(text));
		}

		internal static void SetRaw(MK.Header header, string raw)
		{
			header.SetRawValue(Encoding.UTF8.GetBytes(" " + (raw ?? string.Empty) + "\r\n"));
		}

		/// <summary>The header text of a value: encoded words for text, the value's own form otherwise.</summary>
		internal static string Encode(string name, object value)
		{
			if (value == null)
			{
				return string.Empty;
			}
			MailAddressCollection addresses = value as MailAddressCollection;
			if (addresses != null)
			{
				return addresses.Encode();
			}
			MailAddress address = value as MailAddress;
			if (address != null)
			{
				return address.Encode();
			}
			string text = value as string;
			if (text != null)
			{
				string raw = Encoding.UTF8.GetString(new MK.Header(name, text).RawValue);
				return raw.Trim();
			}
			return value.ToString();
		}

		private bool TryParse(out object value)
		{
			string raw = this.Raw;
			value = null;
			switch (this.Name.ToLowerInvariant())
			{
			case "date":
			case "resent-date":
				DateTimeOffset date;
				if (!MK.Utils.DateUtils.TryParse(raw, out date))
				{
					return false;
				}
				value = new MailDateTime(date);
				return true;
			case "from":
			case "to":
			case "cc":
			case "bcc":
			case "reply-to":
			case "resent-from":
			case "resent-to":
			case "resent-cc":
			case "resent-bcc":
				MailAddressCollection addresses;
				if (!MailAddressCollection.TryParse(raw, out addresses))
				{
					return false;
				}
				value = addresses;
				return true;
			case "sender":
			case "resent-sender":
				MailAddressCollection sender;
				if (!MailAddressCollection.TryParse(raw, out sender) || sender.Count != 1)
				{
					return false;
				}
				value = sender[0];
				return true;
			case "message-id":
			case "resent-message-id":
			case "content-id":
				MessageId id = MessageId.TryParse(raw);
				value = id;
				return id != null;
			case "in-reply-to":
			case "references":
				value = MessageIdCollection.Parse(raw);
				return true;
			case "content-type":
				ContentType contentType = ContentType.TryParse(raw);
				value = contentType;
				return contentType != null;
			case "content-transfer-encoding":
				value = ContentTransferEncoding.Parse(raw);
				return true;
			default:
				value = DecodeMimeHeader(raw);
				return true;
			}
		}

		public override string ToString()
		{
			return this.Name + ": " + this.Raw;
		}
	}

	/// <summary>The header fields of a message, in order; names compare without regard to case.</summary>
	public class MimeHeaderCollection : IEnumerable<MimeHeader>
	{
		internal readonly MK.HeaderList list;

		internal MimeHeaderCollection(MK.HeaderList list)
		{
			this.list = list;
		}

		public int Count
		{
			get { return this.list.Count; }
		}

		/// <summary>The first header with that name, or null.</summary>
		public MimeHeader this[string name]
		{
			get
			{
				MK.Header header = this.Find(name);
				return header == null ? null : new MimeHeader(header);
			}
		}

		public void Add(string name, string raw)
		{
			this.Add(new MimeHeader(name, raw));
		}

		public void Add(MimeHeader header)
		{
			if (header == null)
			{
				throw new ArgumentNullException("header");
			}
			this.list.Add(header.header);
		}

		/// <summary>The raw text of the first header with that name, or null.</summary>
		public string GetRaw(string name)
		{
			MimeHeader header = this[name];
			return header == null ? null : header.Raw;
		}

		/// <summary>Replaces the first header with that name (adds it when missing); null removes them all.</summary>
		internal void Set(string name, string raw)
		{
			MK.Header header = this.Find(name);
			if (raw == null)
			{
				while (header != null)
				{
					this.list.Remove(header);
					header = this.Find(name);
				}
				return;
			}
			if (header == null)
			{
				this.Add(name, raw);
				return;
			}
			MimeHeader.SetRaw(header, raw);
		}

		private MK.Header Find(string name)
		{
			foreach (MK.Header header in this.list)
			{
				if (string.Equals(header.Field, name, StringComparison.OrdinalIgnoreCase))
				{
					return header;
				}
			}
			return null;
		}

		public IEnumerator<MimeHeader> GetEnumerator()
		{
			foreach (MK.Header header in this.list)
			{
				yield return new MimeHeader(header);
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}
}
