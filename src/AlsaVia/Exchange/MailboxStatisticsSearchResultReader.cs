/*
 * Builds a SearchPreviewStatus from a mailbox statistics search result by handing each known child
 * element to its own reader. UserMailbox goes to UserMailboxReader and fills Progress, and
 * KeywordStatisticsSearchResult goes to KeywordStatisticsReader and fills Source. Each child is
 * read through ReadSubtree, so the nested reader sees only that element. This reader then resumes
 * its own loop on the outer XmlReader.
 */
namespace AlsaVia.Exchange
{
    #region Namespaces.

    using System.Xml;
    
    #endregion

    internal class MailboxStatisticsSearchResultReader : ElementReader<SearchPreviewStatus>
    {
        #region Fields.

        /// <summary>
        /// Set from GetOrCreate each time a UserMailbox element is met; it only holds the most
        /// recent lookup.
        /// </summary>
        private UserMailboxReader userMailboxReader;

        /// <summary>
        /// Set from GetOrCreate each time a KeywordStatisticsSearchResult element is met.
        /// </summary>
        private KeywordStatisticsReader keywordStatisticsReader;
        
        #endregion

        #region Constructors and Destructors.

        public MailboxStatisticsSearchResultReader( string elementName ) 
            : base( elementName )
        {
        }

        #endregion

        #region Public Methods and Operators.

        public static MailboxStatisticsSearchResultReader GetOrCreate( string elementName )
        {
            MailboxStatisticsSearchResultReader instance = ElementObjectRegistry.FindElement<MailboxStatisticsSearchResultReader>( elementName );
            if( instance == null )
            {
                instance = new MailboxStatisticsSearchResultReader( elementName );
                ElementObjectRegistry.RegisterElement( instance );
            }

            return instance;
        }

        public override void ReadContent( XmlReader reader, SearchPreviewStatus status )
        {
            // A true result from ReadUntilElement moves the reader one node further before the
            // loop.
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
                        case "UserMailbox":
                            // The lookup always uses the fixed name "UserMailbox", whatever name
                            // this reader itself was created with.
                            this.userMailboxReader = UserMailboxReader.GetOrCreate( "UserMailbox" );
                            // ReadSubtree confines the nested reader to this element and its
                            // descendants. If several UserMailbox elements occur, each one
                            // overwrites Progress, so the last is kept.
                            status.Progress = this.userMailboxReader.CreateAndRead( reader.ReadSubtree() );
                            this.SkipAttributesOfElement( reader, "UserMailbox" );
                            break;

                        case "KeywordStatisticsSearchResult":
                            this.keywordStatisticsReader = KeywordStatisticsReader.GetOrCreate( "KeywordStatisticsSearchResult" );
                            // The SourceInfo built from Keyword, ItemHits and Size replaces any
                            // earlier Source.
                            status.Source = this.keywordStatisticsReader.CreateAndRead( reader.ReadSubtree() );
                            this.SkipAttributesOfElement( reader, "KeywordStatisticsSearchResult" );
                            break;
                    }
                }

                // The outer reader advances only when an element name is set, and the loop ends
                // when CanReadElement rejects the position.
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
