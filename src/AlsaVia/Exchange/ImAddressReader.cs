/*
 * Reads one IM address entry: its Key attribute is parsed into Key, and its text content becomes
 * Address. ContactReader uses this reader for each Entry under ImAddresses.
 */
using System;
using System.Xml;


namespace AlsaVia.Exchange {
    internal class ImAddressReader : ElementReader<ImAddressEntry> {
        public ImAddressReader(string elementName)
            : base(elementName) {
        }
        public static ImAddressReader GetOrCreate(string elementName) {
            ImAddressReader result = ElementObjectRegistry.FindElement<ImAddressReader>(elementName);
            if (result == null)
            {
                result = (new ImAddressReader(elementName));
                ElementObjectRegistry.RegisterElement(result);
            }
            return result;
        }
        public override void ReadContent(XmlReader reader, ImAddressEntry entry) {

            if (ReadUntilElement(reader))
                AdvanceReader(reader);

            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    switch (reader.LocalName) {
                        case "Key":
                            // On an attribute node, ReadContentAsString yields the attribute's
                            // value, which ImAddressKeyParser converts. Any other name is ignored.
                            string key = reader.ReadContentAsString();
                            entry.Key = ImAddressKeyParser.ParseImAddressKey(key);
                            break;
                        default:

                            break;
                    }
                }

                // For <Entry Key="k">t</Entry>, Address becomes t. Because each text node
                // overwrites the previous one, the last text node wins.
                if (reader.NodeType == XmlNodeType.Text)
                    entry.Address = reader.Value;

                if (HasElementName)
                    AdvanceReader(reader);
            }
            while (CanReadElement(reader));
        }
    }
}
