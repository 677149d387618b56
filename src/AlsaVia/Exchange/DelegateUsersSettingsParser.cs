/*
 * Reads the content of an element into a SendMeetingResponseRequest using the same steps as the
 * request-side delegate parser. DelegateUser children are collected into request.Attendees, and a
 * DeliverMeetingRequests value sets the delivery mode and the SaveCopy flag. Every other name
 * falls through to the shared MailboxElementParser. GetInstance registers each parser by element
 * name in ElementObjectRegistry, and later calls for that name can return the same instance.
 * SendMeetingResponseRequest must be assignable to MeetingRequestBase for the fallback call to
 * compile.
 */
namespace AlsaVia.Exchange {
    using System;
    using System.Collections.Generic;
    using System.Xml;

    internal class DelegateUsersSettingsParser : ElementReader<SendMeetingResponseRequest> {
        private readonly MailboxElementParser mailboxParser;
        /// <summary>
        /// Overwritten with a freshly created reader for each DelegateUser child, so it keeps only
        /// the most recent one.
        /// </summary>
        private DelegateUserReader delegateUserReader;

        public DelegateUsersSettingsParser(string elementName)
            : base(elementName) {
            // The null element name selects the one MailboxElementParser that all these delegate
            // and user-id parsers share.
            this.mailboxParser = MailboxElementParser.GetInstance(null);
        }

        /// <summary>
        /// Looks the parser up by type and name first. It constructs and registers a new one only
        /// when the lookup returns null.
        /// </summary>
        public static DelegateUsersSettingsParser GetInstance(string elementName) {
            var parser = ElementObjectRegistry.FindElement<DelegateUsersSettingsParser>(elementName);
            if (parser == null) {
                parser = new DelegateUsersSettingsParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        public override void ReadContent(XmlReader reader, SendMeetingResponseRequest request) {
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            // The do-while body runs at least once before CanReadElement is consulted.
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    switch (reader.LocalName) {
                        case "DelegateUsers": {
                            // The subtree reader is bounded by this element, so the inner loop
                            // ends at its closing tag instead of running on through the document.
                            var subtree = reader.ReadSubtree();
                            var list = new List<DelegateUser>();
                            while (this.HasMoreContent(subtree)) {
                                if (reader.NodeType == XmlNodeType.Element) {
                                    var childName = subtree.LocalName;
                                    if (childName == "DelegateUser") {
                                        this.delegateUserReader = DelegateUserReader.Create("DelegateUser");
                                        // Each DelegateUser child is read from its own nested
                                        // subtree, and the resulting object is appended in
                                        // document order.
                                        list.Add(this.delegateUserReader.CreateAndRead(subtree.ReadSubtree()));
                                        this.SkipAttributesOfElement(reader, "DelegateUser");
                                    }
                                }
                                this.AdvanceReader(subtree);
                            }
                            // Always assigns a new array. With zero DelegateUser children,
                            // Attendees becomes empty rather than null.
                            request.Attendees = list.ToArray();
                            break;
                        }

                        case "DeliverMeetingRequests":
                            // Only a non-empty element is read. Read steps onto the text node, and
                            // its Value goes to the parser. For an empty element, DeliveryMode and
                            // SaveCopy keep their previous values.
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                var value = reader.Value;
                                request.DeliveryMode = DeliverMeetingRequestsTypeParser.ParseDeliverMeetingRequestsType(value);
                                request.SaveCopy = true;
                            }
                            break;

                        default:
                            // ParseMailbox continues reading this same reader in its own loop,
                            // handling Mailbox itself and passing other names to the common
                            // reader.
                            this.mailboxParser.ParseMailbox(reader, request);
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
