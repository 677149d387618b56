/*
 * Reads an IndexRange from Offset and BasePoint children. Offset is parsed as an integer into
 * Index, and BasePoint text is converted by IndexBasePointTypeParser. Every other element or
 * attribute is offered, together with the range, to the shared MaxEntriesReturnedReader.
 * GetOrCreate keeps one instance per element name in ElementObjectRegistry.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class OffsetReader : ElementReader<IndexRange>
    {
        private MaxEntriesReturnedReader maxEntriesReader;

        public OffsetReader(string elementName)
            : base(elementName)
        {
            maxEntriesReader = MaxEntriesReturnedReader.GetCachedMaxEntriesReturnedReader(null);
        }

        public static OffsetReader GetOrCreate(string elementName)
        {
            OffsetReader obj = ElementObjectRegistry.FindElement<OffsetReader>(elementName);
            if (obj == null)
            {
                obj = new OffsetReader(elementName);
                ElementObjectRegistry.RegisterElement(obj);
            }
            return obj;
        }

        public override void ReadContent(System.Xml.XmlReader reader, IndexRange range)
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
                        case "Offset":
                            // ReadContentAsInt applies XML Schema integer rules, so negative text
                            // such as -3 is accepted and stored as -3. Non-integer text, or a
                            // value outside Int32, throws.
                            range.Index = reader.ReadContentAsInt();
                            break;
                        case "BasePoint":
                            {
                                string value = reader.ReadContentAsString();
                                // If BasePoint is absent, the range's BasePoint stays as it was
                                // before this call.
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
