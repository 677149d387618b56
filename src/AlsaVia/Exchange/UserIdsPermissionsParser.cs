/*
 * Reads the content of an element into a ForwardMeetingRequest. UserId children of UserIds are
 * collected into request.Occurrences, and IncludePermissions is read as a boolean into
 * request.SaveCopy. Every other name falls back to the shared MailboxElementParser, which reads
 * Mailbox into the organizer and passes the rest to the common reader. ForwardMeetingRequest must
 * be assignable to MeetingRequestBase for that fallback to compile.
 */
namespace AlsaVia.Exchange {
    using System;
    using System.Collections.Generic;
    using System.Xml;

    internal class UserIdsPermissionsParser : ElementReader<ForwardMeetingRequest> {
        private readonly MailboxElementParser mailboxParser;
        /// <summary>
        /// Replaced by a newly created reader for each UserId child, so it keeps only the last one.
        /// </summary>
        private DelegateUserIdReader userIdReader;

        public UserIdsPermissionsParser(string elementName)
            : base(elementName) {
            // A null name selects the one mailbox parser shared by all the meeting-request
            // parsers.
            this.mailboxParser = MailboxElementParser.GetInstance(null);
        }

        /// <summary>
        /// Returns the cached parser for elementName, registering a new one when none is found.
        /// </summary>
        public static UserIdsPermissionsParser GetInstance(string elementName) {
            var parser = ElementObjectRegistry.FindElement<UserIdsPermissionsParser>(elementName);
            if (parser == null) {
                parser = new UserIdsPermissionsParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        public override void ReadContent(XmlReader reader, ForwardMeetingRequest request) {
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    switch (reader.LocalName) {
                        case "UserIds": {
                            // ReadSubtree bounds the inner loop to the UserIds element and its
                            // descendants.
                            var subtree = reader.ReadSubtree();
                            var list = new List<DelegateUserId>();
                            while (this.HasMoreContent(subtree)) {
                                if (reader.NodeType == XmlNodeType.Element) {
                                    var childName = subtree.LocalName;
                                    if (childName == "UserId") {
                                        this.userIdReader = DelegateUserIdReader.Create("UserId");
                                        list.Add(this.userIdReader.CreateAndRead(subtree.ReadSubtree()));
                                        this.SkipAttributesOfElement(reader, "UserId");
                                    }
                                }
                                this.AdvanceReader(subtree);
                            }
                            // Always assigns a new array, so a UserIds element with no UserId
                            // children clears Occurrences to an empty array.
                            request.Occurrences = list.ToArray();
                            break;
                        }

                        case "IncludePermissions":
                            // ReadContentAsBoolean parses the content in xs:boolean form, so
                            // "true" or "1" gives true and "false" or "0" gives false. The result
                            // is stored in SaveCopy.
                            request.SaveCopy = reader.ReadContentAsBoolean();
                            break;

                        default:
                            // Names this switch does not list go to ParseMailbox, which continues
                            // reading the same reader in its own loop.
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
