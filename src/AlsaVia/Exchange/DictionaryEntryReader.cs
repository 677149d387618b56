/*
 * Reads one key and value pair of a dictionary into a DictionaryEntry. DictionaryKey and
 * DictionaryValue children have the same shape, so DictionaryValueReader parses both, with the
 * reader fetched under each child's own name. The result is stored on Key or Value. Other child
 * names are passed over, and a missing child leaves that side of the entry untouched.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class DictionaryEntryReader : ElementReader<DictionaryEntry>
    {
        /// <summary>
        /// Shared by the key and value branches. Each branch reassigns it through Create with its
        /// own element name before use, so it holds whichever reader ran last.
        /// </summary>
        private DictionaryValueReader valueReader;

        public DictionaryEntryReader(string elementName) : base((elementName))
        {
        }

        public static DictionaryEntryReader Create(string elementName)
        {
            DictionaryEntryReader serializer = ElementObjectRegistry.FindElement<DictionaryEntryReader>(elementName);
            if (serializer == null)
            {
                serializer = new DictionaryEntryReader(elementName);
                ElementObjectRegistry.RegisterElement(serializer);
            }
            return serializer;
        }

        public override void ReadContent(XmlReader reader, DictionaryEntry entry)
        {
            if (ReadUntilElement(reader))
                AdvanceReader(reader);
            while (true)
            {
                // If it's an element or attribute, determine which "subserializer" to use.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        // The key is read over a subtree limited to this element, so the nested
                        // reader cannot consume a DictionaryValue sibling that follows.
                        case "DictionaryKey":
                            // Set serializer for DictionaryKeyType
                            valueReader = DictionaryValueReader.Create("DictionaryKey");

                            // Serialize DictionaryKeyType
                            entry.Key = valueReader.CreateAndRead(reader.ReadSubtree());

                            // Ensure we are at the end of the DictionaryKeyType
                            SkipAttributesOfElement(reader, "DictionaryKey");
                            break;
                        // Key and value may appear in either order; each is stored independently,
                        // and a repeated element replaces the earlier object.
                        case "DictionaryValue":
                            // Set serializer for DictionaryValueType
                            valueReader = DictionaryValueReader.Create("DictionaryValue");

                            // Serialize DictionaryValueType
                            entry.Value = valueReader.CreateAndRead(reader.ReadSubtree());

                            // Ensure we are at the end of the DictionaryValueType
                            SkipAttributesOfElement(reader, "DictionaryValue");
                            break;
                    }
                }
                if (HasElementName)
                    AdvanceReader(reader);
                if (!CanReadElement(reader))
                    break;
            }
        }
    }
}
