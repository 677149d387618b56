/*
 * RecipientIdentifier decodes one of three recipient forms. Start picks an inner component from
 * the tag and passes every later decoder callback, and WriteTo, on to it. GetSubjectIdentifier
 * turns whichever form was filled into a SubjectIdentifier.
 */
namespace AlsaVia.Security
{
    internal class RecipientIdentifier : IAsn1Component
    {
        private IssuerAndSerialNumber2 issuerAndSerialNumber;

        private Asn1OctetString subjectKeyIdentifier;

        private OriginatorPublicKeyInfo originatorKey;

        /// <summary>
        /// The component chosen in Start. It stays null until Start runs, and WriteTo needs it set.
        /// </summary>
        private IAsn1Component inner;

        public RecipientIdentifier()
        {
        }

        /// <summary>
        /// Checks the forms in a fixed order: issuer/serial, then key identifier, then originator
        /// key. Null means none was decoded, for example when an unknown tag selected EmptyElement.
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
            if (originatorKey != null)
            {
                return new SubjectIdentifier(originatorKey);
            }
            return null;
        }

        void IAsn1Component.Start(Asn1Type type, bool constructed, int tag)
        {
            // The outer element must be Tagged before the tag is examined.
            Asn1Encoder.CheckType(Asn1Type.Tagged, type, constructed);
            switch (tag)
            {
                // Tag 65536 wraps an octet string under tag 0, and tag 65537 wraps an originator
                // key sequence under tag 1.
                case 65536:
                    {
                        subjectKeyIdentifier = new Asn1OctetString();
                        inner = new Asn1Tagged(subjectKeyIdentifier, 0, Asn1Type.OctetString);
                        break;
                    }
                case 65537:
                    {
                        originatorKey = new OriginatorPublicKeyInfo();
                        inner = new Asn1Tagged(originatorKey, 1, Asn1Type.Sequence);
                        break;
                    }
                // Tag 0 uses the issuer/serial object directly, without an Asn1Tagged wrapper.
                case 0:
                    {
                        inner = issuerAndSerialNumber = new IssuerAndSerialNumber2();
                        break;
                    }
                default:
                    {
                        // Unknown tags go to EmptyElement, so decoding goes on but no subject
                        // identifier is produced.
                        inner = EmptyElement.Instance;
                        break;
                    }
            }
            // The same Start call is passed on, so the chosen component runs its own type check.
            inner.Start(type, constructed, tag);
        }

        IAsn1Component IAsn1Component.StartConstructed(Asn1Type type, bool constructed, int tag)
        {
            if (inner != null)
            {
                return inner.StartConstructed(type, constructed, tag);
            }
            return null;
        }

        void IAsn1Component.WriteContent(byte[] data, int offset, int count)
        {
            if (inner != null)
            {
                inner.WriteContent(data, offset, count);
            }
        }

        void IAsn1Component.Finish()
        {
            if (inner != null)
            {
                inner.Finish();
            }
        }

        /// <summary>
        /// There is no null check here, so calling this before Start throws.
        /// </summary>
        void IAsn1Component.WriteTo(Asn1Writer writer)
        {
            inner.WriteTo(writer);
        }
    }
}
