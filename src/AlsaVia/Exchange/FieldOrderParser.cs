/*
 * Fills a SortOrder from XML with a field reference and a sort direction. GetOrCreate shares one
 * parser per element name through ElementObjectRegistry. ReadContent walks sibling nodes and
 * dispatches element and attribute nodes by local name. ExtendedFieldURI, FieldURI and
 * IndexedFieldURI subtrees each go to their own reader and all write SortOrder.Field, so the last
 * one read wins. Order text is converted into Direction by SortDirectionTypeParser.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>Properties of a sort order.</summary>
    internal class FieldOrderParser : ElementReader<SortOrder>
    {
        /// <summary>
        /// The child reader fields are reassigned each time a matching element is met.
        /// </summary>
        private PropertyIdentifierReader propertyIdentifierReader;
        private UnindexedFieldReader unindexedFieldReader;
        private IndexedFieldReader indexedFieldReader;

        public FieldOrderParser(string elementName)
            : base(elementName)
        {
        }

        /// <summary>Gets instance</summary>
        public static FieldOrderParser GetOrCreate(string elementName)
        {
            // A registry miss creates a parser for this element name and registers it for later
            // lookups.
            FieldOrderParser parser = ElementObjectRegistry.FindElement<FieldOrderParser>(elementName);
            if (parser == null)
            {
                parser = new FieldOrderParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// Reads the XML reader into the sort order
        /// </summary>
        public override void ReadContent(XmlReader reader, SortOrder sortOrder)
        {
            // One extra advance follows a true ReadUntilElement. The do-while handles the current
            // node before CanReadElement is first checked.
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                // Nodes that are neither elements nor attributes, and names that match none of the
                // four branches, only pass through the advance step.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string name;
                    if ((name = reader.LocalName) != null)
                    {
                        if (!(name == "ExtendedFieldURI"))
                        {
                            if (!(name == "FieldURI"))
                            {
                                if (!(name == "IndexedFieldURI"))
                                {
                                    if (name == "Order")
                                    {
                                        // The content is read as a string and handed to
                                        // SortDirectionTypeParser, which produces Direction.
                                        string value = reader.ReadContentAsString();
                                        sortOrder.Direction = SortDirectionTypeParser.ParseSortDirectionType(value);
                                    }
                                }
                                else
                                {
                                    this.indexedFieldReader = IndexedFieldReader.GetInstance("IndexedFieldURI");
                                    // The IndexedFieldURI subtree is parsed into Field, and the
                                    // outer reader then skips that element's attributes.
                                    sortOrder.Field = this.indexedFieldReader.CreateAndRead(reader.ReadSubtree());
                                    this.SkipAttributesOfElement(reader, "IndexedFieldURI");
                                }
                            }
                            else
                            {
                                this.unindexedFieldReader = UnindexedFieldReader.GetInstance("FieldURI");
                                sortOrder.Field = this.unindexedFieldReader.CreateAndRead(reader.ReadSubtree());
                                this.SkipAttributesOfElement(reader, "FieldURI");
                            }
                        }
                        else
                        {
                            this.propertyIdentifierReader = PropertyIdentifierReader.GetOrCreate("ExtendedFieldURI");
                            // ExtendedFieldURI goes through PropertyIdentifierReader.GetOrCreate,
                            // while the other two field kinds use GetInstance.
                            sortOrder.Field = this.propertyIdentifierReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "ExtendedFieldURI");
                        }
                    }
                }
                // The reader advances only when this parser has an element name, and looping stops
                // once CanReadElement returns false.
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
