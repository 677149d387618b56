/*
 * Carries the three DSA domain values p, q and g, either supplied by DsaPrivateKey or filled by
 * the ASN.1 parser, and turns them into a .NET DSAParameters with only P, Q and G set.
 */
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	internal class DsaParameters : IAsn1Component
	{
		private bool complete;

		private readonly DsaInteger p = new DsaInteger();

		private readonly DsaInteger q = new DsaInteger();

		private readonly DsaInteger g = new DsaInteger();

		internal DsaParameters()
		{
		}

		internal DsaParameters(DsaInteger p, DsaInteger q, DsaInteger g)
		{
			this.p = p;
			this.q = q;
			this.g = g;
		}

		public DSAParameters ToDsaParameters()
		{
			return new DSAParameters
			{
				P = DsaInteger.smethod_4(p.Byte_0),
				Q = DsaInteger.smethod_4(q.Byte_0),
				G = DsaInteger.smethod_4(g.Byte_0)
			};
		}

		void IAsn1Component.imethod_0(Asn1Type type, bool isConstructed, int index)
		{
			Asn1Encoder.smethod_3(Asn1Type.Sequence, type, isConstructed);
		}

		IAsn1Component IAsn1Component.imethod_1(Asn1Type type, bool isConstructed, int index)
		{
			switch (index)
			{
			default:
				return null;
			case 0:
				return p;
			case 1:
				return q;
			// Only reaching the third element marks the structure complete, so a sequence with
			// fewer than three children makes imethod_3 throw.
			case 2:
				complete = true;
				return g;
			}
		}

		void IAsn1Component.imethod_2(byte[] data, int offset, int count)
		{
		}

		void IAsn1Component.imethod_3()
		{
			if (!complete)
			{
				throw new CryptographicException("Invalid DssParms.");
			}
		}

		public void Encode(Asn1Writer writer)
		{
			writer.method_4(p, q, g);
		}
	}
}
