/*
 * Reads the content of an element into a GetEventsRequest. A Mailbox child is read by
 * EmailAddressReader3 into request.SubscriptionRequest, a UserOofSettings child is read by
 * OofSettingsReader into request.Watermark, and any other element is passed to the common reader.
 * Each of the two named children is read through its own subtree reader, followed by a
 * SkipAttributesOfElement call with the same element name.
 */
namespace AlsaVia.Exchange {
    using System;
    using System.Xml;

    internal class MailboxOofParser : ElementReader<GetEventsRequest> {
        private readonly ReaderBase commonReader;
        /// <summary>
        /// Both reader fields are fetched from their registries each time the matching child
        /// appears, and they keep only the last reader fetched.
        /// </summary>
        private EmailAddressReader3 mailboxReader;
        private OofSettingsReader oofSettingsReader;

        public MailboxOofParser(string elementName)
            : base(elementName) {
            this.commonReader = ReaderBase.GetOrCreate(null);
        }

        /// <summary>
        /// Returns the registered instance for elementName, registering a new one when the lookup
        /// finds none.
        /// </summary>
        public static MailboxOofParser GetInstance(string elementName) {
            var parser = ElementObjectRegistry.FindElement<MailboxOofParser>(elementName);
            if (parser == null) {
                parser = new MailboxOofParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        public override void ReadContent(XmlReader reader, GetEventsRequest request) {
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    // Matching uses LocalName alone, so the comparison is exact and case-sensitive
                    // and ignores the element's namespace.
                    switch (reader.LocalName) {
                        case "Mailbox":
                            this.mailboxReader = EmailAddressReader3.GetOrCreate("Mailbox");
                            request.SubscriptionRequest = this.mailboxReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "Mailbox");
                            break;

                        case "UserOofSettings":
                            this.oofSettingsReader = OofSettingsReader.GetInstance("UserOofSettings");
                            // A later UserOofSettings element in the same content overwrites the
                            // Watermark value set by an earlier one.
                            request.Watermark = this.oofSettingsReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "UserOofSettings");
                            break;

                        default:
                            // Unlisted names go to the shared common reader along with the
                            // request, so it can set whatever it recognises.
                            this.commonReader.ReadCommonElement(reader, request);
                            break;
                    }
                }
                if (HasElementName) {
                    this.AdvanceReader(reader);
                }
            } while (this.CanReadElement(reader));
        }
    }
}
