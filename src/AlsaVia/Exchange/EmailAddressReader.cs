/*
 * Reads one email address entry. Attributes on the entry give its key, display name, address and
 * mailbox type, and the element's text gives RoutingType. ContactReader obtains this reader under
 * the name Entry and runs it on each Entry subtree inside EmailAddresses.
 */
using System;
using System.Xml;


namespace AlsaVia.Exchange {
    internal class EmailAddressReader : ElementReader<EmailAddressEntry> {
        public EmailAddressReader(string elementName)
            : base(elementName) {
        }
        public static EmailAddressReader GetOrCreate(string elementName) {
            EmailAddressReader result = ElementObjectRegistry.FindElement<EmailAddressReader>(elementName);
            if (result == null)
            {
                result = (new EmailAddressReader(elementName));
                ElementObjectRegistry.RegisterElement(result);
            }
            return result;
        }
        public override void ReadContent(XmlReader reader, EmailAddressEntry entry) {

            if (ReadUntilElement(reader))
                AdvanceReader(reader);

            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    switch (reader.LocalName) {
                        case "Key":
                            // On an attribute node, ReadContentAsString returns the attribute's
                            // value. EmailAddressKeyParser then converts that value into Key.
                            string key = reader.ReadContentAsString();
                            entry.Key = EmailAddressKeyParser.ParseEmailAddressKey(key);
                            break;
                        case "Name":
                            string name = reader.ReadContentAsString();
                            entry.Name = name;
                            break;
                        case "RoutingType":
                            string routingType = reader.ReadContentAsString();
                            // The value of the RoutingType attribute is stored in Address.
                            entry.Address = routingType;
                            break;
                        case "MailboxType":
                            string mailboxType = reader.ReadContentAsString();
                            entry.MailboxType = MailboxTypeParser.ParseMailboxType(mailboxType);
                            // IsRouting is set true only after ParseMailboxType returns without
                            // throwing.
                            entry.IsRouting = true;
                            break;
                        default:

                            break;
                    }
                }

                // Text is checked on every pass, not only after a matched attribute. For <Entry
                // Key="k">t</Entry>, RoutingType becomes t. If several text nodes appear, the last
                // one wins.
                if (reader.NodeType == XmlNodeType.Text)
                    entry.RoutingType = reader.Value;

                if (HasElementName)
                    AdvanceReader(reader);
            }
            while (CanReadElement(reader));
        }
    }
}
