/*
 * Represents the ASN.1 NULL value: an Asn1Object of type Null with empty content, checked as Null
 * when decoded.
 */
namespace AlsaVia.Security
{
	internal class Asn1Null : Asn1Object
	{
		public Asn1Null()
			: base(Asn1Type.Null, new byte[0])
		{
		}

		public override void Start(Asn1Type type, bool constructed, int length)
		{
			Asn1Encoder.CheckType(Asn1Type.Null, type, constructed);
			base.Start(type, constructed, length);
		}

		public override string ToString()
		{
			return "NULL";
		}
	}
}
