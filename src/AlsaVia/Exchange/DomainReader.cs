/*
 * Reads a Domain element into an ExclusionEntry: the Name child becomes Name and the
 * IncludeSubdomains child becomes IsExcluded, with IsSet recording that the flag was read.
 */
using System;
using System.Xml;
#pragma warning disable 1591
namespace AlsaVia.Exchange
{
    internal class DomainReader : ElementReader<ExclusionEntry>
    {
        public DomainReader(string elementName)
            : base(elementName)
        {
        }

        public static DomainReader GetReader(string elementName)
        {
            DomainReader instance = ElementObjectRegistry.FindElement<DomainReader>(elementName);
            if (instance == null)
            {
                instance = new DomainReader(elementName);
                ElementObjectRegistry.RegisterElement(instance);
            }
            return instance;
        }

        public override void ReadContent(XmlReader reader, ExclusionEntry domain)
        {
            if (this.ReadUntilElement(reader))
            {
                this.AdvanceReader(reader);
            }
            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    string localName;
                    if ((localName = reader.LocalName) != null)
                    {
                        if (localName == "Name")
                        {
                            domain.Name = reader.ReadContentAsString();
                        }
                        else if (localName == "IncludeSubdomains")
                        {
                            // ReadContentAsBoolean parses xs:boolean text, so "true" or "1" give
                            // true and "false" or "0" give false; any other text throws, and IsSet
                            // below is then never reached.
                            domain.IsExcluded = reader.ReadContentAsBoolean();
                            // IsSet is raised only after a successful parse, so an entry without
                            // IncludeSubdomains keeps its prior IsSet value, which tells an absent
                            // flag apart from an explicit false.
                            domain.IsSet = true;
                        }
                    }
                }
                if (this.HasElementName)
                {
                    this.AdvanceReader(reader);
                }
            }
            while (this.CanReadElement(reader));
        }
    }
}
#pragma warning restore 1591
