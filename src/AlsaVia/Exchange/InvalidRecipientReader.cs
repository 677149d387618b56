/*
 * Reads one invalid recipient entry into an InvalidRecipient2. The SmtpAddress, ResponseCode and
 * MessageText children fill Address, ResponseCode and Message. ResponseCode text is converted by
 * InvalidRecipientResponseCodeTypeParser, and the other two are stored as read. Self-closing
 * children and unknown names leave the object as it was. SharingResultReader uses this reader for
 * each InvalidRecipient element in its collection.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class InvalidRecipientReader : ElementReader<InvalidRecipient2>
    {
        public InvalidRecipientReader(string elementName) : base((elementName))
        {
        }

        public static InvalidRecipientReader Create(string elementName)
        {
            InvalidRecipientReader serializer = ElementObjectRegistry.FindElement<InvalidRecipientReader>(elementName);
            if (serializer == null)
            {
                serializer = new InvalidRecipientReader(elementName);
                ElementObjectRegistry.RegisterElement(serializer);
            }
            return serializer;
        }

        public override void ReadContent(XmlReader reader, InvalidRecipient2 recipient)
        {
            if (ReadUntilElement(reader))
                AdvanceReader(reader);
            while (true)
            {
                // If it's an element or attribute, determine which "subserializer" to use.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        // Stored without any address-format check; a self-closing tag keeps the
                        // earlier Address.
                        case "SmtpAddress":
                            {
                                // Serialize string element
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string address = reader.Value;
                                    recipient.Address = (address);
                                }
                                break;
                            }
                        // No flag accompanies ResponseCode, so the object alone cannot show
                        // whether a missing element left it at the enum default.
                        case "ResponseCode":
                            {
                                // Serialize InvalidRecipientResponseCodeType element
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string responseCode = reader.Value;
                                    recipient.ResponseCode = InvalidRecipientResponseCodeTypeParser.ParseInvalidRecipientResponseCodeType((responseCode));
                                }
                                break;
                            }
                        // Free text is copied as read. The break sits outside the braces here, but
                        // each node still runs one branch only.
                        case "MessageText":
                            {
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string messageText = reader.Value;
                                    recipient.Message = (messageText);
                                }
                            }
                            break;
                    }
                }
                // The reader is advanced only while HasElementName is true, and a false
                // CanReadElement stops reading with the fields set so far kept.
                if (HasElementName)
                    AdvanceReader(reader);
                if (!CanReadElement(reader))
                    break;
            }
        }
    }
}
