/*
 * IssuerAndSerialNumber2 is an ASN.1 SEQUENCE made of an issuer name and an integer serial number.
 * It can be built from the two values, or filled by the decoder: Start checks the outer type,
 * StartConstructed hands out a child object for tag 0 or tag 1, and Finish requires both children
 * to exist. WriteTo encodes the issuer and then the serial.
 */
using System.Security.Cryptography;

namespace AlsaVia.Security
{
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

        /// <summary>
        /// Throws NullReferenceException if the issuer was never set by the two-argument
        /// constructor or by decoding.
        /// </summary>
        public DistinguishedName Issuer
        {
            get
            {
                return issuer.Name;
            }
        }

        public byte[] SerialNumber
        {
            get
            {
                return serialNumber.Content;
            }
        }

        void IAsn1Component.Start(Asn1Type type, bool constructed, int tag)
        {
            Asn1Encoder.CheckType(Asn1Type.Sequence, type, constructed);
        }

        /// <summary>
        /// Returning the new child lets the decoder fill it. Tags other than 0 and 1 return null.
        /// </summary>
        IAsn1Component IAsn1Component.StartConstructed(Asn1Type type, bool constructed, int tag)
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

        /// <summary>
        /// All data arrives through the two child objects, so primitive content at this level is
        /// ignored.
        /// </summary>
        void IAsn1Component.WriteContent(byte[] data, int offset, int count)
        {
        }

        /// <summary>
        /// Runs after decoding and rejects a sequence that lacks either part.
        /// </summary>
        void IAsn1Component.Finish()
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

        /// <summary>
        /// The order issuer then serial is the encoded order.
        /// </summary>
        void IAsn1Component.WriteTo(Asn1Writer writer)
        {
            writer.WriteConstructed(Asn1Type.Sequence, new IAsn1Component[]
			{
				issuer,
				serialNumber
			});
        }
    }
}
