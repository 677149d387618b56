/*
 * Fills an Aggregation from XML by setting two things: a field reference, taken from one of three
 * child element kinds, and an aggregate function. GetOrCreate keeps one parser per element name in
 * ElementObjectRegistry. ReadContent steps through sibling nodes. It hands ExtendedFieldURI,
 * IndexedFieldURI and FieldURI subtrees to their own readers and converts Aggregate content with
 * AggregateTypeParser. All three field branches write Aggregation.Field, so if more than one of
 * them appears, the one read last wins.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>Properties of aggregate on.</summary>
    internal class AggregateOnParser : ElementReader<Aggregation>
    {
        /// <summary>
        /// Each child reader is fetched again every time its element is met, then stored here just
        /// before it is used.
        /// </summary>
        private PropertyIdentifierReader propertyIdentifierReader;
        private IndexedFieldReader indexedFieldReader;
        private UnindexedFieldReader unindexedFieldReader;

        public AggregateOnParser(string elementName)
            : base(elementName)
        {
        }

        /// <summary>Gets instance</summary>
        public static AggregateOnParser GetOrCreate(string elementName)
        {
            // The registry is queried by element name first. On a miss, a new parser is built and
            // registered, so later calls with the same name can be answered from
            // ElementObjectRegistry instead of the constructor.
            AggregateOnParser parser = ElementObjectRegistry.FindElement<AggregateOnParser>(elementName);
            if (parser == null)
            {
                parser = new AggregateOnParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// Reads the XML reader into the aggregation
        /// </summary>
        public override void ReadContent(XmlReader reader, Aggregation aggregation)
        {
            // If ReadUntilElement returns true, the reader moves one step further before dispatch.
            // Because the loop is a do-while, the current node is handled once before
            // CanReadElement is consulted.
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                // Only element and attribute nodes are dispatched by LocalName. Every other node
                // kind goes straight to the advance step at the bottom of the loop.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string name;
                    if ((name = reader.LocalName) != null)
                    {
                        if (!(name == "ExtendedFieldURI"))
                        {
                            if (!(name == "IndexedFieldURI"))
                            {
                                if (!(name == "FieldURI"))
                                {
                                    if (name == "Aggregate")
                                    {
                                        // The current content is read as a string and passed to
                                        // AggregateTypeParser, which decides the Function value.
                                        string value = reader.ReadContentAsString();
                                        aggregation.Function = AggregateTypeParser.ParseAggregateType(value);
                                    }
                                }
                                else
                                {
                                    // ReadSubtree gives the FieldURI element and its descendants
                                    // to the unindexed reader. SkipAttributesOfElement is then
                                    // called on the outer reader for the same element name.
                                    this.unindexedFieldReader = UnindexedFieldReader.GetInstance("FieldURI");
                                    aggregation.Field = this.unindexedFieldReader.CreateAndRead(reader.ReadSubtree());
                                    this.SkipAttributesOfElement(reader, "FieldURI");
                                }
                            }
                            else
                            {
                                this.indexedFieldReader = IndexedFieldReader.GetInstance("IndexedFieldURI");
                                aggregation.Field = this.indexedFieldReader.CreateAndRead(reader.ReadSubtree());
                                this.SkipAttributesOfElement(reader, "IndexedFieldURI");
                            }
                        }
                        else
                        {
                            this.propertyIdentifierReader = PropertyIdentifierReader.GetOrCreate("ExtendedFieldURI");
                            aggregation.Field = this.propertyIdentifierReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "ExtendedFieldURI");
                        }
                    }
                }
                // The outer reader is advanced only when this parser has an element name. The loop
                // then repeats while CanReadElement allows.
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
