/*
 * Fills a StandardGroupBy with its grouping kind and sort direction. A StandardGroupBy element's
 * text is converted into Kind by StandardGroupByTypeParser. Every other element or attribute node
 * is handed to the shared SortOrderParser on the same reader, which may set Direction. GetOrCreate
 * shares one parser per element name through ElementObjectRegistry.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Represents the properties that define the process of creating groups by using the ExpandIndex operation.
    /// </summary>
    internal class StandardGroupByParser : ElementReader<StandardGroupBy>
    {
        private SortOrderParser sortOrderParser;

        public StandardGroupByParser(string elementName)
            : base(elementName)
        {
            // This is the SortOrderParser registered under a null name, the same entry
            // GroupByParser fetches, so both can share one instance.
            this.sortOrderParser = SortOrderParser.GetOrCreate(null);
        }

        /// <summary>Gets instance</summary>
        public static StandardGroupByParser GetOrCreate(string elementName)
        {
            // A registry miss builds the parser, and building it also fetches the sort order
            // parser.
            StandardGroupByParser parser = ElementObjectRegistry.FindElement<StandardGroupByParser>(elementName);
            if (parser == null)
            {
                parser = new StandardGroupByParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// Reads the XML reader into the standard grouping
        /// </summary>
        public override void ReadContent(XmlReader reader, StandardGroupBy groupBy)
        {
            // One extra advance follows a true ReadUntilElement before the do-while dispatch.
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string name = reader.LocalName;
                    if (name == "StandardGroupBy")
                    {
                        // A self-closing element leaves Kind unchanged. Otherwise the first child
                        // node's Value is converted.
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            string value = reader.Value;
                            groupBy.Kind = StandardGroupByTypeParser.ParseStandardGroupByType(value);
                        }
                    }
                    else
                    {
                        // ReadSortOrder loops on the same reader, so on return this loop continues
                        // from wherever that loop stopped.
                        this.sortOrderParser.ReadSortOrder(reader, groupBy);
                    }
                }
                // The advance depends on HasElementName, and CanReadElement decides whether to
                // loop again.
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
