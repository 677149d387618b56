/*
 * Represents an ASN.1 character string. When it is decoded, Start picks a text encoding from the
 * header type, the base collects content, and Finish converts the bytes to Text. Any type not
 * listed in the switch keeps only raw Content, so Text stays null and ToString returns an empty
 * string.
 */
using System.Text;

namespace AlsaVia.Security
{
	internal class Asn1String : Asn1Object
	{
		private Encoding encoding;

		private string text;

		/// <summary>
		/// Start is not called on this path, so the encoding is never chosen and Text stays null
		/// even though Content is set.
		/// </summary>
		public Asn1String(Asn1Type type, byte[] content)
			: base(type, content)
		{
		}

		public Asn1String()
		{
		}

		public override void Start(Asn1Type type, bool constructed, int length)
		{
			Asn1Encoder.CheckType(Asn1Type.AnyString, type, constructed);
			switch (type)
			{
			case Asn1Type.BmpString:
				this.encoding = Encoding.BigEndianUnicode;
				break;
			case Asn1Type.T61String:
				this.encoding = Encoding.GetEncoding("iso-8859-1");
				break;
			case Asn1Type.PrintableString:
			case Asn1Type.IA5String:
				this.encoding = Encoding.ASCII;
				break;
			case Asn1Type.Utf8String:
				this.encoding = Encoding.UTF8;
				break;
			default:
				this.encoding = null;
				break;
			}
			base.Start(type, constructed, length);
		}

		public override void Finish()
		{
			base.Finish();
			if (this.encoding != null)
			{
				this.text = this.encoding.GetString(this.Content, 0, this.Content.Length);
			}
		}

		public string Text
		{
			get
			{
				return this.text;
			}
		}

		public override string ToString()
		{
			if (this.text != null)
			{
				return this.text;
			}
			return "";
		}

		public static Asn1String FromEncoding(byte[] encoded)
		{
			Asn1String value = new Asn1String();
			Asn1Encoder.Decode(value, encoded, 0, encoded.Length);
			return value;
		}
	}
}
