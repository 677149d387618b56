/*
 * Holds an ASN.1 ENUMERATED value as raw content bytes, decoded through Asn1Encoder after its tag
 * is checked.
 */
using System;
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	internal class EnumeratedNode : Asn1Object
	{
		internal EnumeratedNode()
		{
		}
		public EnumeratedNode(byte[] data) : this(data, true)
		{
		}
		/// <summary>
		/// With copy true, the array is cloned so that later changes by the caller don't reach the
		/// node; only that path throws on null.
		/// </summary>
		public EnumeratedNode(byte[] data, bool copy) : base(Asn1Type.Enumerated, copy ? EnumeratedNode.CopyData(data) : data)
		{
		}
		private static byte[] CopyData(byte[] data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			return (byte[])data.Clone();
		}
		public override void Start(Asn1Type type, bool constructed, int length)
		{
			Asn1Encoder.CheckType(Asn1Type.Enumerated, type, constructed);
			base.Start(type, constructed, length);
		}
		public static EnumeratedNode Decode(byte[] data)
		{
			EnumeratedNode i = new EnumeratedNode();
			Asn1Encoder.Decode(i, data, 0, data.Length);
			return i;
		}
	}
}
