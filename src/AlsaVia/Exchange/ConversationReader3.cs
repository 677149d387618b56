/*
 * Fills one MessageProperties object from a conversation element, mapping each child element name
 * to a fixed property. ReadContent loops over sibling nodes. Text children are read by stepping
 * onto their text node and converting it, often setting a companion boolean as well. List children
 * such as UniqueRecipients, Categories or ItemIds are walked through a subtree reader and stored
 * as arrays. Item-id lists hold mixed entries from four registry-backed id readers, each kept in a
 * field that holds the reader last used. Names the switch does not list are ignored rather than
 * delegated.
 */
using System;
using System.Collections.Generic;


namespace AlsaVia.Exchange
{
    using System.Xml;

    /// <summary>
    /// Reads a single conversation.
    /// </summary>
    internal class ConversationReader3 : AlsaVia.Exchange.ElementReader<AlsaVia.Exchange.MessageProperties>
    {
        /// <summary>
        /// Used both for the single ConversationId child and for ItemId entries inside the item-id
        /// lists. It is reassigned from ItemIdReader.GetInstance each time.
        /// </summary>
        private ItemIdReader itemIdReader;

        /// <summary>
        /// Fetched from OccurrenceItemIdReader.GetInstance under the name RecurringMasterItemId,
        /// and used for that child name in every item-id list.
        /// </summary>
        private OccurrenceItemIdReader occurrenceItemIdReader;

        /// <summary>
        /// Reads RecurringMasterItemIdRanges entries in the ItemIds, GlobalItemIds and DraftItemIds
        /// lists.
        /// </summary>
        private ItemRangesReader itemRangesReader;

        /// <summary>
        /// Fetched from RecurringMasterItemIdReader.GetInstance under the name OccurrenceItemId,
        /// and used for that child name in every item-id list.
        /// </summary>
        private RecurringMasterItemIdReader recurringMasterItemIdReader;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConversationReader3" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public ConversationReader3(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Gets the specified ConversationReader3.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>ConversationReader3.</returns>
        public static ConversationReader3 GetConversationReader(string name)
        {
            // Returns the instance registered under this name when there is one, otherwise builds
            // and registers a new one. ConversationViewReader's repeated calls with "Conversation"
            // therefore share a single reader.
            ConversationReader3 element = ElementObjectRegistry.FindElement<ConversationReader3>(name);
            if (element == null)
            {
                element = new ConversationReader3(name);
                ElementObjectRegistry.RegisterElement(element);
            }

            return element;
        }

        /// <summary>
        /// Load element from xml reader.
        /// </summary>
        /// <param name="reader">Xml reader.</param>
        /// <param name="message">Loaded element item.</param>
        public override void ReadContent(System.Xml.XmlReader reader, AlsaVia.Exchange.MessageProperties message)
        {
            // A true result from ReadUntilElement moves the reader one node further before
            // dispatch begins.
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }

            // A do/while loop, so the starting node is handled before CanReadElement is first
            // consulted.
            do
            {
                // Element and attribute nodes are matched by local name. Every other node type
                // goes straight to the advance step at the end of the loop.
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    // There is no default branch. An unlisted child name is neither read nor
                    // delegated, and the loop simply advances past it.
                    switch (reader.LocalName)
                    {
                        case "ConversationId":
                            // ConversationId is read by the ItemIdReader from its own subtree and
                            // stored in Sender. The outer reader is then passed to
                            // SkipAttributesOfElement.
                            this.itemIdReader = ItemIdReader.GetInstance("ConversationId");
                            message.Sender = this.itemIdReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "ConversationId");
                            break;
                        case "ConversationTopic":
                            // Text children share one pattern. A self-closing element is skipped
                            // and leaves the property unchanged; otherwise Read steps onto the
                            // first child node and its Value is used. For
                            // <ConversationTopic>Hello</ConversationTopic>, Subject becomes
                            // "Hello"; for <ConversationTopic/>, Subject keeps its earlier value.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string topic = reader.Value;
                                message.Subject = topic;
                            }

