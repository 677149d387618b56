/*
 * Reads a delegate's user identity element into a DelegateUserId, copying each recognised child's
 * text into a property of that object. Plain string children are stored as read. DistinguishedUser
 * is converted by DistinguishedUserTypeParser and also raises IsDistinguishedSet. A child written
 * as a self-closing tag leaves its property unchanged, and unknown names are passed over.
 * DelegateUserReader uses this reader for the UserId element of each delegate.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class DelegateUserIdReader : ElementReader<DelegateUserId>
    {
        public DelegateUserIdReader(string elementName) : base((elementName))
        {
        }

        public static DelegateUserIdReader Create(string elementName)
        {
            DelegateUserIdReader serializer = ElementObjectRegistry.FindElement<DelegateUserIdReader>(elementName);
            if (serializer == null)
            {
                serializer = new DelegateUserIdReader(elementName);
                ElementObjectRegistry.RegisterElement(serializer);
            }
            return serializer;
        }

        public override void ReadContent(XmlReader reader, DelegateUserId userId)
        {
            // The extra AdvanceReader runs only when ReadUntilElement returns true; otherwise
            // dispatch starts on the node where that call stopped.
            if (ReadUntilElement(reader))
                AdvanceReader(reader);
            while (true)
            {
                // If it's an element or attribute, determine which "subserializer" to use.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    // Names are compared case-sensitively against LocalName, so a child named in
                    // another letter case matches no branch and is ignored.
                    switch (reader.LocalName)
                    {
                        case "SID":
                            {
                                // Serialize string element
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string sidText = reader.Value;
                                    userId.DisplayName = (sidText);
                                }
                                break;
                            }
                        // A self-closing tag keeps any address already on the object. A tag with
                        // text stores it unchanged, with no trimming or format check.
                        case "PrimarySmtpAddress":
                            {
                                // Serialize string element
                                if (!reader.IsEmptyElement)
                                {
                                    // After Read the reader sits on the first child node; for
                                    // ordinary text content that is the text node holding the
                                    // address.
                                    reader.Read();
                                    string smtpAddress = reader.Value;
                                    userId.PrimarySmtpAddress = (smtpAddress);
                                }
                                break;
                            }
                        case "DisplayName":
                            {
                                // Serialize string element
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string displayName = reader.Value;
                                    userId.SidValue = (displayName);
                                }
                                break;
                            }
                        // Unlike the string branches, this one records a flag beside the value, so
                        // callers can tell a parsed distinguished user from the enum default.
                        case "DistinguishedUser":
                            {
                                // Serialize DistinguishedUserType element
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string distinguishedUser = reader.Value;
                                    userId.DistinguishedUser = DistinguishedUserTypeParser.ParseDistinguishedUserType((distinguishedUser));
                                    // Set only after the parse returns, so if the parser throws,
                                    // the flag keeps its earlier value.
                                    userId.IsDistinguishedSet = (true);
                                }
                                break;
                            }
                        case "ExternalUserIdentity":
                            {
                                // Serialize string element
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string externalIdentity = reader.Value;
                                    userId.SecurityIdentifier = (externalIdentity);
                                }
                                break;
                            }
                    }
                }
                // The advance happens only while HasElementName is true, and a false
                // CanReadElement ends the loop with the fields read so far kept.
                if (HasElementName)
                    AdvanceReader(reader);
                if (!CanReadElement(reader))
                    break;
            }
        }
    }
}
