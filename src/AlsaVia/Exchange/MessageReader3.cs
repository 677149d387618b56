/*
 * Fills a SearchItem from one message element of a mailbox search result. Simple children are read
 * as text and either stored as strings or converted to dates, numbers, booleans or an importance
 * value. Id, ParentId, Mailbox and ExtendedProperties are handed to their own readers through
 * ReadSubtree. The three recipient lists are collected as arrays of SmtpAddress strings. Parsed
 * typed values also raise a matching flag on the item, and children may come in any order, with
 * later elements of a name overwriting earlier ones.
 */
namespace AlsaVia.Exchange
{
    #region Namespaces.

    using System;
    using System.Xml;
    using System.Collections.Generic;

#endregion

    internal class MessageReader3 : ElementReader<SearchItem>
    {
        #region Fields.

        /// <summary>
        /// Serves both the Id and ParentId cases and is reassigned from ItemIdReader.GetInstance
        /// with the matching name right before each use.
        /// </summary>
        private ItemIdReader itemIdReader;

        /// <summary>
        /// Set from MailboxReader.GetOrCreate each time a Mailbox element is met.
        /// </summary>
        private MailboxReader mailboxReader;

        /// <summary>
        /// Set from ExtendedPropertiesReader.GetOrCreate each time an ExtendedProperties element is
        /// met.
        /// </summary>
        private ExtendedPropertiesReader extendedPropertiesReader;

        #endregion

        #region Constructors and Destructors.

        public MessageReader3( string elementName ) 
            : base( elementName )
        {
        }

        #endregion

        #region Public Methods and Operators.

        /// <summary>
        /// Returns the registry's reader for this name, creating and registering one only when
        /// FindElement yields null.
        /// </summary>
        public static MessageReader3 GetOrCreate( string elementName )
        {
            MessageReader3 instance = ElementObjectRegistry.FindElement<MessageReader3>( elementName );
            if( instance == null )
            {
                instance = new MessageReader3( elementName );
                ElementObjectRegistry.RegisterElement( instance );
            }

            return instance;
        }

        public override void ReadContent( XmlReader reader, SearchItem searchItem )
        {
            // When ReadUntilElement reports true, the reader moves one node further before
            // dispatching starts.
            if( ReadUntilElement( reader ) )
            {
                this.AdvanceReader( reader );
            }

            while( true )
            {
                // End tags, text and whitespace that the loop reaches fail this filter and go
                // straight to the advance step.
                if( reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute )
                {
                    switch( reader.LocalName )
                    {
                        case "Id":
                            // ItemIdReader is fetched through GetInstance rather than GetOrCreate,
                            // with the name of the element about to be read.
                            this.itemIdReader = ItemIdReader.GetInstance( "Id" );
                            // ReadSubtree limits the nested reader to this Id element and its
                            // descendants. By XmlReader rules the outer reader must not be moved
                            // while that subtree reader is in use.
                            searchItem.ItemId = this.itemIdReader.CreateAndRead( reader.ReadSubtree() );
                            this.SkipAttributesOfElement( reader, "Id" );
                            break;

                        case "Mailbox":
                            this.mailboxReader = MailboxReader.GetOrCreate( "Mailbox" );
                            // MailboxReader turns the mailbox's MailboxId and PrimarySmtpAddress
                            // into a FolderInfo2, which is stored as ParentFolder.
                            searchItem.ParentFolder = this.mailboxReader.CreateAndRead( reader.ReadSubtree() );
                            this.SkipAttributesOfElement( reader, "Mailbox" );
                            break;

                        case "ParentId":
                            this.itemIdReader = ItemIdReader.GetInstance( "ParentId" );
                            // Same item id reading as for Id, but fetched under the name
                            // "ParentId" and stored in ParentId.
                            searchItem.ParentId = this.itemIdReader.CreateAndRead( reader.ReadSubtree() );
                            this.SkipAttributesOfElement( reader, "ParentId" );
                            break;

                        case "ItemClass":
                        {
                            // Each text child follows the same steps: a self-closing element is
                            // skipped, otherwise Read moves onto the text node and its Value is
                            // taken. The target property keeps its previous value when the element
                            // is empty.
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                searchItem.Subject = value;
                            }

                            break;
                        }

                        case "UniqueHash":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                searchItem.Sender = value;
                            }

                            break;
                        }

                        case "SortValue":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                searchItem.To = value;
                            }

                            break;
                        }

