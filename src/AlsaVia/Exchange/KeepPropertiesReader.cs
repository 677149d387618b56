/*
 * Reads a single KeepProperties flag into a FlagOperation's Enabled property and routes every
 * other element or attribute to the shared ReaderBase. The reader instance is cached per element
 * name through GetOrCreate.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class KeepPropertiesReader : ElementReader<FlagOperation>
    {
        private ReaderBase baseReader;

        public KeepPropertiesReader(string elementName)
            : base(elementName)
        {
            baseReader = ReaderBase.GetOrCreate(null);
        }

        public static KeepPropertiesReader GetOrCreate(string elementName)
        {
            KeepPropertiesReader obj = ElementObjectRegistry.FindElement<KeepPropertiesReader>(elementName);
            if (obj == null)
            {
                obj = new KeepPropertiesReader(elementName);
                ElementObjectRegistry.RegisterElement(obj);
            }
            return obj;
        }

        public override void ReadContent(System.Xml.XmlReader reader, FlagOperation operation)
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
                    if (object.Equals(localName, "KeepProperties"))
                    {
                        // Skipping self-closing elements keeps Enabled at its earlier value.
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            string value = reader.Value;
                            // Convert.ToBoolean accepts True or False in any letter case and trims
                            // surrounding whitespace, so " true " gives true. The XML forms 1 and
                            // 0 throw FormatException, as does the empty string from an open/close
                            // pair with no text.
                            operation.Enabled = System.Convert.ToBoolean(value);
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
