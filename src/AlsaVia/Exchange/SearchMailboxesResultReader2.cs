/*
 * Reads a search mailboxes response into a SearchPreviewResponse. The SearchableMailboxes list
 * becomes Folders, built from each SearchableMailbox child by SearchableMailboxReader. The
 * FailedMailboxes list becomes Errors, built from each FailedMailbox child by FailedMailboxReader.
 * Each list and each entry is read through its own subtree reader. Every other element or
 * attribute is passed to a ResponseMessageReader2 that fills the common response fields on the
 * same object.
 */
namespace AlsaVia.Exchange
{
    #region Namespaces.

    using System.Xml;
	using System.Collections.Generic;
    
    #endregion

    internal class SearchMailboxesResultReader2 : ElementReader<SearchPreviewResponse>
    {
        #region Fields.

        /// <summary>
        /// Obtained once in the constructor and reused for every node not matched below.
        /// </summary>
        private ResponseMessageReader2 responseMessageReader;

        /// <summary>
        /// Set from SearchableMailboxReader.GetOrCreate for each SearchableMailbox element.
        /// </summary>
        private SearchableMailboxReader searchableMailboxReader;

        /// <summary>
        /// Set from FailedMailboxReader.GetOrCreate for each FailedMailbox element.
        /// </summary>
        private FailedMailboxReader failedMailboxReader;
        
        #endregion

        #region Constructors and Destructors.

        public SearchMailboxesResultReader2( string elementName ) 
            : base( elementName )
        {
            // The generic response reader is fetched with a null name, and this instance keeps it
            // for its lifetime.
            this.responseMessageReader = ResponseMessageReader2.GetInstance( null );
        }

        #endregion

        #region Public Methods and Operators.

        /// <summary>
        /// Creates and registers a reader only when FindElement yields null for this name.
        /// </summary>
        public static SearchMailboxesResultReader2 GetOrCreate( string elementName )
        {
            SearchMailboxesResultReader2 instance = ElementObjectRegistry.FindElement<SearchMailboxesResultReader2>( elementName );
            if( instance == null )
            {
                instance = new SearchMailboxesResultReader2( elementName );
                ElementObjectRegistry.RegisterElement( instance );
            }

            return instance;
        }

        public override void ReadContent( XmlReader reader, SearchPreviewResponse response )
        {
            // A true result from ReadUntilElement moves the reader one step before dispatching.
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
                        case "SearchableMailboxes":
                        {
                            // A subtree reader scoped to SearchableMailboxes keeps the inner loop
                            // from running into FailedMailboxes or any later sibling.
                            XmlReader mailboxesReader = reader.ReadSubtree();
                            // A fresh list is made for each SearchableMailboxes element, so
                            // Folders only reflects the last one.
                            List<MailboxFolderEntry> mailboxes = new List<MailboxFolderEntry>();
                            // AdvanceReader runs at the end of every pass, matched or not, until
                            // HasMoreContent reports the subtree is exhausted.
                            while( this.HasMoreContent( mailboxesReader ) )
                            {
                                if( reader.NodeType == XmlNodeType.Element )
                                {
                                    switch( mailboxesReader.LocalName )
                                    {
                                        case "SearchableMailbox":
                                            this.searchableMailboxReader = SearchableMailboxReader.GetOrCreate( "SearchableMailbox" );
                                            // Each SearchableMailbox is read from a subtree
                                            // limited to that element and appended in document
                                            // order.
                                            mailboxes.Add( this.searchableMailboxReader.CreateAndRead( mailboxesReader.ReadSubtree() ) );
                                            this.SkipAttributesOfElement( reader, "SearchableMailbox" );
                                            break;
                                    }
                                }

                                this.AdvanceReader( mailboxesReader );
                            }

                            // An empty SearchableMailboxes element leaves Folders as a zero-length
                            // array, not null.
                            response.Folders = mailboxes.ToArray();
                            break;
                        }

                        case "FailedMailboxes":
                        {
                            // Failed mailboxes get the same scoped subtree treatment as searchable
                            // ones.
                            XmlReader failedReader = reader.ReadSubtree();
                            List<IndexError> failedMailboxes = new List<IndexError>();
                            // Each pass ends with AdvanceReader on the failed-mailbox subtree, so
                            // progress does not depend on a case matching.
                            while( HasMoreContent( failedReader ) )
                            {
                                if( reader.NodeType == XmlNodeType.Element )
                                {
                                    switch( failedReader.LocalName )
                                    {
                                        case "FailedMailbox":
                                            failedMailboxReader = FailedMailboxReader.GetOrCreate( "FailedMailbox" );
                                            // Each FailedMailbox becomes one IndexError, added in
                                            // the order the elements appear.
                                            failedMailboxes.Add( failedMailboxReader.CreateAndRead( failedReader.ReadSubtree() ) );
                                            SkipAttributesOfElement( reader, "FailedMailbox" );
                                            break;
                                    }
                                }

                                AdvanceReader( failedReader );
                            }

                            // Errors is replaced by a new array; with no FailedMailbox children it
                            // has length zero.
                            response.Errors = failedMailboxes.ToArray();
                            break;
                        }

                        default:
                            // Unmatched nodes go to the shared reader with the same XmlReader and
                            // response, and this loop carries on from wherever it leaves the
                            // reader.
                            this.responseMessageReader.ReadContent( reader, response );
                            break;
                    }
                }

                // The reader advances only when an element name is set, and CanReadElement decides
                // when the loop stops.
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
