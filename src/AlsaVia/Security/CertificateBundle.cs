/*
 * Holds a collection of certificates and a collection of revocation lists and exposes them through
 * the ASN.1 component interface as a SEQUENCE. While decoding, tag 0x10000 or 0x10001 returns a
 * tagged SET wrapper around the matching collection, so nested elements fill the collections in
 * place. While encoding, each non-empty collection is written under context tag 0 or 1.
 */
using System.Collections;

namespace AlsaVia.Security {
	internal class CertificateBundle : IAsn1Component {
		private SysCertificateCollection certificates = new SysCertificateCollection();
		private SysCertificateRevocationListCollection revocationLists = new SysCertificateRevocationListCollection();

		public CertificateBundle() {
		}

		public SysCertificateCollection Certificates {
			get { return certificates; }
		}

		public SysCertificateRevocationListCollection RevocationLists {
			get { return revocationLists; }
		}

		/// <summary>
		/// Any certificate makes the bundle non-empty; otherwise a null or empty revocation list
		/// collection counts as empty.
		/// </summary>
		public bool IsEmpty {
			get {
				if (certificates.Count > 0) {
					return false;
				}
				return revocationLists == null || revocationLists.Count == 0;
			}
		}

		void IAsn1Component.imethod_0(Asn1Type type, bool constructed, int tag) {
			Asn1Encoder.smethod_3(Asn1Type.Sequence, type, constructed);
		}

		IAsn1Component IAsn1Component.imethod_1(Asn1Type type, bool constructed, int tag) {
			switch (tag) {
				case 0x10000:
					return new TaggedElement(certificates, 0, Asn1Type.Set);
				case 0x10001:
					return new TaggedElement(revocationLists, 1, Asn1Type.Set);
			}
			return null;
		}

		void IAsn1Component.imethod_2(byte[] data, int offset, int count) {
		}

		void IAsn1Component.imethod_3() {
		}

		/// <summary>
		/// Empty collections are left out, so a bundle with neither certificates nor revocation
		/// lists is written as an empty SEQUENCE.
		/// </summary>
		void IAsn1Component.imethod_4(Asn1Writer writer) {
			var list = new ArrayList();
			if (certificates != null && certificates.Count > 0) {
				list.Add(new TaggedElement(certificates, 0, Asn1Type.Set));
			}
			if (revocationLists != null && revocationLists.Count > 0) {
				list.Add(new TaggedElement(revocationLists, 1, Asn1Type.Set));
			}

			writer.method_5(Asn1Type.Sequence, list);
		}
	}
}
