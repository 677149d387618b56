using System;
using System.IO;
using AlsaVia.Mime.TransferEncoding;
using MK = MimeKit;

namespace AlsaVia.Mime.Headers
{
	/// <summary>A Content-Type value: media type, subtype and parameters.</summary>
	public class ContentType
	{
		private readonly MK.ContentType value;

		/// <summary>Parses a value such as "text/plain; charset=utf-8".</summary>
		public ContentType(string value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			if (!MK.ContentType.TryParse(value, out this.value))
			{
				throw new MimeException("Unable to parse content type '" + value + "'.");
			}
		}

		private ContentType(MK.ContentType value)
		{
			this.value = value;
		}

		internal static ContentType TryParse(string raw)
		{
			MK.ContentType value;
			return MK.ContentType.TryParse(raw ?? string.Empty, out value) ? new ContentType(value) : null;
		}

		/// <summary>Writes the value as it goes after "Content-Type: ".</summary>
		public void Encode(TextWriter writer)
		{
			writer.Write(this.ToString());
		}

		public override string ToString()
		{
			string text = this.value.MimeType;
			foreach (MK.Parameter parameter in this.value.Parameters)
			{
				text += "; " + parameter.Name + "=" + MK.Utils.MimeUtils.Quote(parameter.Value);
			}
			return text;
		}
	}

	/// <summary>The encodings of Content-Transfer-Encoding; Unknown for a name not listed.</summary>
	public enum TransferEncoding
	{
		Unknown = 0,
		SevenBit = 1,
		EightBit = 2,
		Binary = 3,
		QuotedPrintable = 4,
		Base64 = 5,
		UUEncode = 6,
	}

	/// <summary>A Content-Transfer-Encoding value.</summary>
	[Serializable]
	public class ContentTransferEncoding
	{
		private static readonly string[] Names = { null, "7bit", "8bit", "binary", "quoted-printable", "base64", "x-uuencode" };

		private readonly TransferEncoding encoding;
		private readonly string name;

		public ContentTransferEncoding(TransferEncoding encoding)
		{
			this.encoding = encoding;
			this.name = this.IsKnown ? Names[(int)encoding] : encoding.ToString();
		}

		private ContentTransferEncoding(TransferEncoding encoding, string name)
		{
			this.encoding = encoding;
			this.name = name;
		}

		internal static ContentTransferEncoding Parse(string raw)
		{
			string name = (raw ?? string.Empty).Trim();
			MK.ContentEncoding parsed;
			if (!MK.Utils.MimeUtils.TryParse(name, out parsed))
			{
				return new ContentTransferEncoding(TransferEncoding.Unknown, name);
			}
			return new ContentTransferEncoding(FromMimeKit(parsed), name);
		}

		internal static TransferEncoding FromMimeKit(MK.ContentEncoding encoding)
		{
			switch (encoding)
			{
			case MK.ContentEncoding.SevenBit:
				return TransferEncoding.SevenBit;
			case MK.ContentEncoding.EightBit:
				return TransferEncoding.EightBit;
			case MK.ContentEncoding.Binary:
				return TransferEncoding.Binary;
			case MK.ContentEncoding.QuotedPrintable:
				return TransferEncoding.QuotedPrintable;
			case MK.ContentEncoding.Base64:
				return TransferEncoding.Base64;
			case MK.ContentEncoding.UUEncode:
				return TransferEncoding.UUEncode;
			default:
				return TransferEncoding.Unknown;
			}
		}

		public TransferEncoding Encoding
		{
			get { return this.encoding; }
		}

		public bool IsKnown
		{
			get { return this.encoding > TransferEncoding.Unknown && this.encoding <= TransferEncoding.UUEncode; }
		}

		public void Encode(TextWriter writer)
		{
			writer.Write(this.name);
		}

		/// <summary>
		/// A write-only stream that decodes what is written to it and passes the result to output.
		/// Closing it writes what the decoder still holds; output stays open.
		/// </summary>
		public Stream CreateDecodingStream(Stream output)
		{
			MK.ContentEncoding encoding;
			switch (this.encoding)
			{
			case TransferEncoding.QuotedPrintable:
				encoding = MK.ContentEncoding.QuotedPrintable;
				break;
			case TransferEncoding.Base64:
				encoding = MK.ContentEncoding.Base64;
				break;
			case TransferEncoding.UUEncode:
				encoding = MK.ContentEncoding.UUEncode;
				break;
			default:
				encoding = MK.ContentEncoding.Binary;
				break;
			}
			return new DecodingStream(output, MK.IO.Filters.DecoderFilter.Create(encoding));
		}

		public override string ToString()
		{
			return this.name;
		}
	}
}
