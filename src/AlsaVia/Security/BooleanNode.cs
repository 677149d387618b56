/*
 * Wraps an ASN.1 BOOLEAN: the value constructor stores a single content byte, FF or 00, and
 * decoding checks the tag before filling the content.
 */
using System;
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	internal class BooleanNode : Asn1Object
	{
		public BooleanNode()
		{
		}
		public BooleanNode(bool value) : base(Asn1Type.Boolean, BooleanNode.ToBytes(value))
		{
		}
		private static byte[] ToBytes(bool value)
		{
			byte[] i = new byte[1];
			i[0] = (value ? byte.MaxValue : (byte)0);
			return i;
		}
		public override void Start(Asn1Type type, bool constructed, int length)
		{
			Asn1Encoder.CheckType(Asn1Type.Boolean, type, constructed);
			base.Start(type, constructed, length);
		}
		public bool IsTrue()
		{
			byte[] i = this.Content;
			// Only a lone FF byte reads as true, so decoded content 01 yields false.
			return i != null && i.Length == 1 && i[0] == 255;
		}
		public static BooleanNode Decode(byte[] data)
		{
			BooleanNode i = new BooleanNode();
			Asn1Encoder.Decode(i, data, 0, data.Length);
			return i;
		}
	}
}