                        case "OwaLink":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                searchItem.Cc = value;
                            }

                            break;
                        }

                        case "Sender":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                searchItem.Bcc = value;
                            }

                            break;
                        }

                        case "ToRecipients":
                        {
                            // The recipient list gets its own subtree reader, so the loop below
                            // stops at the end of ToRecipients instead of running into the sibling
                            // elements that follow.
                            XmlReader toReader = reader.ReadSubtree();
                            // Addresses are appended in document order; a new list is made for
                            // every ToRecipients element.
                            List<string> toAddresses = new List<string>();
                            // HasMoreContent decides when the subtree is used up, and
                            // AdvanceReader runs at the end of every pass, whether or not a case
                            // matched.
                            while( this.HasMoreContent( toReader ) )
                            {
                                if( reader.NodeType == XmlNodeType.Element )
                                {
                                    switch( toReader.LocalName )
                                    {
                                        case "SmtpAddress":
                                        {
                                            // Read moves from the SmtpAddress start tag onto its
                                            // text, so <SmtpAddress>x</SmtpAddress> adds "x".
                                            toReader.Read();
                                            var value = toReader.Value;
                                            toAddresses.Add( value );
                                            break;
                                        }
                                    }
                                }

                                this.AdvanceReader( toReader );
                            }

                            // ToArray yields an array even when nothing matched, so a ToRecipients
                            // element with no SmtpAddress children stores a zero-length array in
                            // Categories, not null.
                            searchItem.Categories = toAddresses.ToArray();
                            break;
                        }

                        case "CcRecipients":
                        {
                            // Same subtree-and-collect pattern as ToRecipients, with a fresh list
                            // for each CcRecipients element.
                            XmlReader ccReader = reader.ReadSubtree();
                            List<string> ccAddresses = new List<string>();
                            while( this.HasMoreContent( ccReader ) )
                            {
                                if( reader.NodeType == XmlNodeType.Element )
                                {
                                    switch( ccReader.LocalName )
                                    {
                                        case "SmtpAddress":
                                        {
                                            ccReader.Read();
                                            var value = ccReader.Value;
                                            ccAddresses.Add( value );
                                            break;
                                        }
                                    }
                                }

                                this.AdvanceReader( ccReader );
                            }

                            // A CcRecipients element with no addresses gives a zero-length array
                            // in Attachments.
                            searchItem.Attachments = ccAddresses.ToArray();
                            break;
                        }

                        case "BccRecipients":
                        {
                            // Same pattern again for BccRecipients, read through its own subtree
                            // reader.
                            XmlReader bccReader = reader.ReadSubtree();
                            List<string> bccAddresses = new List<string>();
                            while( this.HasMoreContent( bccReader ) )
                            {
                                if( reader.NodeType == XmlNodeType.Element )
                                {
                                    switch( bccReader.LocalName )
                                    {
                                        case "SmtpAddress":
                                        {
                                            bccReader.Read();
                                            var value = bccReader.Value;
                                            bccAddresses.Add( value );
                                            break;
                                        }
                                    }
                                }

                                this.AdvanceReader( bccReader );
                            }

                            // The collected Bcc addresses replace whatever array Keywords held
                            // before.
                            searchItem.Keywords = bccAddresses.ToArray();
                            break;
                        }

                        case "CreatedTime":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                // Convert.ToDateTime parses with the current thread culture. Text
                                // it cannot parse throws FormatException, and nothing here catches
                                // it, so the read of the whole message stops there.
                                DateTime createdTime = Convert.ToDateTime( value );
                                searchItem.SentTime = createdTime;
                                // The flag is set only after a successful parse, so a self-closing
                                // element leaves it as it was.
                                searchItem.IsSentSet = true;
                            }

                            break;
                        }

                        case "ReceivedTime":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                DateTime receivedTime = Convert.ToDateTime( value );
                                // Parsed the same way as CreatedTime, with its own flag raised
                                // once the value is stored.
                                searchItem.ReceivedTime = receivedTime;
                                searchItem.IsReceivedSet = true;
                            }

                            break;
                        }

                        case "SentTime":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                DateTime sentTime = Convert.ToDateTime( value );
                                // The parsed SentTime value and its flag are written together,
                                // after the conversion has succeeded.
                                searchItem.CreatedTime = sentTime;
                                searchItem.IsCreatedSet = true;
                            }

                            break;
                        }

                        case "Subject":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                searchItem.Preview = value;
                            }

                            break;
                        }

                        case "Size":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                // Size is parsed as 64-bit, so values beyond 2147483647 are
                                // accepted; its flag is raised alongside.
                                long size = Convert.ToInt64( value );
                                searchItem.Size = size;
                                searchItem.IsSizeSet = true;
                            }

                            break;
                        }

                        case "Preview":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                // Plain text, stored without any parsing.
                                searchItem.Importance = value;
                            }

                            break;
                        }

                        case "Importance":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                // ImportanceChoicesParser maps the text to an
                                // ImportanceChoicesType before the flag is raised.
                                ImportanceChoicesType importanceChoicesType = ImportanceChoicesParser.ParseImportanceChoices( value );
                                searchItem.ImportanceChoice = importanceChoicesType;
                                searchItem.IsImportanceChoiceSet = true;
                            }

                            break;
                        }

                        case "Read":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                // Convert.ToBoolean accepts only "true" or "false" in any letter
                                // case, with surrounding whitespace allowed; "1" and "0" throw
                                // FormatException.
                                bool isRead = Convert.ToBoolean( value );
                                searchItem.IsRead = isRead;
                                searchItem.IsDraft = true;
                            }

                            break;
                        }

                        case "HasAttachment":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                // Parsed with the same Convert.ToBoolean rules as Read.
                                bool hasAttachment = Convert.ToBoolean( value );
                                searchItem.HasAttachments = hasAttachment;
                                searchItem.IsFlagged = true;
                            }

                            break;
                        }

                        case "ExtendedProperties":
                            // The whole ExtendedProperties element is read as a unit by
                            // ExtendedPropertiesReader, and its result is stored in Flag.
                            this.extendedPropertiesReader = ExtendedPropertiesReader.GetOrCreate( "ExtendedProperties" );
                            searchItem.Flag = this.extendedPropertiesReader.CreateAndRead( reader.ReadSubtree() );
                            this.SkipAttributesOfElement( reader, "ExtendedProperties" );
                            break;
                    }
                }

                // The outer reader advances only when an element name is set, and the loop ends
                // once CanReadElement rejects the current node.
                if( this.HasElementName )
                {
                    this.AdvanceReader( reader );
                }

                if( !this.CanReadElement( reader ) )
                {
                    break;
                }
            }
        }

        #endregion
    }
}
