using System;
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	/// <summary>Decodes BER/DER into IAsn1Component nodes.</summary>
	internal static class Asn1Encoder
	{
		public static void CheckType(Asn1Type expected, Asn1Type type, bool constructed)
		{
			bool match;
			switch (expected)
			{
				case Asn1Type.AnyString:
					match = type == Asn1Type.Utf8String || type == Asn1Type.PrintableString || type == Asn1Type.T61String
						|| type == Asn1Type.IA5String || type == Asn1Type.BmpString;
					break;
				case Asn1Type.Tagged:
					// A CHOICE or a tag's content: the node itself checks what it finds.
					match = true;
					break;
				case Asn1Type.Sequence:
				case Asn1Type.Set:
					match = type == expected && constructed;
					break;
				case Asn1Type.Boolean:
				case Asn1Type.Integer:
				case Asn1Type.Null:
				case Asn1Type.Oid:
				case Asn1Type.Enumerated:
					match = type == expected && !constructed;
					break;
				default:
					match = type == expected;
					break;
			}
			if (!match)
			{
				throw new CryptographicException("Unexpected ASN.1 type " + type + " where " + expected + " was expected.");
			}
		}

		public static void Decode(IAsn1Component component, byte[] data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			Decode(component, data, 0, data.Length);
		}

		public static void Decode(IAsn1Component component, byte[] data, int offset, int count)
		{
			if (component == null)
			{
				throw new ArgumentNullException("component");
			}
			int end = offset + count;
			if (Parse(component, data, offset, end, 0) != end)
			{
				throw new CryptographicException("Unexpected data after the end of the ASN.1 encoding.");
			}
		}

		private struct Header
		{
			public int Class;
			public int Number;
			public bool Constructed;
			// -1 for the indefinite form.
			public int Length;

			public Asn1Type Type
			{
				get { return Class == 0 ? (Asn1Type)Number : Asn1Type.Tagged; }
			}
		}

		private static Header ReadHeader(byte[] data, ref int pos, int end)
		{
			if (pos >= end)
			{
				throw new CryptographicException("Unexpected end of ASN.1 data.");
			}
			Header h = new Header();
			byte b = data[pos++];
			h.Class = b >> 6;
			h.Constructed = (b & 0x20) != 0;
			h.Number = b & 0x1F;
			if (h.Number == 0x1F)
			{
				h.Number = 0;
				do
				{
					if (pos >= end || h.Number > 0xFFFFFF)
					{
						throw new CryptographicException("Invalid ASN.1 tag.");
					}
					b = data[pos++];
					h.Number = (h.Number << 7) | (b & 0x7F);
				}
				while ((b & 0x80) != 0);
			}
			if (pos >= end)
			{
				throw new CryptographicException("Unexpected end of ASN.1 data.");
			}
			b = data[pos++];
			if (b < 0x80)
			{
				h.Length = b;
			}
			else if (b == 0x80)
			{
				if (!h.Constructed)
				{
					throw new CryptographicException("Indefinite length on a primitive ASN.1 node.");
				}
				h.Length = -1;
			}
			else
			{
				int n = b & 0x7F;
				if (n > 4 || pos + n > end)
				{
					throw new CryptographicException("Invalid ASN.1 length.");
				}
				long length = 0;
				for (int i = 0; i < n; i++)
				{
					length = (length << 8) | data[pos++];
				}
				h.Length = (int)length;
			}
			if (h.Length > end - pos || (h.Length < 0 && h.Length != -1))
			{
				throw new CryptographicException("ASN.1 length exceeds the data.");
			}
			return h;
		}

		// Decodes the node at pos into component (null skips it) and returns the position after it.
		// key is the node's number in its parent, as StartConstructed was given it.
		private static int Parse(IAsn1Component component, byte[] data, int pos, int end, int key)
		{
			int start = pos;
			Header h = ReadHeader(data, ref pos, end);
			if (component is Asn1Container)
			{
				// A container keeps the node's whole encoding.
				int stop = Parse(null, data, start, end, key);
				component.Start(h.Type, h.Constructed, key);
				component.WriteContent(data, start, stop - start);
				component.Finish();
				return stop;
			}
			if (component != null)
			{
				component.Start(h.Type, h.Constructed, key);
			}
			if (!h.Constructed)
			{
				if (component != null)
				{
					component.WriteContent(data, pos, h.Length);
				}
				pos += h.Length;
			}
			else
			{
				int limit = h.Length < 0 ? end : pos + h.Length;
				int index = 0;
				while (true)
				{
					if (h.Length < 0)
					{
						if (pos + 2 <= end && data[pos] == 0 && data[pos + 1] == 0)
						{
							pos += 2;
							break;
						}
					}
					else if (pos >= limit)
					{
						break;
					}
					int childPos = pos;
					Header child = ReadHeader(data, ref childPos, limit);
					IAsn1Component node = null;
					int childKey = child.Class == 0 ? index++ : 65536 + child.Number;
					if (component != null)
					{
						node = component.StartConstructed(child.Type, child.Constructed, childKey);
					}
					pos = Parse(node, data, pos, limit, childKey);
				}
			}
			if (component != null)
			{
				component.Finish();
			}
			return pos;
		}
	}
}
