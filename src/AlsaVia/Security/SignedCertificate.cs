/*
 * Represents a certificate as the three-part SEQUENCE of to-be-signed data, signature algorithm
 * and signature bits. The building constructor encodes the to-be-signed part, signs those exact
 * bytes and keeps them as a raw block. The parsing constructor lets the decoder capture that block
 * raw, and Finish then decodes it into a TbsCertificate. Because the raw block is kept,
 * ComputeTbsHash hashes the bytes as first encoded rather than a re-encoding. Finish also requires
 * the outer signature algorithm to encode identically to the one inside the to-be-signed data.
 */
namespace AlsaVia.Security {
    using System;
    using System.IO;
    using System.Security.Cryptography;

    internal class SignedCertificate : IAsn1Component {
        private EncodedBlock tbsBlock;
        private AlgorithmId signatureAlgorithm;
        private BitStringNode signature;
        private TbsCertificate tbsCertificate;

        /// <summary>
        /// The signer's identifier is also placed inside the to-be-signed data, so the inner and
        /// outer algorithms match as Finish requires.
        /// </summary>
        internal SignedCertificate(CertificateSigner signer, DistinguishedName issuer, byte[] serialNumber, DistinguishedName subject, PublicKeyInfo publicKeyInfo, SysCertificateExtCollection extensions, DateTime notBefore, DateTime notAfter) {
            this.signatureAlgorithm = signer.AlgorithmIdentifier;
            this.tbsCertificate = new TbsCertificate(issuer, serialNumber, subject, publicKeyInfo, this.signatureAlgorithm, new Validity(notBefore, notAfter));
            foreach (SysCertificateExt ext in extensions) {
                this.tbsCertificate.Extensions.Add(ext);
            }
            // The signature covers exactly these bytes, and the same buffer becomes tbsBlock, so
            // encoding and later hashing see identical data.
            byte[] buffer = this.EncodeTbsCertificate();
            byte[] signatureValue = signer.SignData(buffer);
            // The raw signature is converted according to the key algorithm before it is wrapped
            // as a bit string.
            signatureValue = CryptoHelper.EncodeSignature(signatureValue, this.signatureAlgorithm.GetKeyAlgorithm());
            this.tbsBlock = new EncodedBlock(buffer);
            this.signature = new BitStringNode(signatureValue, 0);
        }

        public SignedCertificate(byte[] data) {
            Asn1Encoder.Decode(this, data);
        }

        /// <summary>
        /// Wraps the TbsCertificate's content in a SEQUENCE header through the writer, flushing it
        /// before the stream's bytes are read.
        /// </summary>
        internal byte[] EncodeTbsCertificate() {
            MemoryStream memoryStream = new MemoryStream();
            Asn1Writer writer = new Asn1Writer(memoryStream);
            writer.BeginSequence();
            writer.Write(this.tbsCertificate);
            writer.EndSequence();
            writer.Flush();
            return memoryStream.ToArray();
        }

        public byte[] GetPublicKeyBytes() {
            return this.tbsCertificate.PublicKeyInfo.GetPublicKey();
        }

        /// <summary>
        /// Hashes the stored raw block, not a fresh encoding, using the hash algorithm named by the
        /// signature algorithm. An unknown algorithm raises SysCertificateException quoting its
        /// OID.
        /// </summary>
        public byte[] ComputeTbsHash() {
            HashingAlgorithm hashAlgorithm = this.signatureAlgorithm.CreateHashAlgorithm();
            if (hashAlgorithm == null) {
                throw new SysCertificateException(string.Format("Unsupported hash algorithm ({0}).", this.signatureAlgorithm.Oid.Value));
            }
            return hashAlgorithm.ComputeHash(this.tbsBlock.Data);
        }

        public AlgorithmId SignatureAlgorithm {
            get {
                return this.signatureAlgorithm;
            }
        }

        public AlgorithmId PublicKeyAlgorithm {
            get {
                return this.tbsCertificate.PublicKeyInfo.KeyAlgorithm;
            }
        }

        public DateTime NotBefore {
            get {
                return this.tbsCertificate.Validity.NotBefore;
            }
        }

        public DateTime NotAfter {
            get {
                return this.tbsCertificate.Validity.NotAfter;
            }
        }

        public SysCertificateExtCollection Extensions {
            get {
                return this.tbsCertificate.Extensions;
            }
        }

        public byte[] TbsBytes {
            get {
                return this.tbsCertificate.SerialNumber;
            }
        }

        public byte[] SignatureBytes {
            get {
                return this.signature.Contents;
            }
        }

        public DistinguishedName Issuer {
            get {
                return this.tbsCertificate.Issuer;
            }
        }

        public DistinguishedName Subject {
            get {
                return this.tbsCertificate.Subject;
            }
        }

        void IAsn1Component.Open(Asn1Type type, bool isConstructed, int index) {
            Asn1Encoder.CheckType(Asn1Type.Sequence, type, isConstructed);
        }

        /// <summary>
        /// Each outer element gets a fresh object. The first is kept as undecoded bytes so its
        /// exact encoding survives for hashing.
        /// </summary>
        IAsn1Component IAsn1Component.GetChild(Asn1Type type, bool isConstructed, int index) {
            switch (index) {
            case 0:
                this.tbsBlock = new EncodedBlock();
                return this.tbsBlock;

            case 1:
                this.signatureAlgorithm = new AlgorithmId();
                return this.signatureAlgorithm;

            case 2:
                this.signature = new BitStringNode();
                return this.signature;
            }
            return null;
        }

        void IAsn1Component.AppendContent(byte[] buffer, int offset, int count) {
        }

        /// <summary>
        /// Runs after all children are read. It checks that all three parts exist, decodes the
        /// to-be-signed block, then re-encodes both algorithm identifiers and compares them byte
        /// for byte.
        /// </summary>
        void IAsn1Component.Finish() {
            if (this.tbsBlock == null) {
                throw new CryptographicException("TBSCertificate not found in certificate.");
            }
            if (this.signatureAlgorithm == null) {
                throw new CryptographicException("Signature algorithm not found in certificate.");
            }
            if (this.signature == null) {
                throw new CryptographicException("Signature not found in certificate.");
            }
            this.tbsCertificate = new TbsCertificate();
            Asn1Encoder.Decode(this.tbsCertificate, this.tbsBlock.Data);
            byte[] objA = Asn1Writer.ToBytes(this.signatureAlgorithm);
            byte[] objB = Asn1Writer.ToBytes(this.tbsCertificate.SignatureAlgorithm);
            if (!DsaInteger.BytesEqual(objA, objB)) {
                throw new CryptographicException("Signature algorithms do not match.");
            }
        }

        /// <summary>
        /// The write order matches GetChild's indices 0, 1 and 2.
        /// </summary>
        void IAsn1Component.Encode(Asn1Writer writer) {
            writer.WriteItems(new IAsn1Component[] { this.tbsBlock, this.signatureAlgorithm, this.signature });
        }
    }
}
