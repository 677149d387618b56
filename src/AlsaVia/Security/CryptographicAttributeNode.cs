/*
 * Models one attribute as a SEQUENCE of an object identifier and a SET of values, with each value
 * kept as a decoded ASN.1 element. A node can be built from encoded byte arrays, or filled by the
 * decoder through Start, StartConstructed and Finish. Either way it writes itself back as the same
 * two-part sequence. Clone rebuilds each value as a new container from its content bytes but
 * shares the type identifier object.
 */
namespace AlsaVia.Security {
    using System;
    using System.Collections;
    using System.Security.Cryptography;

    public class CryptographicAttributeNode : IAsn1Component {
        private Asn1ObjectIdentifier attributeType;
        private readonly CryptographicAttributeValueCollection attributeValues = new CryptographicAttributeValueCollection();

        internal CryptographicAttributeNode() {
        }

        /// <summary>
        /// Every element must be a byte array. ToByteArrays checks this before copying, so a mixed
        /// collection fails with ArgumentException rather than a cast error.
        /// </summary>
        public CryptographicAttributeNode(ObjectIdentifier oid, ICollection values) : this(oid, ToByteArrays(values)) {
        }

        public CryptographicAttributeNode(ObjectIdentifier oid, params byte[][] values) {
            if (oid == null) {
                throw new ArgumentNullException("oid");
            }
            if (values == null) {
                throw new ArgumentNullException("values");
            }
            this.attributeType = new Asn1ObjectIdentifier(oid);
            // Each array must be a complete ASN.1 encoding, because it is decoded into its own
            // container rather than stored as raw bytes.
            for (int i = 0; i < values.Length; i++) {
                Asn1Container objInListFromByte = new Asn1Container();
                Asn1Encoder.Decode(objInListFromByte, (byte[]) values[i]);
                this.attributeValues.AddItem(objInListFromByte);
            }
        }

        internal CryptographicAttributeNode Clone() {
            CryptographicAttributeNode node = new CryptographicAttributeNode();
            node.attributeType = this.attributeType;
            for (int i = 0; i < this.attributeValues.Count; i++) {
                byte[] b = this.attributeValues[i];
                node.attributeValues.AddItem(new Asn1Container(b));
            }
            return node;
        }

        void IAsn1Component.Start(Asn1Type type, bool isConstructed, int index) {
            Asn1Encoder.CheckType(Asn1Type.Sequence, type, isConstructed);
        }

        /// <summary>
        /// Child 0 is the type OID and child 1 is the value set; a fresh OID object replaces any
        /// existing one. Any other index gets null.
        /// </summary>
        IAsn1Component IAsn1Component.StartConstructed(Asn1Type type, bool isConstructed, int index) {
            switch (index) {
            case 0:
                this.attributeType = new Asn1ObjectIdentifier();
                return this.attributeType;

            case 1:
                return this.attributeValues;
            }
            return null;
        }

        void IAsn1Component.WriteContent(byte[] buffer, int offset, int count) {
        }

        /// <summary>
        /// A sequence without its first element is rejected. A missing value set is tolerated and
        /// leaves the collection empty.
        /// </summary>
        void IAsn1Component.Finish() {
            if (this.attributeType == null) {
                throw new CryptographicException("Cryptographic attribute does not contain a type.");
            }
        }

        void IAsn1Component.WriteTo(Asn1Writer writer) {
            writer.WriteSequence(new IAsn1Component[] { this.attributeType, this.attributeValues });
        }

        private static byte[][] ToByteArrays(ICollection collection) {
            byte[][] array = new byte[collection.Count][];
            foreach (object obj2 in collection) {
                if (!(obj2 is byte[])) {
                    throw new ArgumentException("The collection contains a value that is not an array of bytes.", "values");
                }
            }
            collection.CopyTo(array, 0);
            return array;
        }

        public ObjectIdentifier Oid {
            get {
                if (this.attributeType == null) {
                    return null;
                }
                return this.attributeType.Oid;
            }
        }

        public CryptographicAttributeValueCollection Values {
            get {
                return this.attributeValues;
            }
        }

        /// <summary>
        /// Returns an empty array instead of throwing when the attribute has no values.
        /// </summary>
        internal byte[] FirstValue {
            get {
                if (this.attributeValues.Count == 0) {
                    return new byte[0];
                }
                return this.attributeValues[0];
            }
        }
    }
}
