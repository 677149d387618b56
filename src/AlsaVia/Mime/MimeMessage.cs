using System;
using System.IO;
using System.Security.Cryptography.Pkcs;
using System.Text;
using AlsaVia.Mime.Headers;
using MK = MimeKit;

namespace AlsaVia.Mime
{
	/// <summary>
	/// A MIME message: its header fields and its content, one entity or a tree of parts. MimeKit
	/// parses and writes it; the top entity holds every header of the message.
	/// </summary>
	public class MimeMessage : ICloneable
	{
		private MK.MimeEntity root;
		private MimeOptions options;

		/// <summary>An empty message: no headers, no content.</summary>
		public MimeMessage()
		{
			this.root = new MK.MimePart();
			this.root.Headers.Clear();
		}

		internal MimeMessage(MK.MimeEntity root)
		{
			this.root = root;
		}

		/// <summary>The top entity, as MimeKit holds it.</summary>
		internal MK.MimeEntity Root
		{
			get { return this.root; }
		}

		public MimeOptions Options
		{
			get { return this.options; }
			set { this.options = value; }
		}

		public MimeHeaderCollection Headers
		{
			get { return new MimeHeaderCollection(this.root.Headers); }
		}

		/// <summary>
		/// Replaces this message with the one read from the stream. Unless IgnoreUnparsableHeaders
		/// is set, a header whose value does not parse (in any part) fails with MimeException.
		/// </summary>
		public void Load(Stream input)
		{
			if (input == null)
			{
				throw new ArgumentNullException("input");
			}
			MK.MimeEntity entity;
			try
			{
				entity = MK.MimeEntity.Load(input);
			}
			catch (FormatException exception)
			{
				throw new MimeException(exception.Message, exception);
			}
			if ((this.options & MimeOptions.IgnoreUnparsableHeaders) == 0)
			{
				CheckHeaders(entity);
			}
			this.root = entity;
		}

		public void Load(string path)
		{
			using (FileStream input = File.OpenRead(path))
			{
				this.Load(input);
			}
		}

		private static void CheckHeaders(MK.HeaderList headers)
		{
			foreach (MimeHeader header in new MimeHeaderCollection(headers))
			{
				if (header.IsUnparsable)
				{
					throw new MimeException("Unable to parse header '" + header.Name + "': " + header.Raw);
				}
			}
		}

		private static void CheckHeaders(MK.MimeEntity entity)
		{
			CheckHeaders(entity.Headers);
			MK.Multipart multipart = entity as MK.Multipart;
			if (multipart != null)
			{
				foreach (MK.MimeEntity part in multipart)
				{
					CheckHeaders(part);
				}
			}
			MK.MessagePart message = entity as MK.MessagePart;
			if (message != null && message.Message != null)
			{
				CheckHeaders(message.Message.Headers);
				if (message.Message.Body != null)
				{
					CheckHeaders(message.Message.Body);
				}
			}
		}

		/// <summary>Writes the message with CRLF line ends.</summary>
		public void Save(Stream output)
		{
			if (output == null)
			{
				throw new ArgumentNullException("output");
			}
			MK.FormatOptions format = MK.FormatOptions.Default.Clone();
			format.NewLineFormat = MK.NewLineFormat.Dos;
			this.root.WriteTo(format, output);
		}

		/// <summary>The saved message in a new stream, positioned at its start.</summary>
		public Stream ToStream()
		{
			MemoryStream stream = new MemoryStream();
			this.Save(stream);
			stream.Position = 0;
			return stream;
		}

		/// <summary>A deep copy, made by saving and loading again.</summary>
		public object Clone()
		{
			MimeMessage copy = new MimeMessage();
			copy.options = this.options | MimeOptions.IgnoreUnparsableHeaders;
			copy.Load(this.ToStream());
			copy.options = this.options;
			return copy;
		}

		public MailDateTime Date
		{
			get { return this.GetValue("Date") as MailDateTime; }
			set { this.Headers.Set("Date", value == null ? null : value.ToString()); }
		}

		public MessageId MessageId
		{
			get { return this.GetValue("Message-ID") as MessageId; }
			set { this.Headers.Set("Message-ID", value == null ? null : value.ToString()); }
		}

		/// <summary>The decoded subject; null when the message has no Subject header.</summary>
		public string Subject
		{
			get { return this.GetValue("Subject") as string; }
			set { this.Headers.Set("Subject", value == null ? null : MimeHeader.Encode("Subject", value)); }
		}

		public MailAddressCollection From
		{
			get { return this.GetAddresses("From"); }
		}

		public MailAddressCollection To
		{
			get { return this.GetAddresses("To"); }
		}

		public MailAddressCollection CC
		{
			get { return this.GetAddresses("Cc"); }
		}

		public MailAddressCollection Cc
		{
			get { return this.CC; }
		}

		public MailAddressCollection Bcc
		{
			get { return this.GetAddresses("Bcc"); }
		}

		public MailAddressCollection ReplyTo
		{
			get { return this.GetAddresses("Reply-To"); }
		}

		public MailAddress Sender
		{
			get { return this.GetValue("Sender") as MailAddress; }
		}

		public MessageIdCollection InReplyTo
		{
			get { return this.GetValue("In-Reply-To") as MessageIdCollection ?? new MessageIdCollection(); }
		}

