/*
 * Reads the Order direction shared by grouping definitions into any GroupByBase. GroupByParser and
 * StandardGroupByParser both obtain this parser from the registry under a null element name and
 * call ReadSortOrder on their own reader. That means it advances the caller's reader and leaves it
 * wherever its loop stops. GetOrCreate keeps one instance per element name through
 * ElementObjectRegistry.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Reads the sort direction common to all grouping definitions.
    /// </summary>
    internal class SortOrderParser : XmlElementObject
    {
        /// <summary>Constructor</summary>
        public SortOrderParser(string elementName)
            : base(elementName)
        {
        }

        /// <summary>Gets instance</summary>
        public static SortOrderParser GetOrCreate(string elementName)
        {
            // The lookup and registration use whatever name is passed, including the null used by
            // both grouping parsers.
            SortOrderParser parser = ElementObjectRegistry.FindElement<SortOrderParser>(elementName);
            if (parser == null)
            {
                parser = new SortOrderParser(elementName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// Reads the XML reader into the grouping definition
        /// </summary>
        public void ReadSortOrder(XmlReader reader, GroupByBase groupBy)
        {
            // The caller's reader is moved with the same ReadUntilElement and AdvanceReader steps
            // the caller uses, and nothing is restored afterwards.
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string name = reader.LocalName;
                    // Only a node named Order is converted, and all other names are passed over.
                    if (name != null && name == "Order")
                    {
                        string value = reader.ReadContentAsString();
                        // SortDirectionTypeParser converts the string content into Direction on
                        // the GroupByBase passed in.
                        groupBy.Direction = SortDirectionTypeParser.ParseSortDirectionType(value);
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
