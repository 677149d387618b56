/*
 * Holds a digest algorithm identifier and the digest bytes. It is either built directly from an
 * OID and a hash, or filled by Asn1Encoder through the IAsn1Component callbacks; imethod_3 then
 * checks it and Encode writes it back.
 */
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	internal class DigestInfo : IAsn1Component
	{
		private AlgorithmId algorithmId;

		private Asn1OctetString digestValue;

		public DigestInfo()
		{
		}

		public DigestInfo(ObjectIdentifier algorithm, byte[] digest)
		{
			// The algorithm parameters come from an Asn1Null, so the identifier carries a null
			// parameter field.
			algorithmId = new AlgorithmId(algorithm, new Asn1Null().method_0());
			digestValue = new Asn1OctetString(digest, false);
		}

		public ObjectIdentifier Algorithm
		{
			get
			{
				return algorithmId.Oid;
			}
		}

		public byte[] Digest
		{
			get
			{
				return digestValue.Byte_0;
			}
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
			// Each parse creates fresh children, replacing anything the constructor set; indices
			// past 1 get no component.
			case 0:
				algorithmId = new AlgorithmId();
				return algorithmId;
			case 1:
				digestValue = new Asn1OctetString();
				return digestValue;
			}
		}

		void IAsn1Component.imethod_2(byte[] data, int offset, int count)
		{
		}

		void IAsn1Component.imethod_3()
		{
			if (algorithmId == null)
			{
				throw new CryptographicException("Digest algorithm not found in DigestInfo.");
			}
			if (digestValue == null)
			{
				throw new CryptographicException("Digest not found in DigestInfo.");
			}
		}

		public void Encode(Asn1Writer writer)
		{
			writer.method_4(algorithmId, digestValue);
		}
	}
}
