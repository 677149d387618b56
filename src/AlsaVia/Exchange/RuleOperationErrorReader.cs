/*
 * Reads one rule operation error into a RuleSet2. OperationIndex is parsed into Index. The
 * ValidationErrors list is collected into Errors by running ValidationErrorReader over each Error
 * child in its own subtree. The reader is shared per element name through ElementObjectRegistry,
 * and RuleOperationErrorsResultReader calls it once for each RuleOperationError element.
 */
namespace AlsaVia.Exchange
{
    #region Namespaces.

    using System;
    using System.Xml;
	using System.Collections.Generic;

    #endregion

    internal class RuleOperationErrorReader : ElementReader<RuleSet2>
    {
        #region Fields.

        /// <summary>
        /// Set from ValidationErrorReader.GetOrCreate for every Error element met.
        /// </summary>
        private ValidationErrorReader validationErrorReader;

        #endregion

        #region Constructors and Destructors.

        public RuleOperationErrorReader( string elementName ) 
            : base( elementName )
        {
        }

        #endregion

        #region Public Methods and Operators.

        /// <summary>
        /// Creates and registers a reader only when FindElement returns null for this name.
        /// </summary>
        public static RuleOperationErrorReader GetOrCreate( string elementName )
        {
            RuleOperationErrorReader instance = ElementObjectRegistry.FindElement<RuleOperationErrorReader>( elementName );
            if( instance == null )
            {
                instance = new RuleOperationErrorReader( elementName );
                ElementObjectRegistry.RegisterElement( instance );
            }

            return instance;
        }

        public override void ReadContent( XmlReader reader, RuleSet2 ruleSet )
        {
            // If ReadUntilElement returns true, the reader takes one step before the loop begins.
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
                        case "OperationIndex":
                        {
                            // A self-closing OperationIndex leaves Index unchanged.
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                // Convert.ToInt32 turns "3" into 3. Text outside the int range
                                // throws OverflowException, and non-numeric or empty text throws
                                // FormatException.
                                ruleSet.Index = Convert.ToInt32( value );
                            }

                            break;
                        }

                        case "ValidationErrors":
                        {
                            // The nested list gets its own subtree reader, so the loop below stops
                            // at the end of ValidationErrors instead of running into the siblings
                            // that follow.
                            XmlReader errorsReader = reader.ReadSubtree();
                            // A new list is made for each ValidationErrors element, so a second
                            // such element replaces the first one's errors.
                            List<RuleError> validationErrors = new List<RuleError>();
                            // AdvanceReader runs at the end of every pass, matched or not, until
                            // HasMoreContent reports the subtree is done.
                            while( this.HasMoreContent( errorsReader ) )
                            {
                                if( reader.NodeType == XmlNodeType.Element )
                                {
                                    switch( errorsReader.LocalName )
                                    {
                                        case "Error":
                                            this.validationErrorReader = ValidationErrorReader.GetOrCreate( "Error" );
                                            // Each Error element becomes one RuleError, added in
                                            // document order. CreateAndRead receives a further
                                            // subtree limited to that single Error element.
                                            validationErrors.Add( this.validationErrorReader.CreateAndRead( errorsReader.ReadSubtree() ) );
                                            this.SkipAttributesOfElement( reader, "Error" );
                                            break;
                                    }
                                }

                                this.AdvanceReader( errorsReader );
                            }

                            // An empty ValidationErrors element yields a zero-length array rather
                            // than null.
                            ruleSet.Errors = validationErrors.ToArray();
                            break;
                        }
                    }
                }

                // The outer reader advances only when an element name is set, and the
                // CanReadElement check ends the loop.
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
