/*
 * Represents an ASN.1 OCTET STRING. Its content is copied from the caller's array, or used as
 * given when copy is false. FromEncoding fills an empty instance through the Start, WriteContent
 * and Finish sequence inherited from Asn1Object.
 */
using System;

namespace AlsaVia.Security
{
	internal class Asn1OctetString : Asn1Object
	{
		internal Asn1OctetString()
		{
		}

		public Asn1OctetString(byte[] data)
			: this(data, true)
		{
		}

		public Asn1OctetString(byte[] data, int offset, int count)
			: this(CopyRange(data, offset, count), true)
		{
		}

		public Asn1OctetString(byte[] data, bool copy)
			: base(Asn1Type.OctetString, copy ? CopyRange(data, 0, data.Length) : data)
		{
		}

		/// <summary>Returns a copy of a subset of the input byte array.</summary>
		private static byte[] CopyRange(byte[] data, int offset, int count)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			// A negative count makes the allocation throw, and an offset or count outside data
			// makes Array.Copy throw.
			byte[] array = new byte[count];
			Array.Copy(data, offset, array, 0, count);
			return array;
		}

		public override void Start(Asn1Type type, bool constructed, int length)
		{
			// Hands the header to CheckType with OctetString as the expected type before the base
			// opens its buffer.
			Asn1Encoder.CheckType(Asn1Type.OctetString, type, constructed);
			base.Start(type, constructed, length);
		}

		public static Asn1OctetString FromEncoding(byte[] encoded)
		{
			Asn1OctetString value = new Asn1OctetString();
			Asn1Encoder.Decode(value, encoded, 0, encoded.Length);
			return value;
		}
	}
}
