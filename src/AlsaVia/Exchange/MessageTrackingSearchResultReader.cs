/*
 * Reads one message-tracking search result into a RecipientAliasEntry. Text children are copied
 * into string fields or, for SubmittedTime, converted to a DateTime. Sender, PurportedSender and
 * each Mailbox under Recipients are parsed into addresses by EmailAddressParser instances fetched
 * per element name, and Properties children are read as tracking properties. There is no default
 * branch, so elements with other names are not stored.
 */
using System;
using System.Collections.Generic;
using System.Xml;
#pragma warning disable 1591

namespace AlsaVia.Exchange
{
    internal class MessageTrackingSearchResultReader : ElementReader<RecipientAliasEntry>
    {
        /// <summary>
        /// One field serves all three address element names; it holds whichever parser was fetched
        /// last.
        /// </summary>
        private EmailAddressParser addressParser;
        private TrackingPropertyReader propertyReader;
        public MessageTrackingSearchResultReader(string elementName)
            : base(elementName)
        {
        }

        /// <summary>
        /// Lookup by element name in the registry; only a miss creates and registers a new reader.
        /// </summary>
        public static MessageTrackingSearchResultReader GetReader(string elementName)
        {
            MessageTrackingSearchResultReader instance = ElementObjectRegistry.FindElement<MessageTrackingSearchResultReader>(elementName);
            if (instance == null)
            {
                instance = new MessageTrackingSearchResultReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        public override void ReadContent(XmlReader reader, RecipientAliasEntry entry)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    // Field mapping: Subject to Name, MessageTrackingReportId to Alias,
                    // PreviousHopServer to Address, FirstHopServer to Description; each is set
                    // only for a non-empty element.
                    switch (reader.LocalName)
                    {
                        case "Subject":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string subject = reader.Value;
                                entry.Name = subject;
                            }
                            break;
                        case "Sender":
                            // Each address element name has its own parser registration, and the
                            // results land in different fields: Sender in Mailbox, PurportedSender
                            // in Owner.
                            this.addressParser = EmailAddressParser.GetOrCreate("Sender");
                            entry.Mailbox = this.addressParser.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "Sender");
                            break;
                        case "PurportedSender":
                            this.addressParser = EmailAddressParser.GetOrCreate("PurportedSender");
                            entry.Owner = this.addressParser.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "PurportedSender");
                            break;
                        // Every Mailbox child of Recipients becomes one MailboxAddress in document
                        // order; the resulting array replaces Members, and with no Mailbox
                        // children Members becomes empty.
                        case "Recipients":
                            {
                                XmlReader recipientsReader = reader.ReadSubtree();
                                List<MailboxAddress> list = new List<MailboxAddress>();
                                while (this.HasMoreContent(recipientsReader))
                                {
                                    if (reader.NodeType == XmlNodeType.Element)
                                    {
                                        string childName;
                                        if ((childName = recipientsReader.LocalName) != null)
                                        {
                                            if (childName == "Mailbox")
                                            {
                                                this.addressParser = EmailAddressParser.GetOrCreate("Mailbox");
                                                list.Add(this.addressParser.CreateAndRead(recipientsReader.ReadSubtree()));
                                                this.SkipAttributesOfElement(reader, "Mailbox");
                                            }
                                        }
                                    }
                                    this.AdvanceReader(recipientsReader);
                                }
                                entry.Members = list.ToArray();
                                break;
                            }
                        case "SubmittedTime":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string submittedTime = reader.Value;
                                // Convert.ToDateTime parses with the current culture and throws
                                // FormatException on text it cannot read; nothing here catches it,
                                // so the exception leaves ReadContent.
                                entry.CreatedTime = Convert.ToDateTime(submittedTime);
                            }
                            break;
                        case "MessageTrackingReportId":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string reportId = reader.Value;
                                entry.Alias = reportId;
                            }
                            break;
                        case "PreviousHopServer":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string previousHop = reader.Value;
                                entry.Address = previousHop;
                            }
                            break;
                        case "FirstHopServer":
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string firstHop = reader.Value;
                                entry.Description = firstHop;
                            }
                            break;
                        // Tracking properties are gathered the same way as in the response reader,
                        // and the array replaces Aliases.
                        case "Properties":
                            {
                                XmlReader propertiesReader = reader.ReadSubtree();
                                List<AliasEntry2> list2 = new List<AliasEntry2>();
                                while (this.HasMoreContent(propertiesReader))
                                {
                                    if (reader.NodeType == XmlNodeType.Element)
                                    {
                                        string childName;
                                        if ((childName = propertiesReader.LocalName) != null)
                                        {
                                            if (childName == "TrackingPropertyType")
                                            {
                                                this.propertyReader = TrackingPropertyReader.GetCached("TrackingPropertyType");
                                                list2.Add(this.propertyReader.CreateAndRead(propertiesReader.ReadSubtree()));
                                                this.SkipAttributesOfElement(reader, "TrackingPropertyType");
                                            }
                                        }
                                    }
                                    this.AdvanceReader(propertiesReader);
                                }
                                entry.Aliases = list2.ToArray();
                                break;
                            }
                    }
                }
                // Outer advance step, skipped when this reader has no element name; CanReadElement
                // decides whether another child is processed.
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
#pragma warning restore 1591
