/*
 * Pairs a key derivation algorithm identifier with a key encryption algorithm identifier and reads
 * or writes them as an ASN.1 SEQUENCE of two algorithm identifiers. While decoding, each
 * identifier starts out null. It is created only when imethod_1 is asked for tag 0 or 1, and
 * imethod_3 afterwards throws if either one is still missing.
 */
using System.Security.Cryptography;


namespace AlsaVia.Security {
	internal class Pbes2Parameters : IAsn1Component {
		private AlgorithmId keyDerivationAlgorithm;
		private AlgorithmId keyEncryptionAlgorithm;

		public Pbes2Parameters() {
		}

		public Pbes2Parameters(AlgorithmId keyDerivationAlgorithm, AlgorithmId keyEncryptionAlgorithm) {
			this.keyDerivationAlgorithm = keyDerivationAlgorithm;
			this.keyEncryptionAlgorithm = keyEncryptionAlgorithm;
		}

		public AlgorithmId KeyDerivationAlgorithm {
			get { return keyDerivationAlgorithm; }
		}

		public AlgorithmId KeyEncryptionAlgorithm {
			get { return keyEncryptionAlgorithm; }
		}

		void IAsn1Component.imethod_0(Asn1Type type, bool constructed, int tag) {
			Asn1Encoder.smethod_3(Asn1Type.Sequence, type, constructed);
		}

		IAsn1Component IAsn1Component.imethod_1(Asn1Type type, bool constructed, int tag) {
			switch (tag) {
				case 0:
					// A new instance is created on each call, so a repeated tag replaces whatever
					// was decoded before.
					keyDerivationAlgorithm = new AlgorithmId();
					return keyDerivationAlgorithm;
				case 1:
					keyEncryptionAlgorithm = new AlgorithmId();
					return keyEncryptionAlgorithm;
			}
			return null;
		}

		void IAsn1Component.imethod_2(byte[] data, int offset, int count) {
		}

		/// <summary>
		/// Runs once decoding ends; a null identifier means its element never appeared in the
		/// input.
		/// </summary>
		void IAsn1Component.imethod_3() {
			if (keyDerivationAlgorithm == null) {
				throw new CryptographicException("Key derivation algorithm not found in PBES2Parameters.");
			}
			if (keyEncryptionAlgorithm == null) {
				throw new CryptographicException("Key encryption algorithm not found in PBES2Parameters.");
			}
		}

		/// <summary>
		/// Writes the derivation identifier first and the encryption identifier second, the same
		/// order imethod_1 expects when reading.
		/// </summary>
		void IAsn1Component.imethod_4(Asn1Writer writer) {
			writer.method_4(new IAsn1Component[] { keyDerivationAlgorithm, keyEncryptionAlgorithm });
		}
	}
}
