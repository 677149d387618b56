/*
 * Fills an IndexedRange from an element with Condition and BasePoint children. Condition is parsed
 * as a subtree by a RestrictionReader and stored in Paging. BasePoint text is converted by
 * IndexBasePointTypeParser. Every other element or attribute is offered, together with the range
 * itself, to the MaxEntriesReturnedReader. GetOrCreate keeps one instance per element name in
 * ElementObjectRegistry.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class ConditionBasePointReader : ElementReader<IndexedRange>
    {
        private MaxEntriesReturnedReader maxEntriesReader;

        private RestrictionReader conditionReader;

        public ConditionBasePointReader(string elementName)
            : base(elementName)
        {
            // Fetched once here under a null name and reused for every default branch of
            // ReadContent.
            maxEntriesReader = MaxEntriesReturnedReader.GetCachedMaxEntriesReturnedReader(null);
        }

        public static ConditionBasePointReader GetOrCreate(string elementName)
        {
            ConditionBasePointReader obj = ElementObjectRegistry.FindElement<ConditionBasePointReader>(elementName);
            if (obj == null)
            {
                obj = new ConditionBasePointReader(elementName);
                ElementObjectRegistry.RegisterElement(obj);
            }
            return obj;
        }

        public override void ReadContent(System.Xml.XmlReader reader, IndexedRange range)
        {
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute)
                {
                    string localName = reader.LocalName;
                    switch (localName)
                    {
                        case "Condition":
                            {
                                // Looked up on each Condition element rather than in the
                                // constructor, and the field keeps the latest instance returned.
                                conditionReader = RestrictionReader.GetOrCreate("Condition");
                                System.Xml.XmlReader subtree = reader.ReadSubtree();
                                range.Paging = conditionReader.CreateAndRead(subtree);
                                SkipAttributesOfElement(reader, "Condition");
                                break;
                            }
                        case "BasePoint":
                            {
                                // ReadContentAsString returns the text content as written, so any
                                // surrounding whitespace reaches the parser unchanged.
                                string value = reader.ReadContentAsString();
                                range.BasePoint = IndexBasePointTypeParser.ParseIndexBasePointType(value);
                                break;
                            }
                        default:
                            maxEntriesReader.ReadMaxEntries(reader, range);
                            break;
                    }
                }
                if (HasElementName)
                {
                    AdvanceReader(reader);
                }
            }
            while (CanReadElement(reader));
        }
    }
}
