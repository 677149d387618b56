/*
 * Fills a SourceInfo from the children of a keyword statistics element. Keyword text becomes Name,
 * ItemHits is parsed into a 32-bit Count, and Size is parsed into a 64-bit Size. GetOrCreate hands
 * out the instance registered for an element name in ElementObjectRegistry. ReadContent then walks
 * the element's nodes with the base class helpers, fills a field when its name comes by, and
 * passes over any other name without error.
 */
namespace AlsaVia.Exchange
{
    #region Namespaces.

    using System;
    using System.Xml;
    
    #endregion

    internal class KeywordStatisticsReader : ElementReader<SourceInfo>
    {
        #region Constructors and Destructors.

        public KeywordStatisticsReader( string elementName ) 
            : base( elementName )
        {
        }

        #endregion

        #region Public Methods and Operators.

        /// <summary>
        /// A new reader is built and registered only when ElementObjectRegistry.FindElement yields
        /// null for this name; otherwise the found instance is returned as it is.
        /// </summary>
        public static KeywordStatisticsReader GetOrCreate( string elementName )
        {
            KeywordStatisticsReader instance = ElementObjectRegistry.FindElement<KeywordStatisticsReader>( elementName );
            if( instance == null )
            {
                instance = new KeywordStatisticsReader( elementName );
                ElementObjectRegistry.RegisterElement( instance );
            }

            return instance;
        }

        public override void ReadContent( XmlReader reader, SourceInfo sourceInfo )
        {
            // When ReadUntilElement reports true, the reader is moved one step further before the
            // loop starts, so the first pass looks at the node after that position.
            if( ReadUntilElement( reader ) )
            {
                this.AdvanceReader( reader );
            }

            while( true )
            {
                // Attribute nodes pass this filter as well as elements, so an attribute carrying
                // one of the three names reaches the same cases as a child element would.
                if( reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute )
                {
                    switch( reader.LocalName )
                    {
                        case "Keyword":
                        {
                            // A self-closing element such as <Keyword/> leaves Name untouched.
                            // Otherwise Read steps onto the child text node and its Value is
                            // stored.
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                sourceInfo.Name = value;
                            }

                            break;
                        }

                        case "ItemHits":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                // Convert.ToInt32 throws FormatException on text like "12a" or on
                                // an empty value; <ItemHits></ItemHits> puts the reader on its end
                                // tag, whose Value is empty. It throws OverflowException above
                                // 2147483647. Nothing here catches either exception, so it ends
                                // the whole read.
                                sourceInfo.Count = Convert.ToInt32( value );
                            }

                            break;
                        }

                        case "Size":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                // Size is parsed as 64-bit, so <Size>5000000000</Size> fits,
                                // although the same number in ItemHits would overflow.
                                sourceInfo.Size = Convert.ToInt64( value );
                            }

                            break;
                        }
                    }
                }

                // The reader is advanced only when this instance was given an element name. The
                // CanReadElement check below is the only break out of the loop.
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
