/*
 * Fills a RecipientGroup from a message tracking report element by walking the reader's nodes and
 * dispatching on each child's local name. Subject and SubmitTime are read from the node that
 * follows their start tag. Sender and PurportedSender are handed to a registered e-mail address
 * parser over a subtree reader. The three containers, OriginalRecipients, RecipientTrackingEvents
 * and Properties, are walked item by item into new lists that replace the matching arrays on the
 * report. Nested readers are fetched from ElementObjectRegistry by element name at the point of
 * use, and RecipientTrackingEventReader and TrackingPropertyReader fill each event and property in
 * turn.
 */
namespace AlsaVia.Exchange
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// Reads a message tracking report from the XML schema.
    /// </summary>
    internal class MessageTrackingReportReader : ElementReader<RecipientGroup>
    {
        /// <summary>
        /// The e-mail address reader.
        /// </summary>
        private EmailAddressParser addressParser;

        /// <summary>
        /// The recipient tracking event reader.
        /// </summary>
        private RecipientTrackingEventReader trackingEventReader;

        /// <summary>
        /// The tracking property type reader.
        /// </summary>
        private TrackingPropertyReader propertyReader;

        /// <summary>
        /// Initializes a new instance of the AlsaVia.Exchange.MessageTrackingReportReader class.
        /// </summary>
        /// <param name="name">The element name.</param>
        public MessageTrackingReportReader(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Returns the registered reader with the specified name, creating and registering it when missing.
        /// </summary>
        /// <param name="name">The element name.</param>
        public static MessageTrackingReportReader GetCached(string name)
        {
            // Lookup-or-create keyed on the element name: the registry is asked first, so a reader
            // for a given name is built only when none is registered yet.
            MessageTrackingReportReader cached;

            cached = ElementObjectRegistry.FindElement<MessageTrackingReportReader>(name);
            // On a miss the reader is built and registered, so a later call with the same name
            // finds this instance instead of building another.
            if (cached == null)
            {
                cached = new MessageTrackingReportReader(name);
                ElementObjectRegistry.RegisterElement(cached);
            }

            return cached;
        }

        /// <summary>
        /// Deserializes the object in the specified node.
        /// </summary>
        /// <param name="reader">The XML node with the serialized object.</param>
        /// <param name="report">The message tracking report.</param>
        public override void ReadContent(XmlReader reader, RecipientGroup report)
        {
            // ReadUntilElement decides whether one extra AdvanceReader step runs before dispatch;
            // when it returns false, the loop starts on the node the reader already sits on.
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            
            // The body runs at least once, so the node reached above is inspected before
            // CanReadElement is first consulted.
            do
            {
                // Only element and attribute nodes reach the switch; text, whitespace and end-tag
                // nodes fall straight through to the advance step.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    // Matching uses the local name alone, so a prefix on the child does not change
                    // which case runs; unknown names leave the report unchanged.
                    switch (reader.LocalName)
                    {
                        case "Sender":
                            // Sender fills Owner; the parser is fetched under the element's own
                            // name and reads from a subtree reader limited to this element and its
                            // descendants.
                            this.addressParser = EmailAddressParser.GetOrCreate("Sender");
                            report.Owner = this.addressParser.CreateAndRead(reader.ReadSubtree());
                            // SkipAttributesOfElement runs after the subtree read, with the same
                            // element name, before control returns to the outer loop.
                            this.SkipAttributesOfElement(reader, "Sender");
                            break;
                        case "PurportedSender":
                            // PurportedSender goes to Manager through the same field, now
                            // reassigned to the parser registered under this name; the field only
                            // holds the parser used last.
                            this.addressParser = EmailAddressParser.GetOrCreate("PurportedSender");
                            report.Manager = this.addressParser.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "PurportedSender");
                            break;
                        case "Subject":
                            // A self-closing Subject leaves DisplayName unchanged. Otherwise Read
                            // moves to the first child node and its Value is taken; for an open
                            // and close pair with nothing between, that node is the end tag, whose
                            // Value is empty, so DisplayName becomes an empty string.
                            if (reader.IsEmptyElement == false)
                            {
                                reader.Read();
                                string subject = reader.Value;
                                report.DisplayName = subject;
                            }

                            break;
                        case "SubmitTime":
                            // Convert.ToDateTime parses with the current culture; empty or
                            // unparseable text throws FormatException, and a value ending in Z or
                            // carrying an offset comes back converted to local time.
                            if (reader.IsEmptyElement == false)
                            {
                                reader.Read();
                                string submitTimeText = reader.Value;
                                report.CreatedTime = Convert.ToDateTime(submitTimeText);
                                // IsCreatedSet is raised only after the parse succeeds, so a
                                // missing or self-closing SubmitTime leaves both it and
                                // CreatedTime as they were.
                                report.IsCreatedSet = true;
                            }

                            break;
                        case "OriginalRecipients":
                            // Each container case walks its own subtree reader with HasMoreContent
                            // and AdvanceReader, adding one item per matching child in document
                            // order; the list is new each time, so a repeated container replaces
                            // the array instead of extending it.
                            XmlReader recipientsReader = reader.ReadSubtree();
                            List<MailboxAddress> recipients = new List<MailboxAddress>();
                            while (this.HasMoreContent(recipientsReader))
                            {
                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    switch (recipientsReader.LocalName)
                                    {
                                        // Each Address child becomes one MailboxAddress through
                                        // the parser registered under Address; other children are
                                        // passed over.
                                        case "Address":
                                            this.addressParser = EmailAddressParser.GetOrCreate("Address");
                                            recipients.Add(this.addressParser.CreateAndRead(recipientsReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "Address");
                                            break;
                                        default:
                                            // Do nothing.
                                            break;
                                    }
                                }

                                this.AdvanceReader(recipientsReader);
                            }

                            // With no Address children the result is a zero-length array, not
                            // null.
                            report.Members = recipients.ToArray();
                            break;
                        case "RecipientTrackingEvents":
                            // Events are built by the cached RecipientTrackingEventReader, which
                            // fills one RecipientEntry per RecipientTrackingEvent child.
                            XmlReader eventsReader = reader.ReadSubtree();
                            List<RecipientEntry> trackingEvents = new List<RecipientEntry>();
                            while (this.HasMoreContent(eventsReader))
                            {
                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    switch (eventsReader.LocalName)
                                    {
                                        case "RecipientTrackingEvent":
                                            this.trackingEventReader = RecipientTrackingEventReader.GetCached("RecipientTrackingEvent");
                                            trackingEvents.Add(this.trackingEventReader.CreateAndRead(eventsReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "RecipientTrackingEvent");
                                            break;
                                        default:
                                            // Do nothing.
                                            break;
                                    }
                                }

                                this.AdvanceReader(eventsReader);
                            }

                            // Entries is replaced as a whole; an empty container yields an empty
                            // array.
                            report.Entries = trackingEvents.ToArray();
                            break;
                        case "Properties":
                            // Properties are name and value pairs read by TrackingPropertyReader
                            // into AliasEntry2 items and stored on Aliases.
                            XmlReader propertiesReader = reader.ReadSubtree();
                            List<AliasEntry2> properties = new List<AliasEntry2>();
                            while (this.HasMoreContent(propertiesReader))
                            {
                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    switch (propertiesReader.LocalName)
                                    {
                                        case "TrackingPropertyType":
                                            this.propertyReader = TrackingPropertyReader.GetCached("TrackingPropertyType");
                                            properties.Add(this.propertyReader.CreateAndRead(propertiesReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "TrackingPropertyType");
                                            break;
                                        default:
                                            // Do nothing.
                                            break;
                                    }
                                }

                                this.AdvanceReader(propertiesReader);
                            }

                            report.Aliases = properties.ToArray();
                            break;
                        default:
                            // Do nothing.
                            break;
                    }
                }

                // When HasElementName is false the reader is not advanced here, and CanReadElement
                // is checked with the reader where the case left it.
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
