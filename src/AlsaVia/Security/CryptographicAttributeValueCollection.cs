/*
 * Keeps an attribute's values as a SET of generic ASN.1 containers. The decoder gets a new
 * container for each element, and the indexer exposes each container only as its content bytes.
 */
namespace AlsaVia.Security {
    using System;

    public class CryptographicAttributeValueCollection : CryptographicCollection, IAsn1Component {
        internal CryptographicAttributeValueCollection() : base(Asn1Type.Set) {
        }

        IAsn1Component IAsn1Component.StartConstructed(Asn1Type type, bool isConstructed, int index) {
            IAsn1Component i = new Asn1Container();
            this.AddItem(i);
            return i;
        }

        public byte[] this[int index] {
            get {
                return ((Asn1Container) base[index]).Content;
            }
        }

        public void CopyTo(byte[][] array, int index) {
            base.CopyTo(array, index);
        }
    }
}
