/*
 * Reads the content of an element into a SubscribeRequest. A Mailbox child is read by
 * EmailAddressReader3 into request.SubscriptionRequest, and every other element is handed to the
 * common reader. Instances are cached per element name in ElementObjectRegistry through
 * GetInstance.
 */
namespace AlsaVia.Exchange {
    using System;
    using System.Xml;

    internal class MailboxParser : ElementReader<SubscribeRequest> {
        private readonly ReaderBase commonReader;
        /// <summary>
        /// Fetched from the EmailAddressReader3 registry for each Mailbox element, so it holds the
        /// last reader used.
        /// </summary>
        private EmailAddressReader3 mailboxReader;

        public MailboxParser(string elementName)
            : base(elementName) {
            this.commonReader = ReaderBase.GetOrCreate(null);
        }

        /// <summary>
        /// Finds the parser registered under elementName, or creates and registers one when none is
        /// found.
        /// </summary>
        public static MailboxParser GetInstance(string elementName) {
            var parser = ElementObjectRegistry.FindElement<MailboxParser>(elementName);
            if (parser == null) {
                parser = new MailboxParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        public override void ReadContent(XmlReader reader, SubscribeRequest request) {
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            // The loop body runs once before CanReadElement is first checked, because this is a
            // do-while.
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    var localName = reader.LocalName;
                    if (localName == "Mailbox") {
                        this.mailboxReader = EmailAddressReader3.GetOrCreate("Mailbox");
                        // Reading through ReadSubtree confines the email-address reader to the
                        // Mailbox element. If several Mailbox elements appear, the last one read
                        // wins.
                        request.SubscriptionRequest = this.mailboxReader.CreateAndRead(reader.ReadSubtree());
                        this.SkipAttributesOfElement(reader, "Mailbox");
                    }
                    else {
                        // Every name other than Mailbox, including ones the common reader may not
                        // know, is passed on rather than rejected here.
                        this.commonReader.ReadCommonElement(reader, request);
                    }
                }
                if (HasElementName) {
                    this.AdvanceReader(reader);
                }
            } while (this.CanReadElement(reader));
        }
    }
}
