/*
 * Reads a list of Value elements into a StringCollection, obtaining its instance through
 * ElementObjectRegistry by element name like the other element readers. ReadContent appends each
 * Value's text to any Items already present and stores the result back as an array.
 */
namespace AlsaVia.Exchange {
    using System;
    using System.Collections.Generic;
    using System.Xml;

    #pragma warning disable 1591
    internal class StringListReader : ElementReader<StringCollection> {
        public StringListReader(string elementName) : base(elementName) {}
        public static StringListReader Create(string elementName) {
            StringListReader instance = ElementObjectRegistry.FindElement<StringListReader>(elementName);
            if (instance == null) {
                instance = new StringListReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }
        public override void ReadContent(XmlReader reader, StringCollection collection) {
            if (ReadUntilElement(reader)) {
                AdvanceReader(reader);
            }
            // Existing Items are copied first, so a collection holding "a", read against two Value
            // children "b" and "c", ends with a, b, c. A null Items starts empty.
            List<string> list;
            if (collection.Items == null) {
                list = new List<string>();
            }
            else {
                list = new List<string>(collection.Items);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    string name = reader.LocalName;
                    string value;
                    string text = name;
                    if (name != null) {
                        // Only "Value" children are kept; any other element is passed over. Read()
                        // steps onto the text node; an empty <Value/> adds an empty string.
                        if (text == "Value") {
                            value = string.Empty;
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                value = reader.Value;
                            }
                            list.Add(value);
                        }
                    }
                }
                if (HasElementName) {
                    AdvanceReader(reader);
                }
            } while (CanReadElement(reader));
            // Items is assigned on every completed read, so afterwards it is never null: an empty
            // array when no Value was found.
            collection.Items = list.ToArray();
        }
    }
    #pragma warning restore 1591
}
