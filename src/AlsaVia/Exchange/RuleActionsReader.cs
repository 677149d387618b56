/*
 * Fills a RuleExceptions object from the actions element of an inbox rule, dispatching each
 * recognized child by local name. String lists and Address lists are gathered into fresh arrays.
 * CopyToFolder and MoveToFolder are read by a registered FolderTargetReader,
 * ServerReplyWithMessage by ItemIdReader and MarkImportance through ImportanceChoicesParser, while
 * the boolean actions are parsed with Convert.ToBoolean. Each boolean or importance value is
 * paired with a second property that is set to true only when a value was read, which separates an
 * absent action from one read as false. Unknown children are ignored.
 */
namespace AlsaVia.Exchange
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// Reads the actions of an inbox rule from the XML schema.
    /// </summary>
    internal class RuleActionsReader : ElementReader<RuleExceptions>
    {
        /// <summary>
        /// The target folder reader.
        /// </summary>
        private FolderTargetReader folderTargetReader;

        /// <summary>
        /// The e-mail address reader.
        /// </summary>
        private EmailAddressParser addressParser;

        /// <summary>
        /// The item identifier reader.
        /// </summary>
        private ItemIdReader itemIdReader;

        /// <summary>
        /// Initializes a new instance of the AlsaVia.Exchange.RuleActionsReader class.
        /// </summary>
        /// <param name="name">The element name.</param>
        public RuleActionsReader(string name)
            : base(name)
        {
        }
        
        /// <summary>
        /// Returns the registered reader with the specified name, creating and registering it when missing.
        /// </summary>
        /// <param name="name">The element name.</param>
        public static RuleActionsReader GetCached(string name)
        {
            // Lookup-or-create keyed on the element name through ElementObjectRegistry; a reader
            // is constructed and registered only on a miss.
            RuleActionsReader cached;

            cached = ElementObjectRegistry.FindElement<RuleActionsReader>(name);
            if (cached == null)
            {
                cached = new RuleActionsReader(name);
                ElementObjectRegistry.RegisterElement(cached);
            }

            return cached;
        }

        /// <summary>
        /// Deserializes the object in the specified node.
        /// </summary>
        /// <param name="reader">The XML node with the serialized object.</param>
        /// <param name="actions">The rule actions.</param>
        public override void ReadContent(XmlReader reader, RuleExceptions actions)
        {
            // If ReadUntilElement returns true, one AdvanceReader step runs before the first
            // dispatch; otherwise the current node is examined as it is.
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            
            // At least one node is dispatched; later passes continue while CanReadElement returns
            // true.
            do
            {
                // Only element and attribute nodes reach the switch; other node types fall through
                // to the advance step.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "AssignCategories":
                            // AssignCategories collects the text of each String child into Words,
                            // in document order. The list is new, so the array is replaced, and an
                            // element with no String children gives a zero-length array.
                            XmlReader categoriesReader = reader.ReadSubtree();
                            List<string> categories = new List<string>();
                            while (this.HasMoreContent(categoriesReader))
                            {
                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    switch (categoriesReader.LocalName)
                                    {
                                        case "String":
                                            // Read steps from the String start tag to its content;
                                            // an open and close pair with no text adds an empty
                                            // string.
                                            categoriesReader.Read();
                                            string category = categoriesReader.Value;
                                            categories.Add(category);
                                            break;
                                        default:
                                            // Do nothing.
                                            break;
                                    }
                                }

                                this.AdvanceReader(categoriesReader);
                            }

                            actions.Words = categories.ToArray();
                            break;
                        case "CopyToFolder":
                            // The folder target reader is fetched under the name CopyToFolder,
                            // while MoveToFolder uses the same type under its own name; the result
                            // replaces FromAddresses.
                            this.folderTargetReader = FolderTargetReader.GetCached("CopyToFolder");
                            actions.FromAddresses = this.folderTargetReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "CopyToFolder");
                            break;
                        case "Delete":
                            // Delete is parsed with Convert.ToBoolean, which accepts True or False
                            // in any case with surrounding white space. Text such as 1, or an
                            // empty value, throws FormatException before IsSubjectSet is raised,
                            // and a self-closing Delete leaves both properties unchanged.
                            if (reader.IsEmptyElement == false)
                            {
                                reader.Read();
                                string deleteText = reader.Value;
                                actions.IsFromSet = Convert.ToBoolean(deleteText);
                                actions.IsSubjectSet = true;
                            }

                            break;
                        case "ForwardAsAttachmentToRecipients":
                            // Each Address child becomes one MailboxAddress through the parser
                            // registered under Address, and the result replaces Recipients.
                            XmlReader attachmentRecipientsReader = reader.ReadSubtree();
                            List<MailboxAddress> attachmentRecipients = new List<MailboxAddress>();
                            while (this.HasMoreContent(attachmentRecipientsReader))
                            {
                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    switch (attachmentRecipientsReader.LocalName)
                                    {
                                        case "Address":
                                            this.addressParser = EmailAddressParser.GetOrCreate("Address");
                                            attachmentRecipients.Add(this.addressParser.CreateAndRead(attachmentRecipientsReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "Address");
                                            break;
                                        default:
                                            // Do nothing.
                                            break;
                                    }
                                }

                                this.AdvanceReader(attachmentRecipientsReader);
                            }

                            actions.Recipients = attachmentRecipients.ToArray();
                            break;
                        case "ForwardToRecipients":
                            // The four recipient lists share one shape and one parser name but end
                            // up in different properties: ForwardToRecipients fills Senders,
                            // RedirectToRecipients fills Cc and SendSMSAlertToRecipients fills
                            // Bcc.
                            XmlReader forwardRecipientsReader = reader.ReadSubtree();
                            List<MailboxAddress> forwardRecipients = new List<MailboxAddress>();
                            while (this.HasMoreContent(forwardRecipientsReader))
                            {
                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    switch (forwardRecipientsReader.LocalName)
                                    {
                                        case "Address":
                                            this.addressParser = EmailAddressParser.GetOrCreate("Address");
                                            forwardRecipients.Add(this.addressParser.CreateAndRead(forwardRecipientsReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "Address");
                                            break;
                                        default:
                                            // Do nothing.
                                            break;
                                    }
                                }

                                this.AdvanceReader(forwardRecipientsReader);
                            }

                            actions.Senders = forwardRecipients.ToArray();
                            break;
                        case "MarkImportance":
                            // MarkImportance text is converted by
                            // ImportanceChoicesParser.ParseImportanceChoices, and IsImportanceSet
                            // is raised only after that call returns.
                            if (reader.IsEmptyElement == false)
                            {
                                reader.Read();
                                string importanceText = reader.Value;
                                actions.Importance = ImportanceChoicesParser.ParseImportanceChoices(importanceText);
                                actions.IsImportanceSet = true;
                            }

                            break;
                        case "MarkAsRead":
                            // MarkAsRead stores the parsed boolean in IsSensitivitySet and then
                            // raises IsHasAttachmentsSet; a parse failure throws before either is
                            // written.
                            if (reader.IsEmptyElement == false)
                            {
                                reader.Read();
                                string markAsReadText = reader.Value;
                                actions.IsSensitivitySet = Convert.ToBoolean(markAsReadText);
                                actions.IsHasAttachmentsSet = true;
                            }

                            break;
                        case "MoveToFolder":
                            // The result goes to SentTo. FolderTargetReader assigns Addresses for
                            // each DistinguishedFolderId, AddressListId or FolderId child it
                            // meets, so when more than one appears, the last one wins.
                            this.folderTargetReader = FolderTargetReader.GetCached("MoveToFolder");
                            actions.SentTo = this.folderTargetReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "MoveToFolder");
                            break;
                        case "PermanentDelete":
                            // PermanentDelete follows the same pairing: IsSentToSet gets the
                            // parsed value and IsMeSet becomes true.
                            if (reader.IsEmptyElement == false)
                            {
                                reader.Read();
                                string permanentDeleteText = reader.Value;
                                actions.IsSentToSet = Convert.ToBoolean(permanentDeleteText);
                                actions.IsMeSet = true;
                            }

                            break;
                        case "RedirectToRecipients":
                            // Each Address child adds one entry in document order; with none, Cc
                            // becomes an empty array.
                            XmlReader redirectRecipientsReader = reader.ReadSubtree();
                            List<MailboxAddress> redirectRecipients = new List<MailboxAddress>();
                            while (this.HasMoreContent(redirectRecipientsReader))
                            {
                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    switch (redirectRecipientsReader.LocalName)
                                    {
                                        case "Address":
                                            this.addressParser = EmailAddressParser.GetOrCreate("Address");
                                            redirectRecipients.Add(this.addressParser.CreateAndRead(redirectRecipientsReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "Address");
                                            break;
                                        default:
                                            // Do nothing.
                                            break;
                                    }
                                }

                                this.AdvanceReader(redirectRecipientsReader);
                            }

                            actions.Cc = redirectRecipients.ToArray();
                            break;
                        case "SendSMSAlertToRecipients":
                            // SMS alert recipients follow the same Address walk, and the array
                            // replaces Bcc.
                            XmlReader alertRecipientsReader = reader.ReadSubtree();
                            List<MailboxAddress> alertRecipients = new List<MailboxAddress>();
                            while (this.HasMoreContent(alertRecipientsReader))
                            {
                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    switch (alertRecipientsReader.LocalName)
                                    {
                                        case "Address":
                                            this.addressParser = EmailAddressParser.GetOrCreate("Address");
                                            alertRecipients.Add(this.addressParser.CreateAndRead(alertRecipientsReader.ReadSubtree()));
                                            this.SkipAttributesOfElement(reader, "Address");
                                            break;
                                        default:
                                            // Do nothing.
                                            break;
                                    }
                                }

                                this.AdvanceReader(alertRecipientsReader);
                            }

                            actions.Bcc = alertRecipients.ToArray();
                            break;
                        case "ServerReplyWithMessage":
                            // ItemIdReader is obtained through GetInstance rather than GetCached,
                            // under the name ServerReplyWithMessage, and reads this element's
                            // subtree into ItemId.
                            this.itemIdReader = ItemIdReader.GetInstance("ServerReplyWithMessage");
                            actions.ItemId = this.itemIdReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "ServerReplyWithMessage");
                            break;
                        case "StopProcessingRules":
                            // StopProcessingRules sets IsExcludeSet to the parsed value and
                            // IsIncludeSet to true; an unparseable value throws FormatException,
                            // and no later action in the element is read.
                            if (reader.IsEmptyElement == false)
                            {
                                reader.Read();
                                string stopProcessingText = reader.Value;
                                actions.IsExcludeSet = Convert.ToBoolean(stopProcessingText);
                                actions.IsIncludeSet = true;
                            }

                            break;
                        // Any other child leaves the actions untouched.
                        default:
                            // Do nothing.
                            break;
                    }
                }

                // The reader advances only when HasElementName is true; the loop then asks
                // CanReadElement whether another node remains.
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
