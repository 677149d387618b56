/*
 * A SET of attribute nodes that the ASN.1 decoder can fill or callers can edit directly, with
 * lookup and removal by object identifier string. During decoding, a new empty
 * CryptographicAttributeNode is appended for each nested element and then returned to be
 * populated.
 */
namespace AlsaVia.Security {
    using System;

    public class CryptographicAttributeCollection : CryptographicCollection, IAsn1Component {
        internal CryptographicAttributeCollection() : base(Asn1Type.Set) {
        }

        IAsn1Component IAsn1Component.StartConstructed(Asn1Type type, bool isConstructed, int index) {
            IAsn1Component i = new CryptographicAttributeNode();
            this.AddItem(i);
            return i;
        }

        public void Add(CryptographicAttributeNode attribute) {
            if (attribute == null) {
                throw new ArgumentNullException("attribute");
            }
            this.AddItem(attribute);
        }

        public void CopyTo(CryptographicAttributeNode[] array, int index) {
            base.CopyTo(array, index);
        }

        /// <summary>
        /// Removes every attribute with a matching OID, not just the first. Stepping i back after a
        /// removal keeps the element that slides into slot i from being skipped; for example,
        /// matches at 0 and 1 are both removed.
        /// </summary>
        internal void RemoveByOid(string oid) {
            if (oid == null) {
                throw new ArgumentNullException("oid");
            }
            for (int i = 0; i < this.Count; i++) {
                if (this[i].Oid.Value == oid) {
                    this.RemoveItemAt(i);
                    i--;
                }
            }
        }

        public void Remove(CryptographicAttributeNode attribute) {
            if (attribute == null) {
                throw new ArgumentNullException("attribute");
            }
            this.RemoveItem(attribute);
        }

        public CryptographicAttributeNode this[int index] {
            get {
                return (CryptographicAttributeNode) base[index];
            }
            set {
                base[index] = value;
            }
        }

        /// <summary>
        /// Scans in order and returns the first node with the given OID, or null when none matches.
        /// </summary>
        public CryptographicAttributeNode this[string oid] {
            get {
                if (oid == null) {
                    throw new ArgumentNullException("oid");
                }
                foreach (CryptographicAttributeNode node in this) {
                    if (node.Oid.Value == oid) {
                        return node;
                    }
                }
                return null;
            }
        }
    }
}
