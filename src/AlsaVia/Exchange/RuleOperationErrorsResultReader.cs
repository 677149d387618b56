/*
 * Reads a rule operation errors response into a RuleResponse. The RuleOperationErrors list is
 * gathered into Rules, one RuleSet2 per RuleOperationError child, through
 * RuleOperationErrorReader. Every other element or attribute is passed to a
 * ResponseMessageReader2, which receives the same RuleResponse, so both paths write into one
 * object.
 */
namespace AlsaVia.Exchange
{
    #region Namespaces.

    using System.Xml;
	using System.Collections.Generic;
    
    #endregion

    internal class RuleOperationErrorsResultReader : ElementReader<RuleResponse>
    {
        #region Fields.

        /// <summary>
        /// Created once in the constructor and reused for every node that no case here matches.
        /// </summary>
        private ResponseMessageReader2 responseMessageReader;

        /// <summary>
        /// Set from RuleOperationErrorReader.GetOrCreate for each RuleOperationError element.
        /// </summary>
        private RuleOperationErrorReader ruleOperationErrorReader;
        
        #endregion

        #region Constructors and Destructors.

        public RuleOperationErrorsResultReader( string elementName ) 
            : base( elementName )
        {
            // The generic response reader is fetched with a null name, and this instance keeps it
            // for all its later reads.
            this.responseMessageReader = ResponseMessageReader2.GetInstance( null );
        }

        #endregion

        #region Public Methods and Operators.

        /// <summary>
        /// Creates and registers a reader only when the registry has none under this name.
        /// </summary>
        public static RuleOperationErrorsResultReader GetOrCreate( string elementName )
        {
            RuleOperationErrorsResultReader instance = ElementObjectRegistry.FindElement<RuleOperationErrorsResultReader>( elementName );
            if( instance == null )
            {
                instance = new RuleOperationErrorsResultReader( elementName );
                ElementObjectRegistry.RegisterElement( instance );
            }

            return instance;
        }

        public override void ReadContent( XmlReader reader, RuleResponse response )
        {
            // A true result from ReadUntilElement moves the reader one node on before the loop.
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
                        case "RuleOperationErrors":
                        {
                            // The list is read through its own subtree reader, so the inner loop
                            // cannot pass the end of RuleOperationErrors.
                            XmlReader errorsReader = reader.ReadSubtree();
                            List<RuleSet2> ruleErrors = new List<RuleSet2>();
                            while( this.HasMoreContent( errorsReader ) )
                            {
                                if( reader.NodeType == XmlNodeType.Element )
                                {
                                    switch( errorsReader.LocalName )
                                    {
                                        case "RuleOperationError":
                                            this.ruleOperationErrorReader = RuleOperationErrorReader.GetOrCreate( "RuleOperationError" );
                                            // Each RuleOperationError is read from a subtree
                                            // confined to that element, and the results are kept
                                            // in document order.
                                            ruleErrors.Add( this.ruleOperationErrorReader.CreateAndRead( errorsReader.ReadSubtree() ) );
                                            this.SkipAttributesOfElement( reader, "RuleOperationError" );
                                            break;
                                    }
                                }

                                this.AdvanceReader( errorsReader );
                            }

                            // Rules is replaced by a new array; an empty list element gives a
                            // zero-length array.
                            response.Rules = ruleErrors.ToArray();
                            break;
                        }

                        default:
                            // Unmatched nodes are not ignored: the shared reader gets the same
                            // XmlReader and the same response, and this loop continues from
                            // wherever that call leaves the reader.
                            this.responseMessageReader.ReadContent( reader, response );
                            break;
                    }
                }

                // Advancing depends on HasElementName, and leaving the loop depends on
                // CanReadElement.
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
