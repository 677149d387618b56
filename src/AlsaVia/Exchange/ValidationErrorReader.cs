/*
 * Reads a single rule validation error into a RuleError. FieldURI and ErrorCode text are turned
 * into enum-typed values by their parsers, and ErrorMessage and FieldValue are kept as plain
 * strings. Readers are shared per element name through ElementObjectRegistry, and
 * RuleOperationErrorReader calls one for each Error element in a ValidationErrors list.
 */
namespace AlsaVia.Exchange
{
    #region Namespaces.

    using System;
    using System.Xml;

    #endregion

    internal class ValidationErrorReader : ElementReader<RuleError>
    {
        #region Constructors and Destructors.

        public ValidationErrorReader( string elementName ) 
            : base( elementName )
        {
        }

        #endregion

        #region Public Methods and Operators.

        /// <summary>
        /// Returns the registered reader for this name and creates and registers one only when none
        /// is found.
        /// </summary>
        public static ValidationErrorReader GetOrCreate( string elementName )
        {
            ValidationErrorReader instance = ElementObjectRegistry.FindElement<ValidationErrorReader>( elementName );
            if( instance == null )
            {
                instance = new ValidationErrorReader( elementName );
                ElementObjectRegistry.RegisterElement( instance );
            }

            return instance;
        }

        public override void ReadContent( XmlReader reader, RuleError ruleError )
        {
            // A true result from ReadUntilElement makes the reader step once more before the loop.
            if( ReadUntilElement( reader ) )
            {
                this.AdvanceReader( reader );
            }

            while( true )
            {
                // Element and attribute nodes are matched by name; all other node types go
                // straight to the advance step.
                if( reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute )
                {
                    switch( reader.LocalName )
                    {
                        case "FieldURI":
                        {
                            // A self-closing FieldURI leaves FieldUri unchanged; otherwise Read
                            // moves onto the text node.
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                string value = reader.Value;
                                // RuleFieldURITypeParser turns the text into a RuleFieldURIType,
                                // which is stored directly.
                                RuleFieldURIType ruleFieldURIType = RuleFieldURITypeParser.ParseRuleFieldURIType( value );
                                ruleError.FieldUri = ruleFieldURIType;
                            }

                            break;
                        }

                        case "ErrorCode":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                string value = reader.Value;
                                // RuleValidationErrorCodeTypeParser converts the code text before
                                // it is stored in ErrorCode.
                                RuleValidationErrorCodeType ruleValidationErrorCodeType = RuleValidationErrorCodeTypeParser.ParseRuleValidationErrorCodeType( value );
                                ruleError.ErrorCode = ruleValidationErrorCodeType;
                            }

                            break;
                        }

                        case "ErrorMessage":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                // The message text is stored as read, with no parsing, so this
                                // case cannot fail on content.
                                ruleError.Message = value;
                            }

                            break;
                        }

                        case "FieldValue":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                // FieldValue text is kept as an unparsed string in Value.
                                ruleError.Value = value;
                            }

                            break;
                        }
                    }
                }

                // The reader advances only when an element name is set, and CanReadElement is the
                // only break out of the loop.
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
