/*
 * Reads one phone number entry: the Key attribute is parsed into Key, and the element's text
 * becomes Number. ContactReader obtains this reader under the name Entry and uses it inside
 * PhoneNumbers.
 */
using System;
using System.Xml;


namespace AlsaVia.Exchange {
    internal class PhoneNumberReader : ElementReader<PhoneNumberEntry> {
        public PhoneNumberReader(string elementName)
            : base(elementName) {
        }
        public static PhoneNumberReader GetOrCreate(string elementName) {
            PhoneNumberReader result = ElementObjectRegistry.FindElement<PhoneNumberReader>(elementName);
            if (result == null)
            {
                result = (new PhoneNumberReader(elementName));
                ElementObjectRegistry.RegisterElement(result);
            }
            return result;
        }
        public override void ReadContent(XmlReader reader, PhoneNumberEntry entry) {

            if (ReadUntilElement(reader))
                AdvanceReader(reader);

            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    switch (reader.LocalName) {
                        case "Key":
                            // On the Key attribute, ReadContentAsString returns its value, and
                            // PhoneNumberKeyParser converts it. Other names are ignored.
                            string key = reader.ReadContentAsString();
                            entry.Key = PhoneNumberKeyParser.ParsePhoneNumberKey(key);
                            break;
                        default:

                            break;
                    }
                }

                // For <Entry Key="k">t</Entry>, Number becomes t. If several text nodes appear,
                // each overwrites the last.
                if (reader.NodeType == XmlNodeType.Text)
                    entry.Number = reader.Value;

                if (HasElementName)
                    AdvanceReader(reader);
            }
            while (CanReadElement(reader));
        }
    }
}
