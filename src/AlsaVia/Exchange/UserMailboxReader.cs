/*
 * Reads a user mailbox element into a SearchProgress, storing the Id content as the State string
 * and IsArchive as the IsComplete boolean. Instances are shared per element name through
 * ElementObjectRegistry, and MailboxStatisticsSearchResultReader uses one for its UserMailbox
 * child.
 */
namespace AlsaVia.Exchange
{
    #region Namespaces.

    using System.Xml;
    
    #endregion

    internal class UserMailboxReader : ElementReader<SearchProgress>
    {
        #region Constructors and Destructors.

        public UserMailboxReader( string elementName ) 
            : base( elementName )
        {
        }

        #endregion

        #region Public Methods and Operators.

        /// <summary>
        /// Builds and registers a reader only when FindElement finds none for this name.
        /// </summary>
        public static UserMailboxReader GetOrCreate( string elementName )
        {
            UserMailboxReader instance = ElementObjectRegistry.FindElement<UserMailboxReader>( elementName );
            if( instance == null )
            {
                instance = new UserMailboxReader( elementName );
                ElementObjectRegistry.RegisterElement( instance );
            }

            return instance;
        }

        public override void ReadContent( XmlReader reader, SearchProgress progress )
        {
            // If ReadUntilElement returns true, the reader steps once before the loop.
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
                        case "Id":
                            // Unlike the sibling readers, this calls ReadContentAsString on the
                            // current node instead of stepping to a child text node and taking its
                            // Value.
                            progress.State = reader.ReadContentAsString();
                            break;

                        case "IsArchive":
                            // ReadContentAsBoolean uses the XML Schema boolean forms, so "true",
                            // "false", "1" and "0" are accepted and other text makes the call
                            // throw.
                            progress.IsComplete = reader.ReadContentAsBoolean();
                            break;
                    }
                }

                // The reader advances only when an element name is set, and the loop ends when
                // CanReadElement rejects the node.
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
