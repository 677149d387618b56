/*
 * SubjectIdentifierBuilder holds one form of subject identifier, issuer/serial or key identifier,
 * with the ASN.1 component that encodes it. The component comes from an existing value or is
 * created empty from a tag so the decoder can fill it. GetSubjectIdentifier then wraps the form
 * that is present.
 */
namespace AlsaVia.Security
{
    internal class SubjectIdentifierBuilder
    {
        private IssuerAndSerialNumber2 issuerAndSerialNumber;

        private Asn1OctetString subjectKeyIdentifier;

        private IAsn1Component encodable;

        public SubjectIdentifierBuilder(IssuerAndSerialNumber2 issuerAndSerial)
        {
            issuerAndSerialNumber = issuerAndSerial;
            // Issuer/serial is encoded under tag 0 as a sequence.
            encodable = new Asn1Tagged(issuerAndSerialNumber, 0, Asn1Type.Sequence);
        }

        public SubjectIdentifierBuilder(Asn1OctetString keyIdentifier)
        {
            subjectKeyIdentifier = keyIdentifier;
            // The key identifier is encoded under tag 2 as an octet string.
            encodable = new Asn1Tagged(subjectKeyIdentifier, 2, Asn1Type.OctetString);
        }

        /// <summary>
        /// Tag 65536 selects issuer/serial and tag 65538 selects a key identifier. Any other tag
        /// gives EmptyElement and leaves both fields null, so GetSubjectIdentifier returns null.
        /// </summary>
        public SubjectIdentifierBuilder(int tag)
        {
            switch (tag)
            {
                case 65536:
                    {
                        issuerAndSerialNumber = new IssuerAndSerialNumber2();
                        encodable = new Asn1Tagged(issuerAndSerialNumber, 0, Asn1Type.Sequence);
                        return;
                    }
                case 65538:
                    {
                        subjectKeyIdentifier = new Asn1OctetString();
                        encodable = new Asn1Tagged(subjectKeyIdentifier, 2, Asn1Type.OctetString);
                        return;
                    }
                default:
                    {
                        encodable = EmptyElement.Instance;
                        return;
                    }
            }
        }

        /// <summary>
        /// Issuer/serial is checked first. Null means neither form exists.
        /// </summary>
        public SubjectIdentifier GetSubjectIdentifier()
        {
            if (issuerAndSerialNumber != null)
            {
                return new SubjectIdentifier(issuerAndSerialNumber);
            }
            if (subjectKeyIdentifier != null)
            {
                return new SubjectIdentifier(subjectKeyIdentifier);
            }
            return null;
        }

        public IAsn1Component GetEncodable()
        {
            return encodable;
        }
    }
}
