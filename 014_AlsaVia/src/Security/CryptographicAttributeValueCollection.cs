namespace AlsaVia.Security {
    using System;

    /// <summary>
    /// Set of attribute values, each kept as an undecoded encoded block.
    /// </summary>
    public class CryptographicAttributeValueCollection : CryptographicCollection, IAsn1Component {
        internal CryptographicAttributeValueCollection() : base(Asn1Type.Set) {
        }

        /// <summary>
        /// Each decoded child is stored as raw encoded bytes in order.
        /// </summary>
        IAsn1Component IAsn1Component.GetChild(Asn1Type type, bool isConstructed, int index) {
            IAsn1Component i = new EncodedBlock();
            this.AddItem(i);
            return i;
        }

        public byte[] this[int index] {
            get {
                return ((EncodedBlock) base[index]).Data;
            }
        }

        public void CopyTo(byte[][] array, int index) {
            base.CopyTo(array, index);
        }
    }
}