                            break;
                        case "UniqueRecipients":
                            {
                                // String-list children share one pattern. A subtree reader walks
                                // the element, each String child is read by stepping onto its text
                                // node, and the values are stored as an array that replaces any
                                // earlier one. Two String children give a two-entry array; none
                                // gives an empty array, not null.
                                XmlReader recipientsReader = reader.ReadSubtree();
                                List<string> recipients = new List<string>();

                                while (this.HasMoreContent(recipientsReader))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        string localName = recipientsReader.LocalName;
                                        // Only children named String are collected. Other names
                                        // are passed over by the AdvanceReader call below.
                                        if (localName == "String")
                                        {
                                            recipientsReader.Read();
                                            string value = recipientsReader.Value;
                                            recipients.Add(value);
                                        }
                                    }

                                    this.AdvanceReader(recipientsReader);
                                }

                                // UniqueRecipients ends up in To.
                                message.To = recipients.ToArray();
                            }

                            break;
                        case "GlobalUniqueRecipients":
                            {
                                // Same walk as UniqueRecipients, with the result stored in Cc.
                                XmlReader globalRecipientsReader = reader.ReadSubtree();
                                List<string> globalRecipients = new List<string>();

                                while (this.HasMoreContent(globalRecipientsReader))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        string localName = globalRecipientsReader.LocalName;
                                        if (localName == "String")
                                        {
                                            globalRecipientsReader.Read();
                                            string value = globalRecipientsReader.Value;
                                            globalRecipients.Add(value);
                                        }
                                    }

                                    this.AdvanceReader(globalRecipientsReader);
                                }

                                message.Cc = globalRecipients.ToArray();
                            }

                            break;
                        case "UniqueUnreadSenders":
                            {
                                // Same walk, with UniqueUnreadSenders stored in Bcc.
                                XmlReader unreadSendersReader = reader.ReadSubtree();
                                List<string> unreadSenders = new List<string>();

                                while (this.HasMoreContent(unreadSendersReader))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        string localName = unreadSendersReader.LocalName;
                                        if (localName == "String")
                                        {
                                            unreadSendersReader.Read();
                                            string value = unreadSendersReader.Value;
                                            unreadSenders.Add(value);
                                        }
                                    }

                                    this.AdvanceReader(unreadSendersReader);
                                }

                                message.Bcc = unreadSenders.ToArray();
                            }

                            break;
                        case "GlobalUniqueUnreadSenders":
                            {
                                // Same walk, with GlobalUniqueUnreadSenders stored in ReplyTo.
                                XmlReader globalUnreadSendersReader = reader.ReadSubtree();
                                List<string> globalUnreadSenders = new List<string>();

                                while (this.HasMoreContent(globalUnreadSendersReader))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        string localName = globalUnreadSendersReader.LocalName;
                                        if (localName == "String")
                                        {
                                            globalUnreadSendersReader.Read();
                                            string value = globalUnreadSendersReader.Value;
                                            globalUnreadSenders.Add(value);
                                        }
                                    }

                                    this.AdvanceReader(globalUnreadSendersReader);
                                }

                                message.ReplyTo = globalUnreadSenders.ToArray();
                            }

                            break;
                        case "UniqueSenders":
                            {
                                // Same walk, with UniqueSenders stored in InReplyTo.
                                XmlReader sendersReader = reader.ReadSubtree();
                                List<string> senders = new List<string>();

                                while (this.HasMoreContent(sendersReader))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        string localName = sendersReader.LocalName;
                                        if (localName == "String")
                                        {
                                            sendersReader.Read();
                                            string value = sendersReader.Value;
                                            senders.Add(value);
                                        }
                                    }

                                    this.AdvanceReader(sendersReader);
                                }

                                message.InReplyTo = senders.ToArray();
                            }

                            break;
                        case "GlobalUniqueSenders":
                            {
                                // Same walk, with GlobalUniqueSenders stored in References.
                                XmlReader globalSendersReader = reader.ReadSubtree();
                                List<string> globalSenders = new List<string>();

                                while (this.HasMoreContent(globalSendersReader))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        string localName = globalSendersReader.LocalName;
                                        if (localName == "String")
                                        {
                                            globalSendersReader.Read();
                                            string value = globalSendersReader.Value;
                                            globalSenders.Add(value);
                                        }
                                    }

                                    this.AdvanceReader(globalSendersReader);
                                }

                                message.References = globalSenders.ToArray();
                            }

                            break;
                        case "LastDeliveryTime":
                            // LastDeliveryTime goes through Convert.ToDateTime, which throws
                            // FormatException on text it cannot read as a date. On success
                            // DateSent is set and IsRead is set to true; within this method that
                            // flag is set only here.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                message.DateSent = Convert.ToDateTime(value);
                                message.IsRead = true;
                            }

                            break;
                        case "GlobalLastDeliveryTime":
                            // GlobalLastDeliveryTime fills DateReceived the same way and sets
                            // IsDraft to true.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                message.DateReceived = Convert.ToDateTime(value);
                                message.IsDraft = true;
                            }

                            break;
                        case "Categories":
                            {
                                // Same String-list walk, with Categories stored in the Categories
                                // property.
                                XmlReader categoriesReader = reader.ReadSubtree();
                                List<string> categories = new List<string>();

                                while (this.HasMoreContent(categoriesReader))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        string localName = categoriesReader.LocalName;
                                        if (localName == "String")
                                        {
                                            categoriesReader.Read();
                                            string value = categoriesReader.Value;
                                            categories.Add(value);
                                        }
                                    }

                                    this.AdvanceReader(categoriesReader);
                                }

                                message.Categories = categories.ToArray();
                            }

                            break;
                        case "GlobalCategories":
                            {
                                // Same String-list walk, with GlobalCategories stored in Keywords.
                                XmlReader globalCategoriesReader = reader.ReadSubtree();
                                List<string> globalCategories = new List<string>();

                                while (this.HasMoreContent(globalCategoriesReader))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        string localName = globalCategoriesReader.LocalName;
                                        if (localName == "String")
                                        {
                                            globalCategoriesReader.Read();
                                            string value = globalCategoriesReader.Value;
                                            globalCategories.Add(value);
                                        }
                                    }

                                    this.AdvanceReader(globalCategoriesReader);
                                }

                                message.Keywords = globalCategories.ToArray();
                            }

                            break;
                        case "FlagStatus":
                            // FlagStatusParser.ParseFlagStatus converts the text into FlagStatus,
                            // and IsFlagged is set to true alongside it.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                message.FlagStatus = FlagStatusParser.ParseFlagStatus(value);
                                message.IsFlagged = true;
                            }

                            break;
                        case "GlobalFlagStatus":
                            // GlobalFlagStatus uses the same parser, storing into
                            // ReminderFlagStatus and setting HasAttachments to true.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                message.ReminderFlagStatus = FlagStatusParser.ParseFlagStatus(value);
                                message.HasAttachments = true;
                            }

                            break;
                        case "HasAttachments":
                            // Convert.ToBoolean accepts "true" or "false" in any letter case, with
                            // surrounding whitespace. Anything else, such as "1", throws
                            // FormatException. The result goes to IsSigned, and IsEncrypted is set
                            // to true.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                message.IsSigned = Convert.ToBoolean(value);
                                message.IsEncrypted = true;
                            }

                            break;
                        case "GlobalHasAttachments":
                            // GlobalHasAttachments is parsed the same way into IsImportant, with
                            // IsSpam set to true.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                message.IsImportant = Convert.ToBoolean(value);
                                message.IsSpam = true;
                            }

                            break;
                        case "MessageCount":
                            // Convert.ToInt32 reads a 32-bit signed integer: "12" gives 12. A
                            // value above 2147483647 throws OverflowException, and an element
                            // written as an open and close tag with nothing between yields an
                            // empty Value and a FormatException. MessageCount goes to Size, with
                            // IsForwarded set to true.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                message.Size = Convert.ToInt32(value);
                                message.IsForwarded = true;
                            }

                            break;
                        case "GlobalMessageCount":
                            // GlobalMessageCount is parsed as an integer into Priority, and
                            // IsMeeting is set to true.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                message.Priority = Convert.ToInt32(value);
                                message.IsMeeting = true;
                            }

                            break;
                        case "UnreadCount":
                            // UnreadCount is parsed as an integer into Sensitivity, and IsReply is
                            // set to true.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                message.Sensitivity = Convert.ToInt32(value);
                                message.IsReply = true;
                            }

                            break;
                        case "GlobalUnreadCount":
                            // GlobalUnreadCount is parsed as an integer into Importance, and
                            // IsRecalled is set to true.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                message.Importance = Convert.ToInt32(value);
                                message.IsRecalled = true;
                            }

                            break;
                        case "Size":
                            // Size is parsed as an integer into Position, and IsSubmitted is set
                            // to true.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                message.Position = Convert.ToInt32(value);
                                message.IsSubmitted = true;
                            }

                            break;
                        case "GlobalSize":
                            // GlobalSize is parsed as an integer into Level, and
                            // IsReadReceiptRequested is set to true.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                message.Level = Convert.ToInt32(value);
                                message.IsReadReceiptRequested = true;
                            }

                            break;
                        case "ItemClasses":
                            {
                                // Same list walk as the String lists, but the child name collected
                                // is ItemClass. The array is stored in InternetHeaders.
                                XmlReader itemClassesReader = reader.ReadSubtree();
                                List<string> itemClasses = new List<string>();

                                while (this.HasMoreContent(itemClassesReader))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        string localName = itemClassesReader.LocalName;
                                        // Children named String are not collected here, only
                                        // ItemClass.
                                        if (localName == "ItemClass")
                                        {
                                            itemClassesReader.Read();
                                            string value = itemClassesReader.Value;
                                            itemClasses.Add(value);
                                        }
                                    }

                                    this.AdvanceReader(itemClassesReader);
                                }

                                message.InternetHeaders = itemClasses.ToArray();
                            }

                            break;
                        case "GlobalItemClasses":
                            {
                                // Same ItemClass walk, with GlobalItemClasses stored in
                                // ConversationTopics.
                                XmlReader globalItemClassesReader = reader.ReadSubtree();
                                List<string> globalItemClasses = new List<string>();

                                while (this.HasMoreContent(globalItemClassesReader))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        string localName = globalItemClassesReader.LocalName;
                                        if (localName == "ItemClass")
                                        {
                                            globalItemClassesReader.Read();
                                            string value = globalItemClassesReader.Value;
                                            globalItemClasses.Add(value);
                                        }
                                    }

                                    this.AdvanceReader(globalItemClassesReader);
                                }

                                message.ConversationTopics = globalItemClasses.ToArray();
                            }

                            break;
                        case "Importance":
                            // ImportanceChoicesParser converts Importance into ImportanceChoice,
                            // and HasImportance is set to true.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                message.ImportanceChoice = ImportanceChoicesParser.ParseImportanceChoices(value);
                                message.HasImportance = true;
                            }

                            break;
                        case "GlobalImportance":
                            // GlobalImportance goes through the same ImportanceChoicesParser, into
                            // SensitivityChoice, with HasSensitivity set to true.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                message.SensitivityChoice = ImportanceChoicesParser.ParseImportanceChoices(value);
                                message.HasSensitivity = true;
                            }

                            break;
                        case "ItemIds":
                            {
                                // ItemIds children can be any of four id kinds. Each is dispatched
                                // to its own reader and collected in document order into one
                                // ItemIdentity list. An ItemId followed by an OccurrenceItemId
                                // gives a two-entry array built by two different readers.
                                XmlReader itemIdsReader = reader.ReadSubtree();
                                List<ItemIdentity> itemIds = new List<ItemIdentity>();

                                while (this.HasMoreContent(itemIdsReader))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        string localName = itemIdsReader.LocalName;
                                        // A RecurringMasterItemId child is read with the reader
                                        // from OccurrenceItemIdReader. An OccurrenceItemId child,
                                        // further down, is read with the reader from
                                        // RecurringMasterItemIdReader.
                                        if (localName == "RecurringMasterItemId")
                                        {
                                            this.occurrenceItemIdReader = OccurrenceItemIdReader.GetInstance("RecurringMasterItemId");
                                            itemIds.Add(this.occurrenceItemIdReader.CreateAndRead(itemIdsReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "RecurringMasterItemId");
                                        }
                                        else if (localName == "RecurringMasterItemIdRanges")
                                        {
                                            // RecurringMasterItemIdRanges children are read by the
                                            // ItemRangesReader from their own subtree.
                                            this.itemRangesReader = ItemRangesReader.GetInstance("RecurringMasterItemIdRanges");
                                            itemIds.Add(this.itemRangesReader.CreateAndRead(itemIdsReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "RecurringMasterItemIdRanges");
                                        }
                                        else if (localName == "ItemId")
                                        {
                                            this.itemIdReader = ItemIdReader.GetInstance("ItemId");
                                            itemIds.Add(this.itemIdReader.CreateAndRead(itemIdsReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "ItemId");
                                        }
                                        else if (localName == "OccurrenceItemId")
                                        {
                                            this.recurringMasterItemIdReader = RecurringMasterItemIdReader.GetInstance("OccurrenceItemId");
                                            itemIds.Add(this.recurringMasterItemIdReader.CreateAndRead(itemIdsReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "OccurrenceItemId");
                                        }
                                    }

                                    this.AdvanceReader(itemIdsReader);
                                }

                                // Replaces Recipients. Children with any other name contribute
                                // nothing.
                                message.Recipients = itemIds.ToArray();
                            }

                            break;
                        case "GlobalItemIds":
                            {
                                // GlobalItemIds tests the four names in a different order than
                                // ItemIds but maps each name to the same reader. Because the names
                                // are distinct, the order does not change the result, which goes
                                // to CopyRecipients.
                                XmlReader globalItemIdsReader = reader.ReadSubtree();
                                List<ItemIdentity> globalItemIds = new List<ItemIdentity>();

                                while (this.HasMoreContent(globalItemIdsReader))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        string localName = globalItemIdsReader.LocalName;
                                        if (localName == "RecurringMasterItemIdRanges")
                                        {
                                            this.itemRangesReader = ItemRangesReader.GetInstance("RecurringMasterItemIdRanges");
                                            globalItemIds.Add(this.itemRangesReader.CreateAndRead(globalItemIdsReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "RecurringMasterItemIdRanges");
                                        }
                                        else if (localName == "RecurringMasterItemId")
                                        {
                                            this.occurrenceItemIdReader = OccurrenceItemIdReader.GetInstance("RecurringMasterItemId");
                                            globalItemIds.Add(this.occurrenceItemIdReader.CreateAndRead(globalItemIdsReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "RecurringMasterItemId");
                                        }
                                        else if (localName == "OccurrenceItemId")
                                        {
                                            this.recurringMasterItemIdReader = RecurringMasterItemIdReader.GetInstance("OccurrenceItemId");
                                            globalItemIds.Add(this.recurringMasterItemIdReader.CreateAndRead(globalItemIdsReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "OccurrenceItemId");
                                        }
                                        else if (localName == "ItemId")
                                        {
                                            this.itemIdReader = ItemIdReader.GetInstance("ItemId");
                                            globalItemIds.Add(this.itemIdReader.CreateAndRead(globalItemIdsReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "ItemId");
                                        }
                                    }

                                    this.AdvanceReader(globalItemIdsReader);
                                }

                                message.CopyRecipients = globalItemIds.ToArray();
                            }

                            break;
                        case "LastModifiedTime":
                            // LastModifiedTime is converted with Convert.ToDateTime into
                            // Expiration, and IsExpired is set to true.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                message.Expiration = Convert.ToDateTime(value);
                                message.IsExpired = true;
                            }

                            break;
                        case "InstanceKey":
                            // InstanceKey text is decoded from base64 into the Thumbnail byte
                            // array; text that is not valid base64 throws FormatException. Unlike
                            // most text cases, no flag is set here.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                message.Thumbnail = Convert.FromBase64String(value);
                            }

                            break;
                        case "Preview":
                            // Preview text is stored unchanged in ExternalId, with no flag set.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                message.ExternalId = value;
                            }

                            break;
                        case "NextPredictedAction":
                            // PredictedMessageActionParser converts NextPredictedAction into
                            // PredictedAction, and HasPredictedAction is set to true.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                message.PredictedAction = PredictedMessageActionParser.ParsePredictedMessageAction(value);
                                message.HasPredictedAction = true;
                            }

                            break;
                        case "GroupingAction":
                            // GroupingAction goes through the same parser into SuggestedAction,
                            // with HasSuggestedAction set to true.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                message.SuggestedAction = PredictedMessageActionParser.ParsePredictedMessageAction(value);
                                message.HasSuggestedAction = true;
                            }

                            break;
                        case "MailboxScope":
                            // MailboxSearchLocationTypeParser converts MailboxScope into
                            // SearchLocation, and HasSearchLocation is set to true.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                message.SearchLocation = MailboxSearchLocationTypeParser.ParseMailboxSearchLocationType(value);
                                message.HasSearchLocation = true;
                            }

                            break;
                        case "IconIndex":
                            // IconIndexTypeParser converts IconIndex into the IconIndex property,
                            // and HasIconIndex is set to true.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                message.IconIndex = IconIndexTypeParser.ParseIconIndexType(value);
                                message.HasIconIndex = true;
                            }

                            break;
                        case "GlobalIconIndex":
                            // GlobalIconIndex goes through the same parser into OverlayIcon, with
                            // HasOverlayIcon set to true.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                message.OverlayIcon = IconIndexTypeParser.ParseIconIndexType(value);
                                message.HasOverlayIcon = true;
                            }

                            break;
                        case "DraftItemIds":
                            {
                                // DraftItemIds uses the same four-way id dispatch as ItemIds. The
                                // collected array is stored in Attachments.
                                XmlReader draftItemIdsReader = reader.ReadSubtree();
                                List<ItemIdentity> draftItemIds = new List<ItemIdentity>();

                                while (this.HasMoreContent(draftItemIdsReader))
                                {
                                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        string localName = draftItemIdsReader.LocalName;
                                        if (localName == "RecurringMasterItemId")
                                        {
                                            this.occurrenceItemIdReader = OccurrenceItemIdReader.GetInstance("RecurringMasterItemId");
                                            draftItemIds.Add(this.occurrenceItemIdReader.CreateAndRead(draftItemIdsReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "RecurringMasterItemId");
                                        }
                                        else if (localName == "RecurringMasterItemIdRanges")
                                        {
                                            this.itemRangesReader = ItemRangesReader.GetInstance("RecurringMasterItemIdRanges");
                                            draftItemIds.Add(this.itemRangesReader.CreateAndRead(draftItemIdsReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "RecurringMasterItemIdRanges");
                                        }
                                        else if (localName == "OccurrenceItemId")
                                        {
                                            this.recurringMasterItemIdReader = RecurringMasterItemIdReader.GetInstance("OccurrenceItemId");
                                            draftItemIds.Add(this.recurringMasterItemIdReader.CreateAndRead(draftItemIdsReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "OccurrenceItemId");
                                        }
                                        else if (localName == "ItemId")
                                        {
                                            this.itemIdReader = ItemIdReader.GetInstance("ItemId");
                                            draftItemIds.Add(this.itemIdReader.CreateAndRead(draftItemIdsReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "ItemId");
                                        }
                                    }

                                    this.AdvanceReader(draftItemIdsReader);
                                }

                                // Replaces Attachments even when no recognized id children were
                                // found, leaving an empty array.
                                message.Attachments = draftItemIds.ToArray();
                            }

                            break;
                        case "HasIrm":
                            // HasIrm is parsed with Convert.ToBoolean into IsLocked, and
                            // IsArchived is set to true.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                message.IsLocked = Convert.ToBoolean(value);
                                message.IsArchived = true;
                            }

                            break;
                        case "GlobalHasIrm":
                            // GlobalHasIrm is parsed the same way into IsPinned, and
                            // IsHiddenFromList is set to true.
                            if (!reader.IsEmptyElement)
                            {
                                reader.Read();
                                string value = reader.Value;
                                message.IsPinned = Convert.ToBoolean(value);
                                message.IsHiddenFromList = true;
                            }

                            break;
                    }
                }

                // The reader is advanced only when HasElementName is true. The do/while stops once
                // CanReadElement returns false.
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
