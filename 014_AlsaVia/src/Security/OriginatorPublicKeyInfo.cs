using System.Security.Cryptography;

namespace AlsaVia.Security
{
    /// <summary>
    /// Algorithm identifier plus public key bits, encoded as a sequence in that order.
    /// </summary>
    internal class OriginatorPublicKeyInfo : IAsn1Component
    {
        private AlgorithmId algorithm;

        private EncodedBlock publicKey;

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

        public byte[] PublicKey
        {
            get
            {
                // Throws if read before a public key was decoded.
                return publicKey.Byte_0;
            }
        }

        void IAsn1Component.WriteHeader(Asn1Type type, bool constructed, int tag)
        {
            Asn1Encoder.smethod_3(Asn1Type.Sequence, type, constructed);
        }

        /// <summary>
        /// Position 0 is the algorithm, position 1 the key; other children are ignored.
        /// </summary>
        IAsn1Component IAsn1Component.GetChild(Asn1Type type, bool constructed, int tag)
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
                        publicKey = new EncodedBlock();
                        return publicKey;
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        void IAsn1Component.SetContent(byte[] data, int offset, int count)
        {
        }

        /// <summary>
        /// Both parts must have been decoded, otherwise the identifier is rejected.
        /// </summary>
        void IAsn1Component.Validate()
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

        void IAsn1Component.Encode(Asn1Writer writer)
        {
            writer.method_5(Asn1Type.Sequence, new IAsn1Component[]
			{
				algorithm,
				publicKey
			});
        }
    }
}
