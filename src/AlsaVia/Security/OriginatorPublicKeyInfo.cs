/*
 * OriginatorPublicKeyInfo is an ASN.1 SEQUENCE of an algorithm identifier and a public key. The
 * decoder creates the two children through StartConstructed, Finish requires both, and WriteTo
 * encodes them in the same order.
 */
using System.Security.Cryptography;

namespace AlsaVia.Security
{
    internal class OriginatorPublicKeyInfo : IAsn1Component
    {
        private AlgorithmId algorithm;

        private Asn1Container publicKey;

        public OriginatorPublicKeyInfo()
        {
        }

        public AlgorithmId Algorithm
        {
            get
            {
                return algorithm;
            }
        }

        /// <summary>
        /// Throws NullReferenceException until the public key child has been created by decoding.
        /// </summary>
        public byte[] PublicKey
        {
            get
            {
                return publicKey.Content;
            }
        }

        void IAsn1Component.Start(Asn1Type type, bool constructed, int tag)
        {
            Asn1Encoder.CheckType(Asn1Type.Sequence, type, constructed);
        }

        /// <summary>
        /// Tag 0 creates the algorithm and tag 1 creates the key container. Any other tag gets
        /// null.
        /// </summary>
        IAsn1Component IAsn1Component.StartConstructed(Asn1Type type, bool constructed, int tag)
        {
            switch (tag)
            {
                case 0:
                    {
                        algorithm = new AlgorithmId();
                        return algorithm;
                    }
                case 1:
                    {
                        publicKey = new Asn1Container();
                        return publicKey;
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        /// <summary>
        /// Content only reaches the child objects, so this level has none to store.
        /// </summary>
        void IAsn1Component.WriteContent(byte[] data, int offset, int count)
        {
        }

        void IAsn1Component.Finish()
        {
            if (algorithm == null)
            {
                throw new CryptographicException("Originator identifier does not contain an algorithm.");
            }

            if (publicKey == null)
            {
                throw new CryptographicException("Originator identifier does not contain a public key.");
            }
        }

        void IAsn1Component.WriteTo(Asn1Writer writer)
        {
            writer.WriteConstructed(Asn1Type.Sequence, new IAsn1Component[]
			{
				algorithm,
				publicKey
			});
        }
    }
}
