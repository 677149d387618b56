/*
 * Holds algorithm identifiers as an ASN.1 SET. When the decoder reaches each nested element, a new
 * AlgorithmId is appended first and then returned, so the decoder fills it in place inside the
 * collection.
 */
namespace AlsaVia.Security {
    internal class AlgorithmIdCollection : CryptographicCollection, IAsn1Component {
        public AlgorithmIdCollection() : base(Asn1Type.Set) {
        }

        IAsn1Component IAsn1Component.StartConstructed(Asn1Type type, bool isConstructed, int index) {
            IAsn1Component i = new AlgorithmId();
            this.AddItem(i);
            return i;
        }

        public AlgorithmId this[int index] {
            get {
                return (AlgorithmId) base[index];
            }
        }

        public void AppendAlgorithmId(AlgorithmId algorithmIdentifier) {
            this.AddItem(algorithmIdentifier);
        }

        public void RemoveAlgorithmAt(int index) {
            this.RemoveItemAt(index);
        }
    }
}
