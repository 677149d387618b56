/*
 * Reads Numerator and Denominator integers into an OffsetRange, storing them in Start and Count
 * respectively. Every other element or attribute is passed, together with the same range, to the
 * shared MaxEntriesReturnedReader. GetOrCreate keeps one instance per element name in
 * ElementObjectRegistry.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class FractionReader : ElementReader<OffsetRange>
    {
        private MaxEntriesReturnedReader maxEntriesReader;

        public FractionReader(string elementName)
            : base(elementName)
        {
            maxEntriesReader = MaxEntriesReturnedReader.GetCachedMaxEntriesReturnedReader(null);
        }

        public static FractionReader GetOrCreate(string elementName)
        {
            FractionReader obj = ElementObjectRegistry.FindElement<FractionReader>(elementName);
            if (obj == null)
            {
                obj = new FractionReader(elementName);
                ElementObjectRegistry.RegisterElement(obj);
            }
            return obj;
        }

        public override void ReadContent(System.Xml.XmlReader reader, OffsetRange range)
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
                        case "Numerator":
                            // ReadContentAsInt uses XML Schema integer rules, so text such as 25
                            // becomes 25. Text such as 2.5, or a value beyond the Int32 range,
                            // throws rather than being truncated.
                            range.Start = reader.ReadContentAsInt();
                            break;
                        case "Denominator":
                            // Nothing here relates Count to Start, and a zero Denominator is
                            // stored as zero.
                            range.Count = reader.ReadContentAsInt();
                            break;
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
