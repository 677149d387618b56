/*
 * Reads a dictionary key or value element into a DictionaryValue. A Type child is parsed into
 * ValueType, and each Value child adds one string to the Values array. DictionaryEntryReader uses
 * this reader for both sides of an entry, registered under DictionaryKey and DictionaryValue.
 */
using System.Collections.Generic;
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class DictionaryValueReader : ElementReader<DictionaryValue>
    {
        public DictionaryValueReader(string elementName) : base((elementName))
        {
        }

        public static DictionaryValueReader Create(string elementName)
        {
            DictionaryValueReader serializer = ElementObjectRegistry.FindElement<DictionaryValueReader>(elementName);
            if (serializer == null)
            {
                serializer = new DictionaryValueReader(elementName);
                ElementObjectRegistry.RegisterElement(serializer);
            }
            return serializer;
        }

        public override void ReadContent(XmlReader reader, DictionaryValue dictionaryValue)
        {
            if (ReadUntilElement(reader))
                AdvanceReader(reader);
            List<string> values;
            // Starting from a copy of any existing Values means new Value children are appended,
            // not substituted. For example, an existing value a followed by children b and a
            // self-closing Value gives a, b and the empty string.
            if (dictionaryValue.Values != null)
                values = new List<string>((dictionaryValue.Values));
            else
                values = new List<string>();
            while (true)
            {
                // If it's an element or attribute, determine which "subserializer" to use.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        // A self-closing Type tag leaves ValueType unchanged, and there is no flag
                        // to show whether it was read.
                        case "Type":
                            {
                                // Serialize ConfigurationDictionaryObjectTypes element
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string typeText = reader.Value;
                                    dictionaryValue.ValueType = UserConfigurationDictionaryObjectTypesTypeParser.ParseUserConfigurationDictionaryObjectTypesType((typeText));
                                }
                                break;
                            }
                        // Value children are kept even when empty: a self-closing tag still adds
                        // string.Empty, so each Value child adds exactly one entry.
                        case "Value":
                            {
                                // Serialize string element
                                string valueText = string.Empty;
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    valueText = reader.Value;
                                }
                                values.Add(valueText);
                                break;
                            }
                    }
                }
                if (HasElementName)
                    AdvanceReader(reader);
                if (!CanReadElement(reader))
                    break;
            }
            // The array is written back once, after the loop, so Values changes only when this
            // element has been read to the end. With no Value children, it becomes a copy of the
            // earlier values, or an empty array if there were none.
            dictionaryValue.Values = (values.ToArray());

        }
    }
}
