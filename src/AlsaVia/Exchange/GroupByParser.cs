/*
 * Fills an AggregateGroupBy from XML with a grouping field, an optional AggregateOn section and a
 * sort direction. The grouping field comes from FieldURI, ExtendedFieldURI or IndexedFieldURI, and
 * each writes Field. The AggregateOn subtree is parsed by AggregateOnParser into a separate
 * Aggregation. Any other element or attribute node is handed, on the same reader, to a shared
 * SortOrderParser, which reads the Order direction into the group's Direction. GetOrCreate keeps
 * one parser per element name through ElementObjectRegistry.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Represents the properties needed to group items by aggregated properties by using the ExpandIndex operation.
    /// </summary>
    internal class GroupByParser : ElementReader<AggregateGroupBy>
    {
        /// <summary>
        /// This is fetched once, in the constructor, from the registry entry keyed by a null name.
        /// StandardGroupByParser fetches the same entry, so both can end up with one shared
        /// instance.
        /// </summary>
        private SortOrderParser sortOrderParser;

        private UnindexedFieldReader unindexedFieldReader;

        private PropertyIdentifierReader propertyIdentifierReader;

        private IndexedFieldReader indexedFieldReader;

        /// <summary>
        /// AggregateOnParser is looked up under "AggregateOn" each time that element is met.
        /// </summary>
        private AggregateOnParser aggregateOnParser;

        public GroupByParser(string elementName)
            : base(elementName)
        {
            this.sortOrderParser = SortOrderParser.GetOrCreate(null);
        }

        /// <summary>Gets instance</summary>
        public static GroupByParser GetOrCreate(string elementName)
        {
            // A miss in the registry builds a parser, and the constructor also obtains the sort
            // order parser.
            GroupByParser parser = ElementObjectRegistry.FindElement<GroupByParser>(elementName);
            if (parser == null)
            {
                parser = new GroupByParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// Reads the XML reader into the aggregate grouping
        /// </summary>
        public override void ReadContent(XmlReader reader, AggregateGroupBy groupBy)
        {
            // A true result from ReadUntilElement triggers one extra advance. The body then runs
            // at least once.
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    // There is no null check on LocalName here; the comparisons below work on
                    // whatever string it returns.
                    string name = reader.LocalName;
                    if (!(name == "FieldURI"))
                    {
                        if (!(name == "ExtendedFieldURI"))
                        {
                            if (!(name == "IndexedFieldURI"))
                            {
                                // Reaching this point means the name matched none of the three
                                // field kinds. AggregateOn gets its own subtree, and every
                                // remaining name falls to the sort order reader.
                                if (name == "AggregateOn")
                                {
                                    this.aggregateOnParser = AggregateOnParser.GetOrCreate("AggregateOn");
                                    groupBy.Aggregation = this.aggregateOnParser.CreateAndRead(reader.ReadSubtree());
                                    this.SkipAttributesOfElement(reader, "AggregateOn");
                                }
                                else
                                {
                                    // ReadSortOrder runs its own loop on the same reader. When it
                                    // returns, the reader may have moved past several nodes before
                                    // this loop's advance and CanReadElement check. Passing
                                    // groupBy compiles because AggregateGroupBy is usable as a
                                    // GroupByBase.
                                    this.sortOrderParser.ReadSortOrder(reader, groupBy);
                                }
                            }
                            else
                            {
                                this.indexedFieldReader = IndexedFieldReader.GetInstance("IndexedFieldURI");
                                groupBy.Field = this.indexedFieldReader.CreateAndRead(reader.ReadSubtree());
                                this.SkipAttributesOfElement(reader, "IndexedFieldURI");
                            }
                        }
                        else
                        {
                            this.propertyIdentifierReader = PropertyIdentifierReader.GetOrCreate("ExtendedFieldURI");
                            groupBy.Field = this.propertyIdentifierReader.CreateAndRead(reader.ReadSubtree());
                            this.SkipAttributesOfElement(reader, "ExtendedFieldURI");
                        }
                    }
                    else
                    {
                        this.unindexedFieldReader = UnindexedFieldReader.GetInstance("FieldURI");
                        // FieldURI is tested first. Its subtree becomes Field, and the outer
                        // reader then skips the element's attributes.
                        groupBy.Field = this.unindexedFieldReader.CreateAndRead(reader.ReadSubtree());
                        this.SkipAttributesOfElement(reader, "FieldURI");
                    }
                }
                // The advance happens only when HasElementName is true, and the loop continues
                // while CanReadElement allows.
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
