/*
 * Reads a mailbox element into a FolderInfo2, storing MailboxId text as Name and
 * PrimarySmtpAddress text as Path. Other child names fall through the switch unread. One instance
 * per element name is kept in ElementObjectRegistry, and MessageReader3 uses it for a message's
 * Mailbox child.
 */
namespace AlsaVia.Exchange
{
    #region Namespaces.

    using System;
    using System.Xml;
    
    #endregion

    internal class MailboxReader : ElementReader<FolderInfo2>
    {
        #region Constructors and Destructors.

        public MailboxReader( string elementName ) 
            : base( elementName )
        {
        }

        #endregion

        #region Public Methods and Operators.

        /// <summary>
        /// Looks the name up in the registry first and creates and registers a reader only when
        /// nothing is found.
        /// </summary>
        public static MailboxReader GetOrCreate( string elementName )
        {
            MailboxReader instance = ElementObjectRegistry.FindElement<MailboxReader>( elementName );
            if( instance == null )
            {
                instance = new MailboxReader( elementName );
                ElementObjectRegistry.RegisterElement( instance );
            }

            return instance;
        }

        public override void ReadContent( XmlReader reader, FolderInfo2 folderInfo )
        {
            // A true result from ReadUntilElement moves the reader one step on before the loop
            // begins.
            if( ReadUntilElement( reader ) )
            {
                this.AdvanceReader( reader );
            }

            while( true )
            {
                if( reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute )
                {
                    switch( reader.LocalName )
                    {
                        case "MailboxId":
                        {
                            // An empty element such as <MailboxId/> leaves Name as it was instead
                            // of writing an empty string to it.
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                folderInfo.Name = value;
                            }

                            break;
                        }

                        case "PrimarySmtpAddress":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                // The text is stored as the raw string with no parsing, so neither
                                // case in this reader can throw on bad content.
                                folderInfo.Path = value;
                            }

                            break;
                        }
                    }
                }

                // Each pass advances only when an element name is set and stops once
                // CanReadElement rejects the current node.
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
