using System.Security.Cryptography;

namespace AlsaVia.Security
{
    /// <summary>
    /// Issuer name and serial number pair, encoded as a sequence with the issuer first.
    /// </summary>
    internal class IssuerAndSerialNumber2 : IAsn1Component
    {
        private IssuerName issuer;

        private DsaInteger serialNumber;

        public IssuerAndSerialNumber2()
        {
        }

        public IssuerAndSerialNumber2(DistinguishedName issuerName, byte[] serial)
        {
            issuer = new IssuerName(issuerName);
            serialNumber = new DsaInteger(serial);
        }

        public DistinguishedName Issuer
        {
            get
            {
                // Throws if read before the issuer was set, for example on an instance made by the
                // empty constructor and never decoded.
                return issuer.DistinguishedName_0;
            }
        }

        public byte[] SerialNumber
        {
            get
            {
                return serialNumber.Byte_0;
            }
        }

        void IAsn1Component.WriteHeader(Asn1Type type, bool constructed, int tag)
        {
            Asn1Encoder.smethod_3(Asn1Type.Sequence, type, constructed);
        }

        /// <summary>
        /// Children arrive in order: position 0 is the issuer, position 1 the serial number;
        /// anything else is ignored by returning null.
        /// </summary>
        IAsn1Component IAsn1Component.GetChild(Asn1Type type, bool constructed, int tag)
        {
            switch (tag)
            {
                case 0:
                    {
                        issuer = new IssuerName();
                        return issuer;
                    }
                case 1:
                    {
                        serialNumber = new DsaInteger();
                        return serialNumber;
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
        /// Both parts are required; decoding fails if either child was absent.
        /// </summary>
        void IAsn1Component.Validate()
        {
            if (issuer == null)
            {
                throw new CryptographicException("Subject identifier does not contain an issuer.");
            }

            if (serialNumber == null)
            {
                throw new CryptographicException("Subject identifier does not contain a serial number.");
            }
        }

        void IAsn1Component.Encode(Asn1Writer writer)
        {
            // Order matters: the issuer must precede the serial number to match what GetChild
            // expects on decode.
            writer.method_5(Asn1Type.Sequence, new IAsn1Component[]
			{
				issuer,
				serialNumber
			});
        }
    }
}
