/*
 * Fills a SyncFolderHierarchyRequest from an XML element that holds availability parts: a time
 * zone, a list of mailbox data, free/busy view options and suggestion view options. ReadContent
 * walks the element's nodes and hands each known child's subtree to its own reader, then stores
 * the result on a request property. Any child it does not name goes to a shared common reader.
 * Parsers are looked up by element name in ElementObjectRegistry, so one registered instance can
 * serve repeated reads.
 */
namespace AlsaVia.Exchange {
    using System;
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// Reads a SyncFolderHierarchyRequest from availability-style elements: time zone, mailbox
    /// data, free/busy and suggestion options.
    /// </summary>
    internal class AvailabilityOptionsParser : ElementReader<SyncFolderHierarchyRequest> {
        /// <summary>
        /// Fetched once in the constructor with a null name; it handles every element that the
        /// switch in ReadContent does not name.
        /// </summary>
        private readonly ReaderBase commonReader;
        /// <summary>
        /// These reader fields are reassigned in their case just before each use, so nothing from
        /// an earlier call affects a later read.
        /// </summary>
        private TimeZoneReader2 timeZoneReader;
        private AttendeeReader2 mailboxDataReader;
        private FreeBusyOptionsReader freeBusyOptionsReader;
        private SuggestionSettingsReader suggestionSettingsReader;

        public AvailabilityOptionsParser(string elementName)
            : base(elementName) {
            this.commonReader = ReaderBase.GetOrCreate(null);
        }

        /// <summary>
        /// Reuses the parser registered under elementName if there is one; otherwise it creates one
        /// and registers it, so later calls with the same name find that instance.
        /// </summary>
        public static AvailabilityOptionsParser GetInstance(string elementName) {
            var parser = ElementObjectRegistry.FindElement<AvailabilityOptionsParser>(elementName);
            if (parser == null) {
                parser = new AvailabilityOptionsParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        public override void ReadContent(XmlReader reader, SyncFolderHierarchyRequest request) {
            // If the reader was moved onto the element, it steps once more before the loop starts.
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            do {
                // Only element and attribute nodes are matched by name; text, whitespace and other
                // nodes go straight to the advance step below.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    switch (reader.LocalName) {
                        case "TimeZone":
                            this.timeZoneReader = TimeZoneReader2.GetInstance("TimeZone");
                            // The time zone is stored in SyncState.
                            request.SyncState = this.timeZoneReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "TimeZone");
                            break;

                        case "MailboxDataArray": {
                            // Each MailboxData child becomes one entry of FolderShape in document
                            // order; an empty MailboxDataArray gives an empty array.
                            var subtree = reader.ReadSubtree();
                            var list = new List<MeetingAttendee>();
                            // The subtree is advanced on every pass, including for children that
                            // are not MailboxData, which are skipped. For example, two MailboxData
                            // children with a comment between them give a two-entry array.
                            while (this.HasMoreContent(subtree)) {
                                // The element check and the name both come from the subtree.
                                if (subtree.NodeType == XmlNodeType.Element) {
                                    var childName = subtree.LocalName;
                                    if (childName == "MailboxData") {
                                        this.mailboxDataReader = AttendeeReader2.GetOrCreate("MailboxData");
                                        // Each MailboxData gets its own nested subtree, so its
                                        // reader sees only that child's content.
                                        list.Add(this.mailboxDataReader.CreateAndRead(subtree.ReadSubtree()));
                                        this.SkipAttributesOfElement(subtree, "MailboxData");
                                    }
                                }
                                this.AdvanceReader(subtree);
                            }
                            // A second MailboxDataArray replaces the earlier array instead of
                            // adding to it.
                            request.FolderShape = list.ToArray();
                            break;
                        }

                        case "FreeBusyViewOptions":
                            this.freeBusyOptionsReader = FreeBusyOptionsReader.GetOrCreate("FreeBusyViewOptions");
                            // The free/busy view options are stored in SyncScope.
                            request.SyncScope = this.freeBusyOptionsReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "FreeBusyViewOptions");
                            break;

                        case "SuggestionsViewOptions":
                            this.suggestionSettingsReader = SuggestionSettingsReader.GetOrCreate("SuggestionsViewOptions");
                            // The suggestions view options are stored in Paging.
                            request.Paging = this.suggestionSettingsReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "SuggestionsViewOptions");
                            break;

                        default:
                            // Other elements go to the common reader.
                            this.commonReader.ReadCommonElement(reader, request);
                            break;
                    }
                }
                // The reader is advanced only when HasElementName is true, and the loop repeats
                // while CanReadElement allows it.
                if (HasElementName) {
                    this.AdvanceReader(reader);
                }
            } while (this.CanReadElement(reader));
        }
    }
}
