/*
 * Reads a mailbox statistics search response into a SearchPreviewStatusResponse. The
 * MailboxStatisticsSearchResult child is delegated to MailboxStatisticsSearchResultReader and
 * becomes Status. All other elements and attributes go to a ResponseMessageReader2 that writes
 * into the same response object.
 */
namespace AlsaVia.Exchange
{
    #region Namespaces.

    using System.Xml;
    
    #endregion

    internal class SearchMailboxStatisticsReader : ElementReader<SearchPreviewStatusResponse>
    {
        #region Fields.

        /// <summary>
        /// Fetched once in the constructor and reused for every unmatched node.
        /// </summary>
        private ResponseMessageReader2 responseMessageReader;

        /// <summary>
        /// Set from the registry each time a MailboxStatisticsSearchResult element is met.
        /// </summary>
        private MailboxStatisticsSearchResultReader statisticsSearchResultReader;
        
        #endregion

        #region Constructors and Destructors.

        public SearchMailboxStatisticsReader( string elementName ) 
            : base( elementName )
        {
            // The generic response reader is obtained with a null name when this instance is
            // built, not on each read.
            this.responseMessageReader = ResponseMessageReader2.GetInstance( null );
        }

        #endregion

        #region Public Methods and Operators.

        /// <summary>
        /// Returns the registered reader for this name and builds and registers one only when
        /// FindElement finds none.
        /// </summary>
        public static SearchMailboxStatisticsReader GetOrCreate( string elementName )
        {
            SearchMailboxStatisticsReader instance = ElementObjectRegistry.FindElement<SearchMailboxStatisticsReader>( elementName );
            if( instance == null )
            {
                instance = new SearchMailboxStatisticsReader( elementName );
                ElementObjectRegistry.RegisterElement( instance );
            }

            return instance;
        }

        public override void ReadContent( XmlReader reader, SearchPreviewStatusResponse response )
        {
            // When ReadUntilElement is true, the reader steps once more before the loop.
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
                        case "MailboxStatisticsSearchResult":
                            this.statisticsSearchResultReader = MailboxStatisticsSearchResultReader.GetOrCreate( "MailboxStatisticsSearchResult" );
                            // The result element is read through a subtree limited to it; a second
                            // such element would overwrite Status.
                            response.Status = this.statisticsSearchResultReader.CreateAndRead( reader.ReadSubtree() );
                            this.SkipAttributesOfElement( reader, "MailboxStatisticsSearchResult" );
                            break;
                            
                        default:
                            // Any other node is handed to the shared reader with the same
                            // XmlReader, and this loop continues from wherever that call leaves
                            // it.
                            this.responseMessageReader.ReadContent( reader, response );
                            break;
                    }
                }

                // The reader advances only when an element name is set, and CanReadElement ends
                // the loop.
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
