/*
 * Guesses a private key's format and algorithm from the shape of its outer sequence. The detector
 * records how many children the sequence has and the types of the first four, without descending
 * into any of them, and TryDetect then matches that shape.
 */
namespace AlsaVia.Security
{
	internal class PrivateKeyDetector : IAsn1Component
	{
		private int count;

		private readonly Asn1Type[] types = new Asn1Type[4];

		public PrivateKeyDetector()
		{
		}

		public static bool TryDetect(byte[] data, int length, out PrivateKeyInfo.Enum9 format, out KeyAlgorithm algorithm, out string description)
		{
			PrivateKeyDetector detector = new PrivateKeyDetector();
			Asn1Encoder.smethod_1(detector, data, 0, length);
			description = null;
			algorithm = KeyAlgorithm.Unsupported;
			format = PrivateKeyInfo.Enum9.const_0;
			// A first element that is not an integer, with exactly two children, is classified by
			// the type of the second; otherwise the result is false.
			if (detector.types[0] != Asn1Type.Integer)
			{
				if (detector.count == 2)
				{
					if (detector.types[1] == Asn1Type.OctetString)
					{
						format = PrivateKeyInfo.Enum9.const_3;
						algorithm = KeyAlgorithm.Unsupported;
						return true;
					}
					if (detector.types[1] == Asn1Type.BitString)
					{
						format = PrivateKeyInfo.Enum9.const_0;
						algorithm = KeyAlgorithm.Unsupported;
						return true;
					}
				}
			}
			else if (detector.count >= 3)
			{
				if (detector.types[1] == Asn1Type.Integer)
				{
					if (detector.types[2] != Asn1Type.Integer)
					{
						return false;
					}
					description = "";
					format = PrivateKeyInfo.Enum9.const_1;
					// Six integers matches DsaPrivateKey's layout and nine or more matches
					// RsaPrivateKey's, so a nine-INTEGER sequence yields const_1 and RSA. Counts
					// of three to five, seven or eight return false with the format already set.
					if (detector.count == 6)
					{
						algorithm = KeyAlgorithm.DSA;
						return true;
					}
					if (detector.count >= 9)
					{
						algorithm = KeyAlgorithm.RSA;
						return true;
					}
				}
				else if (detector.types[2] == Asn1Type.OctetString)
				{
					format = PrivateKeyInfo.Enum9.const_2;
					algorithm = KeyAlgorithm.Unsupported;
					return true;
				}
			}
			return false;
		}

		void IAsn1Component.imethod_0(Asn1Type type, bool isConstructed, int index)
		{
			Asn1Encoder.smethod_3(Asn1Type.Sequence, type, isConstructed);
		}

		IAsn1Component IAsn1Component.imethod_1(Asn1Type type, bool isConstructed, int index)
		{
			// count ends as the last index seen plus one.
			count = index + 1;
			if (index < 4)
			{
				types[index] = type;
			}
			return null;
		}

		void IAsn1Component.imethod_2(byte[] data, int offset, int length)
		{
		}

		void IAsn1Component.imethod_3()
		{
		}

		public void Encode(Asn1Writer writer)
		{
		}
	}
}
