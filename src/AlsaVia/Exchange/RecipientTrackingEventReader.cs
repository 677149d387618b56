/*
 * Fills a RecipientEntry from one recipient tracking event element by dispatching on child local
 * names. Most children are single text values copied into string properties, and Date is parsed as
 * a DateTime. BccRecipient and HiddenRecipient are parsed as booleans, each paired with a flag
 * that is raised on success. Recipient goes through the registered e-mail address parser, while
 * EventData strings and Properties entries are collected into arrays. MessageTrackingReportReader
 * fetches this reader from the registry for each RecipientTrackingEvent child.
 */
namespace AlsaVia.Exchange
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// Reads a recipient tracking event from the XML schema.
    /// </summary>
    internal class RecipientTrackingEventReader : ElementReader<RecipientEntry>
    {
        /// <summary>
        /// The e-mail address reader.
        /// </summary>
        private EmailAddressParser addressParser;

        /// <summary>
        /// The tracking property type reader.
        /// </summary>
        private TrackingPropertyReader propertyReader;

        /// <summary>
        /// Initializes a new instance of the AlsaVia.Exchange.RecipientTrackingEventReader class.
        /// </summary>
        /// <param name="name">The element name.</param>
        public RecipientTrackingEventReader(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Returns the registered reader with the specified name, creating and registering it when missing.
        /// </summary>
        /// <param name="name">The element name.</param>
        public static RecipientTrackingEventReader GetCached(string name)
        {
            // The registry is searched first; a reader is created and registered only when none
            // exists under this name.
            RecipientTrackingEventReader cached;

            cached = ElementObjectRegistry.FindElement<RecipientTrackingEventReader>(name);
            if (cached == null)
            {
                cached = new RecipientTrackingEventReader(name);
                ElementObjectRegistry.RegisterElement(cached);
            }

            return cached;
        }

        /// <summary>
        /// Deserializes the object in the specified node.
        /// </summary>
        /// <param name="reader">The XML node with the serialized object.</param>
        /// <param name="trackingEvent">The recipient tracking event.</param>
        public override void ReadContent(XmlReader reader, RecipientEntry trackingEvent)
        {
            // One extra AdvanceReader step runs when ReadUntilElement returns true, before the
            // first node is dispatched.
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            
            // The body runs at least once and continues while CanReadElement returns true.
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    // An unknown child falls to the default case and leaves the entry unchanged.
                    switch (reader.LocalName)
                    {
                        case "Date":
                            // Date is parsed with Convert.ToDateTime under the current culture,
                            // and empty text throws FormatException. No set flag is raised
                            // alongside it, so a missing or self-closing Date leaves CreatedTime
                            // at its previous value.
                            if (reader.IsEmptyElement == false)
                            {
                                reader.Read();
                                string dateText = reader.Value;
                                trackingEvent.CreatedTime = Convert.ToDateTime(dateText);
                            }

                            break;
                        case "Recipient":
                            // The address parser is fetched under the name Recipient and reads
                            // only this element's subtree into Mailbox.
                            this.addressParser = EmailAddressParser.GetOrCreate("Recipient");
                            trackingEvent.Mailbox = this.addressParser.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "Recipient");
                            break;
                        case "DeliveryStatus":
                            // For each plain text child, a self-closing element leaves the
                            // property untouched. An open and close pair with no text stores an
                            // empty string, because Read lands on the end tag, whose Value is
                            // empty.
                            if (reader.IsEmptyElement == false)
                            {
                                reader.Read();
                                string deliveryStatus = reader.Value;
                                // DeliveryStatus is kept as raw text in DisplayName; it is not
                                // converted to any other type here.
                                trackingEvent.DisplayName = deliveryStatus;
                            }

                            break;
                        case "EventDescription":
                            if (reader.IsEmptyElement == false)
                            {
                                reader.Read();
                                string eventDescription = reader.Value;
                                trackingEvent.Alias = eventDescription;
                            }

                            break;
                        case "EventData":
                            // EventData gathers the text of each String child, in document order,
                            // into a fresh list; Emails is therefore replaced, and an element
                            // without String children yields a zero-length array.
                            XmlReader eventDataReader = reader.ReadSubtree();
                            List<string> eventData = new List<string>();
                            while (this.HasMoreContent(eventDataReader))
                            {
                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    switch (eventDataReader.LocalName)
                                    {
                                        case "String":
                                            // Read moves from the String start tag to its text,
                                            // and that Value is added; an open and close pair
                                            // without text adds an empty string.
                                            eventDataReader.Read();
                                            string eventDataItem = eventDataReader.Value;
                                            eventData.Add(eventDataItem);
                                            break;
                                        default:
                                            // Do nothing.
                                            break;
                                    }
                                }

                                this.AdvanceReader(eventDataReader);
                            }

                            trackingEvent.Emails = eventData.ToArray();
                            break;
                        case "Server":
                            if (reader.IsEmptyElement == false)
                            {
                                reader.Read();
                                string server = reader.Value;
                                // Server text is stored in Title exactly as read.
                                trackingEvent.Title = server;
                            }

                            break;
                        case "InternalId":
                            if (reader.IsEmptyElement == false)
                            {
                                reader.Read();
                                string internalId = reader.Value;
                                trackingEvent.Department = internalId;
                            }

                            break;
                        case "BccRecipient":
                            if (reader.IsEmptyElement == false)
                            {
                                reader.Read();
                                string bccRecipientText = reader.Value;
                                // Convert.ToBoolean accepts True or False in any letter case, with
                                // surrounding white space; other text such as 1 throws
                                // FormatException before IsModerated is touched. IsHidden takes
                                // the parsed value, and IsModerated becomes true only once a value
                                // has been read.
                                trackingEvent.IsHidden = Convert.ToBoolean(bccRecipientText);
                                trackingEvent.IsModerated = true;
                            }

                            break;
                        case "HiddenRecipient":
                            if (reader.IsEmptyElement == false)
                            {
                                reader.Read();
                                string hiddenRecipientText = reader.Value;
                                // Same pairing: IsMembersSet holds the parsed value and
                                // IsOwnersSet is raised only after parsing succeeds, so a
                                // self-closing HiddenRecipient leaves both unchanged.
                                trackingEvent.IsMembersSet = Convert.ToBoolean(hiddenRecipientText);
                                trackingEvent.IsOwnersSet = true;
                            }

                            break;
                        case "UniquePathId":
                            // UniquePathId and RootAddress are stored as raw text in Notes and
                            // Language respectively.
                            if (reader.IsEmptyElement == false)
                            {
                                reader.Read();
                                string uniquePathId = reader.Value;
                                trackingEvent.Notes = uniquePathId;
                            }

                            break;
                        case "RootAddress":
                            if (reader.IsEmptyElement == false)
                            {
                                reader.Read();
                                string rootAddress = reader.Value;
                                trackingEvent.Language = rootAddress;
                            }

                            break;
                        case "Properties":
                            // Properties become AliasEntry2 items read by the cached
                            // TrackingPropertyReader, replacing Aliases as a whole.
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

                            trackingEvent.Aliases = properties.ToArray();
                            break;
                        default:
                            // Do nothing.
                            break;
                    }
                }

                // The reader advances only when HasElementName is true; the loop then asks
                // CanReadElement whether another node belongs to this event.
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
