/*
 * Reads an averaged-value element into a SizeMetric by taking its TotalValue and TotalCount
 * children as doubles. It uses the same position, dispatch and advance loop as the other readers,
 * and it runs on a subtree handed over by a parent reader.
 */
namespace AlsaVia.Exchange {
    using System;
    using System.Globalization;
    using System.Xml;

    internal class AverageValueReader : ElementReader<SizeMetric> {
        public AverageValueReader(string elementName) : base(elementName) {
        }

        /// <summary>
        /// Returns the registered reader for elementName, creating and registering one only when
        /// the lookup finds none.
        /// </summary>
        public static AverageValueReader GetInstance(string elementName) {
            AverageValueReader reader = ElementObjectRegistry.FindElement<AverageValueReader>(elementName);
            if (reader == null) {
                reader = new AverageValueReader(elementName);
                ElementObjectRegistry.RegisterElement(reader);
            }
            return reader;
        }

        public override void ReadContent(XmlReader reader, SizeMetric metric) {
            if (this.ReadUntilElement(reader)) {
                this.AdvanceReader(reader);
            }
            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    switch (reader.LocalName) {
                        // Child order is free and a repeated child wins over the earlier one; a
                        // self-closing child leaves its property as it was.
                        case "TotalValue":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                // The invariant culture makes "12.5" parse as 12.5 on any machine;
                                // without it a culture using a comma as the decimal sign would
                                // read the text differently or throw.
                                metric.Bytes = Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
                            }
                            break;
                        case "TotalCount":
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                // TotalCount is stored as-is in Percent, e.g. "7" becomes 7.0; no
                                // ratio is computed here from the two values.
                                metric.Percent = Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
                            }
                            break;
                    }
                }
                if (this.HasElementName) {
                    this.AdvanceReader(reader);
                }
            } while (this.CanReadElement(reader));
        }
    }
}
