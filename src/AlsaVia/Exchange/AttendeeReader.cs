/*
 * Fills an Attendee from one attendee element. A Mailbox child is handed, as its own subtree, to
 * an EmailAddressParser fetched by that name. ResponseType and three timestamps are read from
 * their text content, and each one sets a matching Has property. Instances are pooled per element
 * name through ElementObjectRegistry.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange {
    internal class AttendeeReader : ElementReader<Attendee> {
        /// <summary>
        /// Refetched from the pool on every Mailbox element, not once in the constructor, so it
        /// holds whichever parser was fetched last.
        /// </summary>
        private EmailAddressParser emailAddressParser;

        public AttendeeReader(string elementName) : base(elementName) {
        }
        /// <summary>
        /// Asks the registry first and only constructs and registers a new reader when FindElement
        /// returns null, so a later lookup under the same name can find this one.
        /// </summary>
        public static AttendeeReader GetInstance(string elementName) {
            AttendeeReader instance = ElementObjectRegistry.FindElement<AttendeeReader>(elementName);
            if (instance == null) {
                instance = new AttendeeReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, Attendee attendee) {
            // When ReadUntilElement reports true, the reader is stepped once more before the loop.
            // Because the loop is a do-while, its body runs at least once even if CanReadElement
            // would already be false.
            if (ReadUntilElement(reader)) {
                AdvanceReader(reader);
            }
            do {
                // Attribute nodes go through the same switch as elements, so a name matches
                // whether it arrives as a child element or as an attribute.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    switch (reader.LocalName) {
                        case "Mailbox":
                            emailAddressParser = EmailAddressParser.GetOrCreate("Mailbox");
                            // The parser is given a subtree reader, which confines it to the
                            // Mailbox element and its descendants.
                            attendee.Mailbox = emailAddressParser.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "Mailbox");
                            break;
                        case "ResponseType":
                            // An empty element such as <ResponseType/> has no text node. The guard
                            // leaves the property and its flag untouched instead of reading
                            // whatever node follows.
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string text = reader.Value;
                                attendee.ResponseType = ResponseTypeParser.ParseResponseType(text);
                                attendee.HasResponded = true;
                            }
                            break;
                        case "LastResponseTime":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string text = reader.Value;
                                // Convert.ToDateTime parses with the current culture. If the first
                                // child is not text, Value is empty and FormatException propagates
                                // out of ReadContent.
                                attendee.LastResponseTime = System.Convert.ToDateTime(text);
                                attendee.HasLastResponseTime = true;
                            }
                            break;
                        case "ProposedStart":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string text = reader.Value;
                                attendee.ProposedStart = System.Convert.ToDateTime(text);
                                attendee.HasProposedStart = true;
                            }
                            break;
                        case "ProposedEnd":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string text = reader.Value;
                                attendee.ProposedEnd = System.Convert.ToDateTime(text);
                                attendee.HasProposedEnd = true;
                            }
                            break;
                    }
                }
                if (HasElementName) {
                    AdvanceReader(reader);
                }
            } while (CanReadElement(reader));
        }
    }
}
