/*
 * Reads the content of an element into a CancelMeetingRequest. Each UserId child of UserIds is
 * read by DelegateUserIdReader and collected into request.Occurrences, and every other name is
 * passed to the shared MailboxElementParser, which handles Mailbox and sends the rest to the
 * common reader. CancelMeetingRequest must be assignable to MeetingRequestBase for that fallback
 * call to compile. GetInstance caches parsers by element name.
 */
namespace AlsaVia.Exchange {
    using System;
    using System.Collections.Generic;
    using System.Xml;

    internal class UserIdsParser : ElementReader<CancelMeetingRequest> {
        private readonly MailboxElementParser mailboxParser;
        /// <summary>
        /// A new DelegateUserIdReader is created for every UserId child, and this field keeps the
        /// last one.
        /// </summary>
        private DelegateUserIdReader userIdReader;

        public UserIdsParser(string elementName)
            : base(elementName) {
            // Uses the mailbox parser registered under a null name, which is shared with the other
            // meeting-request parsers.
            this.mailboxParser = MailboxElementParser.GetInstance(null);
        }

        /// <summary>
        /// Returns the parser registered for elementName, creating and registering one if the
        /// lookup returns null.
        /// </summary>
        public static UserIdsParser GetInstance(string elementName) {
            var parser = ElementObjectRegistry.FindElement<UserIdsParser>(elementName);
            if (parser == null) {
                parser = new UserIdsParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        public override void ReadContent(XmlReader reader, CancelMeetingRequest request) {
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    var localName = reader.LocalName;
                    if (localName == "UserIds") {
                        // The subtree reader stops at the UserIds closing tag, which ends the
                        // inner loop.
                        var subtree = reader.ReadSubtree();
                        var list = new List<DelegateUserId>();
                        while (this.HasMoreContent(subtree)) {
                            if (reader.NodeType == XmlNodeType.Element) {
                                var childName = subtree.LocalName;
                                // Children named anything other than UserId are stepped over
                                // without being read.
                                if (childName == "UserId") {
                                    this.userIdReader = DelegateUserIdReader.Create("UserId");
                                    list.Add(this.userIdReader.CreateAndRead(subtree.ReadSubtree()));
                                    this.SkipAttributesOfElement(reader, "UserId");
                                }
                            }
                            this.AdvanceReader(subtree);
                        }
                        // Occurrences becomes a new array, which is empty when UserIds contains no
                        // UserId children.
                        request.Occurrences = list.ToArray();
                    }
                    else {
                        // ParseMailbox runs its own read loop on this reader before control comes
                        // back to this loop.
                        this.mailboxParser.ParseMailbox(reader, request);
                    }
                }
                if (HasElementName) {
                    this.AdvanceReader(reader);
                }
            } while (this.CanReadElement(reader));
        }
    }
}
