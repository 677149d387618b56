/*
 * Handles the Mailbox element shared by several meeting-request parsers. A Mailbox child is read
 * by the EmailAddressParser registered for "Mailbox" and stored in request.Organizer, and every
 * other element goes to the common reader. The delegate-user and user-id parsers all reach one
 * instance of this class, registered under a null name, as the fallback for names they do not
 * handle.
 */
namespace AlsaVia.Exchange {
    using System;
    using System.Xml;

    internal class MailboxElementParser : XmlElementObject {
        private readonly ReaderBase commonReader;
        /// <summary>
        /// Fetched again from its registry every time a Mailbox element is met, rather than once in
        /// the constructor.
        /// </summary>
        private EmailAddressParser emailAddressParser;

        public MailboxElementParser(string elementName)
            : base(elementName) {
            this.commonReader = ReaderBase.GetOrCreate(null);
        }

        /// <summary>
        /// Creates and registers a parser only when ElementObjectRegistry has none for this type
        /// and name.
        /// </summary>
        public static MailboxElementParser GetInstance(string elementName) {
            var parser = ElementObjectRegistry.FindElement<MailboxElementParser>(elementName);
            if (parser == null) {
                parser = new MailboxElementParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// Runs a complete read loop of its own on the caller's reader. A caller that falls back
        /// here carries on from wherever this loop leaves the reader.
        /// </summary>
        public void ParseMailbox(XmlReader reader, MeetingRequestBase request) {
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    var localName = reader.LocalName;
                    if (localName == "Mailbox") {
                        this.emailAddressParser = EmailAddressParser.GetOrCreate("Mailbox");
                        // The Mailbox element is read through its own subtree reader, so the
                        // email-address parser sees only that element and its descendants.
                        request.Organizer = this.emailAddressParser.CreateAndRead(reader.ReadSubtree());
                        this.SkipAttributesOfElement(reader, "Mailbox");
                    }
                    else {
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
