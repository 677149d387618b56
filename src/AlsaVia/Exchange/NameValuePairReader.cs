/*
 * Fills a StatisticEntry from a name/value pair element. Name text goes to Name, Value text to
 * Type, Token text to Value, and Count is parsed into a 64-bit Count. Readers are shared per
 * element name through ElementObjectRegistry. Unlisted children are passed over without error, and
 * fields whose elements are absent or self-closing keep whatever the entry already held.
 */
namespace AlsaVia.Exchange
{
    #region Namespaces.

    using System;
    using System.Xml;

    #endregion

    internal class NameValuePairReader : ElementReader<StatisticEntry>
    {
        #region Constructors and Destructors.

        public NameValuePairReader( string elementName ) 
            : base( elementName )
        {
        }

        #endregion

        #region Public Methods and Operators.

        /// <summary>
        /// Returns the registered reader for this name, building and registering one only when
        /// FindElement yields null.
        /// </summary>
        public static NameValuePairReader GetOrCreate( string elementName )
        {
            NameValuePairReader instance = ElementObjectRegistry.FindElement<NameValuePairReader>( elementName );
            if( instance == null )
            {
                instance = new NameValuePairReader( elementName );
                ElementObjectRegistry.RegisterElement( instance );
            }

            return instance;
        }

        public override void ReadContent( XmlReader reader, StatisticEntry statisticEntry )
        {
            // A true result from ReadUntilElement moves the reader one step on before the loop.
            if( ReadUntilElement( reader ) )
            {
                this.AdvanceReader( reader );
            }

            while( true )
            {
                // Only element and attribute nodes are compared with the four names; all other
                // node types fall through to the advance step.
                if( reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute )
                {
                    switch( reader.LocalName )
                    {
                        case "Name":
                        {
                            // <Name/> is skipped; otherwise Read lands on the text node and its
                            // Value becomes Name.
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                statisticEntry.Name = value;
                            }

                            break;
                        }

                        case "Value":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                // The Value element's text is kept as a string with no parsing and
                                // lands in Type.
                                statisticEntry.Type = value;
                            }

                            break;
                        }

                        case "Count":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                // Count is the only converted field: <Count>42</Count> gives 42,
                                // while text such as "4.2" or an empty value throws
                                // FormatException out of ReadContent.
                                statisticEntry.Count = Convert.ToInt64( value );
                            }

                            break;
                        }

                        case "Token":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                // Token text is stored unparsed in the entry's Value property.
                                statisticEntry.Value = value;
                            }

                            break;
                        }
                    }
                }

                // The reader advances only when an element name is set; CanReadElement decides
                // when to leave the loop.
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
