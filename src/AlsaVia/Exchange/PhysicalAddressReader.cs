/*
 * Reads one physical address entry. Child elements give the address parts, and a Key attribute,
 * converted by PhysicalAddressKeyParser, gives Key. ContactReader runs this reader through
 * CreateAndRead on each Entry under PhysicalAddresses, every time on that entry's own subtree.
 */
using System;
using System.Xml;


namespace AlsaVia.Exchange {
    internal class PhysicalAddressReader : ElementReader<PhysicalAddressEntry> {
        public PhysicalAddressReader(string elementName)
            : base(elementName) {
        }
        public static PhysicalAddressReader GetOrCreate(string elementName) {
            PhysicalAddressReader result = ElementObjectRegistry.FindElement<PhysicalAddressReader>(elementName);
            if (result == null)
            {
                result = (new PhysicalAddressReader(elementName));
                ElementObjectRegistry.RegisterElement(result);
            }
            return result;
        }
        /// <summary>
        /// Fills the entry the caller supplies. A child that is missing leaves its property as it
        /// was.
        /// </summary>
        public override void ReadContent(XmlReader reader, PhysicalAddressEntry entry) {

            if (ReadUntilElement(reader))
                AdvanceReader(reader);

            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    switch (reader.LocalName) {
                        case "Street":

                            // A self-closing child such as <Street/> is skipped. Otherwise Read
                            // moves onto the content and Value is stored. A start and end tag with
                            // nothing between stores an empty string.
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string street = reader.Value;
                                entry.Street = street;
                            }
                            break;
                        case "City":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string city = reader.Value;
                                entry.City = city;
                            }
                            break;
                        case "State":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string state = reader.Value;
                                entry.State = state;
                            }
                            break;
                        case "CountryOrRegion":

                            // Under this switch, CountryOrRegion text is stored in PostalCode, and
                            // PostalCode text is stored in Country.
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string countryOrRegion = reader.Value;
                                entry.PostalCode = countryOrRegion;
                            }
                            break;
                        case "PostalCode":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string postalCode = reader.Value;
                                entry.Country = postalCode;
                            }
                            break;
                        case "Key":
                            // Key is expected as an attribute: ReadContentAsString gives its
                            // value, which PhysicalAddressKeyParser converts.
                            string key = reader.ReadContentAsString();
                            entry.Key = PhysicalAddressKeyParser.ParsePhysicalAddressKey(key);
                            break;
                        // Any other child or attribute name is passed over without changing the
                        // entry.
                        default:

                            break;
                    }
                }

                // The cursor moves on only when HasElementName is true. CanReadElement then
                // decides whether another node is examined.
                if (HasElementName)
                    AdvanceReader(reader);
            }
            while (CanReadElement(reader));
        }
    }
}
