/*
 * Carries a salt and an iteration count and reads or writes them as an ASN.1 SEQUENCE of those two
 * elements. While decoding, imethod_1 hands out the existing salt and iteration count objects to
 * be filled. imethod_3 then rejects input in which the iteration count was never reached.
 */
using System.Security.Cryptography;


namespace AlsaVia.Security {
	internal class PbeParameters : IAsn1Component {
		private bool hasIterationCount;
		private readonly Asn1OctetString salt = new Asn1OctetString();
		private readonly DsaInteger iterationCount = new DsaInteger();

		public PbeParameters() {
		}

		public PbeParameters(byte[] salt, int iterationCount) {
			this.salt = new Asn1OctetString(salt);
			this.iterationCount = new DsaInteger(iterationCount);
		}

		public byte[] GetSalt() {
			// A copy is returned, so callers cannot change the stored salt bytes.
			return (byte[])salt.Byte_0.Clone();
		}

		public int IterationCount {
			get { return iterationCount.method_1(); }
		}

		void IAsn1Component.imethod_0(Asn1Type type, bool constructed, int tag) {
			Asn1Encoder.smethod_3(Asn1Type.Sequence, type, constructed);
		}

		IAsn1Component IAsn1Component.imethod_1(Asn1Type type, bool constructed, int tag) {
			switch (tag) {
				case 0:
					return salt;
				case 1:
					// Records that the iteration count was present, for the check in imethod_3.
					hasIterationCount = true;
					return iterationCount;
			}
			return null;
		}

		void IAsn1Component.imethod_2(byte[] data, int offset, int count) {
		}

		void IAsn1Component.imethod_3() {
			if (!hasIterationCount) {
				throw new CryptographicException("Invalid PBEParameter.");
			}
		}

		void IAsn1Component.imethod_4(Asn1Writer writer) {
			writer.method_4(new IAsn1Component[] { salt, iterationCount });
		}
	}
}
