/*
 * Reads the content of an element into a SendMeetingUpdateRequest. A DelegateUsers list becomes
 * request.Attendees, and DeliverMeetingRequests sets the delivery mode. Any other element name
 * goes to the shared MailboxElementParser, which in turn passes non-Mailbox names to the common
 * reader. GetInstance caches instances in ElementObjectRegistry by element name, so one object and
 * its reader field can serve many reads. ParseMailbox takes a MeetingRequestBase, so
 * SendMeetingUpdateRequest has to be assignable to that type for this to compile.
 */
namespace AlsaVia.Exchange {
    using System;
    using System.Collections.Generic;
    using System.Xml;

    internal class DelegateUsersRequestParser : ElementReader<SendMeetingUpdateRequest> {
        private readonly MailboxElementParser mailboxParser;
        /// <summary>
        /// Reassigned for every DelegateUser child, so between reads it holds the reader used for
        /// the last such child.
        /// </summary>
        private DelegateUserReader delegateUserReader;

        public DelegateUsersRequestParser(string elementName)
            : base(elementName) {
            // Every instance shares the mailbox parser registered under a null element name rather
            // than owning its own.
            this.mailboxParser = MailboxElementParser.GetInstance(null);
        }

        /// <summary>
        /// Returns the parser already registered for elementName, or creates and registers one on a
        /// miss so that later calls with the same name can find it.
        /// </summary>
        public static DelegateUsersRequestParser GetInstance(string elementName) {
            var parser = ElementObjectRegistry.FindElement<DelegateUsersRequestParser>(elementName);
            if (parser == null) {
                parser = new DelegateUsersRequestParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        public override void ReadContent(XmlReader reader, SendMeetingUpdateRequest request) {
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            // This is a do-while, so the node the reader is on is handled once even if
            // CanReadElement would already return false.
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    switch (reader.LocalName) {
                        case "DelegateUsers": {
                            // ReadSubtree gives a reader limited to this element and its
                            // descendants, so the inner loop cannot read past the DelegateUsers
                            // closing tag.
                            var subtree = reader.ReadSubtree();
                            var list = new List<DelegateUser>();
                            while (this.HasMoreContent(subtree)) {
                                if (reader.NodeType == XmlNodeType.Element) {
                                    var childName = subtree.LocalName;
                                    // Children with any other name are skipped, and AdvanceReader
                                    // below still moves past them.
                                    if (childName == "DelegateUser") {
                                        this.delegateUserReader = DelegateUserReader.Create("DelegateUser");
                                        list.Add(this.delegateUserReader.CreateAndRead(subtree.ReadSubtree()));
                                        this.SkipAttributesOfElement(reader, "DelegateUser");
                                    }
                                }
                                this.AdvanceReader(subtree);
                            }
                            // Attendees is replaced as a whole. A DelegateUsers element with no
                            // DelegateUser children gives an empty array, not null.
                            request.Attendees = list.ToArray();
                            break;
                        }

                        case "DeliverMeetingRequests":
                            // For a non-empty element, Read moves to the text child, whose Value
                            // is parsed. An empty element leaves DeliveryMode and SaveCopy
                            // unchanged, so SaveCopy becomes true only when a value was present.
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                var value = reader.Value;
                                request.DeliveryMode = DeliverMeetingRequestsTypeParser.ParseDeliverMeetingRequestsType(value);
                                request.SaveCopy = true;
                            }
                            break;

                        default:
                            // Names this switch does not list are not dropped. They are handed to
                            // ParseMailbox, which runs its own read loop on the same reader before
                            // control returns here.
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
