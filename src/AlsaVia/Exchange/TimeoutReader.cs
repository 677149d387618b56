/*
 * Copies the text of a Timeout child into a SimpleOperation's Value as an unparsed string. Every
 * other element or attribute is routed to the shared ReaderBase. GetOrCreate keeps one instance
 * per element name in ElementObjectRegistry.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class TimeoutReader : ElementReader<SimpleOperation>
    {
        private ReaderBase baseReader;

        public TimeoutReader(string elementName)
            : base(elementName)
        {
            // Fetched once per instance and reused across ReadContent calls.
            baseReader = ReaderBase.GetOrCreate(null);
        }

        public static TimeoutReader GetOrCreate(string elementName)
        {
            TimeoutReader obj = ElementObjectRegistry.FindElement<TimeoutReader>(elementName);
            if (obj == null)
            {
                obj = new TimeoutReader(elementName);
                ElementObjectRegistry.RegisterElement(obj);
            }
            return obj;
        }

        public override void ReadContent(System.Xml.XmlReader reader, SimpleOperation operation)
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
                    if (object.Equals(localName, "Timeout"))
                    {
                        // No conversion is applied, so text such as 30 is kept as the string 30. A
                        // self-closing Timeout leaves Value unchanged, and an open/close pair with
                        // no text sets it to the empty string.
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            string value = reader.Value;
                            operation.Value = value;
                        }
                    }
                    else
                    {
                        baseReader.ReadCommonElement(reader, operation);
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
