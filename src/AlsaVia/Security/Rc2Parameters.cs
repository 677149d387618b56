/*
 * Holds RC2 cipher parameters as a SEQUENCE of a version integer and an IV octet string, used both
 * for decoding and encoding. The stored version is not the key length itself but the standard RC2
 * version code for it. The constructor and EffectiveKeyLength translate between the two.
 */
namespace AlsaVia.Security {
    using System.Security.Cryptography;

    internal class Rc2Parameters : IAsn1Component {
        private readonly DsaInteger version;
        private readonly Asn1OctetString iv;

        public Rc2Parameters() {
            this.version = new DsaInteger();
            this.iv = new Asn1OctetString();
        }

        /// <summary>
        /// Maps effective key bits to the version code: 40 becomes 160, 64 becomes 120 and 128
        /// becomes 58. Any other length throws.
        /// </summary>
        public Rc2Parameters(int keyLength, byte[] iv) {
            switch (keyLength) {
            case 40:
                keyLength = 160;
                break;

            case 0x40:
                keyLength = 120;
                break;

            case 0x80:
                keyLength = 0x3a;
                break;

            default:
                throw new CryptographicException("Invalid RC2 key length encountered.");
            }
            this.version = new DsaInteger(keyLength);
            this.iv = new Asn1OctetString(iv, true);
        }

        void IAsn1Component.Open(Asn1Type type, bool isConstructed, int index) {
            Asn1Encoder.CheckType(Asn1Type.Sequence, type, isConstructed);
        }

        /// <summary>
        /// Decoding fills the existing version and IV objects in order. Any extra element gets
        /// null.
        /// </summary>
        IAsn1Component IAsn1Component.GetChild(Asn1Type type, bool isConstructed, int index) {
            switch (index) {
            case 0:
                return this.version;

            case 1:
                return this.iv;
            }
            return null;
        }

        void IAsn1Component.AppendContent(byte[] buffer, int offset, int count) {
        }

        void IAsn1Component.Finish() {
        }

        void IAsn1Component.Encode(Asn1Writer writer) {
            writer.BeginSequence();
            writer.WriteItems(new IAsn1Component[] { this.version, this.iv });
            writer.EndSequence();
        }

        /// <summary>
        /// Reverses the constructor's mapping; for example, a decoded version of 120 yields 64
        /// bits. An unknown code throws rather than guessing.
        /// </summary>
        public int EffectiveKeyLength {
            get {
                switch (this.version.ToInt32()) {
                case 160:
                    return 40;

                case 0x78:
                    return 0x40;

                case 0x3a:
                    return 0x80;
                }
                throw new CryptographicException("Invalid RC2 key length encountered.");
            }
        }

        public byte[] Iv {
            get {
                return this.iv.Value;
            }
        }
    }
}
