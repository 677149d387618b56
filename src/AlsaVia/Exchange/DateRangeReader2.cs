/*
 * Reads StartDate and EndDate children into a DateRange's Start and End. Every other element or
 * attribute goes to the MaxEntriesReturnedReader, so the rest of the same element is read into the
 * range there. Instances are cached per element name through GetOrCreate.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class DateRangeReader2 : ElementReader<DateRange>
    {
        private MaxEntriesReturnedReader maxEntriesReader;

        public DateRangeReader2(string elementName)
            : base(elementName)
        {
            maxEntriesReader = MaxEntriesReturnedReader.GetCachedMaxEntriesReturnedReader(null);
        }

        public static DateRangeReader2 GetOrCreate(string elementName)
        {
            DateRangeReader2 obj = ElementObjectRegistry.FindElement<DateRangeReader2>(elementName);
            if (obj == null)
            {
                obj = new DateRangeReader2(elementName);
                ElementObjectRegistry.RegisterElement(obj);
            }
            return obj;
        }

        public override void ReadContent(System.Xml.XmlReader reader, DateRange range)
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
                        case "StartDate":
                            // ReadContentAsDateTime parses by XML rules, independent of the
                            // current culture. Text that does not fit those rules throws instead
                            // of leaving Start unset. A missing StartDate or EndDate leaves that
                            // property as it was.
                            range.Start = reader.ReadContentAsDateTime();
                            break;
                        case "EndDate":
                            range.End = reader.ReadContentAsDateTime();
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
