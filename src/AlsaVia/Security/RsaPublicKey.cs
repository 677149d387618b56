/*
 * Represents an RSA public key as the two-integer sequence modulus then exponent. It is created
 * from RSAParameters or filled by the ASN.1 parser, and converts back to RSAParameters with only
 * Modulus and Exponent set.
 */
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	internal class RsaPublicKey : IAsn1Component
	{
		private bool complete;

		private readonly DsaInteger modulus = new DsaInteger();

		private readonly DsaInteger exponent = new DsaInteger();

		public RsaPublicKey()
		{
		}

		public RsaPublicKey(RSAParameters parameters)
		{
			modulus = new DsaInteger(parameters.Modulus, false);
			exponent = new DsaInteger(parameters.Exponent, false);
		}

		public RSAParameters ToRsaParameters()
		{
			return new RSAParameters
			{
				Modulus = DsaInteger.smethod_4(modulus.Byte_0),
				Exponent = DsaInteger.smethod_4(exponent.Byte_0)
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
				return modulus;
			// complete is set when the second element arrives, so a one-element sequence makes
			// imethod_3 throw; any later element gets no component.
			case 1:
				complete = true;
				return exponent;
			}
		}

		void IAsn1Component.imethod_2(byte[] data, int offset, int count)
		{
		}

		void IAsn1Component.imethod_3()
		{
			if (!complete)
			{
				throw new CryptographicException("Invalid RsaPublicKey.");
			}
		}

		public void Encode(Asn1Writer writer)
		{
			writer.method_4(modulus, exponent);
		}
	}
}
