/*
 * Turns a mailbox statistics element into a RangeEntry. MailboxId becomes Name, DisplayName
 * becomes Value, and ItemCount and Size are parsed as 64-bit integers into Minimum and Maximum.
 * Instances come from GetOrCreate, keyed by element name in ElementObjectRegistry. ReadContent
 * fills whichever of the four fields appear, in any order, and leaves absent or self-closing ones
 * unchanged.
 */
namespace AlsaVia.Exchange
{
    #region Namespaces.

    using System;
    using System.Xml;

    #endregion

    internal class MailboxStatisticsReader : ElementReader<RangeEntry>
    {
        #region Constructors and Destructors.

        public MailboxStatisticsReader( string elementName ) 
            : base( elementName )
        {
        }

        #endregion

        #region Public Methods and Operators.

        /// <summary>
        /// Returns the registered reader for this name, creating and registering one only when
        /// FindElement yields null.
        /// </summary>
        public static MailboxStatisticsReader GetOrCreate( string elementName )
        {
            MailboxStatisticsReader instance = ElementObjectRegistry.FindElement<MailboxStatisticsReader>( elementName );
            if( instance == null )
            {
                instance = new MailboxStatisticsReader( elementName );
                ElementObjectRegistry.RegisterElement( instance );
            }

            return instance;
        }

        public override void ReadContent( XmlReader reader, RangeEntry rangeEntry )
        {
            // If ReadUntilElement returns true, the reader takes one extra step before the
            // dispatch loop starts.
            if( ReadUntilElement( reader ) )
            {
                this.AdvanceReader( reader );
            }

            while( true )
            {
                // Only element and attribute nodes are matched against the names; text, whitespace
                // and end tags go straight on to the advance step.
                if( reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute )
                {
                    switch( reader.LocalName )
                    {
                        case "MailboxId":
                        {
                            // Self-closing elements are skipped so the field keeps its prior
                            // value. Otherwise Read moves onto the text node whose Value is taken.
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                rangeEntry.Name = value;
                            }

                            break;
                        }

                        case "DisplayName":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                rangeEntry.Value = value;
                            }

                            break;
                        }

                        case "ItemCount":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                // Convert.ToInt64 accepts values up to 9223372036854775807. Empty
                                // or non-numeric text throws FormatException, and nothing here
                                // catches it, so the read of this entry stops there.
                                rangeEntry.Minimum = Convert.ToInt64( value );
                            }

                            break;
                        }

                        case "Size":
                        {
                            if( !reader.IsEmptyElement )
                            {
                                reader.Read();
                                var value = reader.Value;
                                // Size follows the same rule as ItemCount, so <Size>1048576</Size>
                                // makes Maximum 1048576.
                                rangeEntry.Maximum = Convert.ToInt64( value );
                            }

                            break;
                        }
                    }
                }

                // The loop exits only through the CanReadElement check; advancing depends on
                // HasElementName.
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