		/// <summary>From X-Priority (1-2 high, 4-5 low), else Importance, else Priority; Normal by default.</summary>
		public MimePriority Priority
		{
			get
			{
				MimeHeaderCollection headers = this.Headers;
				string value = headers.GetRaw("X-Priority");
				if (!string.IsNullOrEmpty(value))
				{
					switch (value[0])
					{
					case '1':
					case '2':
						return MimePriority.High;
					case '4':
					case '5':
						return MimePriority.Low;
					}
					return MimePriority.Normal;
				}
				value = (headers.GetRaw("Importance") ?? headers.GetRaw("Priority") ?? string.Empty).ToLowerInvariant();
				if (value == "high" || value == "urgent")
				{
					return MimePriority.High;
				}
				if (value == "low" || value == "non-urgent")
				{
					return MimePriority.Low;
				}
				return MimePriority.Normal;
			}
		}

		public MimeEntityKind Kind
		{
			get
			{
				if (this.root is MK.Multipart)
				{
					return MimeEntityKind.Multipart;
				}
				if (this.root is MK.MessagePart)
				{
					return MimeEntityKind.Message;
				}
				MK.Cryptography.ApplicationPkcs7Mime pkcs7 = this.root as MK.Cryptography.ApplicationPkcs7Mime;
				if (pkcs7 != null && pkcs7.SecureMimeType == MK.Cryptography.SecureMimeType.EnvelopedData)
				{
					return MimeEntityKind.EnvelopedData;
				}
				if (pkcs7 != null && pkcs7.SecureMimeType == MK.Cryptography.SecureMimeType.SignedData)
				{
					return MimeEntityKind.SignedData;
				}
				return MimeEntityKind.SinglePart;
			}
		}

		/// <summary>The PKCS#7 enveloped data of an EnvelopedData message.</summary>
		public EnvelopedCms EnvelopedContentInfo
		{
			get
			{
				if (this.Kind != MimeEntityKind.EnvelopedData)
				{
					throw new InvalidOperationException("The message is not enveloped data.");
				}
				EnvelopedCms cms = new EnvelopedCms();
				cms.Decode(this.GetContentBytes());
				return cms;
			}
		}

		/// <summary>The PKCS#7 signed data of a SignedData message.</summary>
		public SignedCms SignedContentInfo
		{
			get
			{
				if (this.Kind != MimeEntityKind.SignedData)
				{
					throw new InvalidOperationException("The message is not signed data.");
				}
				SignedCms cms = new SignedCms();
				cms.Decode(this.GetContentBytes());
				return cms;
			}
		}

		/// <summary>The transfer encoding of a single-part message, as System.Net.Mail names it.</summary>
		public System.Net.Mime.TransferEncoding TransferEncoding
		{
			get
			{
				MK.MimePart part = this.root as MK.MimePart;
				if (part == null)
				{
					return System.Net.Mime.TransferEncoding.Unknown;
				}
				switch (part.ContentTransferEncoding)
				{
				case MK.ContentEncoding.Base64:
					return System.Net.Mime.TransferEncoding.Base64;
				case MK.ContentEncoding.QuotedPrintable:
					return System.Net.Mime.TransferEncoding.QuotedPrintable;
				case MK.ContentEncoding.EightBit:
					return System.Net.Mime.TransferEncoding.EightBit;
				case MK.ContentEncoding.SevenBit:
				case MK.ContentEncoding.Default:
					return System.Net.Mime.TransferEncoding.SevenBit;
				default:
					return System.Net.Mime.TransferEncoding.Unknown;
				}
			}
		}

		/// <summary>The decoded content of a single-part message.</summary>
		public Stream GetContentStream()
		{
			return new MemoryStream(this.GetContentBytes(), false);
		}

		/// <summary>The content of a single-part message as text (in its charset, UTF-8 if none); null for a multipart.</summary>
		public string ContentString
		{
			get
			{
				if (!(this.root is MK.MimePart))
				{
					return null;
				}
				Encoding charset = this.root.ContentType.CharsetEncoding ?? Encoding.UTF8;
				return charset.GetString(this.GetContentBytes());
			}
		}

		/// <summary>Makes the message one text/plain part holding text; other headers stay.</summary>
		public void SetContent(string text)
		{
			MK.TextPart part = new MK.TextPart("plain");
			part.SetText("utf-8", text ?? string.Empty);
			part.ContentTransferEncoding = part.GetBestEncoding(MK.EncodingConstraint.SevenBit);
			int index = 0;
			foreach (MK.Header header in this.root.Headers)
			{
				if (!header.Field.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
				{
					part.Headers.Insert(index++, header);
				}
			}
			if (!part.Headers.Contains("MIME-Version"))
			{
				part.Headers.Insert(index, new MK.Header("MIME-Version", "1.0"));
			}
			this.root = part;
		}

		private byte[] GetContentBytes()
		{
			MK.MimePart part = this.root as MK.MimePart;
			if (part == null)
			{
				throw new InvalidOperationException("The message is not a single part.");
			}
			MemoryStream content = new MemoryStream();
			if (part.Content != null)
			{
				part.Content.DecodeTo(content);
			}
			return content.ToArray();
		}

		private object GetValue(string name)
		{
			MimeHeader header = this.Headers[name];
			return header == null ? null : header.Value;
		}

		private MailAddressCollection GetAddresses(string name)
		{
			MailAddressCollection addresses = this.GetValue(name) as MailAddressCollection ?? new MailAddressCollection();
			addresses.changed = delegate(MailAddressCollection changed) { this.Headers.Set(name, changed.Encode()); };
			return addresses;
		}
	}
}
